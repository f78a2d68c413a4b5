using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using KNmLssecBD;
using Xunit;
using Server = KactusServer.KactusServer;

namespace KNmLssecBD.Tests
{
    public class KNmLssecTests : IDisposable
    {
        readonly int port;
        ServiceHost host;

        public KNmLssecTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = Server.Open(port);
        }

        public void Dispose()
        {
            host.Close();
        }

        KNmLssec Appserver()
        {
            KNmLssec kactus = new KNmLssec();
            kactus.Set_Appserver("localhost", port.ToString());
            return kactus;
        }

        KNmLssec Connect()
        {
            KNmLssec kactus = Appserver();
            object dataOut;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "secreta" }, out dataOut, out error));
            return kactus;
        }

        [Fact]
        public void ConnectAndLogin()
        {
            KNmLssec kactus = Appserver();
            object dataOut;
            string error;
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "", "secreta" }, out dataOut, out error));
            Assert.Equal("Usuario no válido", error);
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "secreta" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "secreta" }, dataOut);
            kactus.Dispose();
        }

        [Fact]
        public void MidasWritesAndReads()
        {
            KNmLssec kactus = Connect();
            Midas.IAppServer appServer = kactus;
            object ownerData = null;
            int errorCount, recsOut;
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("CARGOS", "1;Jefe", 0, out errorCount, ref ownerData));
            appServer.AS_ApplyUpdates("CARGOS", new byte[] { 50, 59, 65 }, 0, out errorCount, ref ownerData);
            object parameters = new object[] { "a", "b" };
            // Count -1 returns every record joined by newlines, and the command text and each
            // parameter are saved as the provider's params, separated by semicolons.
            Assert.Equal("1;Jefe\n2;A", appServer.AS_GetRecords("CARGOS", -1, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            // Other tests add providers to the static store, so only membership is checked.
            Assert.Contains("CARGOS", ((string)appServer.AS_GetProviderNames()).Split(','));
            Assert.Equal("SELECT;a;b", appServer.AS_GetParams("CARGOS", ref ownerData));
            Assert.Equal("fila", appServer.AS_RowRequest("CARGOS", "fila", 1, ref ownerData));
            Assert.Equal("x,y", appServer.AS_DataRequest("CARGOS", new object[] { "x", "y" }));
            parameters = "p";
            // AS_Execute overwrites the saved params with its own command and single value.
            appServer.AS_Execute("CARGOS", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("DELETE;p", appServer.AS_GetParams("CARGOS", ref ownerData));
            kactus.Dispose();
        }

        [Fact]
        public void KactusCalls()
        {
            KNmLssec kactus = Connect();
            object dataOut;
            string error;
            Assert.Equal(2, kactus.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, dataOut);
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            kactus.ActualizarSalidas("NM01");
            // Each Server.Calls line holds the operation, a space, then each argument as text,
            // with arrays joined by commas.
            Assert.Contains("ActualizarSalidas NM01", Server.Calls);
            kactus.BuscarPathProgramaArreglo(new object[] { "nm01", "nm02" }, "-e", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "nm01 -e", "nm02 -e" }, dataOut);
            Assert.Equal(3, kactus.GenerarRMT(new object[] { "a", "b", "c" }));
            kactus.AsignaEmpresa(new object[] { "EMP7" });
            Assert.Contains("AsignaEmpresa EMP7", Server.Calls);
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            kactus.Dispose();
        }

        [Fact]
        public void ServerErrorsReachTheCaller()
        {
            KNmLssec kactus = Appserver();
            object dataOut;
            string error;
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => kactus.Generic(new object[] { "a" }, out dataOut)).Message);
            kactus.Dispose();

            kactus = Connect();
            object parameters = DBNull.Value, ownerData = null;
            int recsOut;
            // An unknown provider is also a fault, while an empty SQL statement only gives return
            // code 1 and an error text.
            Assert.Equal("Proveedor NOMINA no existe", Assert.Throws<COMException>(() => kactus.AS_GetRecords("NOMINA", -1, out recsOut, 0, "", ref parameters, ref ownerData)).Message);
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia vacía", error);
            kactus.Dispose();
        }

        [Fact]
        public void ArgumentRules()
        {
            KNmLssec kactus = Connect();
            object ownerData = null, dataOut;
            int errorCount, recsOut;
            kactus.AS_ApplyUpdates("AREAS", "1;Ventas", 0, out errorCount, ref ownerData);
            object parameters = DBNull.Value;
            kactus.AS_GetRecords("AREAS", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal("", parameters);
            Assert.Equal(";", kactus.AS_GetParams("AREAS", ref ownerData));
            parameters = 7;
            kactus.AS_GetRecords("AREAS", -1, out recsOut, 0, "SELECT", ref parameters, ref ownerData);
            Assert.Equal("SELECT;7", kactus.AS_GetParams("AREAS", ref ownerData));
            // The test expects DBNull.Value as data to give empty text from AS_DataRequest, and
            // Generic to count it as one item that comes back as an empty string.
            Assert.Equal("", kactus.AS_DataRequest("AREAS", DBNull.Value));
            Assert.Equal(1, kactus.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            kactus.Dispose();
        }

        [Fact]
        public void LostSessionIsReopened()
        {
            KNmLssec kactus = Connect();
            object ownerData = null, parameters = DBNull.Value, dataOut;
            int errorCount, recsOut;
            string error;
            kactus.AS_ApplyUpdates("TURNOS", "1;Noche", 0, out errorCount, ref ownerData);
            // The restarted host has no logged-in session, but the TURNOS record survives in the
            // static store.
            host.Close();
            host = Server.Open(port);
            int logins = Server.Calls.FindAll(call => call.StartsWith("ProgramLogin ana")).Count;
            // The read succeeds, and exactly one more login line shows that the client logged in
            // again by itself.
            Assert.Equal("1;Noche", kactus.AS_GetRecords("TURNOS", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal(logins + 1, Server.Calls.FindAll(call => call.StartsWith("ProgramLogin ana")).Count);

            host.Close();
            host = Server.Open(port);
            // After a second restart, the test expects the call to fail with the inactivity
            // message instead of the session being reopened.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => kactus.Generic(new object[] { "a" }, out dataOut)).Message);
            kactus.Dispose();

            kactus = Connect();
            // The expected line ends with a space because a null OwnerData becomes empty text in
            // the log.
            TimesOut(kactus, "AS_ApplyUpdates TURNOS 2;Tarde 0 ", () => kactus.AS_ApplyUpdates("TURNOS", "2;Tarde", 0, out errorCount, ref ownerData));
            TimesOut(kactus, "EjecutarSQL UPDATE 9", () => kactus.EjecutarSQL(new object[] { "UPDATE 9" }, out dataOut, out error));
            kactus.Dispose();
        }

        // The server carries out the call, then the client times out as if the answer never came back.
        static void TimesOut(KNmLssec kactus, string call, Action send)
        {
            // Reflection swaps the private field named com, so this depends on that name and on
            // the field accepting an IKNmLssecWCF proxy.
            FieldInfo com = typeof(KNmLssec).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
            com.SetValue(kactus, new TimingOut(com.GetValue(kactus)).GetTransparentProxy());
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(send).Message);
            // A single matching line shows that the client did not resend the call after the
            // timeout, which is why these call strings must be unique across the whole run.
            Assert.Single(Server.Calls.FindAll(line => line == call));
        }

        class TimingOut : RealProxy
        {
            readonly object channel;

            public TimingOut(object channel) : base(typeof(ServiceReference.IKNmLssecWCF))
            {
                this.channel = channel;
            }

            /// <summary>
            /// Runs the method on the real channel with the given arguments and drops its result
            /// and out values, then returns a message carrying a TimeoutException, which the proxy
            /// throws to the caller.
            /// </summary>
            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                call.MethodBase.Invoke(channel, call.Args);
                return new ReturnMessage(new TimeoutException(), call);
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KNmLssec kactus = Connect();
            kactus.Dispose();
            object dataOut;
            // After Dispose, the test expects any call to fail with a COMException.
            Assert.Throws<COMException>(() => kactus.Generic(new object[] { "a" }, out dataOut));
        }
    }
}
