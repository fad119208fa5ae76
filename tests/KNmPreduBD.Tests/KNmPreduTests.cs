using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmPreduBD.Tests
{
    /// <summary>
    /// Each job of KNmPredu, through the stand-in app server
    /// </summary>
    public class KNmPreduTests : IClassFixture<AppServerFixture>
    {
        readonly AppServerFixture server;

        public KNmPreduTests(AppServerFixture server)
        {
            this.server = server;
        }

        KNmPredu Login(string user = "ana")
        {
            var knm = new KNmPredu();
            knm.Set_Appserver("127.0.0.1", server.Port);
            knm.ProgramLogin(new object[] { user, "nomina" }, out _, out _);
            return knm;
        }

        static void Execute(KNmPredu knm, string sql)
        {
            object parameters = null, owner = null;
            knm.AS_Execute("", sql, ref parameters, ref owner);
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyOne()
        {
            using var knm = new KNmPredu();
            knm.Set_Appserver("127.0.0.1", server.Port);

            Assert.Equal(0, knm.ProgramLogin(new object[] { "ana", "nomina" }, out object data, out _));
            Assert.Equal(new object[] { "ana", "nomina" }, ((object[])data)[..2]);
            Assert.Equal(1, knm.ProgramLogin(new object[] { "", "nomina" }, out _, out string error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void AS_GetRecords_ReturnsTheRowsAndClearsParams()
        {
            using var knm = Login();
            Execute(knm, "CREATE TABLE rec(id, nombre); INSERT INTO rec VALUES (1, 'a'), (2, 'b')");
            object parameters = new object[] { "x" }, owner = null;

            var rows = (object[])knm.AS_GetRecords("rec", 0, out int count, 0, null, ref parameters, ref owner);
            Assert.Equal(2, count);
            Assert.Equal(new object[] { 2L, "b" }, rows[1]);
            // The test expects KNmPredu to hand back "" in Params after the call, whatever was
            // sent.
            Assert.Equal("", parameters);

            parameters = DBNull.Value;
            rows = (object[])knm.AS_GetRecords("rec", 1, out count, 0, "", ref parameters, ref owner);
            Assert.Equal(1, count);
            Assert.Single(rows);
        }

        [Fact]
        public void AS_ApplyUpdates_InsertsTheRowsAndReturnsDBNull()
        {
            using var knm = Login();
            Execute(knm, "CREATE TABLE upd(id, nombre)");
            object owner = null;

            // Each inner array becomes one INSERT with as many parameters as it has items; the
            // null goes in as NULL.
            var result = knm.AS_ApplyUpdates("upd", new object[] { new object[] { 1, "a" }, new object[] { 2, null } }, 0, out int errors, ref owner);
            Assert.Equal(DBNull.Value, result);
            Assert.Equal(0, errors);
            knm.EjecutarSQL(new object[] { "SELECT * FROM upd" }, out object rows, out _);
            // The ints sent in come back as long and the NULL as null.
            Assert.Equal(new object[] { new object[] { 1L, "a" }, new object[] { 2L, null } }, rows);
        }

        [Fact]
        public void AS_GetProviderNames_ListsTheTables()
        {
            using var knm = Login();
            Execute(knm, "CREATE TABLE prov(id)");

            Assert.Contains("prov", ((string)knm.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetParams_ReturnsWhatAS_GetRecordsSent()
        {
            using var knm = Login();
            Execute(knm, "CREATE TABLE par(id)");
            object parameters = 5, owner = null;
            knm.AS_GetRecords("par", 0, out _, 0, "", ref parameters, ref owner);

            Assert.Equal(new object[] { 5 }, knm.AS_GetParams("par", ref owner));
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheAskedRow()
        {
            using var knm = Login();
            Execute(knm, "CREATE TABLE fila(id, nombre); INSERT INTO fila VALUES (1, 'a'), (2, 'b')");
            object owner = null;

            // Row 2 is matched against SQLite's rowid, which for this new table is 2 for the
            // second inserted row.
            Assert.Equal(new object[] { 2L, "b" }, knm.AS_RowRequest("fila", 2, 0, ref owner));
        }

        [Fact]
        public void AS_DataRequest_ReturnsTheDataAndRejectsANonArray()
        {
            using var knm = Login();

            Assert.Equal(new object[] { 1, "a" }, knm.AS_DataRequest("", new object[] { 1, "a" }));
            // A string instead of an array is expected to fail with InvalidCastException rather
            // than with a COMException.
            Assert.Throws<InvalidCastException>(() => knm.AS_DataRequest("", "a"));
        }

        [Fact]
        public void AS_Execute_ChangesTheDataAndReportsTheServersError()
        {
            using var knm = Login();
            Execute(knm, "CREATE TABLE exe(id); INSERT INTO exe VALUES (7)");

            knm.EjecutarSQL(new object[] { "SELECT * FROM exe" }, out object rows, out _);
            Assert.Equal(new object[] { new object[] { 7L } }, rows);
            var error = Assert.Throws<COMException>(() => Execute(knm, "DELETE FORM exe"));
            Assert.Contains("syntax error", error.Message);
        }

        [Fact]
        public void Generic_ReturnsTheCountAndTheArray()
        {
            using var knm = Login();

            Assert.Equal(2, knm.Generic(new object[] { 1, "a" }, out object data));
            Assert.Equal(new object[] { 1, "a" }, data);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersDate()
        {
            using var knm = Login();

            // One minute either way, because the date comes from the clock of the server process.
            Assert.InRange(knm.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_ReachTheServer()
        {
            using var knm = Login();
            knm.ActualizarSalidas("SAL01");
            knm.AsignaEmpresa(new object[] { "EMP09" });

            // The server prints from another process and its output is read asynchronously, so the
            // test polls; the array is logged as the params list itself, so "EMP09" prints without
            // brackets.
            Assert.True(server.WaitFor("ActualizarSalidas(SAL01)"));
            Assert.True(server.WaitFor("AsignaEmpresa(EMP09)"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_GivesAPathForEachProgram()
        {
            using var knm = Login();
            knm.BuscarPathProgramaArreglo(new object[] { "NOM", "CON" }, "", "U", "ana", out object data);

            var paths = (object[])data;
            Assert.Equal(2, paths.Length);
            Assert.EndsWith("CON.exe", (string)paths[1]);
        }

        [Fact]
        public void GenerarRMT_GivesConsecutiveNumbers()
        {
            using var knm = Login();
            int first = knm.GenerarRMT(new object[] { "RMT" });

            // The counter is static in the server process and other tests also move it, so only
            // the step of one between two calls is checked.
            Assert.Equal(first + 1, knm.GenerarRMT(new object[] { "RMT" }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheRowsOrTheError()
        {
            using var knm = Login();

            // SQLite's 1 comes back as long and its NULL as null.
            Assert.Equal(0, knm.EjecutarSQL(new object[] { "SELECT 1, NULL" }, out object rows, out _));
            Assert.Equal(new object[] { new object[] { 1L, null } }, rows);
            Assert.Equal(1, knm.EjecutarSQL(new object[] { "SELEC 1" }, out _, out string error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void AfterADroppedChannel_RetryingCallsLogInAgainAndOthersFail()
        {
            // The user "reco" makes this test's login lines easy to tell apart in the server
            // output.
            using var knm = Login("reco");
            // The new process uses the same port but has an empty database, and the old session's
            // channel is gone.
            server.Restart();

            // Generic is expected not to be retried: it fails with a COMException whose message
            // begins with "El tiempo de inactividad".
            var error = Assert.Throws<COMException>(() => knm.Generic(new object[] { 1 }, out _));
            Assert.Contains("El tiempo de inactividad", error.Message);
            object parameters = null, owner = null;
            // AS_GetRecords is expected to log in again and retry; "SELECT 1" needs no table,
            // which matters since the new database is empty.
            knm.AS_GetRecords("", 0, out int count, 0, "SELECT 1", ref parameters, ref owner);
            Assert.Equal(1, count);
            // Two, because the line list still holds the first login from the killed process as
            // well as the new one.
            Assert.True(server.WaitFor("ProgramLogin(reco", 2));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            var knm = Login();
            knm.Dispose();

            // After Dispose, a call is expected to fail with a COMException, and disposing a
            // KNmPredu that never connected is expected not to throw.
            Assert.Throws<COMException>(() => knm.GenerarRMT(new object[] { "RMT" }));
            new KNmPredu().Dispose();
        }
    }
}
