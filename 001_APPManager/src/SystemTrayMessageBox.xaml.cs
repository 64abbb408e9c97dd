/*
 * Notification item hosted in a StackPanel. Its public fields are read when it loads and when it
 * is clicked, so they must be set before it is shown. A left click dismisses it and then opens the
 * part of the app that the message type selects. StartHideTimer can also dismiss it after a delay.
 * Both paths go through HideSelf, which fades the item out on the UI thread, removes it from its
 * panel and closes MainContent.notifyWin once the panel has no items left. Errors at each stage
 * are logged through Func.SystemLogger instead of propagating.
 */
using I4Framework;
using static I4Framework.Define;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace APPManager
{
    /// <summary>
    /// SystemTrayMessageBox.xaml 的互動邏輯
    /// </summary>
    public partial class SystemTrayMessageBox : UserControl
    {
        /// <summary>
        /// The message fields are read by the Loaded and click handlers rather than bound, so
        /// whoever creates the box has to assign them before it is added to the visual tree.
        /// </summary>
        public DateTime dateTime = new DateTime();
        public string appid = "";
        public string ver = "";
        /// <summary>
        /// msgType picks the click action: "1", "2", "5" and "6" have their own branches, and any
        /// other value, including the default "0", takes the app update branch.
        /// </summary>
        public string msgType = "0";
        public string msgCode = "0";
        public string brokerName = "";
        public string account = "";

        /// <summary>
        /// One-shot auto-hide timer created by StartHideTimer; HideSelf disposes and clears it.
        /// </summary>
        System.Threading.Timer hideTimer = null;

        public SystemTrayMessageBox()
        {
            InitializeComponent();

            MouseLeftButtonUp += SystemTrayMessageBox_MouseLeftButtonUp;
            Loaded += SystemTrayMessageBox_Loaded;
        }

        private void SystemTrayMessageBox_Loaded(object sender , RoutedEventArgs e)
        {
            // Only a code that is neither empty nor "0" is shown, wrapped in parentheses: msgCode
            // "12" gives "(12)". Otherwise txt_msgcode keeps its XAML text.
            if (msgCode != "" && msgCode != "0") txt_msgcode.Text = "(" + msgCode + ")";
        }

        private void SystemTrayMessageBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The box is dismissed before any branch runs, so the early return and the empty
                // type "6" branch still fade it out.
                HideSelf(null);

                // With no login_id, the message type is ignored and the login window is shown
                // modally instead; Activate runs only after ShowDialog returns.
                if (MainContent.login_id == "")
                {
                    MainContent.loginWin.WindowState = WindowState.Normal;
                    MainContent.loginWin.ShowDialog();
                    MainContent.loginWin.Activate();
                }
                else
                {
                    if (this.msgType == "1")
                    {
                        // When MainWindowPostfix is "4", this type does nothing beyond the
                        // dismissal above.
                        if (MainContent.MainWindowPostfix == "4") return;
                        // 公告通知
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                        MainContent.self.ShowPage(3 , 2);
                        Application.Current.MainWindow.Show();
                        Application.Current.MainWindow.Activate();
                    }
                    else if (this.msgType == "2")
                    {
                        // 另一地點登入通知
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                        // Unlike type "1", the page switch still happens when MainWindowPostfix is
                        // "4"; only showing and activating the main window is skipped.
                        MainContent.self.ShowPage(3 , 1 , brokerName , account);
                        if (MainContent.MainWindowPostfix != "4")
                        {
                            Application.Current.MainWindow.Show();
                            Application.Current.MainWindow.Activate();
                        }
                    }
                    else if (this.msgType == "5")
                    {
                        // 強制訊息
                        MainContent.self.ShowSystemMessageLog();
                        // Checking radioBtn6 and calling ChangeType(5) together select the
                        // matching filter in the viewer that ShowSystemMessageLog opened.
                        MainContent.systemMessageLogViewer.radioBtn6.IsChecked = true;
                        MainContent.systemMessageLogViewer.ChangeType(5);
                    }
                    else if (this.msgType == "6")
                    {
                        // 強制通知：點擊時不處理
                    }
                    else
                    {
                        // APP 更新通知
                        if (ver != "")
                        {
                            // appid is compared lower-cased, so "TCore" and "tcore" both take the
                            // dialog path. Other app ids are routed the same way as a message with
                            // no version.
                            if (appid.ToLower() == "appmanager" || appid.ToLower() == "tcore" || appid.ToLower() == "settingfile")
                            {
                                // The counter is raised before the modal dialog, which blocks this
                                // handler until the dialog closes.
                                MainContent.self.UpdateConfirmDialogCount++;

                                DialogWindow TodayNewsDialog = new DialogWindow(1, true)
                                {
                                    Owner = Application.Current.MainWindow ,
                                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                                };

                                TodayNewsDialog.ShowDialog();
                            }
                            else
                            {
                                if (MainContent.ShowApps == "1")
                                {
                                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                                    MainContent.self.ShowPage(1 , 1);

                                    if (MainContent.MainWindowPostfix != "4")
                                    {
                                        Application.Current.MainWindow.Show();
                                        Application.Current.MainWindow.Activate();
                                    }
                                }
                                else
                                {
                                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                                    Application.Current.MainWindow.Show();
                                    Application.Current.MainWindow.Activate();
                                }
                            }
                        }
                        else if (MainContent.ShowApps == "1")
                        {
                            Application.Current.MainWindow.WindowState = WindowState.Normal;
                            MainContent.self.ShowPage(1 , 1);

                            if (MainContent.MainWindowPostfix != "4")
                            {
                                Application.Current.MainWindow.Show();
                                Application.Current.MainWindow.Activate();
                            }
                        }
                        else
                        {
                            Application.Current.MainWindow.WindowState = WindowState.Normal;
                            Application.Current.MainWindow.Show();
                            Application.Current.MainWindow.Activate();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Error , this , ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// dueTime is time in milliseconds and period is 0, so HideSelf runs once on a thread-pool
        /// thread; this is why HideSelf marshals its UI work through the Dispatcher.
        /// </summary>
        public void StartHideTimer(int time)
        {
            hideTimer = new System.Threading.Timer(HideSelf , null , time , 0);
        }

        public void HideSelf(object state)
        {
            // Disposing here covers both callers: after the timer fires it releases the spent
            // timer, and after a click it stops the timer from calling HideSelf later.
            if (hideTimer != null)
            {
                hideTimer.Dispose();
                hideTimer = null;
            }
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal , new ThreadStart(() =>
            {
                try
                {
                    // If the box is not hosted in a StackPanel, nothing is animated or removed and
                    // it stays on screen.
                    StackPanel panel = this.Parent as StackPanel;
                    if (panel != null)
                    {
                        // Fades Opacity from 1 to 0 over 0.7 s. FillBehavior.Stop would snap the
                        // opacity back, but the Completed handler removes the control at that
                        // moment.
                        DoubleAnimation aniHide = new DoubleAnimation()
                        {
                            From = 1 ,
                            To = 0 ,
                            FillBehavior = FillBehavior.Stop ,
                            BeginTime = TimeSpan.FromSeconds(0) ,
                            Duration = new Duration(TimeSpan.FromSeconds(0.7))
                        };

                        Storyboard sbHide = new Storyboard();
                        Storyboard.SetTarget(aniHide , this);
                        Storyboard.SetTargetProperty(aniHide , new PropertyPath(SystemTrayMessageBox.OpacityProperty));

                        sbHide.Children.Add(aniHide);

                        sbHide.Completed += (param0 , param1) =>
                        {
                            try
                            {
                                // Detaching the click handler and clearing the image source leave
                                // the removed control with no click subscription or bitmap.
                                this.MouseLeftButtonUp -= SystemTrayMessageBox_MouseLeftButtonUp;
                                panel.Children.Remove(this);
                                image.Source = null;

                                // Only the removal that empties the panel closes
                                // MainContent.notifyWin, clearing StaysOpen first and then IsOpen.
                                if (panel.Children.Count == 0)
                                {
                                    MainContent.notifyWin.StaysOpen = false;
                                    MainContent.notifyWin.IsOpen = false;
                                }
                            }
                            catch (Exception ex)
                            {
                                Func.SystemLogger(LogStatus.Error , this , ex.Message + Environment.NewLine + ex.StackTrace);
                            }
                        };

                        sbHide.Begin();
                    }
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.Error , this , ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }));
        }
    }
}
