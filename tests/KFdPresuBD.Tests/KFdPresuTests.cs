using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xunit;

namespace KFdPresuBD.Tests
{
    public class KFdPresuTests : IClassFixture<ServicioFixture>
    {
        private readonly ServicioFixture servicio;

        public KFdPresuTests(ServicioFixture servicio)
        {
            this.servicio = servicio;
        }

        private KFdPresu Conectar(string usuario)
        {
            KFdPresu presu = new KFdPresu();
            presu.Set_Appserver("localhost", this.servicio.Puerto);
            object datos;
            string error;
            Assert.Equal(0, presu.ProgramLogin(new object[] { usuario }, out datos, out error));
            return presu;
        }

        [Fact]
        public void ProgramLogin_DevuelveLosDatosDelServidorOElError()
        {
            KFdPresu presu = new KFdPresu();
            presu.Set_Appserver("localhost", this.servicio.Puerto);
            object datos;
            string error;

            // An empty user gives 1 with the service's text and leaves the session without a user,
            // so the next call faults.
            Assert.Equal(1, presu.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no indicado", error);

            COMException antes = Assert.Throws<COMException>(() => presu.BuscarFechaServidor());
            Assert.Equal("Sesión no iniciada", antes.Message);

            Assert.Equal(0, presu.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            presu.Dispose();
        }

        [Fact]
        public void LlamadasAlServidor_DevuelvenLoCalculadoPorElServicio()
        {
            KFdPresu presu = this.Conectar("luis");
            object datos;
            string error;

            Assert.Equal(2, presu.Generic(new object[] { "a", 7 }, out datos));
            Assert.Equal(new object[] { "a", 7 }, datos);
            // The service echoes its input and returns its length, so DBNull.Value is expected to
            // arrive as a one-element array holding an empty string.
            Assert.Equal(1, presu.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);

            Assert.InRange(presu.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            presu.ActualizarSalidas("PRE001");
            // ActualizarSalidas returns nothing, so the test waits, up to ten seconds, for the
            // line the service printed.
            Assert.True(this.servicio.Escribio("ActualizarSalidas PRE001"));

            presu.BuscarPathProgramaArreglo(new object[] { "PRE001", "PRE002" }, "", "A", "luis", out datos);
            object[] rutas = (object[])datos;
            Assert.Equal(2, rutas.Length);
            Assert.EndsWith("PRE002.exe", (string)rutas[1]);

            Assert.Equal(3, presu.GenerarRMT(new object[] { "x", "y", "z" }));
            Assert.True(this.servicio.Escribio("GenerarRMT x | y | z"));

            presu.AsignaEmpresa(new object[] { "07" });
            // User and company are both kept in the service session, so the answer carries luis,
            // 07 and the statement.
            Assert.Equal(0, presu.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "luis", "07", "SELECT 1" }, datos);
            Assert.Equal(1, presu.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia vacía", error);
            presu.Dispose();
        }

        [Fact]
        public void LlamadasDeProveedor_GuardanYDevuelvenElPaquete()
        {
            KFdPresu presu = this.Conectar("eva");
            byte[] paquete = { 1, 2, 3 };
            object ownerData = "";
            object parametros = DBNull.Value;
            int errores;
            int registros;

            // The service stores the packet and returns null, and the client is expected to hand
            // back DBNull.Value in its place.
            Assert.Same(DBNull.Value, presu.AS_ApplyUpdates("dspPruebas", paquete, -1, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Assert.Equal(paquete, presu.AS_GetRecords("dspPruebas", -1, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Equal(1, registros);
            Assert.Equal(paquete, presu.AS_GetParams("dspPruebas", ref ownerData));
            Assert.Contains("dspPruebas", ((string)presu.AS_GetProviderNames()).Split(','));

            Assert.Equal(2, presu.AS_DataRequest("dspPruebas", new object[] { "a", "b" }));
            Assert.Equal(1, presu.AS_DataRequest("dspPruebas", DBNull.Value));
            Assert.Equal(paquete, presu.AS_RowRequest("dspPruebas", paquete, 1, ref ownerData));
            object ejecutar = "p";
            presu.AS_Execute("dspPruebas", "UPDATE T", ref ejecutar, ref ownerData);
            Assert.Equal("p", ejecutar);
            Assert.True(this.servicio.Escribio("AS_Execute dspPruebas | UPDATE T | p"));

            COMException desconocido = Assert.Throws<COMException>(() => presu.AS_GetParams("dspNinguno", ref ownerData));
            Assert.Equal("Proveedor desconocido: dspNinguno", desconocido.Message);
            presu.Dispose();
        }

        [Fact]
        public void TrasReiniciarElServicio_SeConectaEIngresaDeNuevo()
        {
            KFdPresu sql = this.Conectar("ana");
            KFdPresu actualiza = this.Conectar("ana");
            KFdPresu registros = this.Conectar("ana");
            KFdPresu generico = this.Conectar("ana");
            // Four sessions are opened, then the service is killed and started again on the same
            // port, so each holds a channel to a process whose sessions and stored packets are
            // gone.
            this.servicio.Detener();
            this.servicio.Iniciar();

            object datos;
            string error;
            // This answer still carries ana, so the client must have reconnected and logged in
            // again with its earlier user.
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 2" }, out datos, out error));
            Assert.Equal("ana", ((object[])datos)[0]);

            object ownerData = "";
            object parametros = "";
            int cuenta;
            byte[] paquete = { 9 };
            Assert.Same(DBNull.Value, actualiza.AS_ApplyUpdates("dspReinicio", paquete, -1, out cuenta, ref ownerData));
            // A different client finds the packet stored after the restart, since packets are
            // shared by every session of the process.
            Assert.Equal(paquete, registros.AS_GetRecords("dspReinicio", -1, out cuenta, 0, "", ref parametros, ref ownerData));

            // Unlike the calls above, Generic is expected to fail with the inactivity-timeout
            // text, and to fail again on a second try.
            COMException perdido = Assert.Throws<COMException>(() => generico.Generic(new object[] { "a" }, out datos));
            Assert.Contains("El tiempo de inactividad ha sido superado", perdido.Message);
            Assert.Throws<COMException>(() => generico.Generic(new object[] { "a" }, out datos));
            generico.Dispose();

            // Sin respuesta a tiempo, el servidor pudo aplicar los cambios: se conecta de nuevo pero no los reenvía.
            using (Intermediario intermediario = new Intermediario(this.servicio.Puerto))
            {
                sql = this.Conectar("ana");
                actualiza = this.Conectar("ana");
                intermediario.Cortar();
                // The update runs on another task, so both calls wait out their timeouts at once,
                // and each must end with the timeout fault.
                Task<COMException> sinRespuesta = Task.Run(() => Assert.Throws<COMException>(() => actualiza.AS_ApplyUpdates("dspDemora", paquete, -1, out cuenta, ref ownerData)));
                COMException demora = Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "INSERT D" }, out datos, out error));
                Assert.Contains("El tiempo de inactividad ha sido superado", demora.Message);
                Assert.Contains("El tiempo de inactividad ha sido superado", sinRespuesta.Result.Message);
                // A later call on the same client answers normally, because the client has
                // reconnected after the timeout.
                Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 3" }, out datos, out error));
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KFdPresu presu = this.Conectar("ana");
            presu.Dispose();
            COMException cerrado = Assert.Throws<COMException>(() => presu.BuscarFechaServidor());
            // Unlike a lost connection, a disposed client does not reconnect, and its error names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", cerrado.Message);
        }
    }
}
