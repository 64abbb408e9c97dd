using System.Diagnostics;
using System.Windows.Forms;

namespace PortfolioCommon
{
	public class ProductPathInfo
	{
		public static void MessageBox(string _message)
		{
			// This overload always shows an OK button with a warning icon and returns nothing.
			System.Windows.Forms.MessageBox.Show(_message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static DialogResult MessageBox(string _message, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return System.Windows.Forms.MessageBox.Show(_message, ProductName, buttons, icon);
		}

		public static string ProductName
		{
			get
			{
				// Every property queries the current process and its main module again on each
				// call. Nothing is cached.
				ProcessModule currentModule = Process.GetCurrentProcess().MainModule;
				FileVersionInfo versionInfo = currentModule.FileVersionInfo;
				return versionInfo.ProductName;
			}
		}

		public static string ProductVersion
		{
			get
			{
				ProcessModule currentModule = Process.GetCurrentProcess().MainModule;
				FileVersionInfo versionInfo = currentModule.FileVersionInfo;
				return versionInfo.ProductVersion;
			}
		}

		public static string ProductCopyright
		{
			get
			{
				ProcessModule currentModule = Process.GetCurrentProcess().MainModule;
				FileVersionInfo versionInfo = currentModule.FileVersionInfo;
				return versionInfo.LegalCopyright;
			}
		}

		public static string CompanyName
		{
			get
			{
				ProcessModule currentModule = Process.GetCurrentProcess().MainModule;
				FileVersionInfo versionInfo = currentModule.FileVersionInfo;
				return versionInfo.CompanyName;
			}
		}
	}
}
