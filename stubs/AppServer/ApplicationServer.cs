// Stand-in for the application server behind Gateway.ServiceReference.IGatewayService, which can't
// be had here: every answer is computed from the call's own input, and each call prints one line.
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Threading;
using Gateway.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ApplicationServer : IGatewayService
    {
        /// <summary>
        /// The data kept by AS_ApplyUpdates, one store for the whole server so it outlives a session.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> Providers = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// The user of this session's login; null until ProgramLogin has succeeded.
        /// </summary>
        private string user;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(ApplicationServer), new Uri("net.tcp://localhost:" + port + "/"));
            host.AddServiceEndpoint(typeof(IGatewayService), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("Application server stand-in listening on net.tcp://localhost:" + args[0] + "/, Enter stops it");
            // With no console (stdin at its end) it runs until it is killed.
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            host.Close();
        }

        private static string Show(object value)
        {
            if (value is object[] values)
            {
                return "{" + string.Join(", ", Array.ConvertAll(values, Show)) + "}";
            }
            if (value is byte[] bytes)
            {
                return "byte[] " + BitConverter.ToString(bytes);
            }
            return value == null ? "null" : value.ToString();
        }

        /// <summary>
        /// Prints the call and refuses it in a session that has not logged in.
        /// </summary>
        private void Enter(string operation, params object[] inputs)
        {
            Console.WriteLine(operation + " " + string.Join(" ", Array.ConvertAll(inputs, Show)));
            if (user == null)
            {
                throw new FaultException("No session: log in with ProgramLogin first");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Show(pDataIN));
            string login = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(login))
            {
                pDataOUT = new object[0];
                pStError = "The user is missing";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Enter("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Enter("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object data;
            RecsOut = Providers.TryGetValue(ProviderName, out data) ? 1 : 0;
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Enter("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Enter("AS_GetProviderNames");
            return string.Join(",", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Enter("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Enter("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Enter("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Enter("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Enter("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Enter("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Enter("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Enter("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Enter("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Enter("EjecutarSQL", (object)pDataIN);
            return Echo(pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Enter("Procesar", (object)pDataIn);
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Enter("Progreso", (object)pDataIn);
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        public int ConsultaWeb(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Enter("ConsultaWeb", (object)pDataIn);
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        /// <summary>
        /// The answer of the calls that hand their input back: the array, its length and no error.
        /// </summary>
        private static int Echo(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }
    }
}
