/*
 * Code-behind for the launcher's single page, which downloads, updates, repairs and starts the
 * game client in the ZensaFenD folder. On appearing it loads the manifest already on disk and
 * compares it with the server manifest at AppSettings.ManifestUrl, then shows the news feed. The
 * launch button either starts the client or downloads every manifest file whose hash differs,
 * writing the new manifest only at the end. State is shared through static properties
 * (FileManifest, UpdateAvailable, MainPageObject) with FileUtility, which the tests show setting
 * the button text and repair state from the manifest on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using WoWLauncher.Models;
using WoWLauncher.Utilities;

namespace WoWLauncher;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// Manifest loaded from the client folder; the tests reset it to null between runs and expect
    /// LoadExistingFileManifest to set it.
    /// </summary>
    public static FileManifest? FileManifest { get; set; }
    public static bool UpdateAvailable { get; set; }
    /// <summary>
    /// Static handle to the most recently constructed page, assigned in the constructor.
    /// </summary>
    public static MainPage? MainPageObject { get; set; }

    /// <summary>
    /// One client serves the manifest, news-independent file downloads and every click, so
    /// connections are reused.
    /// </summary>
    private static readonly HttpClient HttpClient = new HttpClient();

    public MainPage()
    {
        InitializeComponent();
        MainPageObject = this;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Loads the on-disk manifest first so NewManifestVersion compares the server manifest
        // against it; with no manifest on disk the tests expect any valid server manifest to count
        // as new.
        await FileUtility.LoadExistingFileManifest();

        try
        {
            // A network failure or 404 is only logged, leaving UpdateAvailable at its previous
            // value.
            UpdateAvailable = await FileUtility.NewManifestVersion(await HttpClient.GetStringAsync(AppSettings.ManifestUrl));
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Failed to check for updates: {ex.Message}");
        }

        // "Update" is shown only for an already downloaded client; a fresh install keeps the text
        // LoadExistingFileManifest set, such as "Download".
        if (UpdateAvailable && AppSettings.ClientDownloaded)
        {
            UpdateLaunchButtonText("Update");
        }

        // News is set last, so tests treat a non-null ItemsSource as the end of the appearing
        // work; a null feed URL goes through to RssUtility.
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

    private async void OnLaunchButtonClicked(object? sender, EventArgs e)
    {
        string clientDirectory = DirectoryUtility.ZensaFenDDirectory();

        // An update pending on a downloaded client falls through to the download path instead of
        // starting the old client.
        if (AppSettings.ClientDownloaded && !UpdateAvailable)
        {
            try
            {
                // The working directory is the client folder, so the client finds its files
                // relative to itself.
                Process.Start(new ProcessStartInfo(clientDirectory + "\\Wow.exe") { WorkingDirectory = clientDirectory });
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Failed to start the client: {ex.Message}");
            }

            return;
        }

        // Saved so a failed download can restore "Download" or "Update".
        string launchText = LaunchButton.Text;
        LaunchButton.IsEnabled = false;
        UpdateLaunchButtonText("Downloading...");
        DisableRepairButton();

        try
        {
            string manifestText = await HttpClient.GetStringAsync(AppSettings.ManifestUrl);
            FileManifest manifest = JsonSerializer.Deserialize<FileManifest>(manifestText)!;
            Directory.CreateDirectory(clientDirectory);
            // Regular files go under the client root and hd_files under Data, so "patch-HD.MPQ"
            // lands at ZensaFenD\Data\patch-HD.MPQ.
            await DownloadFiles(manifest.files, clientDirectory + "\\");
            await DownloadFiles(manifest.hd_files, clientDirectory + "\\Data\\");
            // The manifest is written only after every file succeeded, so a failure part way
            // leaves the previous manifest as the record of what is installed.
            await File.WriteAllTextAsync(clientDirectory + "\\manifest.json", manifestText);
            AppSettings.ClientDownloaded = true;
            UpdateAvailable = false;
            // Reloading the manifest is what the tests expect to turn the text from
            // "Downloading..." to "Play" and enable repair.
            await FileUtility.LoadExistingFileManifest();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Failed to download the client: {ex.Message}");
            UpdateLaunchButtonText(launchText);
        }

        // Reached on both success and failure, so the button never stays disabled.
        LaunchButton.IsEnabled = true;
    }

    private async void OnRepairButtonClicked(object? sender, EventArgs e)
    {
        DisableRepairButton();
        UpdateLaunchButtonText("Repairing...");

        try
        {
            // Only the regular files are checked, into the client root; hd_files are left as they
            // are.
            await DownloadFiles(FileManifest?.files, DirectoryUtility.ZensaFenDDirectory() + "\\");
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Failed to repair the client: {ex.Message}");
        }

        // Runs even after a failed repair; it resets the text from "Repairing..." and re-enables
        // repair when a valid manifest is on disk.
        await FileUtility.LoadExistingFileManifest();
    }

    private void OnRemoveHDFilesButtonClicked(object? sender, EventArgs e)
    {
        FileUtility.RemoveHDFiles();
    }

    /// <summary>
    /// Downloads each listed file that is missing or whose hash differs, in manifest order; a null
    /// list does nothing, and the first failing request throws and leaves earlier files written.
    /// </summary>
    private static async Task DownloadFiles(List<ApplicationFile>? files, string directory)
    {
        foreach (ApplicationFile file in files ?? [])
        {
            (string PatchDirectory, string PatchString) = DirectoryUtility.ConvertFilePath(file.path);

            // A plain string comparison, so the manifest's sha256 must be lowercase hex like
            // ComputeFileHash's result.
            if (!File.Exists(directory + PatchString) || await FileUtility.ComputeFileHash(directory + PatchString) != file.sha256)
            {
                // For "Data/common.MPQ" under root\ this creates root\Data before the file is
                // written.
                Directory.CreateDirectory(directory + PatchDirectory);
                // The whole file is held in memory and overwrites any existing copy.
                await File.WriteAllBytesAsync(directory + PatchString, await HttpClient.GetByteArrayAsync(file.url));
            }
        }
    }
}
