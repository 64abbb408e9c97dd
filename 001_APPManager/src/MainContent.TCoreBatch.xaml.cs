using APPManager.LoginSecurity;
using I4Framework;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using WebModules;
using Xceed.Wpf.Toolkit;

namespace APPManager
{
    /// <summary>
    /// MainContent.xaml 的互動邏輯
    /// </summary>
    public partial class MainContent : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Reads the main program's path from the registry, then runs RegAPI.bat from the
        /// Components folder beside that file and waits for it to finish; any failure is logged
        /// instead of thrown.
        /// </summary>
        public static void ExecTCoreBatch()
        {
            try
            {
                string TCoreSystemName = Func.GetAppGlobalPermanentData("TCSystemName");

                // SIM sessions use a separate registry key, so system name "X" becomes "X_SIM".
                if (SessionType == "SIM")
                {
                    TCoreSystemName = Func.GetAppGlobalPermanentData("TCSystemName") + "_SIM";
                }

                // GetValue returns null when the key itself is absent, and the default "" when the
                // key exists but has no "TCore" value.
                var RegValue = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\JALRELOR\" + TCoreSystemName, "TCore", "");

                string TCoreFN = "";

                if (RegValue != null)
                {
                    TCoreFN = RegValue.ToString();
                }

                // A null or empty path leaves TCoreFN as "", which fails File.Exists, so the
                // method ends without running or logging anything.
                if (File.Exists(TCoreFN))
                {
                    FileInfo FInfo = new FileInfo(TCoreFN);

                    // The script path is built from the folder of the registered file, e.g.
                    // C:\App\core.exe gives C:\App\Components\RegAPI.bat.
                    string TCoreBatchFN = FInfo.DirectoryName + @"\Components\RegAPI.bat";

                    if (File.Exists(TCoreBatchFN))
                    {
                        #region Execute TCoreBatchFN

                        Func.SystemLogger(Define.LogStatus.DEBUG, null, "start register " + TCoreBatchFN);

                        ProcessStartInfo ProcessInfo = new ProcessStartInfo(); //生成新的 ProcessStart
                        ProcessInfo.FileName = TCoreBatchFN; //執行程式位置
                        FileInfo pcFile = new FileInfo(TCoreBatchFN);
                        // Running from the script's own folder lets relative paths inside the
                        // batch file resolve next to it.
                        ProcessInfo.WorkingDirectory = pcFile.DirectoryName; // 執行的工作目錄
                        ProcessInfo.UseShellExecute = false; // 是否使用 OS shell啟用程式

                        ProcessInfo.WindowStyle = ProcessWindowStyle.Hidden; // 以視窗型態開啟
                        ProcessInfo.CreateNoWindow = true; //不啟用新跳出視窗

                        // 判斷是否為管理者，且OS版本大於6(Vista以上)才需要用系統管理員下
                        if (IsInRole_Administrator && Environment.OSVersion.Version.Major >= 6)
                        {
                            ProcessInfo.Verb = "runas";         // 用 Admin 目標特權執行
                        }

                        Process ExecProcess = System.Diagnostics.Process.Start(ProcessInfo);

                        // Blocks the calling thread with no timeout until the script exits.
                        ExecProcess.WaitForExit(); //等待關閉
                        ExecProcess.Close();

                        Func.SystemLogger(Define.LogStatus.DEBUG, null, "end register " + TCoreBatchFN);

                        #endregion
                    }
                    else
                    {
                        Func.SystemLogger(Define.LogStatus.DEBUG, null, TCoreBatchFN + " 不存在");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the registry, the file checks or Process.Start all end here.
                Func.SystemLogger(Define.LogStatus.ERR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        #region ShowStopAppLoadingButton
        /// <summary>
        /// Callback that takes the dialog as its state argument; if the state is not a
        /// DialogWindow, it returns without doing anything.
        /// </summary>
        private void ShowStopAppLoadingButton(object state)
        {
            try
            {
                DialogWindow loadingDialog = state as DialogWindow;
                if (loadingDialog == null) return;

                // The dialog's controls must be changed on its dispatcher thread, so the change is
                // queued there. The visibility check runs inside the queued action, so a dialog
                // hidden before it runs keeps its buttons hidden.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    if (loadingDialog != null && loadingDialog.Visibility == Visibility.Visible)
                    {
                        loadingDialog.grid_buttons.Visibility = Visibility.Visible;
                    }
                }));
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion
    }
}
