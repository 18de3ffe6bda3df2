/*
 * Tests for FileUtility and RssUtility, and for FileManifest.IsVersionHigher, run with the same
 * fresh folder and loopback server as the page tests. They fix the expected results for manifest
 * loading, version comparison, file hashing and feed parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WoWLauncher.Models;
using WoWLauncher.Utilities;
using Xunit;

namespace WoWLauncher.Tests;

public class UtilityTests : LauncherTest
{
    [Fact]
    public async Task LoadExistingFileManifestSetsButtonsFromManifestOnDisk()
    {
        // The page must exist first, since loading the manifest updates its buttons.
        StartPage();
        WriteSettings(true);
        File.WriteAllText(ClientPath("manifest.json"), ManifestJson("1.0.0", []));

        await FileUtility.LoadExistingFileManifest();

        Assert.Equal(("Play", true, "1.0.0"), (LaunchButton.Text, RepairButton.IsEnabled, MainPage.FileManifest?.launcher_version));

        // Invalid JSON on disk must clear FileManifest and reset the page to "Download" with
        // repair off.
        File.WriteAllText(ClientPath("manifest.json"), "{ not a manifest");

        await FileUtility.LoadExistingFileManifest();

        Assert.Equal(("Download", false, null), (LaunchButton.Text, RepairButton.IsEnabled, MainPage.FileManifest?.launcher_version));
    }

    [Fact]
    public async Task NewManifestVersionComparesWithManifestOnDisk()
    {
        // With no manifest on disk, invalid text is not an update but any valid manifest is.
        Assert.False(await FileUtility.NewManifestVersion("{ not a manifest"));
        Assert.True(await FileUtility.NewManifestVersion(ManifestJson("1.0.0", [])));

        File.WriteAllText(ClientPath("manifest.json"), ManifestJson("1.0.0", []));

        Assert.True(await FileUtility.NewManifestVersion(ManifestJson("1.1.0", [])));
        Assert.False(await FileUtility.NewManifestVersion(ManifestJson("1.0.0", [])));
    }

    [Fact]
    public void IsVersionHigherComparesMajorMinorAndPatch()
    {
        FileManifest manifest = new FileManifest { launcher_version = "1.2.3", files = [] };

        // Each part is compared from major to patch, so 2.0.0, 1.3.0 and 1.2.4 are all higher than
        // 1.2.3.
        Assert.True(manifest.IsVersionHigher("2.0.0"));
        Assert.True(manifest.IsVersionHigher("1.3.0"));
        Assert.True(manifest.IsVersionHigher("1.2.4"));
        Assert.False(manifest.IsVersionHigher("1.2.3"));
        Assert.False(manifest.IsVersionHigher("1.1.9"));
        // A two-part version is not higher, yet a two-part manifest version still compares lower
        // than 0.0.1, and a non-numeric part throws.
        Assert.False(manifest.IsVersionHigher("9.9"));
        Assert.True(new FileManifest { launcher_version = "1.2", files = [] }.IsVersionHigher("0.0.1"));
        Assert.Throws<FormatException>(() => manifest.IsVersionHigher("1.x.0"));
    }

    [Fact]
    public async Task ComputeFileHashGivesLowercaseSha256()
    {
        File.WriteAllText(ClientPath("abc"), "abc");

        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", await FileUtility.ComputeFileHash(ClientPath("abc")));
    }

    [Fact]
    public async Task FetchNewsAsyncReadsRssAndAtom()
    {
        // Six items are served but five expected; the escaped description becomes "Big & " (6
        // characters) plus 191 x's and "...", 200 in all.
        Served["/feed.xml"] = RssFeed(6, "&lt;b&gt;Big&lt;/b&gt; &amp;amp; " + new string('x', 300));
        Served["/atom.xml"] = "<feed xmlns=\"http://www.w3.org/2005/Atom\"><entry><title>Atom news</title><link href=\"http://news/1\" /></entry></feed>";

        List<NewsItem> rss = await RssUtility.FetchNewsAsync(ServerUrl + "feed.xml");
        NewsItem atom = Assert.Single(await RssUtility.FetchNewsAsync(ServerUrl + "atom.xml"));
        // An unreachable feed gives one placeholder item instead of an error.
        NewsItem unreachable = Assert.Single(await RssUtility.FetchNewsAsync(ServerUrl + "missing.xml"));

        Assert.Equal(5, rss.Count);
        Assert.Equal("Big & " + new string('x', 191) + "...", rss[0].Description);
        Assert.Equal(new DateTime(2026, 12, 8, 10, 0, 0, DateTimeKind.Utc), rss[0].PublishDate.ToUniversalTime());
        Assert.Equal(("Atom news", "http://news/1"), (atom.Title, atom.Link));
        Assert.Equal("Unable to load news", unreachable.Title);
    }
}
