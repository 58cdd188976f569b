/*
 * Launches an Azurite blob-only process on a free loopback port and blocks until that port accepts
 * connections. It then exposes a connection string for the endpoint. xUnit shares one instance per
 * test class, and Dispose kills the process tree. FindAzurite prefers a locally installed launcher
 * found by walking up from the test output folder, and otherwise falls back to the bare command
 * name resolved from PATH.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Cyvidex.Tests;

/// <summary>Starts Azurite's blob service (npm <c>azurite</c>; `.ci/run` installs it under <c>.tools/azurite</c>)
/// on 127.0.0.1 for the real <c>AzureSiteMediaBlobStore</c>.</summary>
public sealed class AzuriteFixture : IDisposable
{
    private readonly Process _process;

    public AzuriteFixture()
    {
        var port = FreePort();
        // In-memory persistence means each fixture's storage starts empty and nothing is left on
        // disk afterwards.
        var start = new ProcessStartInfo(FindAzurite(),
            $"--blobHost 127.0.0.1 --blobPort {port} --inMemoryPersistence --skipApiVersionCheck --silent")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        _process = Process.Start(start)!;
        WaitUntilListening(port);
        // Azurite's documented development account.
        ConnectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;" +
            "AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;" +
            $"BlobEndpoint=http://127.0.0.1:{port}/devstoreaccount1;";
    }

    public string ConnectionString { get; }

    public void Dispose()
    {
        // Passing entireProcessTree also ends any child processes the launcher started, not only
        // the launcher itself.
        _process.Kill(entireProcessTree: true);
        _process.Dispose();
    }

    private static string FindAzurite()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
        {
            var local = Path.Combine(dir.FullName, ".tools", "azurite", "node_modules", ".bin", "azurite-blob");
            if (File.Exists(local)) return local;
        }

        return "azurite-blob";
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static void WaitUntilListening(int port)
    {
        // Polls up to 150 times, 200 ms apart, giving startup about 30 seconds before the fixture
        // throws.
        for (var i = 0; i < 150; i++)
        {
            try
            {
                using var client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                return;
            }
            catch (SocketException)
            {
                Thread.Sleep(200);
            }
        }

        throw new InvalidOperationException("Azurite did not start on port " + port);
    }
}
