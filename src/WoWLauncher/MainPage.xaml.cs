using System;
using System.Net.Http;
using Microsoft.Maui.Controls;
using WoWLauncher.Models;
using WoWLauncher.Utilities;

namespace WoWLauncher;

public partial class MainPage : ContentPage
{
    public static FileManifest? FileManifest { get; set; }
    public static bool UpdateAvailable { get; set; }
    public static MainPage? MainPageObject { get; set; }

    private static readonly HttpClient HttpClient = new HttpClient();

    public MainPage()
    {
        InitializeComponent();
        MainPageObject = this;
    }

    /// <summary>
    /// Sets the buttons from the manifest on disk, checks for an update, then shows the news.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await FileUtility.LoadExistingFileManifest();

        try
        {
            UpdateAvailable = await FileUtility.NewManifestVersion(await HttpClient.GetStringAsync(AppSettings.ManifestUrl));
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Failed to check for updates: {ex.Message}");
        }

        if (UpdateAvailable && AppSettings.ClientDownloaded)
        {
            UpdateLaunchButtonText("Update");
        }

        NewsList.ItemsSource = await RssUtility.FetchNewsAsync(AppSettings.NewsFeedUrl);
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
