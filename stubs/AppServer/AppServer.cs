// Stand-in for the application server: a plain host of the IKNmAptedWCF service, so that KNmApted
// has a server to talk to here. It computes each answer from the call's arguments and prints one
// line per call. It is not the real application server, which can't be had on this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmAptedBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Opens the service at net.tcp://{valueA}/{valueB} on the binding that ServiceWrapper uses.
        /// </summary>
        public static ServiceHost Open(string valueA, string valueB)
        {
            ServiceHost host = new ServiceHost(typeof(KNmAptedService));
            KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IKNmAptedWCF),
                new NetTcpBinding(SecurityMode.None), "net.tcp://" + valueA + "/" + valueB));
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("Escuchando en net.tcp://" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmAptedService : IKNmAptedWCF
    {
        private static readonly List<string> providers = new List<string>();
        private string usuario;
        private object empresa;

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{ " + string.Join(", ", arreglo.Select(Texto)) + " }";
        }

        /// <summary>
        /// Prints the call's line and, but for the login, refuses a session that has not logged in.
        /// </summary>
        private void Llamada(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + " usuario=" + usuario + " empresa=" + Texto(empresa) + ": " + Texto(argumentos));
            if (operacion != "ProgramLogin" && usuario == null)
                throw new FaultException("La sesión no ha iniciado: llame primero a ProgramLogin");
        }

        private void Provider(string operacion, string ProviderName, params object[] argumentos)
        {
            Llamada(operacion, new object[] { ProviderName }.Concat(argumentos).ToArray());
            lock (providers)
                if (!providers.Contains(ProviderName)) providers.Add(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("ProgramLogin", pDataIN);
            string usuarioIN = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = null;
            if (usuarioIN == "")
            {
                pStError = "Usuario no indicado";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return Params;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Provider("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            lock (providers)
                return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Provider("AS_GetParams", ProviderName, OwnerData);
            object recibido = OwnerData;
            OwnerData = ProviderName;
            return recibido;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Provider("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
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
                throw new FaultException("Código de programa no indicado");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", pDataIN);
            pDataOUT = null;
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
