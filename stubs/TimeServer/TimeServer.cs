// Stand-in for the game's time service: answers the time path with the current Unix time in seconds.
using System;
using System.Net;
using System.Text;
using System.Threading;

public static class TimeServer
{
    public const string Path = "/pixel_warfare/time.php";

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        Start(port);
        Console.WriteLine("Time server on http://127.0.0.1:" + port + Path);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Serves on 127.0.0.1 at the port, on a background thread.</summary>
    public static HttpListener Start(int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() => Serve(listener)) { IsBackground = true }.Start();
        return listener;
    }

    static void Serve(HttpListener listener)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (HttpListenerException)
            {
                return;
            }
            bool known = context.Request.Url.AbsolutePath == Path;
            byte[] body = Encoding.ASCII.GetBytes(known ? DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() : "not found");
            context.Response.StatusCode = known ? 200 : 404;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
