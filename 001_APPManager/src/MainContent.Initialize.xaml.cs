/*
 * Handles back navigation, exit, screen lock and unlock, tray-icon clicks and main-window
 * geometry, plus the startup steps that react to framework lifecycle events. I4EventInitialize
 * drives startup: on MainWindowReady it hooks window-closing and clock-change events, may check
 * the session type, connects to TCore, wires the resize thumbs and restores the saved size and
 * position; on ComponentsReady it reads auto-login values from the command line and runs a
 * one-time update check; on MainWindowActived it can hide the window to the tray. Window width and
 * position go through Func's permanent-data store and are read back on the next start. Several
 * helpers build an HKLM registry key from the TCSystemName setting, with "_SIM" appended in SIM
 * sessions, and use the stored TCore path to register components, find the running process or
 * restart. Lock and unlock switch overlay elements, found by name on the main window, and change
 * which tray-menu items are visible.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Security.Principal;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Windows.Threading;

using Newtonsoft.Json;
using Microsoft.Win32;
using TCAdvPriceChartLib;
using TCAlertLib;
using TCAPLUSLib;
using TCCHARTLib;
using TCChart2Lib;
using TCCOMAPILib;
using TCCryptoLib;
using TCFileLib;
using TCFormulaParserLib;
using TCLoggerAPILib;
using TCLoginLib;
using TCMDDailyLib;
using TCMDMinuteLib;
using TCMDOneDayMinuteLib;
using TCMemberLoginAPILib;
using TCPackAPILib;
using TCQuoteLib;
using TCReportLib;
using TCSONLib;
using TCTradeLib;
using TCUIOPLIB;
using TCPUBINFOLib;
using TCSESSIONLib;
using TCIOPLib;

using I4Framework;
using LoadParameter;
using StrategyDesigner;
using static I4Framework.Define;


namespace APPManager
{
	/// <summary>
	/// Interaction logic for MainContent.xaml
	/// </summary>
	public partial class MainContent : UserControl
	{
        /// <summary>
        /// When the second app-info page is showing, this returns to page 1 through ShowPage.
        /// Otherwise the back button is being used inside system settings: the settings context
        /// goes back to page3 if the trade button carries the selected style, else to page4, and
        /// the back button is then disabled.
        /// </summary>
        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            if (this.Context.Content == AppInfoPage2.self)
            {
                ShowPage(1, 1, "", "");
            }
            else
            {
                // The active settings tab is found by comparing the trade button's Style with the
                // selected-item style resource by reference, not by any stored tab index.
                Style selectedStyle = Func.GetResource("APPM.SystemSettingItem_Selected", null) as Style;
                if (SystemSettingPage.self.btn_trade.Style == selectedStyle)
                {
                    SystemSettingPage.self.Context.Content = page3;
                }
                else
                {
                    SystemSettingPage.self.Context.Content = page4;
                }
                // The button stays disabled until some other code calls EnableBackButton(true)
                // again.
                EnableBackButton(false);
            }
        }

        /// <summary>
        /// The null check covers calls made before the named XAML element exists; any exception is
        /// logged and not rethrown, so callers never see a failure here.
        /// </summary>
        public void EnableBackButton(bool isEnabled)
        {
            try
            {
                if (btn_back != null)
                {
                    btn_back.IsEnabled = isEnabled;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Every window except the main one is hidden first. A click with Ctrl held takes the
        /// CloseSystem path with cancelling allowed; a plain click, when NewAppManager is "1" or
        /// "2", first fires the cancel button of each small app item that can still cancel, then
        /// calls TCLogInOut(true).
        /// </summary>
        private void btn_exit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (Window windowItem in Application.Current.Windows)			// 先隱藏所有開啟的視窗
                {
                    if (windowItem != Application.Current.MainWindow)
                    {
                        windowItem.Hide();
                    }
                }

                // ModifierKeys must equal Control exactly, so Ctrl alone selects this branch;
                // Ctrl+Shift, for example, gives a combined value and falls through to the else
                // branch.
                if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                {
                    Func.SystemLogger(LogStatus.LOGDEBUG, this, "CloseSystem from btn_exit_Click");
                    bool canCancel = true;
                    CloseSystem(canCancel, true, true);
                }
                else
                {
                    if (NewAppManager == "1" || NewAppManager == "2")
                    {
                        foreach (AppListItemSmall appListItemSmall in list_appListItemSmall)
                        {
                            // Only items whose cancel button is both visible and enabled are
                            // cancelled; the click handler is called directly with a null sender
                            // and null arguments.
                            if (appListItemSmall.btn_cancel.Visibility == Visibility.Visible && appListItemSmall.btn_cancel.IsEnabled)
                            {
                                appListItemSmall.btn_cancel_Click(null, null);
                            }
                        }
                    }

                    // This runs after the loop above, so those items are cancelled before
                    // TCLogInOut starts.
                    TCLogInOut(true);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Pressing Enter in the unlock password box acts like clicking the unlock button.
        /// </summary>
        private void passwordBox_lock_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return || e.Key == Key.Return)
                {
                    btn_unlock_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// The stored LockPassword holds the Base64 text of the MD5 digest of the UTF-8 password,
        /// so the typed text is hashed the same way and the two strings are compared. When no
        /// password is stored (empty string) or the password box is missing, the screen unlocks
        /// without any check. A mismatch clears the box and leaves the lock in place.
        /// </summary>
        private void btn_unlock_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string password = Func.GetAppPermanentData("LockPassword", "");
                if (password != "" && passwordBox_unlock != null)
                {
                    string unlock_password = passwordBox_unlock.Password;
                    MD5 md5 = MD5.Create();
                    byte[] buf = Encoding.UTF8.GetBytes(unlock_password);
                    // MD5 gives 16 digest bytes, and Base64 turns them into a 24-character string
                    // ending in "==", the same form the stored value must have for the comparison
                    // to succeed.
                    string unlock_password_md5 = Convert.ToBase64String(md5.ComputeHash(buf));
                    if (unlock_password_md5 == password)
                    {
                        object result = null;
                        // Before unlocking, memberAPI.DoSomething is called with code 30 and an
                        // empty string; its result object is not read here.
                        memberAPI.DoSomething(30, 0, "", ref result);
                        UnlockScreen();
                    }
                    else
                    {
                        passwordBox_unlock.Password = "";
                    }
                }
                else
                {                    
                    UnlockScreen();
                }                
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows the lock overlay. The unlock icon is loaded only while its Source is still null,
        /// so later locks reuse it. LockWindowBorder and LockGrid are made visible, any leftover
        /// password is cleared, and in the tray menu only items tagged "unlock" or "close" stay
        /// visible. Each element is looked up by name on the main window, and a missing one is
        /// skipped rather than causing an error.
        /// </summary>
        void LockScreen()
        {
            try
            {
                Image image_unlock = Prop.MainWindow.FindName("image_unlock") as Image;
                if (image_unlock != null)
                {
                    if (image_unlock.Source == null)
                    {
                        image_unlock.Source = (ImageSource)Func.GetImageFromFile(this, Prop.CommonComPath + "Images\\unlocked.png", System.Drawing.Imaging.ImageFormat.Png, true);
                    }
                }

                Border LockWindowBorder = Prop.MainWindow.FindName("LockWindowBorder") as Border;
                if (LockWindowBorder != null)
                {
                    LockWindowBorder.Visibility = Visibility.Visible;
                }

                System.Windows.Controls.Grid LockGrid = Prop.MainWindow.FindName("LockGrid") as System.Windows.Controls.Grid;
                if (LockGrid != null)
                {
                    LockGrid.Visibility = Visibility.Visible;
                }

                if (passwordBox_unlock != null)
                {
                    passwordBox_unlock.Password = "";
                }

                if (m_notifyIcon != null && m_notifyIcon.ContextMenuStrip != null)
                {
                    // OfType visits only ToolStripMenuItem entries, so separators and other strip
                    // items are left alone, and items with no Tag keep their current visibility.
                    foreach (System.Windows.Forms.ToolStripMenuItem item in m_notifyIcon.ContextMenuStrip.Items.OfType<System.Windows.Forms.ToolStripMenuItem>())
                    {
                        if (item.Tag != null)
                        {
                            if (item.Tag.ToString() != "unlock" && item.Tag.ToString() != "close")
                            {
                                item.Visible = false;
                            }
                            else
                            {
                                item.Visible = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Reverses LockScreen: both overlay elements are collapsed, and every tagged tray item
        /// becomes visible again except the one tagged "unlock". Untagged items keep whatever
        /// visibility they had.
        /// </summary>
        void UnlockScreen()
        {
            try
            {
                Border LockWindowBorder = Prop.MainWindow.FindName("LockWindowBorder") as Border;
                if (LockWindowBorder != null)
                {
                    LockWindowBorder.Visibility = Visibility.Collapsed;
                }

                System.Windows.Controls.Grid LockGrid = Prop.MainWindow.FindName("LockGrid") as System.Windows.Controls.Grid;
                if (LockGrid != null)
                {
                    LockGrid.Visibility = Visibility.Collapsed;
                }                

                if (m_notifyIcon != null && m_notifyIcon.ContextMenuStrip != null)
                {
                    foreach (System.Windows.Forms.ToolStripMenuItem item in m_notifyIcon.ContextMenuStrip.Items.OfType<System.Windows.Forms.ToolStripMenuItem>())
                    {
                        if (item.Tag != null)
                        {
                            if (item.Tag.ToString() == "unlock")
                            {
                                item.Visible = false;
                            }
                            else
                            {
                                item.Visible = true;
                            }
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Reopens the apps listed one per line in OpenAppList.txt under the user root path, but
        /// only when the DefaultLayout property is empty. The file is then deleted whether or not
        /// it was read, so the list is used for one start only. Each line is passed as the first
        /// argument of ExecuteApp, and the remaining arguments are fixed.
        /// </summary>
        void RestoreOpenApps()
        {
            try
            {
                string file_name = Prop.AppUsersRootPath + "OpenAppList.txt";
                if (File.Exists(file_name))
                {
                    string v = Func.GetAppCommonProperty("DefaultLayout", "").ToString();
                    if (v == "")
                    {
                        StreamReader sr = new StreamReader(file_name);
                        string line = null;
                        // Every line, including an empty one, is passed to ExecuteApp; the loop
                        // ends only at end of file.
                        while ((line = sr.ReadLine()) != null)
                        {
                            // 啟動應用程式
                            ExecuteApp(line, "", "", "", "", true, "0", true, null, null, "", "", true, true, "", false);
                        }
                        sr.Close();
                    }

                    File.Delete(file_name);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Only a left click restores the main window; the two -1 values are passed to
        /// ShowMainWindow as they stand.
        /// </summary>
        private void m_notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {                    
                    Func.SystemLogger(LogStatus.LOGDEBUG, null, "[m_notifyIcon_MouseClick] show MainWindow");
                    ShowMainWindow(true, -1d, -1d);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void m_notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Reads the MenuDropAlignment value from the current user's Windows settings key and
        /// returns it as text. Registry.GetValue returns the given default "0" when the value is
        /// absent and null when the key is missing, so both cases give "0", and so does any
        /// exception.
        /// </summary>
        string GetMenuDropAlignment()
        {
            try
            {
                object o = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows NT\CurrentVersion\Windows", "MenuDropAlignment", "0");
                if (o == null)
                {
                    return "0";
                }
                else
                {
                    return o.ToString();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// Stores the TCore.exe path in HKLM under a key named after the TCSystemName setting, with
        /// "_SIM" appended in SIM sessions. The TCoreRelease folder under the app root path is
        /// tried first, then the same folder under the running domain's base directory; if neither
        /// file exists, the method only writes a log entry.
        /// </summary>
        static void RegisterTCoreKey()
        {
            try
            {
                string tcore_key = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                if (SessionType == "SIM")
                {
                    // The suffix is added before the empty check, so in a SIM session with an
                    // empty system name the key becomes "_SIM" and the method still goes on.
                    tcore_key += "_SIM";
                }
                if (tcore_key != "")
                {
                    string tcore_path = Prop.AppRootPath + "TCoreRelease\\TCore.exe";
                    // Register TCore_Path
                    Func.SystemLogger(LogStatus.LOGDEBUG, Application.Current, "[RegisterTCoreKey] 1 tcore_path = " + tcore_path);
                    if (!File.Exists(tcore_path))
                    {
                        tcore_path = AppDomain.CurrentDomain.BaseDirectory + "TCoreRelease\\TCore.exe";
                        Func.SystemLogger(LogStatus.LOGDEBUG, Application.Current, "[RegisterTCoreKey] 2 tcore_path = " + tcore_path);
                    }

                    if (File.Exists(tcore_path))
                    {
                        // If the registry write is refused, the exception is logged by the catch
                        // below and the key stays as it was.
                        Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\JALRELOR\" + tcore_key, "TCore", tcore_path);
                        Func.SystemLogger(LogStatus.LOGDEBUG, Application.Current, "[RegisterTCoreKey] TCore path register Key=" + tcore_key + " Value=" + tcore_path);
                    }
                    else
                    {
                        Func.SystemLogger(LogStatus.LOGDEBUG, Application.Current, "[RegisterTCoreKey] TCore.exe not exist " + tcore_path);
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Entry point for framework lifecycle events. Each status is handled on its own, other
        /// status values pass through the switch with no effect, and any exception that escapes a
        /// case is logged.
        /// </summary>
        public static void I4EventInitialize(I4EventArgs i4e)
        {
            try
            {
                switch (i4e.Status)
                {
                    case I4Framework.Define.Status.MainWindowReady:
                        Func.SystemLogger(LogStatus.LOGDEBUG, null, "[I4EventInitialize] MainWindowReady");

                        Prop.IsShowMainWindow = false;

                        // 主視窗關閉時事件
                        Application.Current.MainWindow.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
                        Microsoft.Win32.SystemEvents.TimeChanged += new EventHandler(SystemEvents_TimeChanged);

                        // An empty LoginWindowKey, or the value "Algo", skips the session-type
                        // check, so ConnectTCore then runs with whatever SessionType already
                        // holds.
                        string login_app_id = Func.GetAppGlobalPermanentData("LoginWindowKey", "", false);

                        if (login_app_id != "Algo" && login_app_id != "")
                        {
                            CheckSessionType();
                        }

                        ConnectTCore(true);

                        // Both thumbs share one drag handler, which reads each thumb's Tag to
                        // decide which edge moves, and both save the width when a drag ends.
                        System.Windows.Controls.Primitives.Thumb resizeLeft = Prop.MainWindow.FindName("ResizeLeft") as System.Windows.Controls.Primitives.Thumb;
                        System.Windows.Controls.Primitives.Thumb resizeRight = Prop.MainWindow.FindName("ResizeRight") as System.Windows.Controls.Primitives.Thumb;
                        if (resizeLeft != null)
                        {
                            resizeLeft.Visibility = Visibility.Visible;
                            resizeLeft.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(Thumb_DragDelta);
                            resizeLeft.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(thumb_DragCompleted);
                        }
                        if (resizeRight != null)
                        {
                            resizeRight.Visibility = Visibility.Visible;
                            resizeRight.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(Thumb_DragDelta);
                            resizeRight.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(thumb_DragCompleted);
                        }  
            
                        // Any failure in the restore step is swallowed so that the theme step
                        // below still runs.
                        try
                        {
                            // MainWindowPostfix is loaded from the common properties in the
                            // ComponentsReady case; size and position are restored, and later
                            // moves saved, only when it is "4".
                            if (MainWindowPostfix == "4")
                            {
                                // Width is restored before position because the centered fallback
                                // in RestoreWindowPosition uses the window's Width.
                                RestoreWindowSize();
                                RestoreWindowPosition();

                                // 移動位置時
                                Application.Current.MainWindow.LocationChanged += new EventHandler(MainWindow_LocationChanged);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            // With postfix "4" and any theme except "Dark", the bottom, status and
                            // window borders and the menu get one fixed hex background color, the
                            // title text turns black, and the two divider lines get a second hex
                            // color.
                            if (MainWindowPostfix == "4" && AppExtendedResources != "Dark")
                            {
                                Border border_bottom = Prop.MainWindow.FindName("border_bottom") as Border;
                                if (border_bottom != null)
                                {
                                    border_bottom.Background = new BrushConverter().ConvertFromString("#EFF2F5") as SolidColorBrush;
                                }

                                Border border_status = Prop.MainWindow.FindName("border_status") as Border;
                                if (border_status != null)
                                {
                                    border_status.Background = new BrushConverter().ConvertFromString("#EFF2F5") as SolidColorBrush;
                                }

                                Border I4F_MainWindowBorder = Prop.MainWindow.FindName("I4F_MainWindowBorder") as Border;
                                if (I4F_MainWindowBorder != null)
                                {
                                    I4F_MainWindowBorder.Background = new BrushConverter().ConvertFromString("#EFF2F5") as SolidColorBrush;
                                }

                                Label I4F_MainWindowTitle = Prop.MainWindow.FindName("I4F_MainWindowTitle") as Label;
                                if (I4F_MainWindowTitle != null)
                                {
                                    I4F_MainWindowTitle.Foreground = Brushes.Black;
                                }

                                // These elements are reached through the static self instance,
                                // since this handler is static and has no this reference.
                                self.main_menu.Background = new BrushConverter().ConvertFromString("#EFF2F5") as SolidColorBrush;
                                self.line1.Stroke = new BrushConverter().ConvertFromString("#DBDEE1") as SolidColorBrush;
                                self.line2.Stroke = new BrushConverter().ConvertFromString("#DBDEE1") as SolidColorBrush;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;

                    case I4Framework.Define.Status.ComponentsReady:
                        Func.SystemLogger(LogStatus.LOGDEBUG, null, "[I4EventInitialize] ComponentsReady");
  
                        try
                        {
                            // Auto-login values come from a single command-line argument whose
                            // fields are separated by "[,]": id, password, then an optional broker
                            // and account. For example "u1[,]p1[,]b1" gives id u1, password p1,
                            // broker b1 and no account. Because the separator becomes a space
                            // before splitting, any space already in the argument also starts a
                            // new field.
                            if (Prop.CommandLineArguments.Length == 1)
                            {
                                string[] arr = Prop.CommandLineArguments[0].Replace("[,]", " ").Split(' ');
                                if (arr.Length >= 2)
                                {
                                    extern_id = arr[0];
                                    extern_pwd = arr[1];
                                    if (arr.Length >= 3) extern_broker = arr[2];
                                    if (arr.Length >= 4) extern_account = arr[3];

                                    // 準備自動登入
                                    if (extern_id != "" && extern_pwd != "")
                                    {
                                        extern_login = true;
                                        extern_args = Prop.CommandLineArguments[0];
                                    }
                                }

                                Func.SystemLogger(LogStatus.LOGDEBUG, null, "extern_login = " + extern_login + " extern_id = " + extern_id);
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            // alreadyCheckUpdate makes this block run once per process even if
                            // ComponentsReady is raised again. It is set only after
                            // CheckAvailableUpdate returns, so an exception leaves it false and a
                            // later event tries again.
                            if (!alreadyCheckUpdate)
                            {
                                GetRegion();
                                LoadProperties();
                                WebRequestHelper.InitWebRequestHelper();
                                
                                MainWindowPostfix = Func.GetAppCommonProperty("MainWindowPostfix", "").ToString();
                                AppExtendedResources = Func.GetAppCommonProperty("AppExtendedResources", "").ToString();
                                
                                // The update checker instance is created only if none exists yet,
                                // and an existing one is reused.
                                if (Download.CheckSystemUpdateSync.self == null)
                                {
                                    Download.CheckSystemUpdateSync.self = new Download.CheckSystemUpdateSync();
                                }

                                Download.CheckSystemUpdateSync.self.CheckAvailableUpdate();
                                alreadyCheckUpdate = true;
                            }                            
                        }
                        catch (Exception ex)
                        {                            
                            Func.SystemLogger(LogStatus.ERROR, null, "............." + ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                        break;

                    case I4Framework.Define.Status.MainWindowActived:
                        Func.SystemLogger(LogStatus.LOGDEBUG, null, "[I4EventInitialize] MainWindowActived");
                        // When windowSate is -3, activation hides the main window, clears
                        // isFirstTimeHideWindow and shows the tray balloon instead of leaving the
                        // window on screen.
                        if (windowSate == -3)
                        {
                            Application.Current.MainWindow.Hide();
                            isFirstTimeHideWindow = false;
                            ShowNotifyIconBalloon();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// The position is saved on every move, so the last location is what RestoreWindowPosition
        /// reads on the next start.
        /// </summary>
        static void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                SaveWindowPosition();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Only the width is stored. A saved value is applied when it is positive and at least
        /// MinWidth; the default "-1" keeps the width set in XAML. A value that is not a number
        /// makes double.Parse throw, which is logged and leaves the width unchanged.
        /// </summary>
        static void RestoreWindowSize()
        {
            try
            {
                double width = double.Parse(Func.GetAppPermanentData("WindowWidth", "-1").ToString());
                double min_width = Prop.MainWindow.MinWidth;
                if (width > 0 && width >= min_width)
                {
                    Trace.WriteLine("[RestoreWindowSize] width=" + width);
                    Prop.MainWindow.Width = width;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// ActualWidth is the rendered width; a value below MinWidth is not written, which matches
        /// the check in RestoreWindowSize.
        /// </summary>
        static void SaveWindowSize()
        {
            try
            {
                double width = Application.Current.MainWindow.ActualWidth;
                double min_width = Prop.MainWindow.MinWidth;
                if (width >= min_width)
                {
                    Func.SetAppPermanentData("WindowWidth", width.ToString());
                    Trace.WriteLine("[SaveWindowSize] width=" + width);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Left and Top are stored as text under two keys and parsed back by RestoreWindowPosition.
        /// </summary>
        static void SaveWindowPosition()
        {
            try
            {
                double x = Application.Current.MainWindow.Left;
                double y = Application.Current.MainWindow.Top;
                Func.SetAppPermanentData("WindowPositionX", x.ToString());
                Func.SetAppPermanentData("WindowPositionY", y.ToString());
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing unless FullScreen is "0". With no saved position, or a saved corner outside
        /// the working area, the window is centered horizontally and placed 200 units above the
        /// primary screen's vertical middle, with a 1-unit border in a fixed hex color. For
        /// example, on a 1920 by 1080 primary screen with Width 800, Top = 540 - 200 = 340 and Left
        /// = 960 - 400 = 560.
        /// </summary>
        static void RestoreWindowPosition()
        {
            try
            {
                if (Func.GetAppPermanentData("FullScreen", "0").ToString() == "0")
                {
                    double x = double.Parse(Func.GetAppPermanentData("WindowPositionX", "-1").ToString());
                    double y = double.Parse(Func.GetAppPermanentData("WindowPositionY", "-1").ToString());
                    // A position counts as unsaved only when both values are exactly -1; a single
                    // -1 is checked against the working area like any other point.
                    if (x == -1 && y == -1)
                    {
                        Prop.MainWindow.Top = SystemParameters.PrimaryScreenHeight / 2 - 200;
                        Prop.MainWindow.Left = SystemParameters.PrimaryScreenWidth / 2 - Prop.MainWindow.Width / 2;
                        Prop.MainWindow.BorderThickness = new Thickness(1);
                        Prop.MainWindow.BorderBrush = new BrushConverter().ConvertFromString("#575757") as Brush;
                    }
                    else if (x >= MainContent.workingArea_left && x < MainContent.workingArea_right
                            && y >= MainContent.workingArea_top && y < MainContent.workingArea_bottom)
                    {
                        // Only the top-left corner is tested, with the right and bottom bounds
                        // excluded, so the rest of the window is not checked against the working
                        // area.
                        Application.Current.MainWindow.Left = x;
                        Application.Current.MainWindow.Top = y;
                        Func.SystemLogger(LogStatus.LOGDEBUG, "CommonControl.MainControl", "[RestoreWindowPosition] x=" + x + " y=" + y);
                    }
                    else
                    {
                        Prop.MainWindow.Top = SystemParameters.PrimaryScreenHeight / 2 - 200;
                        Prop.MainWindow.Left = SystemParameters.PrimaryScreenWidth / 2 - Prop.MainWindow.Width / 2;
                        Prop.MainWindow.BorderThickness = new Thickness(1);
                        Prop.MainWindow.BorderBrush = new BrushConverter().ConvertFromString("#575757") as Brush;
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// The width is saved once per completed drag, not on every drag step.
        /// </summary>
        static void thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            SaveWindowSize();
        }

        /// <summary>
        /// The thumb's Tag picks the edge: a tag containing "L" moves the left edge, one containing
        /// "R" moves the right edge, and a tag with both does both. The new width is clamped
        /// between MinWidth and MaxWidth. For the left edge, Left shifts by the width change so the
        /// right edge stays where it was: with Width 800 and a drag of -50, newWidth is 850 and
        /// Left decreases by 50.
        /// </summary>
        static void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                ///////// Thumb Resize
                String tag = (String)((Thumb)sender).Tag;

                if (tag.Contains("L"))
                {
                    double widthAdjust = Application.Current.MainWindow.Width;
                    double newWidth = Math.Min(Math.Max(Application.Current.MainWindow.MinWidth, Application.Current.MainWindow.ActualWidth - e.HorizontalChange), Application.Current.MainWindow.MaxWidth);
                    Application.Current.MainWindow.Left += (widthAdjust - newWidth);
                    Application.Current.MainWindow.Width = newWidth;
                }

                if (tag.Contains("R"))
                {
                    Application.Current.MainWindow.Width = Math.Min(Math.Max(Application.Current.MainWindow.MinWidth, Application.Current.MainWindow.ActualWidth + e.HorizontalChange), Application.Current.MainWindow.MaxWidth);
                }

                // Marking the event handled stops it from bubbling further up the element tree.
                e.Handled = true;
                ///////// Thumb Resize
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// A change of the system clock is passed on to subscribers as the "SystemTimeChanged"
        /// topic through memberAPI.
        /// </summary>
        static void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            try
            {                
                object result = null;
                memberAPI.TopicPublish("SystemTimeChanged", 0, "", ref result);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads the TCore path from the same registry key that RegisterTCoreKey writes, and if a
        /// Register.bat exists in the Components folder two levels below the TCore directory, runs
        /// it hidden and waits for it to finish.
        /// </summary>
        static void RegisterMCComponents()
        {
            try
            { 
                string tcore_key = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                if (SessionType == "SIM")
                {
                    tcore_key = Func.GetAppGlobalPermanentData("TCSystemName", "", false) + "_SIM";
                }

                object o = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\JALRELOR\" + tcore_key, "TCore", "");
                string tcore_path = "";
                if (o != null)
                {
                    tcore_path = o.ToString();
                }

                // An empty path, from a missing key or value, is skipped, and so is a registered
                // path whose file no longer exists.
                if (tcore_path != "" && File.Exists(tcore_path))
                {
                    FileInfo fi = new FileInfo(tcore_path);
                    string batPath = fi.DirectoryName + "\\MultiCharts\\Components\\Register.bat";
                    if (File.Exists(batPath))
                    {
                        Func.SystemLogger(LogStatus.LOGDEBUG, Application.Current, "[RegisterMCComponents] 開始註冊MC元件 " + batPath);
                        ProcessStartInfo StartInfo = new ProcessStartInfo();
                        StartInfo.FileName = batPath;
                        FileInfo fi1 = new FileInfo(batPath);
                        StartInfo.WorkingDirectory = fi1.DirectoryName;
                        StartInfo.UseShellExecute = false;
                        StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        StartInfo.CreateNoWindow = true;
                        // The "runas" verb is set only when IsInRole_Administrator is true and the
                        // OS major version is at least 6.
                        if (IsInRole_Administrator && Environment.OSVersion.Version.Major >= 6)
                        {
                            StartInfo.Verb = "runas";
                        }
                        Process process = Process.Start(StartInfo);
                        // WaitForExit blocks the calling thread until the batch file ends, so
                        // registration is finished before the method returns.
                        process.WaitForExit();
                        process.Close();
                        Func.SystemLogger(LogStatus.LOGDEBUG, Application.Current, "[RegisterMCComponents] 註冊MC元件成功");
                    }
                }

            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing when the KillTCore setting is "0", and goes on only when KillProcess for
        /// TCore returns true. It then runs RegMemAPI.bat from the Components folder beside the
        /// registered TCore.exe, hidden, and waits for it. If the registered TCore.exe is missing,
        /// the user is told, and when both the Apps and TCore processes can be killed, the tray
        /// icon is disposed and the current process is killed.
        /// </summary>
        static void RegisterTCoreComponents()
        {
            try
            {
                if (Func.GetAppGlobalPermanentData("KillTCore", "1", false) == "0")
                {
                    return;
                }

                if (KillProcess("TCore", false, true))
                {
                    string tcore_key = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
                    if (SessionType == "SIM")
                    {
                        tcore_key = Func.GetAppGlobalPermanentData("TCSystemName", "", false) + "_SIM";
                    }

                    object o = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\JALRELOR\" + tcore_key, "TCore", "");
                    string tcore_path = "";
                    if (o != null)
                    {
                        tcore_path = o.ToString();
                    }

                    if (File.Exists(tcore_path))
                    {
                        FileInfo fi = new FileInfo(tcore_path);
                        string batPath = fi.DirectoryName + "\\Components\\RegMemAPI.bat";
                        if (File.Exists(batPath))
                        {
                            Func.SystemLogger(LogStatus.LOGDEBUG, Application.Current, "[RegisterTCoreComponents] TCore開始註冊元件 " + batPath);
                            ProcessStartInfo StartInfo = new ProcessStartInfo();
                            StartInfo.FileName = batPath;
                            FileInfo fi1 = new FileInfo(batPath);
                            StartInfo.WorkingDirectory = fi1.DirectoryName;

                            StartInfo.UseShellExecute = false;
                            StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            StartInfo.CreateNoWindow = true;
                            if (IsInRole_Administrator && Environment.OSVersion.Version.Major >= 6)
                            {
                                StartInfo.Verb = "runas";
                            }

                            Process process = Process.Start(StartInfo);
                            process.WaitForExit();
                            process.Close();                            

                            Func.SystemLogger(LogStatus.LOGDEBUG, Application.Current, "[RegisterTCoreComponents] TCore註冊元件成功");
                        }
                    }
                    else
                    {
                        Func.SystemLogger(LogStatus.LOGDEBUG, Application.Current, "[RegisterTCoreComponents] TCore.exe不存在");
                        MessageBox.Show(Func.GetResource("APPM.k956", "TCore is not existed").ToString());
                        if (KillProcess("Apps", false, true) && KillProcess("TCore", false, true))
                        {
                            if (m_notifyIcon != null)
                            {
                                // The tray icon is disposed before Kill because a killed process
                                // runs no cleanup, and that includes removing its
                                // notification-area icon.
                                m_notifyIcon.Dispose();
                            }
                            Process.GetCurrentProcess().Kill();
                        }
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception ex1)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, "(" + ex1.NativeErrorCode + ") " + ex1.Message + Environment.NewLine + ex1.StackTrace);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Restarts the application. It saves and closes the running apps, hides the tray icon and
        /// stops TCore, then starts the assembly at Application.ResourceAssembly.Location with no
        /// window and kills the current process. The new instance starts before the old one ends,
        /// so the two run at the same time for a short while.
        /// </summary>
        public static void ReStartAppManager()
        {
            try
            {
                Func.SystemLogger(LogStatus.LOGDEBUG, Application.Current, "[ReStartAppManager]");

                KillAndSaveAllRunningApps();

                if (m_notifyIcon != null)
                {
                    m_notifyIcon.Visible = false;
                }

                KillProcess("TCore", false, true);

                ProcessStartInfo Info = new ProcessStartInfo();// 建構ProesessStartInfo物件。
                Info.FileName = Application.ResourceAssembly.Location;
                Info.WindowStyle = ProcessWindowStyle.Hidden;
                Info.UseShellExecute = false;
                Info.CreateNoWindow = true;
                Process.Start(Info);
                // Kill ends the process at once, so no closing handlers run after this point.
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, Application.Current, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Finds a running process whose name starts with "TCore" and whose executable lies under a
        /// root path: the folder holding the registered TCore.exe, or the app root when no registry
        /// value exists. The first match is stored in tcore_process, and tcore_process_Exited is
        /// subscribed so that its exit is noticed.
        /// </summary>
        static void FindTCoreProcess()
        {            
            string tcore_key = Func.GetAppGlobalPermanentData("TCSystemName", "", false);
            if (SessionType == "SIM")
            {
                tcore_key = Func.GetAppGlobalPermanentData("TCSystemName", "", false) + "_SIM";
            }
            // The default here is null, so a missing key and a missing value both lead to the
            // app-root fallback below.
            object o = Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\JALRELOR\" + tcore_key, "TCore", null);
            string root_path = "";
            if (o != null)
            {
                DirectoryInfo di = new DirectoryInfo(o.ToString());
                root_path = di.Parent.FullName;
            }
            else
            {
                root_path = Prop.AppRootPath;
            }

            Process[] arr = Process.GetProcesses();
            foreach (Process p in arr)
            {
                // Reading MainModule can throw for processes this one may not inspect, such as
                // system processes; the empty catch skips them and the search goes on.
                try
                {
                    if (p.ProcessName.StartsWith("TCore") && p.MainModule.FileName.StartsWith(root_path))
                    {
                        tcore_process = p;
                        // Exited is raised only when EnableRaisingEvents is true, so it is set
                        // before the handler is attached.
                        tcore_process.EnableRaisingEvents = true;
                        tcore_process.Exited += new EventHandler(tcore_process_Exited);
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
