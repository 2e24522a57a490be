// The COM host's part: the Delphi client creates KNmIcspbBD.KNmIcspb (ComBridge.AppServerComAdapter),
// points it at the application server, logs in and makes a data call.
using System;
using System.Runtime.InteropServices;
using ComBridge;

namespace Example
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Exit code 2 means wrong usage, 1 a refused login or a COM error, 0 success.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("uso: Example.exe servidor:puerto servicio usuario clave");
                return 2;
            }
            AppServerComAdapter adapter = new AppServerComAdapter();
            try
            {
                // Called before any other call, as StandIn does in the tests.
                adapter.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int result = adapter.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                // dataOut is cast to object[] only when result is 0; after a dropped connection
                // the tests expect it to be 0, not an array.
                Console.WriteLine("ProgramLogin: " + result + " " + (result == 0 ? string.Join(" ", (object[])dataOut) : error));
                if (result != 0)
                    return 1;
                Console.WriteLine("BuscarFechaServidor: " + adapter.BuscarFechaServidor());
                return 0;
            }
            catch (COMException ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                // Runs on every path, the early return after a refused login included.
                adapter.Dispose();
            }
        }
    }
}
