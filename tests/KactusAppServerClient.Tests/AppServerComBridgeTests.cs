/*
 * Drives AppServerComBridge against the server that AppServerFixture starts once for the whole
 * class. The tests check that results and out and ref values arrive as a COM caller gets them, and
 * that server faults come out as COMException. The server's provider store lives as long as its
 * process and is shared by every test, so each test uses its own provider name. xUnit runs one
 * class's tests one at a time, so a restart never falls inside another test.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KactusAppServerClient.Tests
{
    // Each test calls AppServerComBridge as a Delphi client does through COM.
    public class AppServerComBridgeTests : IClassFixture<AppServerFixture>
    {
        readonly AppServerFixture fixture;

        public AppServerComBridgeTests(AppServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Each bridge opens its own server session, and the server keeps one service object per
        /// session, so a login or a company set through AsignaEmpresa holds only for that bridge.
        /// </summary>
        AppServerComBridge Connect()
        {
            AppServerComBridge server = new AppServerComBridge();
            server.Set_Appserver("localhost", fixture.Port);
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            return server;
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            AppServerComBridge server = new AppServerComBridge();
            server.Set_Appserver("localhost", fixture.Port);
            object dataOut;
            string error;

            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            // A failed login answers 1 with the server's message, and afterwards this session
            // counts as not logged in.
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave invalidos", error);
        }

        [Fact]
        public void AppliedRecordsAreReadBack()
        {
            AppServerComBridge server = Connect();
            int errorCount, recsOut;
            object ownerData = null, parameters = DBNull.Value;
            object[] records = { new object[] { 1, "Ana Perez" }, new object[] { 2, "Luis Gomez" } };

            // The server returns null here, and the bridge hands it back as DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Nomina", records, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal(records, server.AS_GetRecords("Nomina", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ProviderCallsReachTheServer()
        {
            AppServerComBridge server = Connect();
            int errorCount;
            object ownerData = null, parameters = null;
            server.AS_ApplyUpdates("Cargos", new object[] { "Gerente" }, 0, out errorCount, ref ownerData);

            Assert.Contains("Cargos", (object[])server.AS_GetProviderNames());
            // On this server AS_GetParams gives the provider's record count, which here is the one
            // row just applied.
            Assert.Equal(1, server.AS_GetParams("Cargos", ref ownerData));
            Assert.Equal("fila", server.AS_RowRequest("Cargos", "fila", 0, ref ownerData));
            // The server echoes Data, so the result shows that DBNull.Value went out as a
            // one-element array holding an empty string.
            Assert.Equal(new object[] { "" }, server.AS_DataRequest("Cargos", DBNull.Value));
            server.AS_Execute("Cargos", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("DELETE", ownerData);
        }

        [Fact]
        public void GeneralFunctionsReachTheServer()
        {
            AppServerComBridge server = Connect();
            object dataOut;
            string error;

            // Generic answers the length of the array it receives and echoes that array, so 1 and
            // {""} show the same DBNull.Value conversion.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            server.ActualizarSalidas("KG001");
            Assert.Throws<COMException>(() => server.ActualizarSalidas(""));
            server.BuscarPathProgramaArreglo(new object[] { "nomina" }, "-e", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "nomina.exe -e" }, dataOut);
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
            // The company is kept on this session, and EjecutarSQL returns it as the second output
            // element.
            server.AsignaEmpresa(new object[] { "EMP01" });
            server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Assert.Equal(new object[] { "SELECT 1", "EMP01" }, dataOut);
        }

        [Fact]
        public void EjecutarSQLRunsAStatementAndRefusesAnEmptyOne()
        {
            AppServerComBridge server = Connect();
            object dataOut;
            string error;

            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // Only the first element is checked, because this new session never called
            // AsignaEmpresa.
            Assert.Equal("SELECT 1", ((object[])dataOut)[0]);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia vacia", error);
        }

        [Fact]
        public void AServerFaultReachesTheCallerAndTheSessionGoesOn()
        {
            AppServerComBridge server = Connect();
            int recsOut;
            object ownerData = null, parameters = null;

            COMException fault = Assert.Throws<COMException>(() => server.AS_GetRecords("Nadie", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal("Proveedor Nadie no existe", fault.Message);
            // The server checks login here, so this call succeeding shows the fault left the
            // session logged in.
            server.BuscarFechaServidor();
        }

        [Fact]
        public void ALostSessionIsReportedThenReconnectedWithTheSavedLogin()
        {
            AppServerComBridge server = Connect();
            fixture.Dispose();
            try
            {
                // With the server stopped, the login again fails, and the call reports it.
                Assert.Throws<COMException>(() => server.AS_GetProviderNames());
            }
            finally
            {
                // Restarting in finally leaves a live process for later tests and for the
                // fixture's final Dispose, even if the assertion fails.
                fixture.Start();
            }

            // The new process knows nothing of the old session, so the first call fails. The next
            // call still passes the server's login check although the test never logs in again.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
            // Only the type is checked, because the new process starts with an empty provider
            // store.
            Assert.IsType<object[]>(server.AS_GetProviderNames());
        }

        [Fact]
        public void DisposeClosesALiveChannelAndAbortsAFaultedOne()
        {
            AppServerComBridge live = Connect(), faulted = Connect();

            live.Dispose();
            Assert.Throws<COMException>(() => live.BuscarFechaServidor());
            fixture.Restart();
            // The first call reads the session's end; the second finds it broken and faults the channel.
            Assert.Throws<COMException>(() => faulted.BuscarFechaServidor());
            Assert.Throws<COMException>(() => faulted.BuscarFechaServidor());
            // WCF's Close throws on a faulted channel, so Dispose must abort this one to return
            // without throwing.
            faulted.Dispose();
        }
    }
}
