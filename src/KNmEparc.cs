using System;
using System.Runtime.InteropServices;

using KNmEparcBD.ServiceReference;
using KactusDiscovery;

namespace KNmEparcBD { 

    /// <summary>
    ///Esta Dll es el Objeto que implementa la interfaz de conexiones de KPerPlanillas.
    ///En esta se encuentran todos los métodos que permiten consumir un servicio web de unas plantillas
    ///ó realizar desde VB 6 la conexion con una base de datos SQL server.
    /// </summary> 
    
    #region KNmEparc
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("0E21A5B9-B373-46EA-9529-60386CE4B6AE")]
    [ProgId("KNmEparcBD.KNmEparc")]
    [ComVisible(true)]
    public class KNmEparc : IKNmEparc, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Channel to the application server. It stays null until Set_Appserver runs, so every
        /// server call before that fails and comes back as a COMException from the generic catch.
        /// </summary>
        IAppServerService com = null;
        /// <summary>
        /// The input of the last ProgramLogin call. InicializaServer sends it again to log in after
        /// the connection is lost.
        /// </summary>
        Object g_data_in;
        Object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Set_Appserver keeps these two values so that InicializaServer can build a new channel
        /// with the same arguments.
        /// </summary>
        String g_host;
        String g_port;
        /// <summary>
        /// Text sent to the COM client in place of the exception message when the server cannot be
        /// reached or times out.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        //----------------------------------------Constructor------------------------------

        public KNmEparc()
        {
        }
//----------------------------------------FUNCIONES AS_ ------------------------------
#region As_
        private void InicializaServer() {
            // Replaces the channel first, because the old one may be faulted. The login that
            // follows then runs on the new channel.
            Set_Appserver(g_host, g_port);

            // This login also sets g_data_out and g_Txterror. A result of 1 is taken as failure,
            // and a connection failure during this login returns 1 too.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        /// <summary>
        /// Applicación del delta a la conocida proveedor de base de datos
        /// </summary>
        /// <param name="ProviderName"> Nombre de la App. layer obtejo para ejecutar métodos públicos de
        /// IAppServer</param>
        /// <param name="Delta">Datos que se va a aplicar a la base de datos</param> 
        /// <param name="MaxErrors">Número máximo de registros que se puede producir en errores</param>
        /// <param name="ErrorCount">remortes Número de reales error registros en que se produjo error al aplicar las actualizaciones</param>
        /// <param name="OwnerData">Propietaria de los datos que se está mandando en medio de las llamadas</param>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // A FaultException is an error the server reported, so it is passed on without a
            // retry. Communication and timeout failures log in again and report the inactivity
            // message, without a retry. Any failure during the new login reaches COM as it is.
            try
            {
                object intRegRet = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result goes back to COM as DBNull instead of Nothing.
                if (intRegRet == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return intRegRet;
                }

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Logs in again on a new channel, but does not repeat the update: it may already
                // have been applied before the connection dropped.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException te)
            {
                InicializaServer();
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {

                // Other errors carry the exception type name before the message, with no separator
                // between them.
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }


        /// <summary>
        /// Este metodo es invocado por el cliente (cdsP) para obtner los registros desde el servidor.
        /// </summary>
        /// <param name="ProviderName">Nombre de la App. layer obtejo para ejecutar métodos públicos de
        /// IAppServer</param>
        /// <param name="Count">El numero de registros ha ser devueltos</param>
        /// <param name="RecsOut">El numero de registros actuales devueltos</param>
        /// <param name="Options">Banderas que describen el conjunto de resultados</param>
        /// <param name="CommandText">Texto del comando</param>
        /// <param name="Params">Parámetros que se envían al servidor</param>
        /// <param name="OwnerData">Propietaria de los datos que se está mandando en medio de las llamadas</param>
        /// <returns></returns>     
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull cannot travel in the service call, so an empty string takes its place.
            if (Params is System.DBNull)
                Params = "";

            object[] arrParams;
            // An array is sent as it is. Any other value, including the empty string from above,
            // is wrapped in a one-element array, so the server always gets an object[].
            if (Params is object[])
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            try
            {
                Object s = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Params is cleared after the call, so the COM caller never gets back the array
                // the server returned in arrParams.
                Params = "";
                return s;
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                Object s = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return s;
            }
            catch (System.TimeoutException te)
            {
                InicializaServer();
                Object s = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return s;

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }


        }
        /// <summary>
        /// Obtiene los datos de servicio
        /// </summary>
        /// <param name="ProviderName">Nombre de la App. layer obtejo para ejecutar métodos públicos de
        /// IAppServer</param>
        /// <param name="Data">Datos de Entrada al WS</param>
        /// <returns></returns>    
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] arrData;
            // DBNull becomes a one-element array holding an empty string. Any other value must
            // already be an object array, or the cast fails and reaches COM as an
            // InvalidCastException message.
            if (Data is System.DBNull)
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            else
            {
                arrData = (object[])Data;
            }

            try
            {

                return this.com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Only a communication failure leads to a new login and retry here. A timeout
                // returns the inactivity message instead.
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.TimeoutException te)
            {
                // A timeout is reported as the type name joined directly to the inactivity
                // message.
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Este método es invocado desde el cliente cuando se abre el cliente de datos (cdsP)
        /// </summary>
        /// <returns> Nombres de Proveedor </returns>
        public object AS_GetProviderNames()
        {

            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Logs in again with the stored input, then repeats the call once.
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Invocado por el cliente para recuperar los parámetros de entrada de un método.
        /// </summary>
        /// <param name="ProviderName">Nombre de la App. layer obtejo para ejecutar métodos públicos de
        /// IAppServer</param>
        /// <param name="OwnerData">Propietaria de los datos que se está mandando en medio de las llamadas</param>
        /// <returns></returns>
        public object AS_GetParams(string ProviderName, ref Object OwnerData)
        {


            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // OwnerData is passed by ref, so the retry sends whatever the failed call left in
                // it.
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Este método es invocado por el cliente para aprobar o rechazar cambios creados por la aplicación
        /// cliente editada en un registro del conjunto de datos.
        /// 
        ///  This method is called by the client to approve or cancel changes made by the client application
        ///  edited in a record in the dataset
        /// 
        /// </summary>
        /// <param name="ProviderName">Nombre de la App. layer obtejo para ejecutar métodos públicos de
        /// IAppServer</param>
        /// <param name="Row">La fila que se editó</param>
        /// <param name="RequestType">Tipo de cambio de fila: Add = 1, Modify=2, Delete=4</param>
        /// <param name="OwnerData">Propietaria de los datos que se está mandando en medio de las llamadas</param>
        /// <returns></returns>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Este método es invocado por el cliente para permitir al servidor ejecutar una acción en lugar de
        /// todos los registros.
        /// </summary>
        /// <param name="ProviderName">Nombre de la App. layer obtejo para ejecutar métodos públicos de
        /// IAppServer</param>
        /// <param name="CommandText">Texto del comando a ejecutar</param>
        /// <param name="Params">Parámetros del comando</param>
        /// <param name="OwnerData">Propietaria de los datos que se está mandando en medio de las llamadas</param>
        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                // This call has no login-and-retry. A communication failure passes the transport
                // message to COM.
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

#endregion
        #region "Funciones KNmEparc"

        /// <summary>
        /// Inicia la sesión del programa en el servidor
        /// </summary>
        /// <param name="p_data_in">Datos de entrada del inicio de sesión</param>
        /// <param name="p_data_out"></param>
        /// <param name="p_txtError"></param>
        /// <returns></returns>

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out  string p_txtError) {


            try
            {

                // The input is stored before the call so it can be reused later, even if this
                // login fails.
                g_data_in = p_data_in;
                // Anything other than an object array fails the cast and is reported through the
                // generic catch.
                Object[] pDataIN = (Object[])p_data_in;
                Object[] pDataOUT;
                int resp = this.com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return resp;

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // A connection failure or timeout does not throw here. It returns 1, as a failed
                // login does, with the message in p_txtError and 0 in p_data_out.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (System.TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }


        /// <summary>
        /// Consume el metodo Generic del WS
        /// </summary>
        /// <param name="pDataIN">Indica el metodo a ejecutar WS</param>
        /// <param name="pDataOUT"></param>
        /// <returns></returns>

        public int Generic(Object pDataIN, out Object pDataOUT)
        {

            Object[] pDataIn;
            // DBNull is sent as a one-element array holding an empty string.
            if (pDataIN is System.DBNull)
            {
                pDataIn = new object[1];
                pDataIn[0] = "";
            }
            else
            {
                pDataIn = (Object[])pDataIN;
            }


            try
            {
                Object[] pDataOut;

                int intRegRet = this.com.Generic(pDataIn, out pDataOut);
                pDataOUT = pDataOut;

                return intRegRet;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // A connection failure or timeout here is reported with the inactivity message,
                // and the call is not retried.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                // The date and time as the server returns them. The client clock is not used.
                return this.com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Unlike the As_ calls, this message uses two spaces between the type name and the
                // text.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The program list must be an object array. Other values fail the cast and are
                // reported through the generic catch.
                Object[] pArrProgamaIn = (Object[])pArrPrograma;
                Object[] pDataOut;
                this.com.BuscarPathProgramaArreglo(pArrProgamaIn, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                pDataOUT = pDataOut;

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // Anything other than an object array is reported as an InvalidCastException
                // message, and the server is not called.
                Object[] pDataIn = (Object[])pDataIN;

                return this.com.GenerarRMT(pDataIn);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {

                Object[] pDataIn = (Object[])pDataIN;

                this.com.AsignaEmpresa(pDataIn);

            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// This is the only non-As_ call that logs in again after a connection failure or a timeout.
        /// It does not repeat the statement, which may already have run on the server.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pDataIn;
                Object[] pDataOut;
                int respuesta;

                pDataIn = (Object[])pDataIN;

                respuesta = this.com.EjecutarSQL(pDataIn, out pDataOut, out pStError);


                pDataOUT = pDataOut;

                return respuesta;


            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // A new login, but the same SQL is not repeated: the earlier attempt may already
                // have run on the server.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                InicializaServer();
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The two values are passed to ServiceWrapper as they are. Each call aborts the old channel,
        /// which may be faulted, and replaces it.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            com = new ServiceWrapper<IAppServerService>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        public void Dispose()
        {
            // A faulted channel can only be aborted, because Close would throw on it. A channel in
            // any other state is closed normally.
            if(this.com != null)
   		{
                if (((System.ServiceModel.IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                    return;
                }
               	((System.ServiceModel.IClientChannel)this.com).Close();
            }
        }
        #endregion
    }

    #endregion
}
