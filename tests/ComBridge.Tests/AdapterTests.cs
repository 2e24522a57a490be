/*
 * Drives AppServerComAdapter end to end against the in-memory KactusServer, each test through its
 * own StandIn on a free loopback port. The tests pin how the adapter carries values between
 * COM-style callers and the WCF service: null and DBNull.Value are mapped, server faults come out
 * as COMException with the fault text, and after a server restart some calls log in again with the
 * stored user and password while Generic raises an inactivity message. A restart keeps the
 * providers, which live on KactusServer, but the earlier login no longer counts.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using AppServer;
using Xunit;

namespace ComBridge.Tests
{
    public class LoginTests
    {
        [Fact]
        public void ProgramLogin_AnswersServerDataOrReason()
        {
            using (StandIn standIn = new StandIn())
            {
                object dataOut;
                string error;
                Assert.Equal(1, standIn.Login("mala", out dataOut, out error));
                Assert.Equal("Usuario o clave no validos", error);

                Assert.Equal(0, standIn.Login("secreto", out dataOut, out error));
                Assert.Equal("kactus", ((object[])dataOut)[0]);
            }
        }

        [Fact]
        public void ProgramLogin_OnDroppedConnection_AnswersFailureWithErrorText()
        {
            using (StandIn standIn = new StandIn().LoggedIn())
            {
                // Closing and reopening ends the open session; login is then expected to answer
                // code 1, dataOut 0 and some error text instead of throwing.
                standIn.Server.Close();
                standIn.Server.Open();
                object dataOut;
                string error;
                Assert.Equal(1, standIn.Login("secreto", out dataOut, out error));
                Assert.Equal(0, dataOut);
                Assert.False(string.IsNullOrEmpty(error));
            }
        }
    }

    public class ProviderTests
    {
        static readonly byte[] Packet1 = Encoding.ASCII.GetBytes("A1");
        static readonly byte[] Packet2 = Encoding.ASCII.GetBytes("B2");

        /// <summary>
        /// Logs in and writes "A1" then "B2" to Clientes; the first AS_ApplyUpdates creates the
        /// provider, so it ends with two packets.
        /// </summary>
        static StandIn WithClients()
        {
            StandIn standIn = new StandIn().LoggedIn();
            object ownerData = null;
            int errorCount;
            Assert.Equal(DBNull.Value, standIn.Adapter.AS_ApplyUpdates("Clientes", Packet1, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            standIn.Adapter.AS_ApplyUpdates("Clientes", Packet2, -1, out errorCount, ref ownerData);
            return standIn;
        }

        [Fact]
        public void ApplyUpdates_ThenGetRecords_GiveBackWhatWasWritten()
        {
            using (StandIn standIn = WithClients())
            {
                object parameters = DBNull.Value;
                object ownerData = null;
                int recsOut;
                // Count -1 takes every packet, so "A1" and "B2" join to "A1B2" and RecsOut is 2;
                // DBNull.Value Params and a null CommandText are accepted.
                Assert.Equal(Encoding.ASCII.GetBytes("A1B2"), standIn.Adapter.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal(2, recsOut);
                Assert.Equal(Packet1, standIn.Adapter.AS_GetRecords("Clientes", 1, out recsOut, 0, "", ref parameters, ref ownerData));
                Assert.Equal(1, recsOut);
                // Only one provider exists, so the comma-joined name list is just Clientes.
                Assert.Equal("Clientes", standIn.Adapter.AS_GetProviderNames());
            }
        }

        [Fact]
        public void ProviderCalls_AnswerFromProviderAndArguments()
        {
            using (StandIn standIn = WithClients())
            {
                object ownerData = null;
                Assert.Equal(2, standIn.Adapter.AS_GetParams("Clientes", ref ownerData));
                Assert.Equal("Clientes:2:x|y", standIn.Adapter.AS_DataRequest("Clientes", new object[] { "x", "y" }));
                Assert.Equal("Clientes:2:", standIn.Adapter.AS_DataRequest("Clientes", DBNull.Value));
                // The first packet that begins with the given bytes is returned: "A1" does not
                // start with "B", "B2" does.
                Assert.Equal(Packet2, standIn.Adapter.AS_RowRequest("Clientes", Encoding.ASCII.GetBytes("B"), 0, ref ownerData));
                object parameters = null;
                // AS_Execute writes CommandText:count back through the ref Params argument.
                standIn.Adapter.AS_Execute("Clientes", "BORRAR", ref parameters, ref ownerData);
                Assert.Equal("BORRAR:2", parameters);
            }
        }
    }

    public class KactusCallTests
    {
        [Fact]
        public void Generic_ForwardsDataAndDBNull()
        {
            using (StandIn standIn = new StandIn().LoggedIn())
            {
                object dataOut;
                Assert.Equal(2, standIn.Adapter.Generic(new object[] { "a", 5 }, out dataOut));
                Assert.Equal(new object[] { 5, "a" }, dataOut);
                // DBNull.Value is expected to answer as if { "" } had been sent: count 1, data {
                // "" }.
                Assert.Equal(1, standIn.Adapter.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
            }
        }

        [Fact]
        public void ProgramCalls_AnswerFromArgumentsAndSession()
        {
            using (StandIn standIn = new StandIn().LoggedIn())
            {
                DateTime before = DateTime.Now.AddSeconds(-1);
                DateTime serverDate = standIn.Adapter.BuscarFechaServidor();
                Assert.InRange(serverDate, before, DateTime.Now.AddSeconds(1));
                standIn.Adapter.ActualizarSalidas("NMPROG");
                // The company is kept on this session's service instance and read back by the path
                // call below and by EjecutarSQL.
                standIn.Adapter.AsignaEmpresa(new object[] { "EMP01" });
                object dataOut;
                standIn.Adapter.BuscarPathProgramaArreglo(new object[] { "NMPROG" }, "p=1", "A", "U7", out dataOut);
                // Built as company/user type/user code/program?params for each program.
                Assert.Equal(new object[] { "EMP01/A/U7/NMPROG?p=1" }, dataOut);
                Assert.Equal(3, standIn.Adapter.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void EjecutarSQL_AnswersResultOrError()
        {
            using (StandIn standIn = new StandIn().LoggedIn())
            {
                standIn.Adapter.AsignaEmpresa(new object[] { "EMP01" });
                object dataOut;
                string error;
                Assert.Equal(0, standIn.Adapter.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "EMP01", "SELECT 1" }, dataOut);
                // A statement that is blank after Trim takes the failure branch: code 1 and its
                // reason.
                Assert.Equal(1, standIn.Adapter.EjecutarSQL(new object[] { " " }, out dataOut, out error));
                Assert.Equal("Sentencia SQL vacia", error);
            }
        }
    }

    public class FaultTests
    {
        [Fact]
        public void ServerFault_ReachesCallerAsComExceptionWithServerMessage()
        {
            using (StandIn standIn = new StandIn())
            {
                Assert.Equal("La sesion no ha ingresado al servidor de aplicaciones",
                    Assert.Throws<COMException>(() => standIn.Adapter.ActualizarSalidas("NMPROG")).Message);
                standIn.LoggedIn();
                object ownerData = null;
                Assert.Equal("Proveedor desconocido: Nadie",
                    Assert.Throws<COMException>(() => standIn.Adapter.AS_GetParams("Nadie", ref ownerData)).Message);
            }
        }
    }

    public class ReconnectTests
    {
        /// <summary>
        /// Reopening the same KactusServer keeps Providers and the session counter but ends every
        /// session.
        /// </summary>
        static void Restart(StandIn standIn)
        {
            standIn.Server.Close();
            standIn.Server.Open();
        }

        [Fact]
        public void AfterServerRestart_GetRecordsAndEjecutarSQL_LogInAgain()
        {
            using (StandIn standIn = new StandIn().LoggedIn())
            {
                object ownerData = null;
                int errorCount;
                standIn.Adapter.AS_ApplyUpdates("Clientes", new byte[] { 7 }, -1, out errorCount, ref ownerData);
                Restart(standIn);
                object parameters = "";
                int recsOut;
                // The byte written before the restart is still in Providers; reading it needs a
                // new login, which the adapter is expected to make itself with the stored user and
                // password.
                Assert.Equal(new byte[] { 7 }, standIn.Adapter.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData));

                Restart(standIn);
                object dataOut;
                string error;
                // A second restart shows the login is repeated each time, not done once.
                Assert.Equal(0, standIn.Adapter.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            }
        }

        [Fact]
        public void AfterServerRestart_Generic_RaisesInactivityMessage()
        {
            using (StandIn standIn = new StandIn().LoggedIn())
            {
                Restart(standIn);
                object dataOut;
                COMException ex = Assert.Throws<COMException>(() => standIn.Adapter.Generic(new object[] { "a" }, out dataOut));
                Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
            }
        }

        [Fact]
        public void AfterServerRestart_RefusedLogin_CarriesServerReason()
        {
            using (StandIn standIn = new StandIn().LoggedIn())
            {
                standIn.Server.Close();
                // A new server on the same address with another password refuses the adapter's
                // stored one; Server is reassigned so Dispose closes this server.
                standIn.Server = new KactusServer(standIn.HostPort, StandIn.Service, "kactus", "otra");
                standIn.Server.Open();
                object dataOut;
                string error;
                COMException ex = Assert.Throws<COMException>(() => standIn.Adapter.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                // The refusal reason from the new login attempt becomes the COMException message.
                Assert.Equal("Usuario o clave no validos", ex.Message);
            }
        }
    }
}
