using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;

[assembly: AvaloniaTestApplication(typeof(GeneralUpdater.Tests.TestApp))]

namespace GeneralUpdater.Tests;

/// <summary>
/// Starts the updater's own App headless; its update server is the stand-in from stubs/ on a free
/// port of 127.0.0.1, which GENERALUPDATER_SERVER names before the view model is first used.
/// </summary>
public static class TestApp
{
    public static readonly int Port = FreePort();

    public static string Folder => AppDomain.CurrentDomain.BaseDirectory;

    public static string Maker => Path.Combine(Folder, "CZMaker.exe");

    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("GENERALUPDATER_SERVER", $"http://127.0.0.1:{Port}");
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Lays a managed assembly (file version 1.0.0.0) under the maker's name, as deployed here.
    /// </summary>
    public static void InstallMaker()
    {
        File.Copy(Path.Combine(Folder, "UpdateServer.dll"), Maker, true);
        File.SetUnixFileMode(Maker, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    }

    /// <summary>
    /// Starts the stand-in server with the version and package folder given; disposing stops it.
    /// </summary>
    public static async Task<IDisposable> StartServer(string version, string folder)
    {
        var server = Process.Start("dotnet", new[] { Path.Combine(Folder, "UpdateServer.dll"), version, folder, Port.ToString() });
        using var client = new HttpClient();
        for (int i = 0; i < 600; i++)
        {
            try
            {
                await client.GetStringAsync($"http://127.0.0.1:{Port}/czmaker/version.json");
                break;
            }
            catch (HttpRequestException)
            {
                await Task.Delay(100);
            }
        }
        return new Server(server);
    }

    private sealed class Server(Process process) : IDisposable
    {
        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
