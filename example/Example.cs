// Does the COM client's part, since there is no COM here: example HOST PORT USER PASSWORD
using System;
using KactusComBridge;

class Example
{
    static void Main(string[] args)
    {
        KactusServiceProxy proxy = new KactusServiceProxy();
        proxy.Set_Appserver(args[0], args[1]);

        object dataOut;
        string error;
        int result = proxy.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + error);
        Console.WriteLine("BuscarFechaServidor: " + proxy.BuscarFechaServidor());
        Console.WriteLine("AS_GetProviderNames: " + proxy.AS_GetProviderNames());
        proxy.Dispose();
    }
}
