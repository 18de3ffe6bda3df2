using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Maui.Controls;
using WoWLauncher.Models;
using Xunit;

namespace WoWLauncher.Tests;

public class PageTests : LauncherTest
{
    [Fact]
    public void NewAppOffersDownloadWithRepairDisabled()
    {
        Page page = StartPage();

        Assert.Equal("Download", FindButton(page, "LaunchButton").Text);
        Assert.False(FindButton(page, "RepairButton").IsEnabled);
    }

    [Fact]
    public void AppearingOffersUpdateAndShowsNews()
    {
        WriteSettings(true);
        File.WriteAllText(ClientPath("manifest.json"), ManifestJson("1.0.0", []));
        Served["/manifest.json"] = ManifestJson("1.1.0", []);
        Served["/feed.xml"] = RssFeed(2, "Patch notes");

        Page page = StartPage();

        Assert.Equal("Update", FindButton(page, "LaunchButton").Text);
        Assert.True(MainPage.UpdateAvailable);
        Assert.Equal(["News 1", "News 2"], ((List<NewsItem>)page.FindByName<CollectionView>("NewsList").ItemsSource).Select(item => item.Title));
    }
}
