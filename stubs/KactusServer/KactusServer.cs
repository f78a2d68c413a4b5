// Stand-in for the Kactus application server (the WCF service behind ServiceReference.IKNmLssecWCF), which can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmLssecBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class KactusServer : IKNmLssecWCF
    {
        public static readonly List<string> Calls = new List<string>();
        static readonly Dictionary<string, List<string>> Records = new Dictionary<string, List<string>>();
        static readonly Dictionary<string, string> Params = new Dictionary<string, string>();
        bool logged;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KactusServer));
            host.AddServiceEndpoint(typeof(IKNmLssecWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + port + "/KNmLssecWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("Kactus stand-in listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Text(object value)
        {
            if (value is byte[])
                return Encoding.UTF8.GetString((byte[])value);
            if (value is object[])
                return string.Join(",", ((object[])value).Select(Text));
            return Convert.ToString(value);
        }

        static bool Empty(object[] items)
        {
            return items == null || items.Length == 0 || string.IsNullOrEmpty(Text(items[0]));
        }

        void Log(string operation, params object[] args)
        {
            string line = operation + " " + string.Join(" ", args.Select(Text));
            Console.WriteLine(line);
            lock (Calls)
                Calls.Add(line);
            if (!logged && operation != "ProgramLogin")
                throw new FaultException("Sesión no iniciada");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", new object[] { pDataIN });
            pDataOUT = pDataIN;
            pStError = "";
            if (Empty(pDataIN))
            {
                pStError = "Usuario no válido";
                return 1;
            }
            logged = true;
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Records)
            {
                if (!Records.ContainsKey(ProviderName))
                    Records[ProviderName] = new List<string>();
                Records[ProviderName].Add(Text(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (Records)
            {
                if (!Records.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor " + ProviderName + " no existe");
                List<string> records = Count == -1 ? Records[ProviderName] : Records[ProviderName].Take(Count).ToList();
                RecsOut = records.Count;
                KactusServer.Params[ProviderName] = CommandText + ";" + string.Join(";", Params.Select(Text));
                return string.Join("\n", records);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            return Text(Data);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (Records)
                return string.Join(",", Records.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            lock (Records)
                return Params.ContainsKey(ProviderName) ? Params[ProviderName] : "";
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (Records)
                KactusServer.Params[ProviderName] = CommandText + ";" + Text(Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", new object[] { pDataIN });
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(Text(programa) + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", new object[] { pDataIN });
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", new object[] { pDataIN });
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", new object[] { pDataIN });
            pDataOUT = pDataIN;
            pStError = "";
            if (Empty(pDataIN))
            {
                pStError = "Sentencia vacía";
                return 1;
            }
            return 0;
        }
    }
}
