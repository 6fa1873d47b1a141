using System;
using System.Runtime.InteropServices;
namespace KNmEparcBD
{
    /// <summary>
    /// Esta Dll es el Objeto que implementa la interfaz de conexiones de KPerPlanillas.
    /// En esta se encuentran todos los métodos que permiten consumir un servicio web de unas plantillas 
    /// ó realizar desde VB 6 la conexion con una base de datos SQL server.
    /// </summary>

    #region IKNmEparc
    [ComVisibleAttribute(true), Guid("062B7F30-F2EA-4D43-90B3-F0A839CCB393")]
    public interface IKNmEparc
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel they all use.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Inicia la sesión del programa en el servidor
        /// </summary>
        /// <param name="p_data_in"></param>
        /// <param name="p_data_out"></param>
        /// <param name="p_txtError"></param>
        /// <returns></returns>

        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);


        /// <summary>
        /// Consume el metodo Generic del WS
        /// </summary>
        /// <param name="pDataIN">Indica el metodo a ejecutar WS</param>
        /// <param name="pDataOUT"></param>
        /// <returns></returns>
        int Generic(Object pDataIN, out Object pDataOUT);

        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);


        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);


        /// <summary>
        /// The input must be an object array, which the implementation casts before sending.
        /// </summary>
        int GenerarRMT(Object pDataIN);


        void AsignaEmpresa(Object pDataIN);


        /// <summary>
        /// On connection loss or timeout the implementation logs in again but does not retry, since
        /// the statement may already have run.
        /// </summary>
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
    #endregion


}
