/*
 * Declares the COM-visible contract, under a fixed interface GUID, for a client that points itself
 * at an application server, logs in and forwards generic, SQL and program requests. Parameters
 * typed object carry COM variants such as arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmCabbeBD
{
    [ComVisible(true)]
    [Guid("3F638128-473B-4729-8E7C-4A332919E9A3")]
    public interface IKNmCabbe
	{
		void Set_Appserver(string host, string port);
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
}
