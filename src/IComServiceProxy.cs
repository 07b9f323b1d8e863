/*
 * Declares the COM-visible contract of the proxy under a fixed GUID. Array arguments are typed as
 * object so COM clients can pass variants, and the implementing class casts them to object[] for
 * the WCF contract.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPstdfBD
{
    [ComVisible(true)]
    [Guid("08AD0A48-B515-4D11-9130-A66DEA9F962B")]
    public interface IComServiceProxy
    {
        /// <summary>
        /// Must run before the other calls, because it creates the channel they use.
        /// </summary>
        void Set_Appserver(string serverAddress, string serviceName);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN,out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
