/*
 * Exposes a remote service to COM clients: every public member forwards its arguments to the
 * channel held in com and hands back the service's result. Set_Appserver must run first, since it
 * builds that channel and records the server and port; ProgramLogin then records its input so the
 * session can be replayed later. COM variants are reshaped on the way in, with DBNull or single
 * values turned into object arrays and a null ApplyUpdates result turned into DBNull. Errors
 * surface as COMException, while several members react to a CommunicationException by calling
 * InicializaServer, which rebuilds the channel and logs in again, and then retry the call once.
 */
using System;
using System.Windows.Forms;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace KNmLssecBD
{
    [ComVisible(true)]
    [Guid("CE3BC316-C3A7-4EAA-865C-B33E46F36381")]
    [ProgId("KNmLssecBD.KNmLssec")]
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class KNmLssec: IKNmLssec, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs; any call before that fails with a NullReferenceException,
        /// which the catch-all blocks turn into a COMException.
        /// </summary>
        ServiceReference.IKNmLssecWCF com;
        /// <summary>
        /// Text appended after the exception type name when a timeout or connection loss is
        /// reported instead of the exception's own message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input, kept so InicializaServer can repeat the login on a new channel;
        /// g_data_out and g_Txterror only receive that replay's outputs.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint given to Set_Appserver, reused by InicializaServer to rebuild the channel.
        /// </summary>
        string g_server, g_port;




        /// <summary>
        /// On a connection loss the same delta is sent a second time after reconnecting; an error
        /// in that second attempt is thrown from inside a catch block, so the sibling catch blocks
        /// do not convert it to a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object retValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply becomes DBNull.Value so the COM caller receives an empty variant.
                if (retValue == null)
                    return DBNull.Value;
                else
                    return retValue;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object retValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retValue == null)
                    return DBNull.Value;
                else
                    return retValue;
            }
            catch (TimeoutException e)
            {
                // A timeout rebuilds the channel for the next call but does not retry this one;
                // the caller gets a COMException and must resend.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before the call: a null CommandText becomes "", and Params
        /// becomes an object array, for example DBNull becomes "" and then new object[] { "" }, a
        /// single value 5 becomes new object[] { 5 }, and an existing array is passed as is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params == DBNull.Value)
                Params = "";
            object[] ArrayParams;

            if (Params is object[] && !(Params is DBNull ))
                ArrayParams = (object[])Params;
            else
            {
                ArrayParams = new object[1];
                ArrayParams[0] = Params;
            }
            try
            {
                object aValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrayParams, ref OwnerData);
                // Params is reset to "" after the call, so values the service writes back into
                // ArrayParams are not returned to the caller.
                Params = "";
                return aValue;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object aValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrayParams, ref OwnerData);
                Params = "";
                return aValue;
            }
            catch (TimeoutException)
            {
                // Unlike the other provider members, a timeout here is also handled by
                // reconnecting and retrying once.
                InicializaServer();
                object aValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrayParams, ref OwnerData);
                Params = "";
                return aValue;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// DBNull becomes a one-element array holding ""; any other value is cast to object[], and
        /// because the cast sits before the try, a non-array value raises InvalidCastException
        /// directly rather than a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ArrayData;
            if (!(Data is DBNull ))
                ArrayData = (object[])Data;
            else
            {
                ArrayData = new object[1];
                ArrayData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, ArrayData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ArrayData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest, and AS_GetParams and AS_RowRequest below follow it too:
        /// one reconnect-and-retry on connection loss, and a timeout reported as a COMException
        /// without retry.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The only provider member with no retry: a connection loss is reported at once as a
        /// COMException carrying the original message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Each call builds a fresh channel and replaces com; the saved server and port let
        /// InicializaServer do the same after a connection loss.
        /// </summary>
        public void Set_Appserver(string server, string port)
        {
            g_server = server;
            g_port = port;
            com = new ServiceWrapper<KNmLssecBD.ServiceReference.IKNmLssecWCF>(server, port).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, even if the login then fails, so a later
                // InicializaServer replays the most recent attempt.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, which the catch-all turns
                // into a COMException.
                object[] arrayDataIN = (object[])p_data_in;
                object[] arrayDataOUT;
                int returnValue = com.ProgramLogin(arrayDataIN, out arrayDataOUT, out p_txtError);
                p_data_out = arrayDataOUT;
                return returnValue;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Connection loss and timeout do not throw here: the method returns 0 with
                // p_data_out set to 0 and the message in p_txtError. Because InicializaServer
                // treats only a result of 1 as a failed login, such a failure during a replay
                // passes without an exception.
                p_data_out = 0;
                p_txtError = e.Message ;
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
                throw new COMException(e.Message);
            }

        }

        /// <summary>
        /// DBNull becomes new object[] { "" }; other input is cast before the try, so a non-array
        /// value throws InvalidCastException unwrapped. A connection loss is not retried and is
        /// reported with Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrayDataIN;
            if (pDataIN is DBNull )
            {
                arrayDataIN = new object[1];
                arrayDataIN[0] = "";
            }
            else
                arrayDataIN = (object[])pDataIN;
            try
            {
                object[] arrayDataOUT;
                int retOut = com.Generic(arrayDataIN, out arrayDataOUT);
                pDataOUT = arrayDataOUT;
                return retOut;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Communication and timeout errors both carry Message after the type name, separated by
        /// two spaces, as in the methods that follow.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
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
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument comes back as a COMException
                // rather than an InvalidCastException.
                object[] arrayPrograma = (object[])pArrPrograma;
                object[] arrayDataOUT;
                com.BuscarPathProgramaArreglo(arrayPrograma, pStParams, pStTipUsua, pStCodUsua, out arrayDataOUT);
                pDataOUT = arrayDataOUT;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// GenerarRMT and AsignaEmpresa cast their input to object[] inside the try and report
        /// every failure as a COMException, with no reconnect.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrayDataIN = (object[])pDataIN;
                return com.GenerarRMT(arrayDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrayDataIN = (object[])pDataIN;
                com.AsignaEmpresa(arrayDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates: one reconnect-and-retry on connection loss, recasting the input,
        /// while a timeout rebuilds the channel and still throws.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrayDataIN = (object[])pDataIN;
                object[] arrayDataOUT;
                int retOUT = com.EjecutarSQL(arrayDataIN, out arrayDataOUT, out pStError);
                pDataOUT = arrayDataOUT;
                return retOUT;
                
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] arrayDataIN = (object[])pDataIN;
                object[] arrayDataOUT;
                int retOUT = com.EjecutarSQL(arrayDataIN, out arrayDataOUT, out pStError);
                pDataOUT = arrayDataOUT;
                return retOUT;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from g_server and g_port, then repeats ProgramLogin with g_data_in.
        /// A login result of 1 raises a COMException with the service's error text; any other
        /// result returns normally so the caller can retry its request.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_server,g_port);

            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }



        /// <summary>
        /// Aborts a faulted channel, since closing a channel in the Faulted state throws, and
        /// closes it otherwise; com is cast to IClientChannel, so the channel object must implement
        /// that interface.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }
        }
    }
}
