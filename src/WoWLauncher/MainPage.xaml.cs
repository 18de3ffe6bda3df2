using Microsoft.Maui.Controls;
using WoWLauncher.Models;

namespace WoWLauncher;

public partial class MainPage : ContentPage
{
    public static FileManifest? FileManifest { get; set; }
    public static bool UpdateAvailable { get; set; }
    public static MainPage? MainPageObject { get; set; }

    public MainPage()
    {
        InitializeComponent();
        MainPageObject = this;
    }

    public void UpdateLaunchButtonText(string text)
    {
        LaunchButton.Text = text;
    }

    public void EnableRepairButton()
    {
        RepairButton.IsEnabled = true;
    }

    public void DisableRepairButton()
    {
        RepairButton.IsEnabled = false;
    }
}
