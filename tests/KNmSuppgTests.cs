/*
 * Drives each KNmSuppg call once through a client logged in as "ana" against the host's
 * AppServerService, and checks how arguments are sent and results come back. AppServerService
 * answers from what it received: rows appended to a per-provider list, counts, or joined strings.
 * Each expected value can therefore be traced from the inputs. Tests that need rows first fill a
 * provider through AS_ApplyUpdates.
 */
namespace KNmSuppgBD.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using Xunit;

    /// <summary>
    /// One test a call, each through a KNmSuppg logged in to the stand-in and disposed after it.
    /// </summary>
    public class KNmSuppgTests : IClassFixture<AppServerHost>, IDisposable
    {
        private readonly KNmSuppg suppg;

        public KNmSuppgTests(AppServerHost server)
        {
            this.suppg = server.Connect("ana");
        }

        public void Dispose()
        {
            this.suppg.Dispose();
        }

        /// <summary>
        /// AppServerService keeps its provider lists in a static dictionary shared by every session
        /// of the host, so each test fills a provider name of its own.
        /// </summary>
        private void Fill(string provider, params string[] rows)
        {
            foreach (string row in rows)
            {
                int errorCount;
                object ownerData = null;
                this.suppg.AS_ApplyUpdates(provider, row, 0, out errorCount, ref ownerData);
            }
        }

        [Fact]
        public void ProgramLoginAnswersForTheUserAndRefusesABlankOne()
        {
            object dataOut;
            string error;
            // A blank user gets result 1, and the server's error text is passed through.
            Assert.Equal(1, this.suppg.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Login needs a user", error);
            // Logging in again on the same client as "eva" gives back the user as a one-element
            // array.
            Assert.Equal(0, this.suppg.ProgramLogin(new object[] { "eva", "secret" }, out dataOut, out error));
            Assert.Equal(new object[] { "eva" }, dataOut);
        }

        [Fact]
        public void ApplyUpdatesAppendsTheDeltaAndGivesDBNullForNull()
        {
            int errorCount;
            object ownerData = null;
            // The server returns null here, and the client turns it into DBNull.Value.
            Assert.Equal(DBNull.Value, this.suppg.AS_ApplyUpdates("apply", "row1", 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            // AS_GetParams answers with the provider's row count, so 1 shows that the delta was
            // stored.
            Assert.Equal(1, this.suppg.AS_GetParams("apply", ref ownerData));
        }

        [Fact]
        public void GetRecordsSendsOneValueAsAnArrayAndClearsParams()
        {
            this.Fill("records", "a", "b");
            int recsOut;
            object parameters = "bogota";
            object ownerData = null;
            // A Count of 1 keeps only "a" of "a","b". The single "bogota" is sent as a one-element
            // array and joins to itself. The ref params come back as "".
            Assert.Equal("a|SELECT|bogota", this.suppg.AS_GetRecords("records", 1, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void DataRequestSendsTheData()
        {
            this.Fill("data", "a");
            // The result is the count 1 of the "data" rows, followed by the data joined with ';'.
            Assert.Equal("1|x;y", this.suppg.AS_DataRequest("data", new object[] { "x", "y" }));
        }

        [Fact]
        public void ExecuteGivesBackTheParams()
        {
            this.Fill("execute", "a", "b");
            object parameters = "p";
            object ownerData = null;
            this.suppg.AS_Execute("execute", "DELETE", ref parameters, ref ownerData);
            // The server writes "DELETE|p|2" (command, old params, row count) into the ref params,
            // and the client copies it back.
            Assert.Equal("DELETE|p|2", parameters);
        }

        [Fact]
        public void GetParamsCountsTheProvider()
        {
            this.Fill("params", "a", "b", "c");
            object ownerData = null;
            Assert.Equal(3, this.suppg.AS_GetParams("params", ref ownerData));
        }

        [Fact]
        public void GetProviderNamesNamesAFilledProvider()
        {
            this.Fill("names", "a");
            // Provider names from other tests may be present too, so the test checks only that
            // "names" is included.
            Assert.Contains("names", ((string)this.suppg.AS_GetProviderNames()).Split(';'));
        }

        [Fact]
        public void RowRequestFindsTheRow()
        {
            this.Fill("rows", "a", "b");
            object ownerData = null;
            // "b" is at index 1 in "a","b", and the RequestType 7 is echoed after the bar.
            Assert.Equal("1|7", this.suppg.AS_RowRequest("rows", "b", 7, ref ownerData));
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServerClock()
        {
            // Client and server share the machine's clock, so a one-minute window is enough.
            Assert.InRange(this.suppg.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasSendsTheCodeAndPassesOnTheServerFault()
        {
            this.suppg.ActualizarSalidas("PRG1");
            // " " is whitespace only, so the server raises a fault, and its text becomes the
            // COMException message.
            Assert.Equal("The program code is blank", Assert.Throws<COMException>(() => this.suppg.ActualizarSalidas(" ")).Message);
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesAPathEachProgram()
        {
            object dataOut;
            this.suppg.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "A", "ana", out dataOut);
            // Each path is built as "/" + user type + "/" + user code + "/" + program + " " +
            // params.
            Assert.Equal(new object[] { "/A/ana/P1 -x", "/A/ana/P2 -x" }, dataOut);
        }

        [Fact]
        public void GenerarRMTSendsTheData()
        {
            Assert.Equal(3, this.suppg.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresaKeepsTheCompanyForGeneric()
        {
            this.suppg.AsignaEmpresa(new object[] { "ACME" });
            object dataOut;
            // The company is held by this session's server instance. Generic returns the input
            // length 2 and prepends the login user and the company.
            Assert.Equal(2, this.suppg.Generic(new object[] { "x", 5 }, out dataOut));
            Assert.Equal(new object[] { "ana", "ACME", "x", 5 }, dataOut);
        }

        [Fact]
        public void EjecutarSQLSendsTheStatementAndItsValues()
        {
            object dataOut;
            string error;
            // A successful statement is echoed back whole as the output array.
            Assert.Equal(0, this.suppg.EjecutarSQL(new object[] { "UPDATE t SET a = ?", 1 }, out dataOut, out error));
            Assert.Equal(new object[] { "UPDATE t SET a = ?", 1 }, dataOut);
            Assert.Equal(1, this.suppg.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("The SQL statement is blank", error);
        }

        [Fact]
        public void GenericSendsDBNullAsAnEmptyString()
        {
            object dataOut;
            Assert.Equal(1, this.suppg.Generic(DBNull.Value, out dataOut));
            // No company was assigned in this session, so the second item is null. DBNull arrives
            // as a single "".
            Assert.Equal(new object[] { "ana", null, "" }, dataOut);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            this.suppg.Dispose();
            // xUnit calls Dispose again after this test, so the test also relies on a second
            // Dispose not throwing.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => this.suppg.BuscarFechaServidor()).Message);
        }
    }
}
