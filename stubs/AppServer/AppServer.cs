// A plain stand-in for the remote application server: it answers IKNmSuppgWCF from what reached
// it, keeps one in-memory list per provider and has no database.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KNmSuppgBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKNmSuppgWCF
    {
        /// <summary>
        /// Seconds a session may stay idle before its next call drops it.
        /// </summary>
        public static double IdleSeconds = 600;
        private static readonly Dictionary<string, List<object>> Providers = new Dictionary<string, List<object>>();
        private DateTime lastCall = DateTime.Now;
        private object[] login;
        private object company;

        public static ServiceHost Open(string address)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKNmSuppgWCF), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            IdleSeconds = double.Parse(args[1]);
            Open(args[0]);
            Console.WriteLine("Listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Touch()
        {
            if ((DateTime.Now - this.lastCall).TotalSeconds > IdleSeconds)
            {
                OperationContext.Current.Channel.Abort();
                throw new CommunicationException("Session dropped after being idle");
            }
            this.lastCall = DateTime.Now;
        }

        private void Check()
        {
            this.Touch();
            if (this.login == null)
            {
                throw new FaultException("No login in this session");
            }
        }

        private static bool IsBlank(object[] data)
        {
            return data == null || data.Length == 0 || string.IsNullOrWhiteSpace(data[0] as string);
        }

        private static List<object> Provider(string name)
        {
            lock (Providers)
            {
                List<object> list;
                if (!Providers.TryGetValue(name ?? "", out list) || list.Count == 0)
                {
                    throw new FaultException("Provider " + name + " holds nothing");
                }
                return list.ToList();
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.Check();
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName))
                {
                    Providers[ProviderName] = new List<object>();
                }
                Providers[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            this.Check();
            List<object> records = Provider(ProviderName);
            if (Count > 0)
            {
                records = records.Take(Count).ToList();
            }
            RecsOut = records.Count;
            return string.Join(";", records) + "|" + CommandText + "|" + string.Join(";", Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Check();
            return Provider(ProviderName).Count + "|" + string.Join(";", Data);
        }

        public object AS_GetProviderNames()
        {
            this.Check();
            lock (Providers)
            {
                return string.Join(";", Providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.Check();
            return Provider(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.Check();
            return Provider(ProviderName).IndexOf(Row) + "|" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Check();
            Params = CommandText + "|" + Params + "|" + Provider(ProviderName).Count;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Touch();
            pDataOUT = null;
            if (IsBlank(pDataIN))
            {
                pStError = "Login needs a user";
                return 1;
            }
            this.login = pDataIN;
            pDataOUT = new object[] { pDataIN[0] };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.Check();
            pDataOUT = new object[] { this.login[0], this.company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.Check();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Check();
            if (string.IsNullOrWhiteSpace(pStCodProg))
            {
                throw new FaultException("The program code is blank");
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.Check();
            pDataOUT = pArrPrograma.Select(p => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Check();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Check();
            this.company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Check();
            pDataOUT = null;
            if (IsBlank(pDataIN))
            {
                pStError = "The SQL statement is blank";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
