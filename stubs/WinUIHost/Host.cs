// Stand-in for the WinUI host: what WinUI/App.xaml.cs and the Windows App SDK do on Windows to
// start the launcher, with a dispatcher that runs each action at once on the calling thread.
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;
using WoWLauncher;

namespace WinUIHost;

public class Host : IDispatcher, IDispatcherProvider
{
    public bool IsDispatchRequired => false;

    /// <summary>
    /// Builds the app from MauiProgram, creates its window and lets the page appear.
    /// </summary>
    public static Page Start()
    {
        DispatcherProvider.SetCurrent(new Host());
        MauiApp mauiApp = MauiProgram.CreateMauiApp();
        IWindow window = mauiApp.Services.GetRequiredService<IApplication>().CreateWindow(new ActivationState(new MauiContext(mauiApp.Services)));
        window.Created();
        window.Activated();
        return ((Window)window).Page!;
    }

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        throw new NotSupportedException();
    }

    public IDispatcherTimer CreateTimer()
    {
        throw new NotSupportedException();
    }

    public IDispatcher GetForCurrentThread()
    {
        return this;
    }
}
