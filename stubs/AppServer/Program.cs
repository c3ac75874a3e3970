// Stand-in for the application server of KNmGcxcsBD: the real one can't be had. It hosts the
// IKNmGcxcsWCF contract with one instance a session and answers each call from its own input,
// so that KNmGcxcs can run against it. Usage: AppServer PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmGcxcsBD.ServiceReference;

namespace AppServer
{
    // Mono's WCF puts a FaultException's own text in the fault only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmGcxcsWCF : IKNmGcxcsWCF
    {
        /// <summary>
        /// Deltas applied through AS_ApplyUpdates, by provider name, shared by all sessions.
        /// </summary>
        static readonly Dictionary<string, List<object>> Providers = new Dictionary<string, List<object>>();

        string user;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmGcxcsWCF));
            host.AddServiceEndpoint(typeof(IKNmGcxcsWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmGcxcsWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on port " + args[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void LoggedIn()
        {
            if (user == null) throw new FaultException("Login required: call ProgramLogin first");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "User and password are required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { "Logged in as " + user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LoggedIn();
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName)) Providers[ProviderName] = new List<object>();
                Providers[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        /// <summary>
        /// Returns up to Count (-1: all) of the provider's records, one a line.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            LoggedIn();
            List<object> records;
            lock (Providers)
            {
                records = Providers.ContainsKey(ProviderName) ? Providers[ProviderName].ToList() : new List<object>();
            }
            if (Count >= 0) records = records.Take(Count).ToList();
            RecsOut = records.Count;
            return string.Join("\n", records);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            LoggedIn();
            return ProviderName + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            lock (Providers)
            {
                return string.Join(",", Providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            LoggedIn();
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            LoggedIn();
            return ProviderName + ":" + RequestType + ":" + Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            LoggedIn();
            Params = ProviderName + ":" + CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            LoggedIn();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            Console.WriteLine(user + " updated the outputs of " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            Console.WriteLine(user + " works for company " + pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn();
            pDataOUT = new object[] { user + " ran: " + string.Join(" ", pDataIN) };
            pStError = "";
            return 0;
        }
    }
}
