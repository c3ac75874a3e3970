using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmGcxcsBD.Tests
{
    /// <summary>
    /// Each test runs the stand-in AppServer's service in-process on a free loopback port and joins
    /// real KNmGcxcs instances to it with Set_Appserver("localhost", port).
    /// </summary>
    public class KNmGcxcsTests : IDisposable
    {
        /// <summary>
        /// Expected tail of the COMException message when a call meets a lost session; the tests
        /// put the exception type name before it, with no space for some calls and two spaces for
        /// others.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        readonly int port;
        ServiceHost host;

        public KNmGcxcsTests()
        {
            // Binding to port 0 makes the OS choose a free port; the listener is stopped so the
            // ServiceHost can bind that port itself.
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.KNmGcxcsWCF.Open(port);
        }

        public void Dispose()
        {
            host.Close();
        }

        KNmGcxcs Connected()
        {
            KNmGcxcs server = new KNmGcxcs();
            server.Set_Appserver("localhost", port.ToString());
            return server;
        }

        KNmGcxcs LoggedIn()
        {
            KNmGcxcs server = Connected();
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            return server;
        }

        /// <summary>
        /// Ends every session of the service, as a server restart does, and listens again on the
        /// same port. Under Mono, ServiceHost.Abort can crash the process from its accept
        /// callback, so hosts are closed.
        /// </summary>
        void RestartHost()
        {
            host.Close();
            // The new host serves new per-session instances whose user is null, so every earlier
            // session has to log in again before its calls are accepted.
            host = AppServer.KNmGcxcsWCF.Open(port);
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            KNmGcxcs server = Connected();
            object dataOut;
            string error;

            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal(new object[] { "Logged in as ana" }, (object[])dataOut);

            // An empty password gives result 1, and the server's reason reaches the caller
            // unchanged in error.
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("User and password are required", error);
        }

        [Fact]
        public void AppliedUpdatesComeBackFromGetRecords()
        {
            KNmGcxcs server = LoggedIn();
            int errorCount, recsOut;
            object ownerData = null, param = new object[] { "filter" };

            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Applied", "row1", 0, out errorCount, ref ownerData));
            server.AS_ApplyUpdates("Applied", "row2", 0, out errorCount, ref ownerData);

            // Deltas come back in the order they were applied, joined by newlines, and the test
            // expects param to come back as "" even though an array was sent.
            Assert.Equal("row1\nrow2", server.AS_GetRecords("Applied", -1, out recsOut, 0, null, ref param, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("", param);
            // Contains rather than Equal, because the static store also holds providers written by
            // other tests.
            Assert.Contains("Applied", ((string)server.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void MidasRequestsReachTheServer()
        {
            KNmGcxcs server = LoggedIn();
            object ownerData = "owner", param = null;

            Assert.Equal("P:owner", server.AS_GetParams("P", ref ownerData));
            Assert.Equal("P:2:row", server.AS_RowRequest("P", "row", 2, ref ownerData));
            Assert.Equal("P:a,1", server.AS_DataRequest("P", new object[] { "a", 1 }));
            // DBNull.Value reaches the server as an array holding one "", which joins to nothing;
            // the Generic case below shows that one-element array.
            Assert.Equal("P:", server.AS_DataRequest("P", DBNull.Value));
            // A plain string is not an array, so the client throws InvalidCastException itself
            // instead of a COMException.
            Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("P", "a"));
            // param goes in as null, and the text the server assigns to Params comes back through
            // the ref argument.
            server.AS_Execute("P", "DELETE", ref param, ref ownerData);
            Assert.Equal("P:DELETE", param);
        }

        [Fact]
        public void BridgeCallsReachTheServer()
        {
            KNmGcxcs server = LoggedIn();
            object dataOut;
            string error;

            Assert.Equal(2, server.Generic(new object[] { "x", "y" }, out dataOut));
            Assert.Equal(new object[] { "y", "x" }, (object[])dataOut);
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            // Client and service share one machine clock, so the server date falls within a minute
            // of the test's.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            server.ActualizarSalidas("PRG01");
            server.BuscarPathProgramaArreglo(new object[] { "nomina.exe" }, "?p=1", "ADM", "ana", out dataOut);
            Assert.Equal(new object[] { "ADM/ana/nomina.exe?p=1" }, (object[])dataOut);
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
            server.AsignaEmpresa(new object[] { "E1" });
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana ran: SELECT 1" }, (object[])dataOut);
        }

        [Fact]
        public void ServerFaultsAndMissingChannelBecomeComExceptions()
        {
            KNmGcxcs server = Connected();
            int errorCount;
            object ownerData = null;

            // The server's FaultException comes back as a COMException that carries the fault text
            // as its message.
            Assert.Equal("Login required: call ProgramLogin first", Assert.Throws<COMException>(() => server.AS_ApplyUpdates("P", "row", 0, out errorCount, ref ownerData)).Message);
            Assert.Equal("Login required: call ProgramLogin first", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
            // A client whose Set_Appserver was never called has no channel, and its calls also
            // fail with COMException.
            Assert.Throws<COMException>(() => new KNmGcxcs().AS_GetProviderNames());
        }

        [Fact]
        public void RetryingCallsLogInAgainAfterTheServerRestarts()
        {
            KNmGcxcs server = LoggedIn();
            int errorCount, recsOut;
            object ownerData = null, param = DBNull.Value, dataOut;
            string error;
            server.AS_ApplyUpdates("Restarted", "row1", 0, out errorCount, ref ownerData);

            RestartHost();
            // This read is retried after the client rebuilds its channel and logs in again, and
            // row1 is still there because the service's store is static.
            Assert.Equal("row1", server.AS_GetRecords("Restarted", -1, out recsOut, 0, "", ref param, ref ownerData));
            Assert.Equal("", param);

            // Updates and SQL that may already have reached the server are not sent again, but the
            // channel is rebuilt and logged in for the next call.
            RestartHost();
            // A lost update is reported with the inactivity message rather than being sent again.
            Assert.Equal("System.TimeoutException" + Inactivity, Assert.Throws<COMException>(() => server.AS_ApplyUpdates("Restarted", "row2", 0, out errorCount, ref ownerData)).Message);
            RestartHost();
            Assert.Equal("System.TimeoutException  " + Inactivity, Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
            // The failed call above has already rebuilt the channel and logged in, so the same SQL
            // now succeeds.
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana ran: SELECT 1" }, (object[])dataOut);
        }

        [Fact]
        public void CallsThatDoNotRetryReportTheLoss()
        {
            // Four separate clients, so each call below is the first one to find its own session
            // gone.
            KNmGcxcs generic = LoggedIn(), execute = LoggedIn(), fecha = LoggedIn(), login = LoggedIn();
            object dataOut, ownerData = null, param = null;
            string error;

            // The host is not reopened, so no client can reconnect.
            host.Close();
            Assert.Equal("System.TimeoutException" + Inactivity, Assert.Throws<COMException>(() => generic.Generic(new object[] { "x" }, out dataOut)).Message);
            Assert.Equal("System.TimeoutException" + Inactivity, Assert.Throws<COMException>(() => execute.AS_Execute("P", "DELETE", ref param, ref ownerData)).Message);
            Assert.Equal("System.TimeoutException  " + Inactivity, Assert.Throws<COMException>(() => fecha.BuscarFechaServidor()).Message);

            // Login reports the loss through its result instead of throwing: it returns 1, puts
            // the int 0 in dataOut and puts a reason in error.
            Assert.Equal(1, login.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DisposeClosesOrAbortsTheChannel()
        {
            KNmGcxcs server = LoggedIn();
            server.Dispose();
            // After Dispose a call still goes through the COM error path, and its message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);

            // Mono's client channels never enter the Faulted state by themselves, so the test
            // faults it.
            server = LoggedIn();
            const System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Reads the client's private channel field by reflection, since nothing public exposes
            // it.
            ICommunicationObject channel = (ICommunicationObject)typeof(KNmGcxcs).GetField("com", hidden).GetValue(server);
            // Under Mono the channel is a transparent proxy; its real proxy keeps the underlying
            // channel in a field named channel.
            object proxy = System.Runtime.Remoting.RemotingServices.GetRealProxy(channel);
            object inner = proxy.GetType().GetField("channel", hidden).GetValue(proxy);
            // Invokes the non-public CommunicationObject.Fault to move that underlying channel
            // into the Faulted state.
            typeof(System.ServiceModel.Channels.CommunicationObject).GetMethod("Fault", hidden).Invoke(inner, null);
            Assert.Equal(CommunicationState.Faulted, channel.State);
            // A faulted channel cannot complete a normal Close, yet Dispose must still leave it
            // Closed, which an abort does.
            server.Dispose();
            Assert.Equal(CommunicationState.Closed, channel.State);
        }
    }
}
