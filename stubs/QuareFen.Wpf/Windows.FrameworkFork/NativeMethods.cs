// Stand-in for the maker's WPF library QuareFen.Wpf.Windows.FrameworkFork (not available here): the Win32
// icon functions that IconHelper calls (shell32 ExtractIconExW, user32 DestroyIcon).
using System;
using System.Runtime.InteropServices;

namespace QuareFen.Wpf.Windows.FrameworkFork
{
    public static class NativeMethods
    {
        [DllImport("shell32.dll", EntryPoint = "ExtractIconExW", CharSet = CharSet.Unicode)]
        public static extern uint ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, int nIcons);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}
