using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example host as a test drives it: the ShopServer with the sample catalogue on a loopback
/// port, a fresh cache folder, the Loading scene started, and everything printed kept in Out.
/// </summary>
public class Player
{
    static ShopServer server;
    static readonly List<string> served = new List<string>();
    public readonly List<string> Out = new List<string>();
    public readonly Host Host = new Host();
    public readonly string Cache = Path.Combine(Path.GetTempPath(), "shop-test-" + Guid.NewGuid().ToString("N"));

    public Player()
    {
        if (server == null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new ShopServer(port, ShopServer.DefaultData) { Log = line => { lock (served) served.Add(line); } };
            server.Start();
            Environment.SetEnvironmentVariable("SHOP_SERVER", "http://127.0.0.1:" + port);
        }
        lock (served) served.Clear();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Cache);
        Host.Output = Out.Add;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Host.Start();
    }

    /// <summary>Runs host commands, one a line.</summary>
    public void Run(string commands)
    {
        foreach (string line in commands.Split('\n')) Host.Run(line);
    }

    public List<string> Served { get { lock (served) return served.ToList(); } }
    public IEnumerable<string> ToApp => Out.Where(l => l.StartsWith("to app: ")).Select(l => l.Substring(8));
    public IEnumerable<string> Exceptions => Out.Where(l => l.StartsWith("exception: "));
    public static GameObject Find(string path) => Engine.FindPath(path);
    public static string Show(string path) => Engine.Describe(Engine.FindPath(path));
}
