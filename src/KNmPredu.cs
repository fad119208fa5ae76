using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmPreduBD
{
    [Guid("15C6A63B-D237-490C-A4F4-F9EEEC2DC661")]
    [ProgId("KNmPreduBD.KNmPredu")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmPredu : IKNmPredu, Midas.IAppServer, IDisposable
    {
        ServiceReference.IKNmPreduWCF com;

        /// <summary>
        /// User-facing text sent in place of the exception message when the channel times out or
        /// fails. The exception type name is put in front of it.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// These hold the values from the last Set_Appserver and ProgramLogin calls.
        /// InicializaServer uses them to rebuild the channel and log in again without asking the
        /// COM caller.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        string g_host;
        string g_port;

        public KNmPredu()
        {
        }

        /// <summary>
        /// Vuelve a instanciar el servidor WCF en caso de que se haya caído la conexión anterior
        /// </summary>
        private void InicializaServer()
        {
            //Se aborta el canal que falló, para no dejarlo abierto al reemplazarlo
            ((IClientChannel)com).Abort();

            //Se instancia el servidor utilizando de nuevo el método original
            Set_Appserver(g_host, g_port);

            //Se vuelve a realizar el login de usuario
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) throw new COMException(g_Txterror);
        }

        /// <summary>
        /// This sets the endpoint for every later call. The two values are stored first so that a
        /// reconnect can call this method again with the same arguments.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            com = (new ServiceWrapper<ServiceReference.IKNmPreduWCF>(host, port)).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The order of the catch blocks matters. FaultException derives from
        /// CommunicationException, so it has to come first, or server faults would trigger a
        /// reconnect instead of being passed to the caller. TimeoutException is not a
        /// CommunicationException and needs its own block. The retry runs inside a catch block, so
        /// an exception from the second attempt skips the sibling catch blocks and reaches COM
        /// unwrapped. Only one retry ever happens.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                // A null result goes back to COM as DBNull, which the caller sees as a Null
                // variant rather than an empty reference.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? System.DBNull.Value;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Cuando entra acá es porque el canal fallo, generalmente debido a inactividad
                //Entonces inicializamos nuevamente el servidor
                InicializaServer();

                //Y reintentamos el método, si falla de nuevo toca revisar como esta que el servidor si esta bien
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? System.DBNull.Value;
            }
            catch (System.TimeoutException)
            {
                //Esto es el timeout del canal Iniciado por código
                InicializaServer();
                //Y reintentamos el método, si falla de nuevo toca revisar como esta que el servidor si esta bien
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? System.DBNull.Value;

            }
            catch (Exception ex)
            {
                //Mostrar un error, envía siempre el fulltrace
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Params is sent as an object array. DBNull becomes "", and any value that is not an array
        /// is wrapped in a one-element array. For example, Params = 5 is sent as { 5 }, and DBNull
        /// is sent as { "" }.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            //Manejo de nulos
            if (CommandText == null) CommandText = ""; //Para compatibilidad con versiones anteriores de abstract, si compila es porque en versiones anteriores aquí hubo un error, es compatible con anteriores
            if (Params is System.DBNull) Params = "";

            object[] strParams;

            if (Params is object[] & !(Params is System.DBNull))
            {
                strParams = (object[])(Params);
            }
            else
            {
                strParams = new object[1]{ Params};
            }

            try
            {
                Object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref strParams, ref OwnerData);
                // Once the call succeeds, Params is always reset to "" for the caller. Whatever
                // the service returns through strParams is not copied back.
                Params = "";
                return response;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Cuando entra acá es porque el canal fallo, generalmente debido a inactividad
                //Entonces inicializamos nuevamente el servidor
                InicializaServer();

                //Y reintentamos el método, si falla de nuevo toca revisar como esta que el servidor si esta bien
                Object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref strParams, ref OwnerData);
                Params = "";
                return response;
            }
            catch (System.TimeoutException)
            {
                //Esto es el timeout del canal Iniciado por código
                InicializaServer();

                //Y reintentamos el método, si falla de nuevo toca revisar como esta que el servidor si esta bien
                Object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref strParams, ref OwnerData);
                Params = "";
                return response;

            }
            catch (Exception ex)
            {
                //Mostrar un error, envía siempre el fulltrace
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as { "" }. Any other value must already be an object array. The cast
        /// happens before the try block, so a non-array Data reaches the caller as an
        /// InvalidCastException instead of a COMException.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            //Manejo de nulos
            object[] tmpArray;

            if (Data is System.DBNull)
            {
                tmpArray = new object[1] { "" };
            }
            else
            {
                tmpArray = (Object[])Data;
            }
            

            try
            {
                // A communication failure reconnects and tries once more, but a timeout is reported
                // with the inactivity message.
                return com.AS_DataRequest(ProviderName, tmpArray);
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Cuando entra acá es porque el canal fallo, generalmente debido a inactividad
                //Entonces inicializamos nuevamente el servidor
                InicializaServer();

                //Y reintentamos el método, si falla de nuevo toca revisar como esta que el servidor si esta bien
                return com.AS_DataRequest(ProviderName, tmpArray);
            }
            catch (System.TimeoutException ex)
            {
                //Mostrar un error, envía siempre el fulltrace
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                //Mostrar un error, envía siempre el fulltrace
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This follows the same pattern as AS_DataRequest: a communication failure gets one
        /// reconnect and retry, and a timeout is passed on as a COMException.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Cuando entra acá es porque el canal fallo, generalmente debido a inactividad
                //Entonces inicializamos nuevamente el servidor
                InicializaServer();

                //Y reintentamos el método, si falla de nuevo toca revisar como esta que el servidor si esta bien
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                //Mostrar un error, envía siempre el fulltrace
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Behaves the same way as AS_GetProviderNames. OwnerData is passed by reference to both
        /// the first call and the retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Cuando entra acá es porque el canal fallo, generalmente debido a inactividad
                //Entonces inicializamos nuevamente el servidor
                InicializaServer();

                //Y reintentamos el método, si falla de nuevo toca revisar como esta que el servidor si esta bien
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                //Mostrar un error, envía siempre el fulltrace
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Behaves the same way as AS_GetProviderNames, with one reconnect on a communication
        /// failure.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Cuando entra acá es porque el canal fallo, generalmente debido a inactividad
                //Entonces inicializamos nuevamente el servidor
                InicializaServer();

                //Y reintentamos el método, si falla de nuevo toca revisar como esta que el servidor si esta bien
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                //Mostrar un error, envía siempre el fulltrace
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This call is never retried. Every failure becomes a COMException, and a communication
        /// failure keeps the original message text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                //Mostrar un error, envía siempre el fulltrace
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other methods, communication failures and timeouts do not throw here. They
        /// return 1, set p_data_out to 0 and put the exception message in p_txtError. Fault and
        /// cast errors still throw a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // The input is saved before the cast so that InicializaServer can replay exactly
                // what the caller sent. That happens even if this attempt fails.
                g_data_in = p_data_in;

                // The COM caller must pass an object array. Any other type throws and ends up as a
                // COMException.
                object[] pDataOut;

                int resp = com.ProgramLogin((object[])p_data_in, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                
                return resp;
            }
            catch (FaultException Exs)
            {
                throw new COMException(Exs.Message);
            }
            catch (CommunicationException Exs)
            {
                p_data_out = 0;
                p_txtError = Exs.Message;
                return 1;
            }
            catch (System.TimeoutException Exs)
            {
                p_data_out = 0;
                p_txtError = Exs.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }

        /// <summary>
        /// Generic has no retry. DBNull input is sent as { "" }, and any other value must be an
        /// object array. The cast happens before the try block.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            //Manejo de nulos
            object[] tmpArreglo;

            if (pDataIN is System.DBNull)
            {
                tmpArreglo = new object[1] { "" };   
            }
            else
            {
                tmpArreglo = (Object[])pDataIN;
            }

            try
            {

                object[] outputData;
                int resp = com.Generic(tmpArreglo, out outputData);
                pDataOUT = outputData;

                return resp;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType ().FullName + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
  
        /// <summary>
        /// The server date comes from the service, not from the local clock. Errors are not
        /// retried.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
  
        /// <summary>
        /// pArrPrograma must be an object array. The output array is returned boxed as an object,
        /// as COM expects.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] outputData;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out outputData);
                pDataOUT = outputData;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
  
        /// <summary>
        /// No retry is done. The returned integer comes straight from the service.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// No retry is done. The value is sent as an object array, and the service keeps it for the
        /// session.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The retry blocks declare their own variables because the ones inside the try block are
        /// out of scope there. pDataIN is cast again from the caller's value. pStError is
        /// reassigned on every successful path.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] outputData;
                int Resp = com.EjecutarSQL((object[])pDataIN, out outputData, out pStError);
                pDataOUT = outputData;
                return Resp;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Cuando entra acá es porque el canal fallo, generalmente debido a inactividad
                //Entonces inicializamos nuevamente el servidor
                InicializaServer();

                //Y reintentamos el método, si falla de nuevo toca revisar como esta que el servidor si esta bien
                object[] outputData;
                int Resp = com.EjecutarSQL((object[])pDataIN, out outputData, out pStError);
                pDataOUT = outputData;
                return Resp;
            }
            catch (System.TimeoutException)
            {
                //Esto es el timeout del canal Iniciado por código
                InicializaServer();

                //Y reintentamos el método, si falla de nuevo toca revisar como esta que el servidor si esta bien
                object[] outputData;
                int Resp = com.EjecutarSQL((object[])pDataIN, out outputData, out pStError);
                pDataOUT = outputData;
                return Resp;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A faulted WCF channel has to be aborted, because Close on a faulted channel throws.
        /// Closing any other channel ends the server session gracefully. Nothing happens if
        /// Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The proxy returned by the wrapper is also the client channel, so this cast is
                // how its state is reached.
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
