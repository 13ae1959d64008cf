/*
 * Declares, under a fixed GUID, the operations KNmRcalt exposes to COM clients: connection setup,
 * login, generic and SQL calls, the server date and program-related requests.
 */
using System.Runtime.InteropServices;

namespace KNmRcaltBD {
    [Guid("488624A0-9615-4046-8FB8-A549A12CB5F4")]
    [ComVisible(true)]
    public interface IKNmRcalt {
        /// <summary>
        /// In KNmRcalt this must run before any other member; it keeps both values for later
        /// reconnects.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);        
     
        /// <summary>
        /// Returns 1 on failure, a transport failure included, as InicializaServer checks.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg); 
        void BuscarPathProgramaArreglo(object pArrPrograma , string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT ) ;
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
