/*
 * Reads product metadata from the version resource of the running process's main executable and
 * builds from it message-box captions, a registry key path and a machine-wide data folder path.
 * Every MessageBox overload ends in the four-argument one, which always uses ProductName as the
 * caption; a null parent shows the box with no owner window. Each property reads the version info
 * anew on every access, and nothing is cached.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ProductPathInfo
{
    public static class ProductPathInfo
    {
        /// <summary>
        /// Defaults to a single OK button with the exclamation icon and discards the result.
        /// </summary>
        public static void MessageBox(IWin32Window Parent, string _message)
        {
            MessageBox(Parent, _message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static void MessageBox(string _message)
        {
            MessageBox((IWin32Window)null, _message);
        }

        public static DialogResult MessageBox(string _message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox((IWin32Window)null, _message, buttons, icon);
        }

        public static DialogResult MessageBox(IWin32Window Parent, string _message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return System.Windows.Forms.MessageBox.Show(Parent, _message, ProductPathInfo.ProductName, buttons, icon);
        }

        public static string ProductName
        {
            get
            {
                // Queries the current process on every call, so the values reflect whichever
                // executable hosts this code.
                ProcessModule processModule = Process.GetCurrentProcess().MainModule;
                FileVersionInfo fileVersionInfo = processModule.FileVersionInfo;
                return fileVersionInfo.ProductName;
            }
        }

        public static string ProductVersion
        {
            get
            {
                ProcessModule processModule = Process.GetCurrentProcess().MainModule;
                FileVersionInfo fileVersionInfo = processModule.FileVersionInfo;
                return fileVersionInfo.ProductVersion;
            }
        }

        public static string ProductCopyright
        {
            get
            {
                ProcessModule processModule = Process.GetCurrentProcess().MainModule;
                FileVersionInfo fileVersionInfo = processModule.FileVersionInfo;
                return fileVersionInfo.LegalCopyright;
            }
        }

        public static string CompanyName
        {
            get
            {
                ProcessModule processModule = Process.GetCurrentProcess().MainModule;
                FileVersionInfo fileVersionInfo = processModule.FileVersionInfo;
                return fileVersionInfo.CompanyName;
            }
        }

        public static string RegisterPath
        {
            get
            {
                // With CompanyName X and ProductName Y this yields Software\X\Y, a subkey path
                // meant to sit under a registry hive.
                return "Software\\" + ProductPathInfo.CompanyName + "\\" + ProductPathInfo.ProductName;
            }
        }

        public static string ApplicationData
        {
            get
            {
                // Joins the machine-wide CommonApplicationData folder with company and product
                // names; the directory is not created here.
                return string.Format("{0}\\{1}\\{2}", new object[] {
                    Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData)
                    ,ProductPathInfo.CompanyName
                    ,ProductPathInfo.ProductName });

            }
        }
    }
}
