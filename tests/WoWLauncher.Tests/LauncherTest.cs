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
/// Each test starts from an empty client folder, with a loopback server that answers only the
/// paths in Served and a settings.json that points the launcher at it.
/// </summary>
public abstract class LauncherTest : IDisposable
{
    protected readonly Dictionary<string, string> Served = new Dictionary<string, string>();
    protected readonly List<string> Requests = new List<string>();
    protected readonly string ServerUrl;
    private readonly HttpListener server = new HttpListener();

    protected LauncherTest()
    {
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

        MainPage.FileManifest = null;
        MainPage.UpdateAvailable = false;

        TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
        freePort.Start();
        ServerUrl = $"http://127.0.0.1:{((IPEndPoint)freePort.LocalEndpoint).Port}/";
        freePort.Stop();
        server.Prefixes.Add(ServerUrl);
        server.Start();
        _ = Serve();
        WriteSettings(false);
    }

    public void Dispose()
    {
        server.Close();
    }

    protected void WriteSettings(bool clientDownloaded)
    {
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"), JsonSerializer.Serialize(new
        {
            ClientDownloaded = clientDownloaded,
            ManifestUrl = ServerUrl + "manifest.json",
            NewsFeedUrl = ServerUrl + "feed.xml"
        }));
    }

    protected static string ClientPath(string path)
    {
        return DirectoryUtility.ZensaFenDDirectory() + "\\" + path;
    }

    /// <summary>
    /// Serves "content of PATH" at PATH and returns its manifest entry.
    /// </summary>
    protected object ServedFile(string path)
    {
        string content = "content of " + path;
        Served["/" + path] = content;
        return new { path, url = ServerUrl + path, sha256 = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(content))) };
    }

    protected static string ManifestJson(string version, object[] files, object[]? hdFiles = null)
    {
        return JsonSerializer.Serialize(new { launcher_version = version, files, hd_files = hdFiles });
    }

    protected static string RssFeed(int count, string description)
    {
        return "<rss version=\"2.0\"><channel>" + string.Concat(Enumerable.Range(1, count).Select(i =>
            $"<item><title>News {i}</title><description>{description}</description><pubDate>Tue, 08 Dec 2026 10:00:00 GMT</pubDate></item>")) + "</channel></rss>";
    }

    /// <summary>
    /// Starts the app as the WinUI host does and waits for the page's appearing work, which ends
    /// with the news.
    /// </summary>
    protected static Page StartPage()
    {
        Page page = Host.Start();
        Assert.True(SpinWait.SpinUntil(() => page.FindByName<CollectionView>("NewsList").ItemsSource != null, 10000));
        return page;
    }

    protected static Button FindButton(Page page, string name)
    {
        return page.FindByName<Button>(name);
    }

    private async Task Serve()
    {
        while (server.IsListening)
        {
            HttpListenerContext context = await server.GetContextAsync();
            string path = context.Request.Url!.AbsolutePath;
            Requests.Add(path);

            if (Served.TryGetValue(path, out string? content))
            {
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(content));
            }
            else
            {
                context.Response.StatusCode = 404;
            }

            context.Response.Close();
        }
    }
}
