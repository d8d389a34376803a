// Stand-in for the application server behind IKBpZalteroWCF, not the real back end: it answers
// every call from the call's input and its own session, and writes one line per call.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Text;
using KBpZalteroBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKBpZalteroWCF
    {
        private String usuario;
        private String salidas;
        private String empresa;
        private List<String> proveedores = new List<String>();

        public static void Main(String[] args)
        {
            ServiceHost host = Abrir(Int32.Parse(args[0]));
            Console.WriteLine("Servidor de aplicacion (stand-in) en net.tcp://localhost:" + args[0] + "/, Enter termina");
            Console.ReadLine();
            host.Close();
        }

        public static ServiceHost Abrir(Int32 puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorAplicacion), new Uri("net.tcp://localhost:" + puerto + "/"));
            host.AddServiceEndpoint(typeof(IKBpZalteroWCF), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            return host;
        }

        /// <summary>
        /// Writes the call's line and faults until the session has logged in.
        /// </summary>
        private void Registrar(String linea)
        {
            Console.WriteLine(linea);
            if (usuario == null)
                throw new FaultException("Sesion sin login: " + linea);
        }

        private void Proveedor(String linea, String ProviderName)
        {
            Registrar(linea);
            if (!proveedores.Contains(ProviderName)) proveedores.Add(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            String user = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            Console.WriteLine("ProgramLogin " + user);
            pDataOUT = null;
            pStError = "";
            if (user == "")
            {
                pStError = "Usuario vacio: login rechazado";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { usuario, pDataIN.Length };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic " + String.Join(",", pDataIN));
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas " + pStCodProg + " (antes " + salidas + ")");
            salidas = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo " + String.Join(",", pArrPrograma) + " " + pStTipUsua + " " + pStCodUsua);
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = pStParams + "\\" + pArrPrograma[i] + ".exe";
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT " + String.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa " + String.Join(",", pDataIN) + " (antes " + empresa + ")");
            empresa = String.Join(",", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            String sentencia = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            Registrar("EjecutarSQL " + sentencia);
            pDataOUT = null;
            pStError = "";
            if (sentencia == "")
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = new object[] { sentencia, pDataIN.Length - 1 };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor("AS_ApplyUpdates " + ProviderName + " " + Delta + " " + MaxErrors, ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Proveedor("AS_GetRecords " + ProviderName + " " + Count + " " + CommandText, ProviderName);
            RecsOut = Params.Length;
            return Encoding.UTF8.GetBytes(ProviderName + "|" + CommandText.Trim() + "|" + String.Join("|", Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor("AS_DataRequest " + ProviderName, ProviderName);
            return ProviderName + ":" + String.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return String.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor("AS_GetParams " + ProviderName, ProviderName);
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor("AS_RowRequest " + ProviderName, ProviderName);
            return ProviderName + ":" + Row + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor("AS_Execute " + ProviderName + " " + CommandText, ProviderName);
            Params = CommandText + "(" + Params + ")";
        }
    }
}
