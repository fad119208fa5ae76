using System;
using System.Runtime.InteropServices;

namespace KNmPreduBD
{
    /// <summary>
    /// Librería para interactuar con la interfaz de KNmPredu
    /// </summary>
    [Guid("58D3F3C2-63E0-4667-8AFE-85CAA8E8EE22")]
    [ComVisible(true)]
    public interface IKNmPredu
    {
        /// <summary>
        /// Función que inicializa el servidor con las configuraciones dadas
        /// </summary>
        void Set_Appserver(string host, string port);

        /// <summary>
        /// Función que Abre y cierra la sesion de un programa referenciado en kar_programa1
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        /// <summary>
        /// Función que consume un servicio genérico arbitrario que devuelve un entero y un arreglo
        /// </summary>
        int Generic(object pDataIN, out object pDataOUT);

        /// <summary>
        /// Función que busca la fecha del servidor (Se usa para hacer vinculaciones automáticas de fecha
        /// </summary>
        DateTime BuscarFechaServidor();

        ///<summary>
        ///Función que consume un servicio que actualiza los datos de una salida.
        ///</summary>
        void ActualizarSalidas(string pStCodProg);

        /// <summary>
        /// Función que busca la ruta software de un programas
        /// </summary>
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        /// <summary>
        /// Función que llama al procedimiento de generacion de consecutivo para las RMT
        /// </summary>
        int GenerarRMT(object pDataIN);

        /// <summary>
        /// Función que informa la empresa la cual se usara como referencia para los usuarios invitados
        /// </summary>
        void AsignaEmpresa(object pDataIN);

        /// <summary>
        /// Función que consume un servicio la cual contiene un query
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
