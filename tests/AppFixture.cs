// Test helper: the content-server stand-in on a free loopback port, reached through http_proxy as the start does,
// and a fresh start of the app (new preferences folder) for each test. The engine is static: tests run one at a time.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Cms;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class AppFixture
{
    private static readonly int Port = FreePort();
    private static HttpListener _server;

    static AppFixture()
    {
        Environment.SetEnvironmentVariable("http_proxy", $"http://127.0.0.1:{Port}");
        Environment.SetEnvironmentVariable("no_proxy", null);
    }

    private static int FreePort()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return port;
    }

    // A first start: new preferences (and so an empty download cache).
    public static Game NewGame(bool serverUp = true)
    {
        PlayerPrefs.Folder = Path.Combine(Path.GetTempPath(), "galaxy-tests", Guid.NewGuid().ToString("N"));
        return Restart(serverUp);
    }

    // A start that keeps the preferences of the previous one.
    public static Game Restart(bool serverUp = true)
    {
        SetServer(serverUp);
        var game = new Game();
        game.Start();
        return game;
    }

    private static void SetServer(bool up)
    {
        if (up == (_server?.IsListening == true))
            return;
        if (up)
            _server = CmsServer.Start(Port, AppContext.BaseDirectory);
        else
            _server.Stop();
    }

    // A start that has closed the tutorial: the galaxy page in City mode.
    public static Game AtGalaxy()
    {
        var game = NewGame();
        game.Execute("press CloseButton");
        return game;
    }
}
