using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Text;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene per process, as Unity does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Settings for the run: a fresh persistent-data folder, the users' data file, and the HTTP
/// stand-in on a free port of this machine as http_proxy.</summary>
static class Support
{
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    public static int Port;

    [ModuleInitializer]
    internal static void Init()
    {
        Directory.CreateDirectory(Dir);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Dir);
        File.WriteAllText(Path.Combine(Dir, "users.json"), """
        {"users": {
          "qq_alice": {"token": "ta", "nickName": "Alice", "gender": "nv", "figureurl_qq": "http://q/alice/", "is_qq_vip": 1, "qq_vip_level": 5, "is_qq_year_vip": 1,
                       "qqFriends": ["qq_bob", "qq_carol"]},
          "qq_bob": {"token": "tb", "nickName": "Bob", "gender": "nan", "figureurl_qq": "http://q/bob/", "qqFriends": ["qq_alice"], "starsSent": {"qq_alice": 3},
                     "game": {"RoleId": 2, "RoleName": "B", "RoleLevel": 12, "RoleJob": 2, "RoleBattleNum": 1800, "WeaponID": 7, "WeaponLevel": 1, "HeadID": 1, "HeadLevel": 1,
                              "ClothID": 1, "ClothLevel": 1, "GlovesID": 1, "GlovesLevel": 1, "ShoesID": 1, "ShoesLevel": 1}},
          "qq_carol": {"token": "tc", "nickName": "Carol", "figureurl_qq": "http://q/carol/"},
          "wx_dave": {"token": "td", "sex": 1, "picture": "http://w/dave", "wxFriends": ["wx_erin"]},
          "wx_erin": {"token": "te", "sex": 2, "provice": "Sichuan", "city": "Chengdu", "picture": "http://w/erin"}
        }}
        """);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        MsdkServer.Start(Port, Path.Combine(Dir, "users.json"));
        Environment.SetEnvironmentVariable("no_proxy", null);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
    }

    /// <summary>An empty scene, and a game server that has received nothing.</summary>
    public static void NewScene()
    {
        Host.Reset();
        GameServer.Received.Clear();
    }

    /// <summary>The start, as its own process, with the OBB folder setting.</summary>
    public static Process Start(string obbPath)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
            { RedirectStandardInput = true, RedirectStandardOutput = true };
        info.Environment["OBB_PATH"] = obbPath;
        return Process.Start(info);
    }

    /// <summary>Types the commands into the start and reads its output up to the first line holding
    /// <paramref name="until"/>, or, without it, closes the input and reads to the end.</summary>
    public static string Send(Process start, string commands, string until = null)
    {
        start.StandardInput.Write(commands);
        if (until == null)
        {
            start.StandardInput.Close();
            string rest = start.StandardOutput.ReadToEnd();
            start.WaitForExit();
            return rest;
        }
        start.StandardInput.Flush();
        var read = new StringBuilder();
        for (string line; (line = start.StandardOutput.ReadLine()) != null && !read.AppendLine(line).ToString().Contains(until);) { }
        return read.ToString();
    }

    /// <summary>The game's assemblies loaded anew, as by a new process: fresh statics, the same files.</summary>
    public static Assembly NewProcess() => new Fresh().LoadFromAssemblyName(new AssemblyName("Assembly-CSharp"));

    /// <summary>Not collectible: a collectible context whose object the GC takes starts unloading, and
    /// its assemblies then fail to load what they use.</summary>
    class Fresh : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name) => name.Name is "Assembly-CSharp" or "UnityEngine"
            ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
    }
}
