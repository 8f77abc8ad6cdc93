// Small working replacement for the shop's HTTP API: serves GET /api/<path> from a data folder
// (data/<path>, or data/<path>.json), 404 for anything else, on a loopback port.
// Usage: dotnet run --project stubs/ShopServer -- <port> [data folder]
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public class ShopServer
{
    readonly HttpListener listener = new HttpListener();
    readonly string dataDir;

    /// <summary>One line a request served: the path, and the Authorization header when there is one.</summary>
    public Action<string> Log = Console.WriteLine;

    public ShopServer(int port, string dataDir)
    {
        this.dataDir = Path.GetFullPath(dataDir);
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public static string DefaultData => Path.Combine(AppContext.BaseDirectory, "data");

    public void Start()
    {
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Serve(context);
            }
        });
    }

    public void Stop() => listener.Close();

    void Serve(HttpListenerContext context)
    {
        string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
        string auth = context.Request.Headers["Authorization"];
        Log(context.Request.HttpMethod + " " + path + (string.IsNullOrEmpty(auth) ? string.Empty : " Authorization: " + auth));
        string file = Find(path);
        using HttpListenerResponse response = context.Response;
        if (context.Request.HttpMethod != "GET" || file == null)
        {
            response.StatusCode = 404;
            return;
        }
        byte[] body = File.ReadAllBytes(file);
        response.ContentType = file.EndsWith(".json") ? "application/json" : "application/octet-stream";
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }

    string Find(string path)
    {
        if (!path.StartsWith("/api/")) return null;
        string local = Path.GetFullPath(Path.Combine(dataDir, path.Substring("/api/".Length)));
        if (!local.StartsWith(dataDir + Path.DirectorySeparatorChar)) return null;
        if (File.Exists(local)) return local;
        return File.Exists(local + ".json") ? local + ".json" : null;
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
        var server = new ShopServer(port, args.Length > 1 ? args[1] : DefaultData);
        server.Start();
        Console.WriteLine("ShopServer on http://127.0.0.1:" + port + "/api/");
        new System.Threading.ManualResetEvent(false).WaitOne();
    }
}
