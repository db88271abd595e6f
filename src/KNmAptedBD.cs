/*
 * Exposes a COM object that forwards each call to a sessionful WCF service through the channel
 * held in com, and turns every failure into a COMException for the COM caller. Callers must first
 * call Set_Appserver to build the channel and then ProgramLogin, whose input is kept so the login
 * can be replayed. On a communication failure, several methods call InicializaServer, which
 * rebuilds the channel, logs in again with the stored values and then retries the call once. COM
 * variants are adapted before sending: DBNull becomes a one-element array holding an empty string,
 * and other inputs are cast to object arrays. Dispose closes the channel, or aborts it if it is
 * faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmAptedBD.ServiceReference;

namespace KNmAptedBD
{
    /// <summary>
    /// AutoDual gives COM clients a dual class interface over every public member, including the
    /// AS_ methods that IKNmApted itself does not declare.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("B6AC3E14-C70D-4020-89F2-94D4FDD5F725")]
    [ProgId("KNmAptedBD.KNmApted")]
    [ComVisible(true)]
    public class KNmApted : IKNmApted, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The constructor does nothing, so com stays null until Set_Appserver runs. Any forwarded
        /// call made before that hits a NullReferenceException, which the general handlers report
        /// as a COMException whose text starts with "System.NullReferenceException".
        /// </summary>
        public KNmApted()
        {
            
        }

        /// <summary>
        /// This text is appended to the exception type name for timeout and communication reports.
        /// The AS_ methods join the two with no separator, giving "System.TimeoutException"
        /// followed directly by the text, while the later methods put two spaces between them.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Rebuilds the channel from the stored Set_Appserver values and replays the stored login.
        /// It throws only when the login returns 1. ProgramLogin returns 0 on communication or
        /// timeout errors, so a reconnect that cannot reach the server does not throw here; the
        /// retried call that follows fails instead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        #region Appserver Delphi
        /// <summary>
        /// This is replaced on every Set_Appserver, including reconnects, so any call made after
        /// InicializaServer uses the new channel.
        /// </summary>
        private ServiceReference.IKNmAptedWCF com;
        /// <summary>
        /// This holds the last login input, set by ProgramLogin and replayed by InicializaServer.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        /// <summary>
        /// Of the two login outputs, only this error text is read, and only when the replayed login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// These are the endpoint values kept so that InicializaServer can rebuild the channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;


        /// <summary>
        /// Sends a delta to the service. A communication failure triggers one reconnect and resend,
        /// but a timeout does not resend.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            try
            {
                //Llama al Wrapper
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant rather than an empty one.
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                return resultado;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler must come
                // first. Server-side faults are reported with their message only, and no reconnect
                // is attempted.
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // The retry runs inside the catch block, so if it fails again, its exception
                // escapes without passing through the handlers below.
                this.InicializaServer();
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount,ref OwnerData);
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                return resultado;
                
            }
            catch (TimeoutException e)
            {
                // The server may have applied the delta before the timeout, so it is not sent
                // again: the session is rebuilt for the next call and the timeout is reported.
                this.InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Reads records from a provider. Communication failures and timeouts both trigger one
        /// reconnect and a repeated read.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            
            //Reviso si los parámetro son null
            if (CommandText == null) CommandText = "";
            // The empty string set here is then wrapped by the check below into the array {""}.
            if (Params is DBNull) Params = "";
            object[] Params2;

            // For example, an object[] {1, 2} is passed through unchanged, a scalar 5 becomes {5},
            // and DBNull becomes {""}.
            if (Params is object[] && !(Params is DBNull))
            {
                Params2 = (object[])Params;
            }
            else
            {
                Params2 = new object[1];
                Params2[0] = Params;
            }
            
            try
            {
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);


                // The caller's ref Params always comes back as an empty string; whatever the
                // service writes into Params2 is not copied back.
                Params = "";
                return resultado;
            }
            catch (FaultException e)
            {
                //Traspaso la excepción al tipo de excepción mas general
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                object resultado=com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);


                Params = "";

                return resultado;
               
            }
            catch (TimeoutException e)
            {
                // Unlike AS_ApplyUpdates, a timeout here rebuilds the session and repeats the
                // read.
                this.InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);


                Params = "";
                
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] DataSend;

            //Reviso si los parámetro son null
            if (!(Data is DBNull))
            {
                // This cast runs outside the try, so a non-array Data raises an
                // InvalidCastException without being wrapped by the handlers below.
                DataSend = (object[])Data;
            }
            else
            {
                DataSend = new object[1];
                DataSend[0] = "";
            }

            //Esto hace un llamada remota la cual se comunicará con un servidor remoto


            try
            {
                return com.AS_DataRequest(ProviderName,DataSend);
            } 
            catch (FaultException e)
            {
                //Traspaso la excepción al tipo de excepción mas general
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                
                return com.AS_DataRequest(ProviderName,DataSend);
                
            } 
            catch (TimeoutException e)
            {
                // A timeout is reported with the inactivity message, and no reconnect is made.
                throw new COMException(e.GetType().FullName + Message);
                
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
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
                //Traspaso la excepción al tipo de excepción mas general
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Like the other reconnecting calls, this retries exactly once after
                // InicializaServer has rebuilt the channel and logged in again.
                this.InicializaServer();
                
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
            catch (FaultException e)
            {
                //Traspaso la excepción al tipo de excepción mas general
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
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
                return com.AS_RowRequest(ProviderName, Row, RequestType,ref OwnerData);
            }
            catch (FaultException e)
            {
                //Traspaso la excepción al tipo de excepción mas general
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                this.InicializaServer();
                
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
        /// Runs a command on the provider. This is the only AS_ method that reports a communication
        /// failure without reconnecting or retrying.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
               
                com.AS_Execute(ProviderName, CommandText, ref Params,ref OwnerData);
                
            }
            catch (FaultException e)
            {
                //Traspaso la excepción al tipo de excepción mas general
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Only the WCF message is passed on here, with no type name and no inactivity
                // text.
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
        #endregion

        #region Servidor Datasnap
        /// <summary>
        /// Forwards the login and returns the service's result code. InicializaServer treats a
        /// result of 1 as failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast, so even a value that fails the cast becomes
                // the one InicializaServer replays.
                g_data_in = p_data_in;
                Object[] pDataIn = (object[])p_data_in;
                Object[] dataOut;
                
                int resultado=com.ProgramLogin(pDataIn, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication and timeout errors do not throw. They return 0, set p_data_out to
                // a boxed 0 and put the message in p_txtError.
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
                // The general handler, which also catches an InvalidCastException from a non-array
                // input, passes on only the message, without the type name used elsewhere.
                throw new COMException(e.Message);
            }

        }

        /// <summary>
        /// Sends an array to the service's Generic operation and returns its result code and output
        /// array. No reconnect is attempted.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pdataIN2;
            if (pDataIN is DBNull)
            {
                pdataIN2 = new object[1];
                pdataIN2[0] = "";
            }
            else
            {
                // This cast is outside the try, so a non-array, non-DBNull input escapes as an
                // unwrapped InvalidCastException.
                pdataIN2 = (object[])pDataIN;
            }
            try
            {
                Object[] dataOut;
                int resultado=com.Generic(pdataIN2, out dataOut);

                pDataOUT = dataOut;

                return resultado;
                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A communication failure is reported with the inactivity message, the same as a
                // timeout.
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
        /// Función para retornar la fechar del servidor
        /// </summary>
        /// <returns></returns>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, reports put two spaces between the type name and the message.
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
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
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
               // These casts run inside the try, so a non-array input is reported through the
               // general handler as a COMException starting with "System.InvalidCastException".
               Object[] ArrPrograma=(Object[])pArrPrograma;
               Object[] dataOut;
               
               com.BuscarPathProgramaArreglo(ArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
               pDataOUT = dataOut;
                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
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

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] pDataIN2 = (object[])pDataIN;

                return com.GenerarRMT(pDataIN2);
                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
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
                Object[] pDataIN2 =(Object[]) pDataIN;
                com.AsignaEmpresa(pDataIN2);
                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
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
        /// Runs a statement on the server and returns its code, output array and error text. A
        /// communication failure gets one reconnect and retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pDataIN2 = (object[])pDataIN;

                object[] dataOut;
                
                int resultado=com.EjecutarSQL(pDataIN2, out dataOut, out pStError);
                pDataOUT = dataOut;

                return resultado ;
                
            }
            catch (FaultException e)
            {
                
                throw new COMException(e.Message);
                
            } 
            catch (CommunicationException e)
            {
                
                // The input is cast again here because pDataIN2 is scoped to the try block; both
                // casts yield the same array.
                this.InicializaServer();
                Object[] pDataIN3 = (object[])pDataIN;

                object[] pDataOUT2;
                
                int resultado =com.EjecutarSQL(pDataIN3, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return resultado;
                
            }
            catch (TimeoutException e)
            {
                // The server may have run the statement before the timeout, so it is not sent
                // again: the session is rebuilt for the next call and the timeout is reported.
                this.InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        #endregion
        
        /// <summary>
        /// Función para enviar parámetros para buscar el wsdl
        /// </summary>
        /// <param name="valueA"></param>
        /// <param name="valueB"></param>
        public void Set_Appserver(string valueA, string valueB)
        {
            //Guardo parámetros
            g_valueA = valueA;
            // These values are stored so that InicializaServer can rebuild the channel with the
            // same endpoint.
            g_valueB = valueB;

            // Aborts the previous channel and replaces com with a new one. ProgramLogin must be
            // called again after this, because the service session starts without a login.
            if (com != null) ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKNmAptedWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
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

    /// <summary>
    /// Declares the COM-visible interface for the login, generic, SQL and helper calls. The AS_
    /// methods reach COM through the class's other interfaces and its dual class interface.
    /// </summary>
    [Guid("73983E96-4BF0-4BB1-8D8B-80F82DDFCF5D")]
    [ComVisible(true)]
    public interface IKNmApted
    {
        void Set_Appserver(string valueA, string valueB);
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
