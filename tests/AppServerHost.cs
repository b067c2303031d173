// Mono's WCF reads the client configuration without a lock, so test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace KNmSuppgBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using AppServer;
    using Xunit;

    /// <summary>
    /// Hosts the application server stand-in on a free loopback port for one test class.
    /// </summary>
    public class AppServerHost : IDisposable
    {
        public const double IdleSeconds = 2;
        private readonly ServiceHost host;

        public AppServerHost()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.Address = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/KNmSuppg";
            listener.Stop();
            AppServerService.IdleSeconds = IdleSeconds;
            this.host = AppServerService.Open(this.Address);
        }

        public string Address { get; private set; }

        /// <summary>
        /// A KNmSuppg set going as a caller does it: Set_Appserver, then ProgramLogin.
        /// </summary>
        public KNmSuppg Connect(string user)
        {
            KNmSuppg suppg = new KNmSuppg();
            suppg.Set_Appserver("KNmSuppgTcp", this.Address);
            object dataOut;
            string error;
            Assert.Equal(0, suppg.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error));
            return suppg;
        }

        public void Dispose()
        {
            this.host.Abort();
        }
    }
}
