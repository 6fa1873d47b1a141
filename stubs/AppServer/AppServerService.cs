// Stand-in for the application server: answers each operation of IAppServerService from what it
// receives. The MIDAS operations work on in-memory text rows for each provider name, shared by all
// sessions for the life of the process. No SQL is run, there is no database behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmEparcBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static readonly Dictionary<string, List<string>> Tables = new Dictionary<string, List<string>>();

        /// <summary>
        /// Successful logins since the process started.
        /// </summary>
        public static int Logins;

        bool loggedIn;
        string company;
        readonly List<string> exits = new List<string>();

        void Received(string operation, params object[] input)
        {
            Console.WriteLine(operation + " " + string.Join(" ", input.Select(i => i is object[] ? string.Join(",", (object[])i) : Convert.ToString(i))));
            if (!loggedIn && operation != "ProgramLogin" && operation != "BuscarFechaServidor")
                throw new FaultException("La sesión no ha iniciado (ProgramLogin)");
        }

        List<string> Rows(string ProviderName)
        {
            List<string> rows;
            if (!Tables.TryGetValue(ProviderName, out rows))
                Tables[ProviderName] = rows = new List<string>();
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Received("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (Tables)
                Rows(ProviderName).Add(Delta is byte[] ? Encoding.UTF8.GetString((byte[])Delta) : Convert.ToString(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Received("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            lock (Tables)
            {
                List<string> rows = Rows(ProviderName);
                if (rows.Count == 0)
                    throw new FaultException("El proveedor " + ProviderName + " no tiene registros");
                List<string> records = Count == -1 ? rows : rows.Take(Count).ToList();
                RecsOut = records.Count;
                return string.Join("\n", records);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Received("AS_DataRequest", ProviderName, Data);
            return string.Join("\n", Data);
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            lock (Tables)
                return string.Join("\n", Tables.Where(t => t.Value.Count > 0).Select(t => t.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Received("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Received("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Received("AS_Execute", ProviderName, CommandText, Params);
            lock (Tables)
                Rows(ProviderName).Add(CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("ProgramLogin", pDataIN);
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Debe indicar el usuario";
                return 1;
            }
            loggedIn = true;
            Interlocked.Increment(ref Logins);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
            exits.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStCodUsua + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
