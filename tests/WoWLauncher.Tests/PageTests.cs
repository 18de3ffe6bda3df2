using Microsoft.Maui.Controls;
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
}
