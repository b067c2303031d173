/*
 * Checks how KNmSuppg reports failures and odd inputs against an AppServerService hosted on
 * loopback. Most failures surface as a COMException whose message carries either the .NET
 * exception type or the server's fault text, while some non-array inputs throw a bare
 * InvalidCastException. Each test gets its own client logged in as "ana" from the shared host and
 * disposes it afterwards. The last test waits past the host's idle limit to see which calls
 * recover from a dropped session and which report the inactivity text.
 */
namespace KNmSuppgBD.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Xunit;

    /// <summary>
    /// The rules and error paths that the calls rest on.
    /// </summary>
    public class ErrorPathTests : IClassFixture<AppServerHost>, IDisposable
    {
        /// <summary>
        /// Expected at the end of the message when a dropped session is not retried.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly AppServerHost server;
        private readonly KNmSuppg suppg;

        public ErrorPathTests(AppServerHost server)
        {
            this.server = server;
            this.suppg = server.Connect("ana");
        }

        public void Dispose()
        {
            this.suppg.Dispose();
        }

        [Fact]
        public void ACallBeforeSetAppserverNamesNullReferenceException()
        {
            // The fresh KNmSuppg was never given Set_Appserver.
            Assert.StartsWith("System.NullReferenceException", Assert.Throws<COMException>(() => new KNmSuppg().BuscarFechaServidor()).Message);
        }

        [Fact]
        public void AServerFaultPassesOnItsOwnText()
        {
            object ownerData = null;
            Assert.Equal("Provider empty holds nothing", Assert.Throws<COMException>(() => this.suppg.AS_GetParams("empty", ref ownerData)).Message);
        }

        [Fact]
        public void ANonArrayInputFailsTheCast()
        {
            object dataOut;
            // AsignaEmpresa wraps the failed cast in a COMException, while Generic and
            // AS_DataRequest let it through unwrapped.
            Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => this.suppg.AsignaEmpresa("ACME")).Message);
            Assert.Throws<InvalidCastException>(() => this.suppg.Generic("x", out dataOut));
            Assert.Throws<InvalidCastException>(() => this.suppg.AS_DataRequest("data", "x"));
        }

        [Fact]
        public void DBNullAndArrayParamsAreSentAsArrays()
        {
            int errorCount;
            int recsOut;
            object ownerData = null;
            this.suppg.AS_ApplyUpdates("wrap", "a", 0, out errorCount, ref ownerData);
            // DBNull goes out as an empty array: "wrap" holds one row, and joining no data gives
            // "", so the result is "1|".
            Assert.Equal("1|", this.suppg.AS_DataRequest("wrap", DBNull.Value));
            object parameters = DBNull.Value;
            // A null CommandText and DBNull params join to "a||", and the ref params come back
            // cleared to "".
            Assert.Equal("a||", this.suppg.AS_GetRecords("wrap", 0, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal("", parameters);
            parameters = new object[] { 1, "b" };
            Assert.Equal("a|SELECT|1;b", this.suppg.AS_GetRecords("wrap", 0, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
        }

        [Fact]
        public void ADroppedSessionReconnectsWhereTheCodeRetries()
        {
            int errorCount;
            object ownerData = null;
            this.suppg.AS_ApplyUpdates("dropped", "a", 0, out errorCount, ref ownerData);
            KNmSuppg sql = this.server.Connect("luis");
            KNmSuppg date = this.server.Connect("eva");
            KNmSuppg login = this.server.Connect("eva");
            // Sleeping 2.5 seconds puts every session past the 2-second idle limit, so its next
            // call reaches a server that aborts the channel.
            Thread.Sleep(TimeSpan.FromSeconds(AppServerHost.IdleSeconds + 0.5));

            int recsOut;
            object parameters = "x";
            // These two calls are expected to reconnect and succeed.
            Assert.Equal("a|SELECT|x", this.suppg.AS_GetRecords("dropped", 0, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
            object dataOut;
            string error;
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            this.suppg.Generic(DBNull.Value, out dataOut);
            // Generic puts the session's login user first, so these two asserts show that each
            // reconnect logged in again as its own user.
            Assert.Equal("ana", ((object[])dataOut)[0]);
            sql.Generic(DBNull.Value, out dataOut);
            Assert.Equal("luis", ((object[])dataOut)[0]);
            sql.Dispose();

            // BuscarFechaServidor does not reconnect; it reports the inactivity text.
            Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => date.BuscarFechaServidor()).Message);
            date.Dispose();
            // A login on a dropped session gives result 1 with an error text rather than throwing.
            Assert.Equal(1, login.ProgramLogin(new object[] { "eva" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }
    }
}
