/*
 * Base class for the launcher tests, giving each test a fresh client folder, reset MainPage
 * statics, a loopback HTTP server on a free port and a settings.json pointing at it. Tests fill
 * Served, call StartPage to build the page through Host.Start, then click buttons and spin-wait up
 * to ten seconds for a visible state change. Requests records every path the launcher asked for,
 * in order, so tests can check which files were fetched. Test parallelization is off because the
 * page statics, settings.json and client folder are shared by all tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using WinUIHost;
using WoWLauncher.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WoWLauncher.Tests;

/// <summary>
/// Each test starts from an empty client folder and a settings.json that points the launcher at
/// a loopback server answering only the paths in Served.
/// </summary>
public abstract class LauncherTest : IDisposable
{
    /// <summary>
    /// Keyed by absolute request path with its leading slash, such as "/manifest.json".
    /// </summary>
    protected readonly Dictionary<string, string> Served = new Dictionary<string, string>();
    /// <summary>
    /// Filled by the server loop, including paths that got a 404.
    /// </summary>
    protected readonly List<string> Requests = new List<string>();
    protected readonly string ServerUrl;
    protected Page Page = null!;
    protected Button LaunchButton = null!;
    protected Button RepairButton = null!;
    private readonly HttpListener server = new HttpListener();

    protected LauncherTest()
    {
        // On Linux '\\' is not a separator, so backslash paths such as ZensaFenD\Data\common.MPQ
        // become files or folders beside ZensaFenD; removing every entry with this prefix clears
        // them too.
        foreach (string entry in Directory.GetFileSystemEntries(AppContext.BaseDirectory, "ZensaFenD*"))
        {
            if (Directory.Exists(entry))
            {
                Directory.Delete(entry, true);
            }
            else
            {
                File.Delete(entry);
            }
        }

        // Static state outlives each test in the same process and would otherwise leak a manifest
        // or update flag.
        MainPage.FileManifest = null;
        MainPage.UpdateAvailable = false;

        // Port 0 lets the system pick a free port, which is released before HttpListener binds it.
        TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
        freePort.Start();
        ServerUrl = $"http://127.0.0.1:{((IPEndPoint)freePort.LocalEndpoint).Port}/";
        freePort.Stop();
        server.Prefixes.Add(ServerUrl);
        server.Start();
        // Runs in the background until Dispose closes the listener.
        _ = Serve();
        // Each test starts with the client not yet downloaded.
        WriteSettings(false);
    }

    public void Dispose()
    {
        server.Close();
    }

    protected void WriteSettings(bool clientDownloaded)
    {
        // Property names match the keys AppSettings reads.
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"), JsonSerializer.Serialize(new
        {
            ClientDownloaded = clientDownloaded,
            ManifestUrl = ServerUrl + "manifest.json",
            NewsFeedUrl = ServerUrl + "feed.xml"
        }));
    }

    protected static string ClientPath(string path)
    {
        // Built with '\\' as MainPage does, so tests reach the same paths the launcher writes.
        return DirectoryUtility.ZensaFenDDirectory() + "\\" + path;
    }

    /// <summary>
    /// Serves "content of PATH" at PATH and returns its manifest entry.
    /// </summary>
    protected object ServedFile(string path)
    {
        Served["/" + path] = "content of " + path;
        // The hash is lowercase hex over the UTF-8 bytes of the served text, matching what
        // DownloadFiles compares.
        return new { path, url = ServerUrl + path, sha256 = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(Served["/" + path]))) };
    }

    protected static string ManifestJson(string version, object[] files, object[]? hdFiles = null)
    {
        // Omitting hdFiles serializes hd_files as null, which DownloadFiles treats as no files.
        return JsonSerializer.Serialize(new { launcher_version = version, files, hd_files = hdFiles });
    }

    protected static string RssFeed(int count, string description)
    {
        // A count of 2 gives items titled "News 1" and "News 2", each with the same description
        // and date.
        return "<rss version=\"2.0\"><channel>" + string.Concat(Enumerable.Range(1, count).Select(i =>
            $"<item><title>News {i}</title><description>{description}</description><pubDate>Tue, 08 Dec 2026 10:00:00 GMT</pubDate></item>")) + "</channel></rss>";
    }

    /// <summary>
    /// Starts the app as the WinUI host does and waits for the page's appearing work, which ends
    /// with the news.
    /// </summary>
    protected void StartPage()
    {
        Page = Host.Start();
        LaunchButton = Page.FindByName<Button>("LaunchButton");
        RepairButton = Page.FindByName<Button>("RepairButton");
        // SpinUntil returns false after ten seconds, which fails the test instead of hanging it.
        Assert.True(SpinWait.SpinUntil(() => Page.FindByName<CollectionView>("NewsList").ItemsSource != null, 10000));
    }

    protected static void Click(Button button, Func<bool> done)
    {
        button.SendClicked();
        Assert.True(SpinWait.SpinUntil(done, 10000));
    }

    protected void Download()
    {
        // The launch button is disabled during a download and re-enabled at its end on both
        // success and failure, so its state marks completion.
        Click(LaunchButton, () => LaunchButton.IsEnabled);
    }

    private async Task Serve()
    {
        while (server.IsListening)
        {
            HttpListenerContext context = await server.GetContextAsync();
            // Recorded before the lookup so unserved paths appear too.
            Requests.Add(context.Request.Url!.AbsolutePath);

            if (Served.TryGetValue(context.Request.Url.AbsolutePath, out string? content))
            {
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(content));
            }
            else
            {
                context.Response.StatusCode = 404;
            }

            // Unserved paths answer 404, which makes HttpClient's GetStringAsync or
            // GetByteArrayAsync throw in the launcher.
            context.Response.Close();
        }
    }
}
