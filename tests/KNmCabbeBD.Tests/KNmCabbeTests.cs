using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace KNmCabbeBD.Tests
{
    public class KNmCabbeTests : IDisposable
    {
        /// <summary>
        /// Kept so a test can re-host the server on the same port after aborting it, and the client
        /// still reaches it.
        /// </summary>
        private int port;
        private ServiceHost host;
        private KNmCabbe cabbe = new KNmCabbe();
        /// <summary>
        /// salida and error collect the out values of whichever call ran last. owner is passed by
        /// ref to the provider calls.
        /// </summary>
        private object salida, owner = "owner";
        private string error;
        private int recs, errores;

        public KNmCabbeTests()
        {
            // Binding port 0 lets the operating system pick a free port. The listener is stopped
            // straight away so the service host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KNmCabbeWCF.KNmCabbeWCF.Host(port);
            cabbe.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Abort drops any open sessions at once instead of waiting for them to close.
            host.Abort();
        }

        private void Ingresar()
        {
            Assert.Equal(0, cabbe.ProgramLogin(new object[] { "admin", "clave" }, out salida, out error));
        }

        private string Registros(object Params, string CommandText)
        {
            return Encoding.UTF8.GetString((byte[])cabbe.AS_GetRecords("dspEmpleados", 5, out recs, 0, CommandText, ref Params, ref owner));
        }

        [Fact]
        public void Set_Appserver_y_ProgramLogin_ingresan_con_el_usuario()
        {
            Ingresar();
            Assert.Equal(new object[] { "admin" }, (object[])salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProgramLogin_rechazado_devuelve_1_con_el_error()
        {
            Assert.Equal(1, cabbe.ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.Equal("Usuario no valido", error);
        }

        [Fact]
        public void ProgramLogin_con_servidor_caido_devuelve_0_con_el_error()
        {
            Ingresar();
            // With the server gone, KNmCabbe still returns 0 but fills error, so callers must
            // check error and not only the return code.
            host.Abort();
            Assert.Equal(0, cabbe.ProgramLogin(new object[] { "admin" }, out salida, out error));
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void Generic_devuelve_los_datos()
        {
            Ingresar();
            Assert.Equal(2, cabbe.Generic(new object[] { "A", 1 }, out salida));
            Assert.Equal(new object[] { "A", 1 }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha()
        {
            Ingresar();
            Assert.InRange(cabbe.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_llega_al_servidor()
        {
            Ingresar();
            // There is no assertion here: the test passes as long as no COMException is thrown.
            cabbe.ActualizarSalidas("NMPROG");
        }

        [Fact]
        public void BuscarPathProgramaArreglo_devuelve_un_path_por_programa()
        {
            Ingresar();
            cabbe.BuscarPathProgramaArreglo(new object[] { "NMPROG", "NMLIQ" }, "-p", "A", "admin", out salida);
            Assert.Equal(new object[] { "A\\admin\\NMPROG.exe -p", "A\\admin\\NMLIQ.exe -p" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMT_devuelve_los_items_enviados()
        {
            Ingresar();
            Assert.Equal(2, cabbe.GenerarRMT(new object[] { "RMT1", "RMT2" }));
        }

        [Fact]
        public void AsignaEmpresa_y_EjecutarSQL_usan_la_sesion()
        {
            Ingresar();
            // The company set here is kept in the server session, and EjecutarSQL echoes it after
            // the statement and the user.
            cabbe.AsignaEmpresa(new object[] { "420" });
            Assert.Equal(0, cabbe.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1", "admin", "420" }, (object[])salida);
            // An empty statement gets 1 and a message rather than an exception.
            Assert.Equal(1, cabbe.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("Sentencia SQL vacia", error);
        }

        [Fact]
        public void AS_GetRecords_devuelve_el_paquete_y_los_registros()
        {
            Ingresar();
            object Params = new object[] { "P1", 2 };
            object datos = cabbe.AS_GetRecords("dspEmpleados", 5, out recs, 0, "SELECT 1", ref Params, ref owner);
            // The parameters { "P1", 2 } come back in the packet rendered as "P1, 2".
            Assert.Equal("dspEmpleados|SELECT 1|P1, 2", Encoding.UTF8.GetString((byte[])datos));
            Assert.Equal(5, recs);
            // The test expects KNmCabbe to hand Params back as an empty string after the call.
            Assert.Equal("", Params);
        }

        [Fact]
        public void AS_GetRecords_acepta_DBNull_valor_simple_y_texto_nulo()
        {
            Ingresar();
            // Params as DBNull and a null command text are both expected to reach the server as
            // empty fields, which gives dspEmpleados||.
            Assert.Equal("dspEmpleados||", Registros(DBNull.Value, null));
            // A single string is accepted in place of an array of parameters.
            Assert.Equal("dspEmpleados|SELECT 1|P1", Registros("P1", "SELECT 1"));
        }

        [Fact]
        public void Generic_y_AS_DataRequest_aceptan_DBNull()
        {
            Ingresar();
            // DBNull as input is expected to reach the server as a one-item array holding an empty
            // string, so the return is 1.
            Assert.Equal(1, cabbe.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
            Assert.Equal("", cabbe.AS_DataRequest("dspEmpleados", DBNull.Value));
        }

        [Fact]
        public void AS_ApplyUpdates_sin_paquete_de_errores_devuelve_DBNull()
        {
            Ingresar();
            Assert.Same(DBNull.Value, cabbe.AS_ApplyUpdates("dspEmpleados", "delta", 0, out errores, ref owner));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void AS_DataRequest_devuelve_los_datos()
        {
            Ingresar();
            Assert.Equal("D1, D2", cabbe.AS_DataRequest("dspEmpleados", new object[] { "D1", "D2" }));
        }

        [Fact]
        public void AS_GetProviderNames_devuelve_los_proveedores_de_la_sesion()
        {
            Ingresar();
            Registros("P1", "SELECT 1");
            cabbe.AS_GetParams("dspCargos", ref owner);
            // Names are listed in the order of their first use within the session, with repeats
            // skipped, and joined by commas.
            Assert.Equal("dspEmpleados,dspCargos", cabbe.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_devuelve_los_parametros()
        {
            Ingresar();
            Assert.Equal("dspCargos:owner", cabbe.AS_GetParams("dspCargos", ref owner));
        }

        [Fact]
        public void AS_RowRequest_devuelve_la_fila()
        {
            Ingresar();
            Assert.Equal("fila:1", cabbe.AS_RowRequest("dspCargos", "fila", 1, ref owner));
        }

        [Fact]
        public void AS_Execute_devuelve_los_parametros()
        {
            Ingresar();
            object Params = "P1";
            cabbe.AS_Execute("dspCargos", "DELETE FROM CARGOS", ref Params, ref owner);
            // The server replaces Params with its own text.
            Assert.Equal("Ejecutado: DELETE FROM CARGOS", Params);
        }

        [Fact]
        public void Sesion_perdida_reconecta_ingresa_y_responde()
        {
            Ingresar();
            host.Abort();
            host = KNmCabbeWCF.KNmCabbeWCF.Host(port);
            // The session was lost, but this first call after re-hosting is expected to succeed,
            // because KNmCabbe reconnects and logs in again on its own.
            Assert.Equal("dspEmpleados|SELECT 1|P1", Registros("P1", "SELECT 1"));
            // Mono informa la conexion perdida como TimeoutException: AS_ApplyUpdates y EjecutarSQL reconectan
            // e ingresan de nuevo, pero no reenvian los cambios; la llamada siguiente usa la nueva sesion.
            host.Abort();
            host = KNmCabbeWCF.KNmCabbeWCF.Host(port);
            Assert.Throws<COMException>(() => cabbe.AS_ApplyUpdates("dspEmpleados", "delta", 0, out errores, ref owner));
            Assert.Same(DBNull.Value, cabbe.AS_ApplyUpdates("dspEmpleados", "delta", 0, out errores, ref owner));
            host.Abort();
            host = KNmCabbeWCF.KNmCabbeWCF.Host(port);
            Assert.Throws<COMException>(() => cabbe.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(0, cabbe.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            // The company is empty because the new session starts with none and AsignaEmpresa is
            // not sent again. The user is admin because the automatic re-login restores it.
            Assert.Equal(new object[] { "SELECT 1", "admin", "" }, (object[])salida);
        }

        [Fact]
        public void Falla_del_servidor_llega_como_COMException()
        {
            Assert.Equal("Sesion sin ingreso: BuscarFechaServidor", Assert.Throws<COMException>(() => cabbe.BuscarFechaServidor()).Message);
            Ingresar();
            Assert.Equal("Codigo de programa vacio", Assert.Throws<COMException>(() => cabbe.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void Dispose_cierra_la_conexion()
        {
            Ingresar();
            cabbe.Dispose();
            // After Dispose, any call is expected to throw COMException instead of reopening the
            // connection.
            Assert.Throws<COMException>(() => cabbe.Generic(new object[] { "A" }, out salida));
        }
    }
}
