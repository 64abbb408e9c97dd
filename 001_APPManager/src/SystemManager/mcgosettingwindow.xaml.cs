/*
 * Edits a monitor setting record held by the trade API. Reload fetches the record into the
 * settingItem field on a worker thread and mirrors its 1/0 flags onto checkboxes, and each
 * checkbox click writes one flag back and saves the whole record. The window runs Reload when it
 * loads and hides instead of closing, so the same instance and record are reused. Turning the
 * Enable switch on first requires a culture-specific executable under the application root. If
 * that file is absent, the switch is reset and the help window is shown instead of saving.
 */
namespace APPManager.SystemManager {
    using I4Framework;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using TCTradeAdvAPILib;

    public partial class MCgoSettingWindow : Window {

        /// <summary>
        /// Stays null until Reload runs; the click handlers dereference it, so a click before the
        /// first Reload throws inside their try blocks and is only logged.
        /// </summary>
        TCTradeAdvAPILib.MCGORTMonitorSettingItem settingItem;

        public MCgoSettingWindow () {
            InitializeComponent ();

            Icon = Prop.MainWindow.Icon;

            if (MainContent.AppExtendedResources == "Dark") {
                Style = Func.GetResource("BlackWindow") as Style;
            }

            OnApplyTemplate ();

            this.Closing += MCgoSettingWindow_Closing;
            this.Loaded += MCgoSettingWindow_Loaded;
        }

        public void Reload () {
            try {
                // Created once, then refilled in place by later fetches.
                if (settingItem == null) {
                    settingItem = new TCTradeAdvAPILib.MCGORTMonitorSettingItem ();
                }

                Thread t;
                Exception fetchError = null;

                // Exceptions are caught inside the worker because they would not reach this thread
                // otherwise; fetchError carries one back to be rethrown below.
                ThreadStart threadStart = new ThreadStart (() => {
                    try {
                        MainContent.TradeAdvAPI.GetMCGORTMonitorSetting (settingItem);
                    } catch (Exception ex) {
                        fetchError = ex;
                    }
                });

                t = new Thread (threadStart);
                t.Start ();
                // Join blocks the calling thread until the fetch finishes, so the fields below are
                // read only after they are filled.
                t.Join ();

                if (fetchError != null) {
                    throw fetchError;
                }

                Func.SystemLogger (Define.LogStatus.Trace, this, "GetMCGORTMonitorSetting FillInfo=" + settingItem.FillInfo + " Enable=" + settingItem.Enable + " QuoteInfo=" + settingItem.QuoteInfo + " ReportInfo=" + settingItem.ReportInfo + " SignalInfo=" + settingItem.SignalInfo + " TradeInfo=" + settingItem.TradeInfo);

                // Any value other than 1 shows as unchecked; for example, Enable = 2 leaves the
                // box clear.
                checkBox_enable.IsChecked = settingItem.Enable == 1 ? true : false;

                checkBox_quoteInfo.IsChecked = settingItem.QuoteInfo == 1 ? true : false;
                checkBox_tradeInfo.IsChecked = settingItem.TradeInfo == 1 ? true : false;
                checkBox_reportInfo.IsChecked = settingItem.ReportInfo == 1 ? true : false;
                checkBox_fillInfo.IsChecked = settingItem.FillInfo == 1 ? true : false;
                checkBox_signalInfo.IsChecked = settingItem.SignalInfo == 1 ? true : false;

                // The element named border is enabled only while the Enable box is checked.
                border.IsEnabled = checkBox_enable.IsChecked.Value;
            } catch (Exception ex) {
                Func.SystemLogger (Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        void MCgoSettingWindow_Loaded (object sender, RoutedEventArgs e) {
            try {
                Reload ();
            } catch (Exception ex) {
                Func.SystemLogger (Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        void MCgoSettingWindow_Closing (object sender, CancelEventArgs e) {
            Hide ();

            e.Cancel = true;
        }

        public override void OnApplyTemplate () {
            Button btnClose = GetTemplateChild ("PART_Close") as Button;
            if (btnClose != null) {
                btnClose.Click += new RoutedEventHandler (btn_close_Click);
            }

            Border titleBar = GetTemplateChild ("PART_TITLEBAR") as Border;
            if (titleBar != null) {
                titleBar.MouseLeftButtonDown += new MouseButtonEventHandler (bdr_MouseLeftButtonDown);
            }
        }

        void btn_close_Click (object sender, RoutedEventArgs e) {
            Hide ();
        }

        void bdr_MouseLeftButtonDown (object sender, MouseButtonEventArgs e) {
            base.DragMove ();
        }

        private void Window_KeyDown (object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                Hide ();
            }
        }

        private void checkBox_enable_Click (object sender, RoutedEventArgs e) {
            try {
                // The file check applies only when switching on; switching off skips it and saves
                // directly.
                if ((checkBox_enable.IsChecked == true) && !File.Exists (Prop.AppRootPath + "TeamViewer\\TeamViewerQS_" + Prop.AppCulture + ".exe")) {
                    DialogWindow w = new DialogWindow (51, true);
                    try {
                        // If assigning the owner throws, the dialog falls back to a centred,
                        // taskbar-visible window with a title built from resources.
                        w.Owner = this;
                    } catch (Exception) {
                        w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        w.ShowInTaskbar = true;
                        w.Title = Func.GetResource("App.LoginWindowTitle", Func.GetResource("App.Name", "").ToString()).ToString() + Func.GetAppGlobalPermanentData ("Postfix." + Prop.AppCulture, "", false).ToString ();
                    }
                    w.ShowDialog ();
                    w.Activate ();

                    // Resets the box and returns before Enable is saved, so the stored record
                    // keeps its previous value.
                    checkBox_enable.IsChecked = false;

                    Common.install_teamviewer_enable_mcgo = true;

                    // Reuses the shared help window, creating it only the first time; it hides on
                    // close, so the same instance can be shown again.
                    if (MainContent.helpWin == null) {
                        MainContent.helpWin = new HelpWindow ();
                    }

                    MainContent.helpWin.Show ();
                    MainContent.helpWin.Activate ();

                    return;
                }

                border.IsEnabled = checkBox_enable.IsChecked.Value;

                // The record is updated in place, and the full record with every flag is sent to
                // the API.
                settingItem.Enable = (bool)checkBox_enable.IsChecked ? 1 : 0;

                MainContent.TradeAdvAPI.SetMCGORTMonitorSetting (settingItem);
                Func.SystemLogger (Define.LogStatus.Trace, this, "SetMCGORTMonitorSetting FillInfo=" + settingItem.FillInfo + " Enable=" + settingItem.Enable + " QuoteInfo=" + settingItem.QuoteInfo + " ReportInfo=" + settingItem.ReportInfo + " SignalInfo=" + settingItem.SignalInfo + " TradeInfo=" + settingItem.TradeInfo);
            } catch (Exception ex) {
                Func.SystemLogger (Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void CheckBox_Click (object sender, RoutedEventArgs e) {
            try {
                // A sender that is not a CheckBox, or one without a Tag, throws here or in the
                // switch and is only logged.
                CheckBox cb = sender as CheckBox;

                int value = cb.IsChecked == true ? 1 : 0;

                // Tag selects the field: 0 fill, 1 quote, 2 trade, 3 report, 4 signal; for
                // example, checking the box tagged "2" sets TradeInfo to 1. Any other tag changes
                // nothing, but the record is still saved.
                switch (cb.Tag.ToString()) {
                    case "0":
                        settingItem.FillInfo = value;
                        break;

                    case "1":
                        settingItem.QuoteInfo = value;
                        break;

                    case "2":
                        settingItem.TradeInfo = value;
                        break;

                    case "3":
                        settingItem.ReportInfo = value;
                        break;

                    case "4":
                        settingItem.SignalInfo = value;
                        break;
                }

                MainContent.TradeAdvAPI.SetMCGORTMonitorSetting (settingItem);
                Func.SystemLogger (Define.LogStatus.Trace, this, "SetMCGORTMonitorSetting FillInfo=" + settingItem.FillInfo + " Enable=" + settingItem.Enable + " QuoteInfo=" + settingItem.QuoteInfo + " ReportInfo=" + settingItem.ReportInfo + " SignalInfo=" + settingItem.SignalInfo + " TradeInfo=" + settingItem.TradeInfo);
            } catch (Exception ex) {
                Func.SystemLogger (Define.LogStatus.Error, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
