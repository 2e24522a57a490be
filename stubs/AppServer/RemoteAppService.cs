// Stand-in for the Kactus application server: one instance per session, answering from the call's arguments,
// the session and the in-memory providers of its KactusServer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ComBridge.ServiceReference;

namespace AppServer
{
    /*el WCF de Mono entrega el mensaje de una FaultException solo con los detalles*/
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class RemoteAppService : IRemoteAppService
    {
        int session;
        string company = "";

        KactusServer Server
        {
            get { return ((KactusServer.Host)OperationContext.Current.Host).Server; }
        }

        void CheckLogin()
        {
            if (session == 0)
                throw new FaultException("La sesion no ha ingresado al servidor de aplicaciones");
        }

        List<byte[]> Provider(string ProviderName)
        {
            CheckLogin();
            List<byte[]> packets;
            lock (Server.Providers)
            {
                if (!Server.Providers.TryGetValue(ProviderName, out packets))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                return packets;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN == null || pDataIN.Length < 2 || !Equals(pDataIN[0], Server.User) || !Equals(pDataIN[1], Server.Password))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no validos";
                return 1;
            }
            session = Server.NewSession();
            pDataOUT = new object[] { Server.User, session };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (Server.Providers)
            {
                if (!Server.Providers.ContainsKey(ProviderName))
                    Server.Providers[ProviderName] = new List<byte[]>();
                Server.Providers[ProviderName].Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<byte[]> packets = Provider(ProviderName);
            lock (Server.Providers)
            {
                byte[][] records = packets.Take(Count < 0 ? packets.Count : Count).ToArray();
                RecsOut = records.Length;
                return records.SelectMany(r => r).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return ProviderName + ":" + Provider(ProviderName).Count + ":" + string.Join("|", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (Server.Providers)
                return string.Join(",", Server.Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Provider(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            /*el primer paquete que empieza con Row*/
            byte[] row = (byte[])Row;
            List<byte[]> packets = Provider(ProviderName);
            lock (Server.Providers)
                return packets.FirstOrDefault(p => p.Take(row.Length).SequenceEqual(row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = CommandText + ":" + Provider(ProviderName).Count;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(p => (object)(company + "/" + pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            string sql = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (sql.Trim() == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = new object[] { company, sql };
            pStError = "";
            return 0;
        }
    }
}
