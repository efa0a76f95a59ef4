// Does what the Delphi client of Kactus does with KNmCabbe: connects, logs in and makes each of the other calls once.
using System;
using System.Text;
using KNmCabbeBD;

namespace Example
{
    /// <summary>
    /// Each call's result is printed right after it is made, so a failing call shows up after the
    /// last line that was printed.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Renders any value KNmCabbe hands back as text by recursing into nested object arrays,
        /// which become bracketed lists. Byte arrays are decoded as UTF-8, and everything else goes
        /// through Convert.ToString, which turns null into an empty string. For example, new
        /// object[] { "A", 1, new object[] { "B" } } prints as [A, 1, [B]].
        /// </summary>
        private static string Texto(object dato)
        {
            object[] datos = dato as object[];
            if (datos != null)
            {
                return "[" + string.Join(", ", Array.ConvertAll(datos, Texto)) + "]";
            }
            byte[] bytes = dato as byte[];
            return bytes != null ? Encoding.UTF8.GetString(bytes) : Convert.ToString(dato);
        }

        public static void Main(string[] args)
        {
            // Host, port and user come from the first three command-line arguments when they are
            // given, and otherwise fall back to these defaults. The port stays a string because
            // Set_Appserver takes it as text.
            string host = args.Length > 0 ? args[0] : "localhost";
            string port = args.Length > 1 ? args[1] : "8523";
            string usuario = args.Length > 2 ? args[2] : "admin";
            // salida is reused as the out value of every call. owner is passed by ref to the
            // provider calls, so each call may replace what the next one receives.
            object salida, owner = "owner";
            string error;
            int recs, errores;

            KNmCabbe cabbe = new KNmCabbe();
            cabbe.Set_Appserver(host, port);
            Console.WriteLine("Set_Appserver: " + host + ":" + port);
            // Set_Appserver has to come first, and the later calls rely on this login: the tests
            // show that a call made before login comes back as a COMException.
            int login = cabbe.ProgramLogin(new object[] { usuario, "clave" }, out salida, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Texto(salida) + " " + error);
            int generic = cabbe.Generic(new object[] { "A", 1 }, out salida);
            Console.WriteLine("Generic: " + generic + " " + Texto(salida));
            Console.WriteLine("BuscarFechaServidor: " + cabbe.BuscarFechaServidor());
            cabbe.ActualizarSalidas("NMPROG");
            Console.WriteLine("ActualizarSalidas: NMPROG");
            cabbe.BuscarPathProgramaArreglo(new object[] { "NMPROG", "NMLIQ" }, "-p", "A", usuario, out salida);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
            Console.WriteLine("GenerarRMT: " + cabbe.GenerarRMT(new object[] { "RMT1", "RMT2" }));
            cabbe.AsignaEmpresa(new object[] { "420" });
            Console.WriteLine("AsignaEmpresa: 420");
            int sql = cabbe.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out salida, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + Texto(salida) + " " + error);
            object parametros = new object[] { "P1", 2 };
            object datos = cabbe.AS_GetRecords("dspEmpleados", 10, out recs, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + recs + " " + Texto(datos));
            // Only the type name of the result is printed. The tests expect DBNull.Value here when
            // the server returns no error packet.
            Console.WriteLine("AS_ApplyUpdates: " + cabbe.AS_ApplyUpdates("dspEmpleados", "delta", 0, out errores, ref owner).GetType().Name + " errores " + errores);
            Console.WriteLine("AS_DataRequest: " + Texto(cabbe.AS_DataRequest("dspEmpleados", new object[] { "D1", "D2" })));
            Console.WriteLine("AS_GetProviderNames: " + Texto(cabbe.AS_GetProviderNames()));
            Console.WriteLine("AS_GetParams: " + Texto(cabbe.AS_GetParams("dspCargos", ref owner)));
            Console.WriteLine("AS_RowRequest: " + Texto(cabbe.AS_RowRequest("dspCargos", "fila", 1, ref owner)));
            parametros = "P1";
            cabbe.AS_Execute("dspCargos", "DELETE FROM CARGOS", ref parametros, ref owner);
            Console.WriteLine("AS_Execute: " + Texto(parametros));
            // After Dispose the object is finished: the tests show that any further call throws
            // COMException.
            cabbe.Dispose();
            Console.WriteLine("Dispose");
        }
    }
}
