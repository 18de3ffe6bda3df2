/*
 * Root MAUI application whose only page is the launcher's MainPage.
 */
using Microsoft.Maui.Controls;

namespace WoWLauncher;

public class App : Application
{
    public App()
    {
        MainPage = new MainPage();
    }
}
