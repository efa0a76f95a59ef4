// Stand-in: a plain replacement for the Kactus application server, only so that KNmCabbe can run here.
// Every answer is computed from what the call sent; it keeps nothing but its session's state.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Text;
using KNmCabbeBD.ServiceReference;

namespace KNmCabbeWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmCabbeWCF : IKNmCabbeWCF
    {
        private string g_usuario, g_empresa = "";
        private List<string> g_proveedores = new List<string>();

        public static ServiceHost Host(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmCabbeWCF));
            host.AddServiceEndpoint(typeof(IKNmCabbeWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + port + "/IKNmCabbeWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = Host(port);
            Console.WriteLine("KNmCabbeWCF escuchando en net.tcp://localhost:" + port + "/IKNmCabbeWCF (Enter para terminar)");
            Console.ReadLine();
            host.Close();
        }

        private void Llamada(string operacion, params object[] datos)
        {
            Console.WriteLine(operacion + "(" + Texto(datos) + ")");
            if (g_usuario == null)
            {
                throw new FaultException("Sesion sin ingreso: " + operacion);
            }
        }

        private void Proveedor(string ProviderName)
        {
            if (!g_proveedores.Contains(ProviderName))
            {
                g_proveedores.Add(ProviderName);
            }
        }

        private static string Texto(object dato)
        {
            object[] datos = dato as object[];
            if (datos != null)
            {
                return string.Join(", ", Array.ConvertAll(datos, Texto));
            }
            byte[] bytes = dato as byte[];
            return bytes != null ? Encoding.UTF8.GetString(bytes) : Convert.ToString(dato);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            string usuario = Texto(pDataIN[0]);
            if (usuario == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no valido";
                return 1;
            }
            g_usuario = usuario;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("Codigo de programa vacio");
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Array.ConvertAll(pArrPrograma, p => (object)string.Format("{0}\\{1}\\{2}.exe {3}", pStTipUsua, pStCodUsua, Texto(p), pStParams));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN);
            g_empresa = Texto(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", pDataIN);
            string sentencia = Texto(pDataIN[0]);
            if (sentencia == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = new object[] { sentencia, g_usuario, g_empresa };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Proveedor(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
            RecsOut = Count;
            return Encoding.UTF8.GetBytes(ProviderName + "|" + CommandText + "|" + Texto(Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            Proveedor(ProviderName);
            return Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            return string.Join(",", g_proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName, OwnerData);
            Proveedor(ProviderName);
            return ProviderName + ":" + Texto(OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Proveedor(ProviderName);
            return Texto(Row) + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Proveedor(ProviderName);
            Params = "Ejecutado: " + CommandText;
        }
    }
}
