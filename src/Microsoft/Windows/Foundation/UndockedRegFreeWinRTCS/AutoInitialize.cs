using System.Runtime.CompilerServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS;

internal static class AutoInitialize
{
    /// <summary>
    /// Loads the Windows App Runtime before any WinRT type is used, as the unpackaged,
    /// self-contained app has no package dependency that would load it.
    /// </summary>
    [ModuleInitializer]
    internal static void AccessWindowsAppSDK()
    {
        NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
    }
}
