/*
 * Declares the COM interface, with a fixed GUID, for the calls the implementing class adds beside
 * the Midas provider members; each one forwards to a remote service.
 */
using System;
using System.Runtime.InteropServices;
using Midas;



namespace KNmLssecBD
{
    [ComVisible(true)]
    [Guid("950D9E42-CD30-46A1-8CBF-7853EC75B75C")]

    public interface IKNmLssec
    {
        /// <summary>
        /// Must be called before the other members, since it creates the service channel they use.
        /// </summary>
        void Set_Appserver(string server, string port);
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
