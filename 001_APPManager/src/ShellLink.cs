// A Windows shortcut (.lnk) file: the desktop shortcuts the app tiles create and look for. Written for
// the build over the shell's IShellLink COM object; it works only where that object exists (Windows).
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace APPManager
{
    /// <summary>
    /// Holds a shortcut's fields as plain properties: the path constructor fills them from an
    /// existing file, and Save writes them to a file through a new shell object, so changing a
    /// property does nothing to any file until Save is called.
    /// </summary>
    public class ShellLink
    {
        /// <summary>
        /// The numbers are the show-command values passed to SetShowCmd and read by GetShowCmd, so
        /// they must not be renumbered.
        /// </summary>
        public enum LinkDisplayMode
        {
            edmNormal = 1,
            edmMaximized = 3,
            edmMinimized = 7,
        }

        /// <summary>
        /// The string properties start as "" so that Save never hands null to the shell's setters.
        /// </summary>
        public string Target { get; set; } = "";
        public string Arguments { get; set; } = "";
        public string WorkingDirectory { get; set; } = "";
        public string Description { get; set; } = "";
        public string IconPath { get; set; } = "";
        public int IconIndex { get; set; }
        public LinkDisplayMode DisplayMode { get; set; } = LinkDisplayMode.edmNormal;

        public ShellLink()
        {
        }

        /// <summary>Reads the shortcut file linkFile.</summary>
        public ShellLink(string linkFile)
        {
            // Creating the ComImport class makes the COM object named by its Guid, and the cast
            // asks that object for the IShellLinkW interface; outside Windows this line throws.
            IShellLinkW link = (IShellLinkW)new CShellLink();
            ((IPersistFile)link).Load(linkFile, 0);
            // One 1024-character buffer serves every getter; its Capacity is passed as the maximum
            // length, and Clear empties it between calls while keeping that capacity.
            StringBuilder sb = new StringBuilder(1024);
            link.GetPath(sb, sb.Capacity, IntPtr.Zero, 0);
            Target = sb.ToString();
            sb.Clear();
            link.GetArguments(sb, sb.Capacity);
            Arguments = sb.ToString();
            sb.Clear();
            link.GetWorkingDirectory(sb, sb.Capacity);
            WorkingDirectory = sb.ToString();
            sb.Clear();
            link.GetDescription(sb, sb.Capacity);
            Description = sb.ToString();
            sb.Clear();
            // The icon path and its index inside that file come back from the same call.
            link.GetIconLocation(sb, sb.Capacity, out int index);
            IconPath = sb.ToString();
            IconIndex = index;
            link.GetShowCmd(out int show);
            // The enum cast does not check its value, so a show command other than 1, 3 or 7 is
            // kept as an unnamed LinkDisplayMode.
            DisplayMode = (LinkDisplayMode)show;
        }

        /// <summary>Writes the shortcut to linkFile.</summary>
        public void Save(string linkFile)
        {
            IShellLinkW link = (IShellLinkW)new CShellLink();
            link.SetPath(Target);
            link.SetArguments(Arguments);
            link.SetWorkingDirectory(WorkingDirectory);
            link.SetDescription(Description);
            // With an empty IconPath no icon location is written, and IconIndex is ignored.
            if (IconPath != "")
                link.SetIconLocation(IconPath, IconIndex);
            link.SetShowCmd((int)DisplayMode);
            ((IPersistFile)link).Save(linkFile, true);
        }

        [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
        class CShellLink
        {
        }

        /// <summary>
        /// Calls on an IUnknown interface go by slot position, so these methods must stay in this
        /// order; unused ones such as GetIDList only hold their slots.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F9-0000-0000-C000-000000000046")]
        interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, IntPtr pfd, int fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
            void Resolve(IntPtr hwnd, int fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }
    }
}
