using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using AppServer;
using KactusComBridge;
using Xunit;

/// <summary>
/// Drives KactusServiceProxy as a COM client would, against the stand-in application server
/// hosted in-process on a free loopback port.
/// </summary>
public class KactusServiceProxyTests : IDisposable
{
    readonly string port;
    ServiceHost host;
    readonly KactusServiceProxy proxy = new KactusServiceProxy();
    readonly StringWriter printed = new StringWriter();
    readonly object[] data = { "01", "A" };
    object dataOut;
    string error;

    public KactusServiceProxyTests()
    {
        // Port 0 makes the operating system assign a free port. The listener is stopped at once so
        // that AppService can bind the same number.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        // This comes before Start so that every line the host prints during the test lands in
        // `printed`.
        Console.SetOut(printed);
        // The providers are given in this order, which is why AS_GetProviderNames must give
        // exactly "dspEmpleados,dspCargos".
        host = AppService.Start("127.0.0.1", port, new[] { "dspEmpleados", "dspCargos" });
    }

    public void Dispose()
    {
        // Abort tears the host down without waiting for the proxy's open session to end.
        host.Abort();
    }

    void Login(string user)
    {
        proxy.Set_Appserver("127.0.0.1", port);
        proxy.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error);
    }

    void DropConnection()
    {
        // After the abort, the proxy's existing channel is dead. The new host knows only
        // dspEmpleados, so a dspCargos call after a drop would fault.
        host.Abort();
        host = AppService.Start("127.0.0.1", port, new[] { "dspEmpleados" });
    }

    int Printed(string line)
    {
        // Multiline makes ^ and $ match at each line, and \r? allows for a CRLF line end.
        // Regex.Escape keeps the brackets in "AsignaEmpresa [01,A]" literal. The result is the
        // number of whole lines equal to `line`.
        return Regex.Matches(printed.ToString(), "^" + Regex.Escape(line) + "\r?$", RegexOptions.Multiline).Count;
    }

    [Fact]
    public void CallBeforeSetAppserverFailsWithNullReference()
    {
        // No Set_Appserver call has been made, so there is no channel. The test expects that
        // failure to come back as a COMException whose message names NullReferenceException.
        COMException ex = Assert.Throws<COMException>(() => proxy.EjecutarSQL(data, out dataOut, out error));
        Assert.Contains("System.NullReferenceException", ex.Message);
    }

    [Fact]
    public void ConnectsAndLogsIn()
    {
        proxy.Set_Appserver("127.0.0.1", port);
        Assert.Equal(0, proxy.ProgramLogin(new object[] { "admin", "secret" }, out dataOut, out error));
        Assert.Equal(new object[] { "admin", "secret" }, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void Generic()
    {
        Login("admin");
        Assert.Equal(2, proxy.Generic(data, out dataOut));
        Assert.Equal(data, dataOut);
    }

    [Fact]
    public void BuscarFechaServidor()
    {
        Login("admin");
        // The server runs in this process, so its DateTime.Now must fall within a minute of the
        // test's clock.
        Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas()
    {
        Login("admin");
        proxy.ActualizarSalidas("P001");
        // ActualizarSalidas returns nothing, so the printed line is the only proof the call
        // reached the server.
        Assert.Equal(1, Printed("ActualizarSalidas P001"));
    }

    [Fact]
    public void BuscarPathProgramaArreglo()
    {
        Login("admin");
        proxy.BuscarPathProgramaArreglo(data, "", "A", "admin", out dataOut);
        Assert.Equal(data, dataOut);
    }

    [Fact]
    public void GenerarRMT()
    {
        Login("admin");
        Assert.Equal(2, proxy.GenerarRMT(data));
    }

    [Fact]
    public void AsignaEmpresa()
    {
        Login("admin");
        proxy.AsignaEmpresa(data);
        // Text renders the array { "01", "A" } as "[01,A]".
        Assert.Equal(1, Printed("AsignaEmpresa [01,A]"));
    }

    [Fact]
    public void EjecutarSQL()
    {
        Login("admin");
        Assert.Equal(2, proxy.EjecutarSQL(data, out dataOut, out error));
        Assert.Equal(data, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void Procesar()
    {
        Login("admin");
        Assert.Equal(2, proxy.Procesar(data, out dataOut, out error));
        Assert.Equal(data, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void Progreso()
    {
        Login("admin");
        Assert.Equal(2, proxy.Progreso(data, out dataOut, out error));
        Assert.Equal(data, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void AS_GetProviderNames()
    {
        Login("admin");
        Assert.Equal("dspEmpleados,dspCargos", proxy.AS_GetProviderNames());
    }

    [Fact]
    public void ReadsThroughAProvider()
    {
        Login("admin");
        object ownerData = "owner";
        Assert.Equal("owner", proxy.AS_GetParams("dspEmpleados", ref ownerData));
        object parameters = data;
        int recsOut;
        Assert.Equal(data, proxy.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref parameters, ref ownerData));
        Assert.Equal(2, recsOut);
        Assert.Equal("", parameters);
        Assert.Equal("row", proxy.AS_RowRequest("dspEmpleados", "row", 1, ref ownerData));
        Assert.Equal(data, proxy.AS_DataRequest("dspEmpleados", data));
    }

    [Fact]
    public void WritesThroughAProvider()
    {
        Login("admin");
        object ownerData = "owner";
        int errorCount;
        Assert.Equal("delta", proxy.AS_ApplyUpdates("dspCargos", "delta", 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
        Assert.Equal("owner", ownerData);
        object parameters = "p";
        proxy.AS_Execute("dspCargos", "UPDATE", ref parameters, ref ownerData);
        // Each argument is printed through Convert.ToString, which gives "AS_Execute dspCargos
        // UPDATE p owner".
        Assert.Equal(1, Printed("AS_Execute dspCargos UPDATE p owner"));
        Assert.Equal("p", parameters);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login("admin");
        proxy.Dispose();
        // After Dispose, a call must fail with a COMException whose message names
        // ObjectDisposedException.
        Assert.Contains("System.ObjectDisposedException", Assert.Throws<COMException>(() => proxy.Generic(data, out dataOut)).Message);
    }

    [Fact]
    public void ServerFaultIsReportedWithItsTextAndNoReconnect()
    {
        Login("admin");
        object ownerData = null;
        // dspNada is not in Providers, so CheckProvider raises a FaultException.
        COMException ex = Assert.Throws<COMException>(() => proxy.AS_GetParams("dspNada", ref ownerData));
        // The COMException text must equal the fault text exactly.
        Assert.Equal("Unknown provider dspNada", ex.Message);
        // One printed login means the proxy did not reconnect after a server fault.
        Assert.Equal(1, Printed("ProgramLogin [admin,secret]"));
    }

    [Fact]
    public void DroppedConnectionReconnectsAndLogsInAgain()
    {
        Login("admin");
        DropConnection();
        // Progreso succeeds on the dead channel, and a second login is printed. So the proxy must
        // rebuild the channel, log in again with the stored user and password, and retry the call.
        Assert.Equal(2, proxy.Progreso(data, out dataOut, out error));
        Assert.Equal(data, dataOut);
        Assert.Equal(2, Printed("ProgramLogin [admin,secret]"));

        // A write that may have reached the server is not sent again; the channel is rebuilt.
        DropConnection();
        Assert.Throws<COMException>(() => proxy.EjecutarSQL(data, out dataOut, out error));
        Assert.Equal(3, Printed("ProgramLogin [admin,secret]"));
        // Once the channel has been rebuilt and logged in, the same call succeeds normally.
        Assert.Equal(2, proxy.EjecutarSQL(data, out dataOut, out error));
        DropConnection();
        object ownerData = null;
        int errorCount;
        Assert.Throws<COMException>(() => proxy.AS_ApplyUpdates("dspEmpleados", "delta", 0, out errorCount, ref ownerData));

        Login("");
        DropConnection();
        // The refused login's error text must become the COMException message.
        Assert.Equal("No user given", Assert.Throws<COMException>(() => proxy.EjecutarSQL(data, out dataOut, out error)).Message);

        // A connection error in the new login is raised too: this listener closes the connection it accepts.
        Login("admin");
        host.Abort();
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(port));
        listener.Start();
        // Only one accept is begun, and it closes the client it gets. The reconnect therefore
        // finds the port open, but its connection is dropped.
        listener.BeginAcceptTcpClient(result => listener.EndAcceptTcpClient(result).Close(), null);
        Assert.Throws<COMException>(() => proxy.Progreso(data, out dataOut, out error));
        // The listener is stopped here so the port is freed. Dispose still calls Abort on the host
        // that was already aborted.
        listener.Stop();
    }

    [Fact]
    public void ConnectionErrorInLoginAndProcesarGivesZeroAndTheMessage()
    {
        Login("admin");
        DropConnection();
        Assert.Equal(0, proxy.ProgramLogin(new object[] { "admin", "secret" }, out dataOut, out error));
        Assert.NotEmpty(error);

        Login("admin");
        DropConnection();
        Assert.Equal(0, proxy.Procesar(data, out dataOut, out error));
        // Procesar must also return 0 on a dropped connection, set dataOut to 0 and give a
        // non-empty error.
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void InputThatIsNotAnArrayIsReportedAsInvalidCast()
    {
        Login("admin");
        // A string where an array is expected must fail with a COMException whose message names
        // InvalidCastException. This holds for EjecutarSQL and for ProgramLogin alike.
        Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => proxy.EjecutarSQL("SELECT 1", out dataOut, out error)).Message);
        Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => proxy.ProgramLogin("admin", out dataOut, out error)).Message);
    }

    [Fact]
    public void DBNullGoesOutAsOneEmptyString()
    {
        Login("admin");
        proxy.Generic(DBNull.Value, out dataOut);
        Assert.Equal(new object[] { "" }, dataOut);
        Assert.Equal(new object[] { "" }, proxy.AS_DataRequest("dspEmpleados", DBNull.Value));
        object parameters = DBNull.Value;
        object ownerData = null;
        int recsOut;
        Assert.Equal(new object[] { "" }, proxy.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "", ref parameters, ref ownerData));
    }

    [Fact]
    public void NullAnswerToApplyUpdatesComesBackAsDBNull()
    {
        Login("admin");
        object ownerData = null;
        int errorCount;
        Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("dspCargos", null, 0, out errorCount, ref ownerData));
    }
}
