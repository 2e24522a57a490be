// Stand-in for the Kactus application server: hosts the contract IRemoteAppService (IKNmIcspbWCF) in memory,
// over the same NetTcpBinding as KactusDiscovery.ServiceWrapper, with one user and password.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using ComBridge.ServiceReference;

namespace AppServer
{
    public class KactusServer
    {
        public readonly string User;
        public readonly string Password;
        /*proveedores: paquetes de datos por nombre, compartidos por todas las sesiones*/
        public readonly Dictionary<string, List<byte[]>> Providers = new Dictionary<string, List<byte[]>>();
        public readonly Uri Address;
        int sessions;
        Host host;

        public KactusServer(string hostPort, string service, string user, string password)
        {
            Address = new Uri("net.tcp://" + hostPort + "/" + service);
            User = user;
            Password = password;
        }

        public void Open()
        {
            host = new Host(this);
            host.AddServiceEndpoint(typeof(IRemoteAppService), new NetTcpBinding(SecurityMode.None), Address);
            host.Open();
        }

        public void Close()
        {
            host.Close();
        }

        internal int NewSession()
        {
            lock (this) return ++sessions;
        }

        internal class Host : ServiceHost
        {
            public readonly KactusServer Server;

            public Host(KactusServer server) : base(typeof(RemoteAppService))
            {
                Server = server;
            }
        }

        static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("uso: AppServer.exe servidor:puerto servicio usuario clave");
                Environment.Exit(2);
            }
            KactusServer server = new KactusServer(args[0], args[1], args[2], args[3]);
            server.Open();
            Console.WriteLine("Escuchando en " + server.Address);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
