/*
 * Declares the P/Invoke entry point WindowsAppRuntime_EnsureIsLoaded in
 * Microsoft.WindowsAppRuntime.dll, which takes no arguments and returns an int.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    internal static class NativeMethods
    {
        [DllImport("Microsoft.WindowsAppRuntime.dll", ExactSpelling = true, CharSet = CharSet.Unicode, EntryPoint = "WindowsAppRuntime_EnsureIsLoaded")]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }
}
