using System;
using System.ServiceModel;
using KNmGcxcsBD;
using Xunit;

namespace KNmGcxcsBD.Tests
{
    public class KNmGcxcsTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly KNmGcxcs server = new KNmGcxcs();

        public KNmGcxcsTests()
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.KNmGcxcsWCF.Open(port);
        }

        public void Dispose()
        {
            host.Abort();
        }

        int Login(string password, out object dataOut, out string error)
        {
            server.Set_Appserver("localhost", port.ToString());
            return server.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
        }

        [Fact]
        public void AppliedUpdatesComeBackFromGetRecords()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("secret", out dataOut, out error));

            int errorCount, recsOut;
            object ownerData = null, param = DBNull.Value;
            server.AS_ApplyUpdates("Applied", "row1", 0, out errorCount, ref ownerData);
            server.AS_ApplyUpdates("Applied", "row2", 0, out errorCount, ref ownerData);

            Assert.Equal("row1\nrow2", server.AS_GetRecords("Applied", -1, out recsOut, 0, null, ref param, ref ownerData));
            Assert.Equal(2, recsOut);
        }
    }
}
