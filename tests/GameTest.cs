using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own PlayerPrefs file and its own loopback answer to the connection check,
/// and plays through example/'s scene.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string prefsFile = Path.GetTempFileName();
    readonly HttpListener server = new HttpListener();
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();
    protected Scene scene;
    protected Board board => scene.board;

    protected GameTest()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        server.Prefixes.Add(url);
        server.Start();
        Task.Run(async () =>
        {
            while (server.IsListening)
                (await server.GetContextAsync()).Response.Close();
        });
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        Environment.SetEnvironmentVariable("WWW_BASE_URL", url);
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        server.Close();
        File.Delete(prefsFile);
    }

    protected void GoOffline() => server.Close();

    /// <summary>A new scene in what a new process would have: the game's statics at their defaults.</summary>
    protected void NewScene()
    {
        foreach (var f in typeof(Board).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral && !f.IsInitOnly))
            f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        scene = Scene.Build();
    }

    /// <summary>Starts a new scene and waits until the first interstitial has loaded, which frees undo and add.</summary>
    protected void Launch()
    {
        NewScene();
        Assert.True(scene.Start());
        scene.Wait(5);
    }

    /// <summary>Gives the centre ball a number (-1 for a plus ball) and drops it at that angle.</summary>
    protected void Drop(int number, float degrees)
    {
        var ball = scene.CentreBall;
        ball.thisBall.number = number;
        ball.thisBall.plus = number < 0;
        ball.Initialize();
        Assert.True(scene.Drop(degrees));
    }

    protected static string Ring => string.Join(" ", Board.currentBalls.Select(b => b.controller.tm.text));

    protected bool ModalOpen => scene.modal.modalPanelObject.activeInHierarchy;
}
