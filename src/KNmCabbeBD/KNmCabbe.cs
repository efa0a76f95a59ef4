/*
 * Bridges COM callers to a remote WCF service: each public method forwards its arguments over the
 * channel held in com and hands the result back. Set_Appserver must run first, because it builds
 * that channel and keeps host and port. ProgramLogin then keeps its login data, so
 * InicializaServer can later rebuild the channel and replay the login. Variant inputs such as
 * DBNull or single values are reshaped into object[] before sending, and WCF failures are rethrown
 * as COMException. Some methods reconnect and retry once on a communication error while others
 * only report it, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmCabbeBD.ServiceReference;
using KactusDiscovery;
using Midas;
using System.ServiceModel.Channels;
 
namespace KNmCabbeBD
{
    /// <summary>
    /// AutoDual exposes the class members on a dual interface so COM clients can bind early or
    /// late, and the ProgId lets them create the object by name. The AS_ methods implement
    /// Midas.IAppServer and map one to one onto the service operations of the same name.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("D29B2590-39EF-4147-B417-1714CF827B82"), ProgId("KNmCabbeBD.KNmCabbe")]
    public class KNmCabbe : IKNmCabbe, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Service channel, null until Set_Appserver runs; a call made before that throws
        /// NullReferenceException, which each method's general handler rethrows as COMException.
        /// </summary>
        private KNmCabbeBD.ServiceReference.IKNmCabbeWCF com; 
        /// <summary>
        /// Appended to the exception type name for timeouts and some communication failures. The
        /// AS_ methods join the two with no separator, so the text follows
        /// "System.TimeoutException" directly, while the methods from BuscarFechaServidor on put
        /// two spaces between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// g_data_in is the payload of the last ProgramLogin call, replayed by InicializaServer;
        /// g_data_out and g_Txterror only receive the outputs of that replayed login.
        /// </summary>
        private object g_data_in, g_data_out;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused when the channel is rebuilt after
        /// a failure.
        /// </summary>
        private string g_Txterror, g_host, g_port;

        /// <summary>
        /// Forwards the update delta; a null service result is returned as DBNull.Value, which
        /// reaches COM as a null variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (res == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return res;
                }
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of it; a fault reported by the service passes on its message only and
                // never triggers a reconnect.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel, logs in again with the stored data and retries once; an
                // exception from the retry is thrown inside this catch block, so the sibling
                // handlers do not wrap it and it reaches the caller as is.
                InicializaServer();
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (res == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return res;
                }
            }
            catch (TimeoutException te)
            {
                // The channel is rebuilt for later calls, but this request is not retried;
                // InicializaServer can itself throw a COMException with the login error text
                // instead.
                InicializaServer();
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string instead of a null command text.
            if (CommandText==null){CommandText = "";}

            // Params is reshaped into the object[] the contract requires: DBNull becomes {""}, an
            // array passes through unchanged, and any other value is wrapped, so 7 becomes {7}.
            if (Params is DBNull){Params = "";}

            object[] sParams;

            if (Params is object[])
            {
                sParams = (object[])Params;
            }
            else
            {
                sParams = new object[1];
                sParams[0] = Params;
            }

            try
            {
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParams, ref OwnerData);
                // After every successful call the caller's Params is set to an empty string, so
                // values the service writes back into sParams are not returned.
                Params = "";
                return res;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParams, ref OwnerData);
                Params = "";
                return res;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here also rebuilds the channel and retries the
                // request once.
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref sParams, ref OwnerData);
                Params = "";
                return res;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] sParams;

            // Data must be DBNull or an object[]; this cast runs before the try block, so another
            // type ends in InvalidCastException rather than COMException.
            if (!(Data is DBNull))
            {
                sParams = (object[])Data;
            }
            else
            {
                sParams = new object[1];
                sParams[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, sParams);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, sParams);
            }
            catch (TimeoutException te)
            {
                // A timeout here neither reconnects nor retries; only the communication-error path
                // does.
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
            
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, a communication failure here is not retried and the caller
        /// gets only the exception message; on success Params and OwnerData carry whatever the
        /// service wrote back.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Leaves com unset: Set_Appserver must run before any forwarded call, and ProgramLogin
        /// before a reconnect can replay a login.
        /// </summary>
        public KNmCabbe()
        {
        }
        /// <summary>
        /// Rebuilds the channel from g_host and g_port and replays the stored login from g_data_in,
        /// relying on Set_Appserver and ProgramLogin having filled those fields earlier.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // Only a return of 1 counts as a failed login. ProgramLogin returns 0 when its own
            // call hits a communication error or timeout, so that case does not throw here and the
            // caller's retry runs on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so the payload is kept for reconnects even when this
                // login fails.
                g_data_in = p_data_in;
                object[] p_data_out_final;
                // p_data_in must be an object[]; any other type fails the cast and the general
                // handler rethrows it as COMException.
                int returnValue = com.ProgramLogin((object[])p_data_in, out p_data_out_final, out p_txtError);
                p_data_out = p_data_out_final;
                return returnValue;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication errors and timeouts are reported as a return value of 0, with
                // p_data_out set to 0 and the message in p_txtError, not by an exception.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            #region "Datos entrada"
            object[] pDataINs;
            // DBNull input becomes {""}; anything else must be an object[], and because the cast
            // is outside the try block a wrong type throws InvalidCastException straight to the
            // caller.
            if (pDataIN is DBNull) 
            {
                pDataINs = new object[1];
                pDataINs[0] = "";
            }
            else
            {
                pDataINs = (object[])pDataIN;
            }
            #endregion "Datos entrada"

            #region "Datos salida"
            try
            {
                object[] pData;
                int resultado = com.Generic(pDataINs, out pData);
                pDataOUT = pData;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect here: communication failures and timeouts both end in the type name
                // followed by Message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
            #endregion "Datos salida"
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Replaces the channel in com; the stored host and port let InicializaServer repeat
            // this step later.
            com = new ServiceWrapper<KNmCabbeBD.ServiceReference.IKNmCabbeWCF>(host, port).Channel;
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Like the next methods, this one does not reconnect; communication failures and
                // timeouts both carry the type name and Message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            #region "Datos salida"
            try
            {
                object[] pData;
                // The cast sits inside the try block, so a pArrPrograma that is not an object[]
                // ends as COMException through the general handler.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pData);

                pDataOUT = pData;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
            #endregion "Datos salida"
        }

        public int GenerarRMT(object pDataIN)
        {
            #region "Datos salida"
            try
            {
                // A pDataIN that is not an object[] fails the cast inside the try block and is
                // rethrown as COMException.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
            #endregion "Datos salida"
        }

        public void AsignaEmpresa(object pDataIN)
        {
            #region "Datos salida"
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
            #endregion "Datos salida"
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            #region "Datos salida"
            try
            {
                object[] pData;
                int resultado = com.EjecutarSQL((object[])pDataIN, out pData, out pStError);
                pDataOUT = pData;
                return resultado;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // A communication failure triggers a reconnect and login replay, then one retry;
                // an exception from the retry propagates unwrapped.
                InicializaServer();
                object[] pData;
                int resultado = com.EjecutarSQL((object[])pDataIN, out pData, out pStError);
                pDataOUT = pData;
                return resultado;
            }
            catch (System.TimeoutException e)
            {
                // A timeout rebuilds the channel for later calls, but this statement is not run
                // again.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
            #endregion "Datos salida"
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            // Nothing needs releasing when Set_Appserver never ran.
            if (com != null)
            {
                // A faulted channel must be aborted, since Close on a faulted communication object
                // throws; a healthy one is closed so the session ends in an orderly way. The cast
                // works because the channel object also implements IClientChannel.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

    }
}
