/*
 * Starts a KactusServer on a free loopback port with one user and password and points a new
 * AppServerComAdapter at it through Set_Appserver, as a client would. Tests chain LoggedIn after
 * construction and dispose both through using.
 */
using System;
using System.Net;
using System.Net.Sockets;
using AppServer;
using ComBridge;

namespace ComBridge.Tests
{
    /*el servidor de aplicaciones de prueba en un puerto libre, y el adaptador unido a el como lo hace el cliente*/
    sealed class StandIn : IDisposable
    {
        public const string Service = "KNmIcspb";
        public readonly string HostPort;
        public KactusServer Server;
        public readonly AppServerComAdapter Adapter = new AppServerComAdapter();

        public StandIn()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so
            // KactusServer can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            HostPort = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = new KactusServer(HostPort, Service, "kactus", "secreto");
            Server.Open();
            Adapter.Set_Appserver(HostPort, Service);
        }

        public int Login(string password, out object dataOut, out string error)
        {
            return Adapter.ProgramLogin(new object[] { "kactus", password }, out dataOut, out error);
        }

        public StandIn LoggedIn()
        {
            object dataOut;
            string error;
            // The login result is ignored; tests that check it call Login directly.
            Login("secreto", out dataOut, out error);
            return this;
        }

        public void Dispose()
        {
            // Adapter first, then whichever server the Server field holds at that point.
            Adapter.Dispose();
            Server.Close();
        }
    }
}
