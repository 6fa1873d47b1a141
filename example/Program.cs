// Does the part of the COM client (a VB6 program): creates KNmEparc, points it at the application
// server, logs in and calls a few members. Arguments: host port user password.
using System;
using System.Text;
using KNmEparcBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            // Defaults fill in each missing argument in turn; passing only "srv" connects to
            // srv:8090 as usuario with password clave.
            string host = args.Length > 0 ? args[0] : "localhost";
            string port = args.Length > 1 ? args[1] : "8090";
            string user = args.Length > 2 ? args[2] : "usuario";
            string password = args.Length > 3 ? args[3] : "clave";

            KNmEparc kn = new KNmEparc();
            // Set_Appserver must come first; the tests expect any member called before it to throw
            // a COMException.
            kn.Set_Appserver(host, port);

            object dataOut;
            string error;
            int login = kn.ProgramLogin(new object[] { user, password }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            // A nonzero result means the login failed, and the error text is printed above before
            // the client is disposed.
            if (login != 0)
            {
                kn.Dispose();
                return;
            }

            Console.WriteLine("BuscarFechaServidor: " + kn.BuscarFechaServidor());
            kn.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("AsignaEmpresa: 01");
            int sql = kn.EjecutarSQL(new object[] { "SELECT 1", 1 }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + string.Join(",", (object[])dataOut));

            int errors;
            // The same owner variable is passed by ref to all three AS_ calls below.
            object owner = null;
            kn.AS_ApplyUpdates("cdsEmpleados", Encoding.UTF8.GetBytes("1;Ana"), -1, out errors, ref owner);
            kn.AS_ApplyUpdates("cdsEmpleados", Encoding.UTF8.GetBytes("2;Luis"), -1, out errors, ref owner);
            // Each AS_ApplyUpdates overwrites errors, so this prints only the count from the
            // second call.
            Console.WriteLine("AS_ApplyUpdates: " + errors + " errores");
            int recsOut;
            object parameters = DBNull.Value;
            // A count of -1 asks for every row, as the tests show; DBNull.Value is passed as
            // Params.
            object records = kn.AS_GetRecords("cdsEmpleados", -1, out recsOut, 0, null, ref parameters, ref owner);
            Console.WriteLine("AS_GetRecords: " + recsOut + " registros");
            Console.WriteLine(records);

            kn.Dispose();
        }
    }
}
