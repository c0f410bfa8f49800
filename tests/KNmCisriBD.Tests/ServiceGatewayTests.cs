using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Gateway;
using Xunit;

namespace KNmCisriBD.Tests
{
    /// <summary>
    /// Each test opens the application server stand-in on a free loopback port, connects a new
    /// gateway as the COM runtime would create it, and logs in as the example does.
    /// </summary>
    public class ServiceGatewayTests : IDisposable
    {
        /// <summary>
        /// Text the gateway is expected to put in the COMException when a session has dropped and
        /// the call is not repeated; only containment is checked.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado";

        /// <summary>
        /// Kept so a test can reopen the host on the same port after aborting it.
        /// </summary>
        private readonly int port;
        /// <summary>
        /// Not readonly because the dropped-session test replaces it.
        /// </summary>
        private ServiceHost host;
        private readonly ServiceGateway gateway = new ServiceGateway();
        /// <summary>
        /// The real console, saved so Dispose can restore it.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        private readonly ServerOutput serverOutput = new ServerOutput();

        /// <summary>
        /// The stand-in's printed lines; Dropping, when set, runs once at the next AS_ApplyUpdates line.
        /// </summary>
        private sealed class ServerOutput : StringWriter
        {
            /// <summary>
            /// Read into a local and cleared before it runs, so it fires once even if it causes
            /// further output.
            /// </summary>
            public Action Dropping;

            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                Action dropping = Dropping;
                if (dropping != null && value.StartsWith("AS_ApplyUpdates"))
                {
                    Dropping = null;
                    dropping();
                }
            }
        }

        public ServiceGatewayTests()
        {
            // Port 0 makes the OS choose a free port, and the listener is stopped to release it
            // before the ServiceHost binds to it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Console.SetOut(serverOutput);
            host = ApplicationServer.Open(port);
            gateway.Set_Appserver("localhost", port.ToString());
        }

        /// <summary>
        /// Gateway first, then Abort on the host so open sessions are torn down without waiting,
        /// then the console is restored for the next test.
        /// </summary>
        public void Dispose()
        {
            gateway.Dispose();
            host.Abort();
            Console.SetOut(console);
        }

        private int Login(string user, out object dataOut, out string error)
        {
            return gateway.ProgramLogin(new object[] { user, "secreto" }, out dataOut, out error);
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
        }

        [Fact]
        public void ProgramLogin_AnswersTheUserOrRefusesWithOneAndTheError()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);

            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("The user is missing", error);
        }

        [Fact]
        public void AS_ApplyUpdates_KeepsThePacketThatAS_GetRecordsReadsBack()
        {
            Login();
            int errorCount, recsOut;
            object ownerData = null;
            byte[] packet = { 1, 2, 3 };
            Assert.Equal(DBNull.Value, gateway.AS_ApplyUpdates("Records", packet, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            object parameters = DBNull.Value;
            object records = gateway.AS_GetRecords("Records", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(packet, (byte[])records);
            Assert.Equal(1, recsOut);
            // The test expects the params to come back as an empty string rather than DBNull.
            Assert.Equal("", parameters);

            // The session drops while the server applies the delta: the reply times out and
            // the delta must not be applied a second time.
            serverOutput.Dropping = () => OperationContext.Current.Channel.Abort();
            COMException ex = Assert.Throws<COMException>(() => gateway.AS_ApplyUpdates("Records", packet, -1, out errorCount, ref ownerData));
            Assert.Contains(Inactivity, ex.Message);
            // Two lines are expected: the first successful apply and the dropped one. A third
            // would mean the gateway resent the delta.
            Assert.Equal(2, serverOutput.ToString().Split('\n').Count(line => line.StartsWith("AS_ApplyUpdates")));
        }

        [Fact]
        public void AS_GetProviderNamesAndAS_GetParams_AnswerTheProviders()
        {
            Login();
            int errorCount;
            object ownerData = null;
            gateway.AS_ApplyUpdates("Names", new byte[] { 7 }, -1, out errorCount, ref ownerData);
            Assert.Contains("Names", ((string)gateway.AS_GetProviderNames()).Split(','));
            Assert.Equal("Names", gateway.AS_GetParams("Names", ref ownerData));
        }

        [Fact]
        public void RowAndDataRequestsAndAS_Execute_ReachTheServer()
        {
            Login();
            object ownerData = null;
            Assert.Equal("row", gateway.AS_RowRequest("Rows", "row", 1, ref ownerData));
            Assert.Equal("a,b", gateway.AS_DataRequest("Rows", new object[] { "a", "b" }));
            // The test expects DBNull as Data to reach the server as an empty list.
            Assert.Equal("", gateway.AS_DataRequest("Rows", DBNull.Value));

            object parameters = "";
            gateway.AS_Execute("Rows", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("DELETE", ownerData);
        }

        [Fact]
        public void Generic_HandsTheDataOnAndBack()
        {
            Login();
            object dataOut;
            Assert.Equal(2, gateway.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_AnswersTheServerDate()
        {
            Login();
            // The window of one minute either way absorbs the time taken by the round trip.
            Assert.InRange(gateway.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramBookkeeping_ReachesTheServer()
        {
            Login();
            object dataOut;
            gateway.BuscarPathProgramaArreglo(new object[] { "P1" }, "x", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "P1" }, (object[])dataOut);
            Assert.Equal(2, gateway.GenerarRMT(new object[] { "P1", "P2" }));
            gateway.ActualizarSalidas("P1");
            gateway.AsignaEmpresa(new object[] { "E1" });
            Assert.Contains("ActualizarSalidas P1", serverOutput.ToString());
            Assert.Contains("AsignaEmpresa {E1}", serverOutput.ToString());
        }

        [Fact]
        public void SqlAndProcesses_AnswerTheirData()
        {
            Login();
            object dataOut;
            string error;
            // Each of these calls hands its input back, with the array length as the result.
            Assert.Equal(1, gateway.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal("", error);
            Assert.Equal(2, gateway.Procesar(new object[] { "p", 1 }, out dataOut, out error));
            Assert.Equal(new object[] { "p", 1 }, (object[])dataOut);
            Assert.Equal(3, gateway.Progreso(new object[] { 1, 2, 3 }, out dataOut, out error));
            Assert.Equal(new object[] { 1, 2, 3 }, (object[])dataOut);
            Assert.Equal(1, gateway.ConsultaWeb(new object[] { "q" }, out dataOut, out error));
            Assert.Equal(new object[] { "q" }, (object[])dataOut);
        }

        [Fact]
        public void DroppedSession_EjecutarSQLReconnectsAndGenericReportsInactivity()
        {
            Login();
            object dataOut;
            string error;
            // The new host gives a session with no user, so the 1 answered below can only come if
            // the gateway reconnected and logged in again before running EjecutarSQL.
            host.Abort();
            host = ApplicationServer.Open(port);
            Assert.Equal(1, gateway.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);

            host.Abort();
            host = ApplicationServer.Open(port);
            // After the same kind of drop, Generic is expected to report inactivity instead of
            // reconnecting.
            COMException ex = Assert.Throws<COMException>(() => gateway.Generic(new object[] { "a" }, out dataOut));
            Assert.Contains(Inactivity, ex.Message);
        }

        [Fact]
        public void ServiceFaultAndMissingChannel_ReachTheCallerAsCOMException()
        {
            COMException fault = Assert.Throws<COMException>(() => gateway.AS_GetProviderNames());
            Assert.Equal("No session: log in with ProgramLogin first", fault.Message);

            object dataOut;
            // A gateway that never received Set_Appserver has no channel, and its calls are
            // expected to fail as COMException too.
            Assert.Throws<COMException>(() => new ServiceGateway().Generic(new object[] { "a" }, out dataOut));
        }

        [Fact]
        public void Dispose_ReleasesTheConnection()
        {
            Login();
            // Once disposed, the gateway must refuse calls with COMException instead of using the
            // released connection.
            gateway.Dispose();
            object dataOut;
            Assert.Throws<COMException>(() => gateway.Generic(new object[] { "a" }, out dataOut));
        }
    }
}
