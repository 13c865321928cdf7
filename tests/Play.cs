using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The scripts keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A run of the host example on its own data folder, with what it prints.</summary>
public class Play
{
    public static readonly int TimePort = FreePort();
    static readonly HttpListener timeServer = TimeServer.Start(TimePort);
    readonly StringWriter output = new StringWriter();
    public readonly string folder;
    public Host host;

    public Play(string folder = null, bool dev = false, int timePort = 0)
    {
        this.folder = folder ?? Path.Combine(Path.GetTempPath(), "pw-" + Guid.NewGuid().ToString("N"));
        Console.SetOut(output);
        Host.timePort = timePort == 0 ? TimePort : timePort;
        host = new Host(this.folder, dev);
    }

    public static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>Runs the commands and gives what they printed.</summary>
    public string Do(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (string c in commands)
        {
            host.Run(c);
        }
        return output.ToString().Substring(from);
    }

    public string All { get { return output.ToString(); } }

    public string SavePath { get { return Path.Combine(folder, "data.bin"); } }

    /// <summary>The save file's text, decoded.</summary>
    public string Saved() { return Saving.base64Decode(File.ReadAllText(SavePath)); }

    public static int Count(string text, string part) { return text.Split(part).Length - 1; }

    /// <summary>A new player named Alice, on the Main menu.</summary>
    public static Play Profile(string folder = null)
    {
        Play p = new Play(folder);
        p.Do("type NameInput Alice", "tap OK");
        return p;
    }
}
