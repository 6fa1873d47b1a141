/*
 * Runs KNmEparc clients against AppServerService hosted in the test process and checks both what
 * each member returns and what the service printed. ServerFixture takes a free localhost port,
 * sends all Console output into a Printout and opens the host; xUnit shares one fixture across
 * every test of KNmEparcTests, so the provider rows, the printed text and AppServerService.Logins
 * keep growing from test to test. Tests therefore use their own provider names, search the
 * printout for distinct text, and compare the login count before and after. Printout.DropAfter
 * lets a test lose one answer while the service still runs the operation, and Close followed by
 * Open breaks every open session at once.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Text.RegularExpressions;
using AppServer;
using KNmEparcBD;
using KNmEparcBD.ServiceReference;
using Xunit;

namespace KNmEparcBD.Tests
{
    /// <summary>
    /// Keeps what the service prints. When a printed line holds DropAfter, the session's connection
    /// is dropped once: the operation still runs on the server, but its answer never arrives.
    /// </summary>
    public class Printout : StringWriter
    {
        /// <summary>
        /// A test sets this just before the call it wants to break; it goes back to null on the
        /// first match, so only one connection is dropped.
        /// </summary>
        public string DropAfter;

        public override void WriteLine(string value)
        {
            base.WriteLine(value);
            // The match is a substring test on the whole printed line, so "3;Eva" matches the line
            // the service prints for AS_ApplyUpdates on cdsAplicar with that delta.
            if (DropAfter != null && value.Contains(DropAfter))
            {
                DropAfter = null;
                // This runs on the service's thread inside the operation, so
                // OperationContext.Current belongs to the session whose line matched; the summary
                // above says the operation still finishes on the server while its reply is lost.
                OperationContext.Current.Channel.Abort();
            }
        }
    }

    /// <summary>
    /// Hosts the stand-in's service on a free port of localhost, and keeps what it prints.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly string Port;
        public readonly Printout Printed = new Printout();
        ServiceHost host;

        public ServerFixture()
        {
            // Port 0 makes the system choose a free port; the listener is stopped at once so the
            // service can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            // SetOut replaces the output for the whole process, so every line the service writes
            // through Console.WriteLine lands in Printed and is never cleared.
            Console.SetOut(Printed);
            Open();
        }

        public void Open()
        {
            // Each Open builds a new ServiceHost, since a WCF host that has been closed cannot be
            // opened again.
            host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + Port + "/");
            // The tests leave their sessions open, more than Mono's default limits of concurrent
            // sessions and calls (a session waiting for its next call counts as a call).
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 1000, MaxConcurrentCalls = 1000 });
            host.Open();
        }

        /// <summary>
        /// Drops the connections of every session. Mono's Abort drops them later on another thread,
        /// so a call right after it could still reach the old session; Close waits for them.
        /// </summary>
        public void Close()
        {
            host.Close();
        }

        public void Dispose()
        {
            // Abort ends the host at once without waiting for the sessions that tests left open.
            host.Abort();
        }
    }

    public class KNmEparcTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// The text the tests expect inside the COMException when a call's answer never arrives.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado";
        readonly ServerFixture server;
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so these out targets never
        /// carry values from one test into another.
        /// </summary>
        object dataOut;
        string error;

        public KNmEparcTests(ServerFixture server)
        {
            this.server = server;
        }

        KNmEparc Connected()
        {
            KNmEparc kn = new KNmEparc();
            kn.Set_Appserver("localhost", server.Port);
            return kn;
        }

        KNmEparc LoggedIn()
        {
            KNmEparc kn = Connected();
            // Login must succeed here, because the service rejects every other operation except
            // BuscarFechaServidor until ProgramLogin succeeds on that session.
            Assert.Equal(0, kn.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error));
            return kn;
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServersAnswer()
        {
            KNmEparc kn = Connected();
            // An empty user gives 1 and the service's message; the login on the next line reuses
            // the same object, so a failed login does not block a later one.
            Assert.Equal(1, kn.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("Debe indicar el usuario", error);

            Assert.Equal(0, kn.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "clave" }, (object[])dataOut);
        }

        [Fact]
        public void Generic_SendsTheItems_AndDBNullAsAnEmptyString()
        {
            KNmEparc kn = LoggedIn();
            Assert.Equal(2, kn.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, (object[])dataOut);

            // DBNull.Value reaches the service as a one-item array holding an empty string, so the
            // count is 1.
            Assert.Equal(1, kn.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersClock()
        {
            // The client and the service share one machine, so the two clocks agree; the
            // one-minute margin on each side only covers the time the call takes.
            Assert.InRange(LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_AndAsignaEmpresa_ReachTheServer()
        {
            KNmEparc kn = LoggedIn();
            kn.ActualizarSalidas("PRG042");
            kn.AsignaEmpresa(new object[] { "EMP07" });
            Assert.Contains("ActualizarSalidas PRG042", server.Printed.ToString());
            Assert.Contains("AsignaEmpresa EMP07", server.Printed.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsOnePathForEachProgram()
        {
            LoggedIn().BuscarPathProgramaArreglo(new object[] { "NOMINA", "PERSONAL" }, "", "A", "U01", out dataOut);
            Assert.Equal(new object[] { "U01/NOMINA", "U01/PERSONAL" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_CountsTheItems_AndRejectsWhatIsNotAnArray()
        {
            KNmEparc kn = LoggedIn();
            Assert.Equal(3, kn.GenerarRMT(new object[] { 1, 2, 3 }));

            string printed = server.Printed.ToString();
            // "x" is not an array, and the test expects the InvalidCastException to be named in
            // the COMException's message.
            COMException e = Assert.Throws<COMException>(() => kn.GenerarRMT("x"));
            Assert.Contains("System.InvalidCastException", e.Message);
            // An unchanged printout shows that the failing call never reached the service.
            Assert.Equal(printed, server.Printed.ToString());
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersResult_AndRunsItOnce()
        {
            KNmEparc kn = LoggedIn();
            Assert.Equal(2, kn.EjecutarSQL(new object[] { "SELECT 1", 5 }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", 5 }, (object[])dataOut);
            Assert.Equal("", error);

            server.Printed.DropAfter = "UPDATE Y";
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => kn.EjecutarSQL(new object[] { "UPDATE Y" }, out dataOut, out error)).Message);
            // Exactly one matching line shows that the client did not send the statement a second
            // time after its answer was lost.
            Assert.Single(Regex.Matches(server.Printed.ToString(), "EjecutarSQL UPDATE Y"));
        }

        [Fact]
        public void AS_ApplyUpdates_ThenAS_GetRecords_ReadsBackTheRows()
        {
            KNmEparc kn = LoggedIn();
            int errors;
            object owner = null;
            // The service returns null, which the test expects to come back as DBNull.Value; the
            // byte[] delta is decoded as UTF-8, while the string delta on the next line is stored
            // as it is.
            Assert.Equal(DBNull.Value, kn.AS_ApplyUpdates("cdsAplicar", Encoding.UTF8.GetBytes("1;Ana"), -1, out errors, ref owner));
            kn.AS_ApplyUpdates("cdsAplicar", "2;Luis", -1, out errors, ref owner);
            Assert.Equal(0, errors);

            int recsOut;
            object parameters = DBNull.Value;
            // A count of -1 returns every row, joined with "\n" in the order they were added:
            // "1;Ana\n2;Luis", so recsOut is 2.
            Assert.Equal("1;Ana\n2;Luis", kn.AS_GetRecords("cdsAplicar", -1, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(2, recsOut);

            parameters = new object[] { "p1" };
            // A count of 1 takes only the first row, and the test expects Params to come back as
            // an empty string after the call.
            Assert.Equal("1;Ana", kn.AS_GetRecords("cdsAplicar", 1, out recsOut, 0, "", ref parameters, ref owner));
            Assert.Equal("", parameters);
            // The providers of every test share one table, so only membership is checked, not the
            // whole list.
            Assert.Contains("cdsAplicar", ((string)kn.AS_GetProviderNames()).Split('\n'));

            // The connection drops after the server applied the delta: it is not applied again.
            server.Printed.DropAfter = "3;Eva";
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => kn.AS_ApplyUpdates("cdsAplicar", "3;Eva", -1, out errors, ref owner)).Message);
            // "3;Eva" shows up once, so the delta whose answer was lost was applied once and was
            // not sent again.
            Assert.Equal("1;Ana\n2;Luis\n3;Eva", kn.AS_GetRecords("cdsAplicar", -1, out recsOut, 0, null, ref parameters, ref owner));
        }

        [Fact]
        public void AS_DataRequest_GivesBackTheItems()
        {
            KNmEparc kn = LoggedIn();
            Assert.Equal("a\nb", kn.AS_DataRequest("cdsDatos", new object[] { "a", "b" }));
            // DBNull.Value turns into a single empty item, and joining it gives "".
            Assert.Equal("", kn.AS_DataRequest("cdsDatos", DBNull.Value));
        }

        [Fact]
        public void AS_GetParams_AndAS_RowRequest_GiveBackWhatTheyReceive()
        {
            KNmEparc kn = LoggedIn();
            object owner = "propietario";
            Assert.Equal("propietario", kn.AS_GetParams("cdsParams", ref owner));
            Assert.Equal("fila", kn.AS_RowRequest("cdsParams", "fila", 2, ref owner));
        }

        [Fact]
        public void AS_Execute_AddsTheCommandToTheProvidersRows()
        {
            KNmEparc kn = LoggedIn();
            object parameters = "", owner = null;
            kn.AS_Execute("cdsEjecutar", "UPDATE X", ref parameters, ref owner);
            int recsOut;
            // The service stores the CommandText as a row of that provider, so reading the
            // provider back gives "UPDATE X".
            Assert.Equal("UPDATE X", kn.AS_GetRecords("cdsEjecutar", -1, out recsOut, 0, null, ref parameters, ref owner));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KNmEparc kn = LoggedIn();
            kn.Dispose();
            COMException e = Assert.Throws<COMException>(() => kn.BuscarFechaServidor());
            // After Dispose, the test expects the COMException message to name
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", e.Message);
        }

        [Fact]
        public void AfterALostConnection_RetryingMembersLogInAgain_OthersGiveTheInactivityMessage()
        {
            // There is one client for each member under test, so each member's first call meets a
            // session that the restart broke.
            KNmEparc sql = LoggedIn(), records = LoggedIn(), updates = LoggedIn(), date = LoggedIn(), generic = LoggedIn();
            KNmEparc request = LoggedIn(), names = LoggedIn(), parameters = LoggedIn(), row = LoggedIn();
            object owner = null, emptyParams = DBNull.Value;
            int errors, recsOut;
            // Rows are static in the service, so this row is still there for records to read after
            // the host restarts.
            records.AS_ApplyUpdates("cdsReconectar", "fila", -1, out errors, ref owner);
            int logins = AppServerService.Logins;
            // Close waits for the old sessions to end, and Open starts a host whose new sessions
            // are not logged in.
            server.Close();
            server.Open();

            // EjecutarSQL and AS_ApplyUpdates log in again but do not repeat the call.
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error)).Message);
            // The retry succeeds without logging in again, and 1 is the number of items sent.
            Assert.Equal(1, sql.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
            // For AS_GetRecords the test expects a login followed by a repeat of the call, so the
            // stored row comes back with no error.
            Assert.Equal("fila", records.AS_GetRecords("cdsReconectar", -1, out recsOut, 0, null, ref emptyParams, ref owner));
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => updates.AS_ApplyUpdates("cdsReconectar", "otra", -1, out errors, ref owner)).Message);
            // Three new logins, one each for sql, records and updates.
            Assert.Equal(logins + 3, AppServerService.Logins);

            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => date.BuscarFechaServidor()).Message);
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => generic.Generic(new object[] { 1 }, out dataOut)).Message);
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => request.AS_DataRequest("cdsReconectar", new object[] { 1 })).Message);
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => names.AS_GetProviderNames()).Message);
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => parameters.AS_GetParams("cdsReconectar", ref owner)).Message);
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => row.AS_RowRequest("cdsReconectar", "fila", 1, ref owner)).Message);
            // The count is unchanged, so none of these six members logged in again.
            Assert.Equal(logins + 3, AppServerService.Logins);
        }

        [Fact]
        public void ServerFaults_ReachTheCaller_WithoutRetry()
        {
            int logins = AppServerService.Logins;
            // A client that never logged in gets the service's fault text, with no login
            // attempted.
            Assert.Contains("La sesión no ha iniciado", Assert.Throws<COMException>(() => Connected().GenerarRMT(new object[] { 1 })).Message);

            KNmEparc kn = LoggedIn();
            int recsOut;
            object parameters = DBNull.Value, owner = null;
            // The service's fault for a provider with no rows names the provider; the single extra
            // login comes from LoggedIn, so a fault caused no retry.
            Assert.Contains("cdsVacio", Assert.Throws<COMException>(() => kn.AS_GetRecords("cdsVacio", -1, out recsOut, 0, null, ref parameters, ref owner)).Message);
            Assert.Equal(logins + 1, AppServerService.Logins);
        }

        [Fact]
        public void ProgramLogin_WhenTheServerIsGone_ReturnsOneWithTheTransportsMessage()
        {
            KNmEparc kn = LoggedIn();
            // The finally block below reopens the host so that later tests sharing the fixture can
            // still connect.
            server.Close();
            try
            {
                Assert.Equal(1, kn.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error));
                // With no server, the test expects dataOut to be 0 and the error to hold the
                // transport's message.
                Assert.Equal(0, dataOut);
                Assert.NotEmpty(error);
            }
            finally
            {
                server.Open();
            }
        }

        [Fact]
        public void Members_BeforeSet_Appserver_FailWithCOMException()
        {
            // No Set_Appserver call came first, and the test expects a COMException.
            Assert.Throws<COMException>(() => new KNmEparc().EjecutarSQL(new object[] { 1 }, out dataOut, out error));
        }
    }
}
