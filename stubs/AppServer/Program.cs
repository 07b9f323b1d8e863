// Stand-in for the application server, which can't be had here. It serves the contract
// IKNmPstdfWCF and computes each answer from the call's input and the session's state.
using KNmPstdfBD.ServiceReference;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    public class Program
    {
        /// <summary>
        /// Serves net.tcp://localhost:{port}/KNmPstdfWCF until the process is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine("Servidor escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmPstdfWCF));
            host.AddServiceEndpoint(typeof(IKNmPstdfWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmPstdfWCF");
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }
    }

    /// <summary>
    /// One instance per session: it keeps the session's user and company.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KNmPstdfWCF : IKNmPstdfWCF
    {
        /// <summary>
        /// Kept by every session of the server: the exits and each provider's packet.
        /// </summary>
        public static readonly ConcurrentQueue<string> Salidas = new ConcurrentQueue<string>();
        static readonly ConcurrentDictionary<string, object> Paquetes = new ConcurrentDictionary<string, object>();
        string usuario = "";
        string empresa = "";

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object paquete;
            Paquetes.TryGetValue(ProviderName, out paquete);
            RecsOut = Params.Length;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            OwnerData = usuario;
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("El comando a ejecutar está vacío");
            Params = CommandText;
            OwnerData = ProviderName;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario o contraseña no válidos";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Salidas.Enqueue(pStCodProg);
            Console.WriteLine("Salida del programa " + pStCodProg + " del usuario " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(nombre => (object)("Programas/" + nombre + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (string.IsNullOrEmpty(pDataIN[0] as string))
                throw new FaultException("La sentencia SQL está vacía");
            pDataOUT = new object[] { usuario, empresa, pDataIN[0] };
            pStError = "";
            return 0;
        }
    }
}
