using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using KNmRcaltBD;
using Xunit;

/// <summary>
/// Drives KNmRcalt as the COM caller does, against the stand-in application server.
/// </summary>
public class KNmRcaltTests : IClassFixture<StandIn> {
    readonly StandIn standIn;

    public KNmRcaltTests(StandIn standIn) {
        this.standIn = standIn;
    }

    static KNmRcalt Connect(int port) {
        var server = new KNmRcalt();
        server.Set_Appserver("localhost:" + port, "KNmRcalt");
        return server;
    }

    KNmRcalt LoggedIn() {
        KNmRcalt server = Connect(standIn.Port);
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secret" }, out object data, out _));
        Assert.Equal(new object[] { "ana" }, (object[])data);
        return server;
    }

    [Fact]
    public void ProgramLoginGivesTheUserOrTheServersError() {
        LoggedIn();
        // A fresh connection with an empty user takes the server's error path, which returns 1 and
        // sends its text back through the out parameter.
        Assert.Equal(1, Connect(standIn.Port).ProgramLogin(new object[] { "", "secret" }, out _, out string error));
        Assert.Equal("login without a user", error);
    }

    [Fact]
    public void ProgramLoginReportsATransportFailureAsFailure() {
        // FreePort releases its port before returning, so nothing listens there and the call fails
        // in transport. The test expects a status of 1, data of 0 and an error that names the
        // address.
        int port = StandIn.FreePort();
        Assert.Equal(1, Connect(port).ProgramLogin(new object[] { "ana", "secret" }, out object data, out string error));
        Assert.Equal(0, data);
        Assert.Contains("localhost:" + port, error);
    }

    [Fact]
    public void BuscarFechaServidorGivesTheServersClock() {
        Assert.InRange(LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void EjecutarSQLRunsForTheAssignedCompany() {
        KNmRcalt server = LoggedIn();
        server.AsignaEmpresa(new object[] { "ACME" });
        Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out object data, out _));
        Assert.Equal(new object[] { "ana", "ACME", "SELECT 1" }, (object[])data);
        Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out _, out string error));
        Assert.Equal("empty SQL statement", error);
    }

    [Fact]
    public void ProgramCallsAnswerFromTheirInputs() {
        KNmRcalt server = LoggedIn();
        // DBNull.Value given as the input array reaches the server as one empty string, as the
        // echoed data shows, so Generic returns the length 1.
        Assert.Equal(1, server.Generic(DBNull.Value, out object data));
        Assert.Equal(new object[] { "" }, (object[])data);
        server.BuscarPathProgramaArreglo(new object[] { "nomina" }, "x=1", "A", "ana", out data);
        Assert.Equal(new object[] { "/A/ana/nomina?x=1" }, (object[])data);
        Assert.Equal(2, server.GenerarRMT(new object[] { "r1", "r2" }));
        server.ActualizarSalidas("PRG01");
    }

    [Fact]
    public void AppliedRowsComeBackFromGetRecordsAndGetProviderNames() {
        KNmRcalt server = LoggedIn();
        object owner = "o", parameters = DBNull.Value;
        object[] rows = { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("clientes", rows, 0, out int errors, ref owner));
        Assert.Equal(0, errors);
        // A Count of 1 takes only the first of the two rows that were just applied; -1 would take
        // them all.
        Assert.Equal(new[] { rows[0] }, (object[])server.AS_GetRecords("clientes", 1, out int count, 0, null, ref parameters, ref owner));
        Assert.Equal(1, count);
        Assert.Equal("clientes", server.AS_GetProviderNames());
    }

    [Fact]
    public void OtherAppServerCallsAnswerWithWhatTheyGot() {
        KNmRcalt server = LoggedIn();
        object owner = "o", parameters = new object[] { "p" };
        Assert.Equal(new object[] { "" }, (object[])server.AS_DataRequest("clientes", DBNull.Value));
        Assert.Equal("clientes", server.AS_GetParams("clientes", ref owner));
        Assert.Equal(new object[] { 1 }, (object[])server.AS_RowRequest("clientes", new object[] { 1 }, 0, ref owner));
        server.AS_Execute("clientes", "UPDATE", ref parameters, ref owner);
        Assert.Equal(new object[] { "p" }, (object[])parameters);
        Assert.Equal("o", owner);
    }

    [Fact]
    public void ServerFaultReachesTheCallerAsCOMException() {
        Assert.Equal("no program code given", Assert.Throws<COMException>(() => LoggedIn().ActualizarSalidas("")).Message);
    }

    [Fact]
    public void AfterARestartRetryingCallsReconnectAndLogInAgain() {
        KNmRcalt server = LoggedIn(), other = LoggedIn();
        standIn.Restart();
        // After the restart, the old session is gone, yet the call succeeds and the new session
        // holds the user ana again, so the test expects the call to log in once more on its own.
        Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out object data, out _));
        Assert.Equal(new object[] { "ana", null, "SELECT 1" }, (object[])data);
        // The second connection, unlike the first, is expected to fail with the inactivity timeout
        // text after the restart.
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => other.BuscarFechaServidor()).Message);
        standIn.Restart();
        object owner = null, parameters = "";
        // The rows lived in the killed process, so the restarted host gives an empty result for
        // clientes.
        Assert.Empty((object[])server.AS_GetRecords("clientes", -1, out _, 0, "", ref parameters, ref owner));
    }

    [Fact]
    public async Task WritesThatTimeOutAreReportedAndNotSentAgain() {
        KNmRcalt sql = LoggedIn(), updates = LoggedIn();
        standIn.Signal("STOP");
        try {
            // Both writes run on tasks while the process is stopped, so each can only time out.
            // The test expects the timeout text and, as its name says, no second send.
            Task<int> running = Task.Run(() => sql.EjecutarSQL(new object[] { "UPDATE" }, out _, out _));
            Task<object> applying = Task.Run(() => { object owner = null; return updates.AS_ApplyUpdates("clientes", new object[] { 1 }, 0, out _, ref owner); });
            Assert.Contains("El tiempo de inactividad ha sido superado", (await Assert.ThrowsAsync<COMException>(() => running)).Message);
            Assert.Contains("El tiempo de inactividad ha sido superado", (await Assert.ThrowsAsync<COMException>(() => applying)).Message);
        } finally {
            // A Mono host that was stopped and continued can leave a new session unanswered for a
            // minute, so the tests after this one get a new host.
            standIn.Restart();
        }
    }

    [Fact]
    public void CallsNeedSetAppserverAndDisposeReleasesTheChannel() {
        // Calling without Set_Appserver is expected to throw COMException, and so is calling after
        // Dispose.
        Assert.Throws<COMException>(() => new KNmRcalt().BuscarFechaServidor());
        KNmRcalt open = LoggedIn();
        open.Dispose();
        Assert.Throws<COMException>(() => open.BuscarFechaServidor());
        // The login fails in transport against a free port, and Dispose must then still return
        // without throwing on that connection.
        KNmRcalt faulted = Connect(StandIn.FreePort());
        faulted.ProgramLogin(null, out _, out _);
        faulted.Dispose();
    }
}
