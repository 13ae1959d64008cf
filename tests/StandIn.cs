using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Runs the stand-in application server of stubs/AppServer with mono on a free loopback port.
/// </summary>
public sealed class StandIn : IDisposable {
    public readonly int Port = FreePort();
    Process server;

    public StandIn() {
        Start();
    }

    public static int FreePort() {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    void Start() {
        string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        string exe = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/AppServer/bin", configuration, "net48/AppServer.exe");
        server = Process.Start(new ProcessStartInfo("mono", exe + " " + Port) { RedirectStandardOutput = true });
        // The host prints its address once it listens.
        if (server.StandardOutput.ReadLine() == null) throw new InvalidOperationException("the stand-in did not start");
    }

    /// <summary>
    /// Kills the server and starts it again on the same port, which drops every session.
    /// </summary>
    public void Restart() {
        Dispose();
        Start();
    }

    /// <summary>
    /// Sends the server a signal, such as STOP: a stopped server leaves each call to time out.
    /// </summary>
    public void Signal(string signal) {
        Process.Start("kill", "-" + signal + " " + server.Id).WaitForExit();
    }

    public void Dispose() {
        server.Kill();
        server.WaitForExit();
    }
}
