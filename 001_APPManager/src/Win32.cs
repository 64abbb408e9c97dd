// Window helpers for launching apps (MainContent.ExecuteApp): bringing an app's window to the front
// and placing it as a layout says. Written for the build over user32.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

namespace APPManager
{
    public static class Win32
    {
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public Point ptMinPosition;
        public Point ptMaxPosition;
        public RECT rcNormalPosition;
    }

    /// <summary>A window rectangle given as position and size (stored as left, top, right, bottom).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int X { get { return Left; } set { Right += value - Left; Left = value; } }
        public int Y { get { return Top; } set { Bottom += value - Top; Top = value; } }
        public int Width { get { return Right - Left; } set { Right = Left + value; } }
        public int Height { get { return Bottom - Top; } set { Bottom = Top + value; } }
    }

    /// <summary>Finds the main top-level window of a process.</summary>
    public class MyProcess2
    {
        delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("user32.dll")]
        static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        /// <summary>The visible, ownerless window of the process; the process's MainWindowHandle when none is found.</summary>
        public IntPtr FindWindowsHandle(int processId)
        {
            IntPtr found = IntPtr.Zero;
            EnumWindows((hWnd, lParam) =>
            {
                GetWindowThreadProcessId(hWnd, out int pid);
                if (pid == processId && IsWindowVisible(hWnd) && GetWindow(hWnd, 4) == IntPtr.Zero)
                {
                    found = hWnd;
                    return false;
                }
                return true;
            }, IntPtr.Zero);
            if (found == IntPtr.Zero)
            {
                try { found = Process.GetProcessById(processId).MainWindowHandle; }
                catch (Exception) { }
            }
            return found;
        }
    }

    /// <summary>One app of a saved layout: its window position, size and show state.</summary>
    public class layout_appid
    {
        public string appid = "";
        public int x;
        public int y;
        public int width;
        public int height;
        /// <summary>The window's show command (1 normal, 2 minimized, 3 maximized).</summary>
        public int status = 1;
    }
}
