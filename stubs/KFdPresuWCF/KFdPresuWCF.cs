// Stand-in for the KFdPresuWCF service of the Kactus app server, which is not rebuilt here.
// Each answer is computed from the call's input; each session keeps its user and company,
// the provider packets are kept for the life of the process. Run with Mono: KFdPresuWCF.exe <port>
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KFdPresuBD.ServiceReference;

namespace KFdPresuWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KFdPresuWCF : IKFdPresuWCF
    {
        private static readonly Dictionary<string, object> paquetes = new Dictionary<string, object>();
        private string usuario;
        private object empresa;

        public static void Main(string[] args)
        {
            string direccion = "net.tcp://localhost:" + args[0] + "/KFdPresuWCF";
            ServiceHost host = new ServiceHost(typeof(KFdPresuWCF), new Uri(direccion));
            host.AddServiceEndpoint(typeof(IKFdPresuWCF), new NetTcpBinding(SecurityMode.None), "");
            host.Description.Behaviors.Add(new Fallas());
            host.Open();
            Console.WriteLine("KFdPresuWCF escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Registrar(string operacion, params object[] datos)
        {
            Console.WriteLine(operacion + " " + string.Join(" | ", datos));
            if (this.usuario == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        private static object Paquete(string ProviderName)
        {
            lock (paquetes)
            {
                if (!paquetes.ContainsKey(ProviderName))
                {
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                }
                return paquetes[ProviderName];
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + (pDataIN == null ? "" : string.Join(" | ", pDataIN)));
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no indicado";
                return 1;
            }
            this.usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { this.usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.Registrar("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.Registrar("BuscarPathProgramaArreglo", string.Join(",", pArrPrograma), pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pArrPrograma[i] + ".exe");
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Registrar("AsignaEmpresa", pDataIN);
            this.empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Registrar("EjecutarSQL", pDataIN);
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = new object[] { this.usuario, this.empresa, pDataIN[0] };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.Registrar("AS_ApplyUpdates", ProviderName, MaxErrors);
            lock (paquetes)
            {
                paquetes[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            this.Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText);
            object paquete = Paquete(ProviderName);
            RecsOut = 1;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Registrar("AS_DataRequest", ProviderName);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            this.Registrar("AS_GetProviderNames");
            lock (paquetes)
            {
                return string.Join(",", paquetes.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.Registrar("AS_GetParams", ProviderName);
            return Paquete(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.Registrar("AS_RowRequest", ProviderName, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Registrar("AS_Execute", ProviderName, CommandText, Params);
        }
    }

    /// <summary>
    /// Mono responde a cualquier excepción con una falla genérica y sin RelatesTo, que el cliente no reconoce:
    /// aquí la falla lleva el mensaje de la excepción y responde al mensaje recibido.
    /// </summary>
    public class Fallas : IServiceBehavior, IErrorHandler
    {
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message), null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher despachador in serviceHostBase.ChannelDispatchers)
            {
                despachador.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
