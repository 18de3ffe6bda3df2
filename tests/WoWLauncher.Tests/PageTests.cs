/*
 * Page-level tests that drive MainPage through its buttons against the loopback server and check
 * button state, news and client files. They cover first start, update detection, download, play,
 * repair and removal of HD files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using WoWLauncher.Models;
using WoWLauncher.Utilities;
using Xunit;

namespace WoWLauncher.Tests;

public class PageTests : LauncherTest
{
    [Fact]
    public void StartOffersDownloadWithRepairDisabled()
    {
        // No manifest on disk and none served, so the page stays at "Download" with repair off.
        StartPage();

        Assert.Equal("Download", LaunchButton.Text);
        Assert.False(RepairButton.IsEnabled);
    }

    [Fact]
    public void AppearingOffersUpdateAndShowsNews()
    {
        WriteSettings(true);
        // A downloaded 1.0.0 client against a served 1.1.0 manifest is the case that shows
        // "Update".
        File.WriteAllText(ClientPath("manifest.json"), ManifestJson("1.0.0", []));
        Served["/manifest.json"] = ManifestJson("1.1.0", []);
        Served["/feed.xml"] = RssFeed(2, "Patch notes");

        StartPage();

        Assert.Equal("Update", LaunchButton.Text);
        Assert.True(MainPage.UpdateAvailable);
        Assert.Equal(["News 1", "News 2"], ((List<NewsItem>)Page.FindByName<CollectionView>("NewsList").ItemsSource).Select(item => item.Title));
    }

    [Fact]
    public void DownloadFetchesMissingFilesAndOffersPlay()
    {
        // One regular file sits in a subfolder and the HD file is expected under Data.
        Served["/manifest.json"] = ManifestJson("1.0.0", [ServedFile("Wow.exe"), ServedFile("Data/common.MPQ")], [ServedFile("patch-HD.MPQ")]);
        StartPage();
        // Writing Wow.exe with the served content makes its hash match, so the download skips it,
        // as the missing /Wow.exe request shows.
        File.WriteAllText(ClientPath("Wow.exe"), "content of Wow.exe");

        Download();

        Assert.Equal("content of Data/common.MPQ", File.ReadAllText(ClientPath("Data\\common.MPQ")));
        Assert.Equal("content of patch-HD.MPQ", File.ReadAllText(ClientPath("Data\\patch-HD.MPQ")));
        Assert.Equal(Served["/manifest.json"], File.ReadAllText(ClientPath("manifest.json")));
        Assert.DoesNotContain("/Wow.exe", Requests);
        Assert.Equal("Play", LaunchButton.Text);
        Assert.True(RepairButton.IsEnabled);
    }

    [Fact]
    public void DownloadWithoutManifestOffersDownloadAgain()
    {
        StartPage();

        // With no manifest served the request gets a 404, so the text is restored and the client
        // stays marked as not downloaded.
        Download();

        Assert.Equal("Download", LaunchButton.Text);
        Assert.False(AppSettings.ClientDownloaded);
    }

    [Fact]
    public void PlayStartsClientInItsFolder()
    {
        WriteSettings(true);
        // The folder must exist because it becomes the client's working directory.
        Directory.CreateDirectory(DirectoryUtility.ZensaFenDDirectory());
        // A shell script named Wow.exe that creates "started" in its working directory, proving
        // the launcher ran it in the client folder.
        File.WriteAllText(ClientPath("Wow.exe"), "#!/bin/sh\ntouch started\n");
        File.SetUnixFileMode(ClientPath("Wow.exe"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
        StartPage();

        Click(LaunchButton, () => File.Exists(Path.Combine(DirectoryUtility.ZensaFenDDirectory(), "started")));
    }

    [Fact]
    public void RepairFetchesChangedAndMissingFiles()
    {
        Served["/manifest.json"] = ManifestJson("1.0.0", [ServedFile("Wow.exe"), ServedFile("Data/common.MPQ"), ServedFile("good.MPQ")]);
        StartPage();
        Download();
        File.WriteAllText(ClientPath("Wow.exe"), "changed");
        File.Delete(ClientPath("Data\\common.MPQ"));
        // Cleared so only the repair's downloads are counted.
        Requests.Clear();

        Click(RepairButton, () => RepairButton.IsEnabled);

        Assert.Equal("content of Wow.exe", File.ReadAllText(ClientPath("Wow.exe")));
        Assert.Equal("content of Data/common.MPQ", File.ReadAllText(ClientPath("Data\\common.MPQ")));
        // good.MPQ still matches its hash and is not fetched, and the two others are fetched in
        // manifest order.
        Assert.Equal(["/Wow.exe", "/Data/common.MPQ"], Requests);
        Assert.Equal("Play", LaunchButton.Text);
    }

    [Fact]
    public async Task RemoveHDFilesDeletesOnlyHDFiles()
    {
        Served["/manifest.json"] = ManifestJson("1.0.0", [ServedFile("Data/common.MPQ")], [ServedFile("patch-HD.MPQ")]);
        StartPage();
        Download();

        // Off the test's context, as xunit would wait for the alert that RemoveHDFiles awaits.
        await Task.Run(Page.FindByName<Button>("RemoveHDFilesButton").SendClicked);

        // The HD file is removed while the regular Data file stays.
        Assert.False(File.Exists(ClientPath("Data\\patch-HD.MPQ")));
        Assert.True(File.Exists(ClientPath("Data\\common.MPQ")));
    }
}
