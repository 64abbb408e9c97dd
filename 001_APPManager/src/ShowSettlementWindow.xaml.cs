/*
 * Shows a settlement report for one broker account in a reusable dialog, with text taken from a
 * message passed to the constructor or to ShowMessage. Picking a date or pressing reload publishes
 * a CTP_SETTLEMENT request through MainContent.memberAPI and calls StartTimer, which shows a
 * downloading notice. If no report text has arrived five seconds later, a no-result message
 * appears instead; a later ShowMessage call with text cancels that timer. OK publishes an
 * acknowledgement, while cancel, Escape and the close box only hide the window, so broker_acc and
 * select_date carry over to the next use.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

using System.Diagnostics;
using System.IO;
using System.Text;
using System.Globalization;
using I4Framework;

namespace APPManager
{
    /// <summary>
    /// ShowSettlementWindow.xaml 的互動邏輯
    /// </summary>
    public partial class ShowSettlementWindow : Window
    {
        public bool dontShowAgain = false;

        /// <summary>
        /// One-shot timer that fires ShowNoResult. StartTimer replaces it, and ShowMessage disposes
        /// it once text arrives, so at most one is pending.
        /// </summary>
        private System.Threading.Timer noResultTimer = null;

        //由外部做控制==> 0:顯示 action=2 回傳結算報告的結果 1:action=3 下載指定日期的結算報告
        private int m_type = 0;
        /// <summary>
        /// Reset by each ShowMessage call and then parsed from its message; every published request
        /// and acknowledgement starts with it.
        /// </summary>
        public string broker_acc = "";
        /// <summary>
        /// Date in yyyyMMdd form, set only when the user picks a date; empty means the request
        /// carries no date. ShowMessage never clears it, so it survives reuse of the window.
        /// </summary>
        public string select_date = "";

        public ShowSettlementWindow(string msg, int type = 0)
        {
            InitializeComponent();
            m_type = type;

            // Formatting and converting back drops the time of day, so today at midnight becomes
            // the last date the picker offers.
            DateTime currentDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy/MM/dd"));
            datePicker.DisplayDateEnd = currentDate;

            // Called before the SelectedDateChanged handler is attached, so setting the picker's
            // date here does not publish a request.
            ShowMessage(msg, m_type);
            
            btn_ok.Click += new RoutedEventHandler(btn_ok_Click);
            btn_cancel.Click += new RoutedEventHandler(btn_cancel_Click);
            btn_reload.Click += new RoutedEventHandler(btn_reload_Click);
            datePicker.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(datePicker_SelectedDateChanged);
            Closing += new CancelEventHandler(ShowSettlementWindow_Closing);

            PART_Title.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.PART_Title_MouseLeftButtonDown);
            
            if (MainContent.AppExtendedResources == "Dark")
            {
                text_date.Foreground = System.Windows.Media.Brushes.White;
                text_info.Foreground = System.Windows.Media.Brushes.White;

                this.border.BorderBrush = new BrushConverter().ConvertFromString("#575757") as Brush;
                this.border.BorderThickness = new Thickness(1);
                this.PART_Title.Background = Func.GetResource("MainPageBG", null) as SolidColorBrush;
            }

            try
            {
                // The margin center link is shown only when a URL is stored; if the lookup throws,
                // the error is logged and the XAML visibility stays.
                string url = Func.GetAppGlobalPermanentData("MarginCenterUrl", "", false);
                if (url != "")
                {
                    this.stackPanel_marginCenter.Visibility = Visibility.Visible;
                }
                else
                {
                    this.stackPanel_marginCenter.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        private void PART_Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btn_reload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a picked date the request is "acc,Request"; with one it becomes
                // "acc,Request,yyyyMMdd".
                if (select_date == "")
                {
                    string lParam = broker_acc + ",Request";
                    Func.SystemLogger(Define.LogStatus.EVENT, this, "send topic CTP_SETTLEMENT lParam=0 strParam=" + lParam);
                    MainContent.memberAPI.TopicPublish("CTP_SETTLEMENT", 0, lParam, "");
                }
                else
                {
                    string lParam = broker_acc + ",Request" + "," + select_date;
                    Func.SystemLogger(Define.LogStatus.EVENT, this, "send topic CTP_SETTLEMENT lParam=0 strParam=" + lParam);
                    MainContent.memberAPI.TopicPublish("CTP_SETTLEMENT", 0, lParam, "");
                }

                StartTimer();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Type 1 expects "acc@yyyyMMdd@path@charset" and loads the report from that file. Any
        /// other type expects "acc:text" or "acc@yyyyMMdd:text". For example, "A1@yyyyMMdd:x:y"
        /// gives account A1, that date, and text "x:y", because only the first colon splits. A
        /// message with fewer than four parts for type 1 throws, and the outer catch logs it.
        /// </summary>
        public void ShowMessage(string msg, int type = 0)
        {
            try
            {
                Func.SystemLogger(Define.LogStatus.EVENT, this, "[ShowMessage] type=" + type);

                broker_acc = "";

                string show_text = "";
                string filedate = "";

                textbox_msg.Text = "";

                if (type == 1)  //action=3 指定日期
                {
                    string[] arr_msg = msg.Split('@');

                    broker_acc = arr_msg[0];
                    filedate = arr_msg[1].Trim();
                    string txtpath = arr_msg[2];
                    string charset = arr_msg[3];

                    if (File.Exists(txtpath))
                    {
                        // FileShare.ReadWrite lets the file be read while another process still
                        // has it open for writing; disposing the reader also closes this stream.
                        FileStream fs = new FileStream(txtpath, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite);
                        using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding(charset)))
                        {
                            show_text = sr.ReadToEnd();
                            sr.Close();
                        }
                    }
                    else
                    {
                        Func.SystemLogger(Define.LogStatus.EVENT, this, "[ShowMessage] settlement txt file not exist!! " + txtpath);
                    }
                }
                else
                {
                    // With no colon, the account and text stay empty, and the whole message is
                    // shown below as plain text.
                    int index = msg.IndexOf(':');
                    if (index >= 0)
                    {
                        broker_acc = msg.Substring(0, index);
                        string[] split_broker = broker_acc.Split('@');

                        broker_acc = split_broker[0];
                        if (split_broker.Length > 1)
                        {
                            filedate = split_broker[1].Trim();
                        }

                        show_text = msg.Substring(index + 1);
                    }
                }
                
                try
                {
                    if (filedate != "")
                    {
                        // Detaching the handler keeps this programmatic date change from
                        // publishing another request.
                        datePicker.SelectedDateChanged -= this.datePicker_SelectedDateChanged;

                        DateTime dt = DateTime.ParseExact(filedate, "yyyyMMdd", CultureInfo.InvariantCulture);
                        datePicker.SelectedDate = dt;

                        datePicker.SelectedDateChanged += this.datePicker_SelectedDateChanged;
                    }
                    else
                    {
                        // With no date in the message, the picker falls back to the date the user
                        // last picked.
                        if (select_date != "")
                        {
                            DateTime dt = DateTime.ParseExact(select_date, "yyyyMMdd", CultureInfo.InvariantCulture);
                            datePicker.SelectedDate = dt;
                        }
                        else
                        {
                            // Clearing the text empties the picker so its watermark shows.
                            datePicker.Text = "";
                        }
                    }
                }
                catch (Exception e)
                {
                    Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                }

                text_account.Text = broker_acc;
                Title = Func.GetResource("APPM.k1501", "Settlement Info.").ToString() + " " + broker_acc;

                // Arriving report text hides the downloading panel and stops the timer, so the
                // no-result notice cannot overwrite it.
                if (show_text != "")
                {
                    textbox_msg.Text = show_text;
                    this.border_info.Visibility = Visibility.Collapsed;
                    if (noResultTimer != null)
                    {
                        noResultTimer.Dispose();
                        noResultTimer = null;
                    }
                }
                else
                {
                    // For type 1, a missing or empty file leaves the box blank; otherwise the raw
                    // message, such as one without a colon, is shown as is.
                    if (type == 1)
                    {
                        textbox_msg.Text = "";
                    }
                    else
                    {
                        textbox_msg.Text = msg;
                    }
                }
            }
            catch (Exception e)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace); ;
            }
        }

        /// <summary>
        /// Cancelling the close and hiding instead keeps this instance alive for the next
        /// ShowMessage call.
        /// </summary>
        private void ShowSettlementWindow_Closing(object sender, CancelEventArgs e)
        {
            textbox_msg.Text = "";
            this.Hide();
            e.Cancel = true;
        }

        private void datePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (datePicker.SelectedDate.HasValue)
                {
                    // Records the account in the shared list once, with no duplicates.
                    if (!MainContent.list_do_not_show_margin_center_url.Contains(broker_acc))
                    {
                        MainContent.list_do_not_show_margin_center_url.Add(broker_acc);
                    }

                    select_date = datePicker.SelectedDate.Value.ToString("yyyyMMdd");

                    string lParam = broker_acc + ",Request" + "," + select_date;
                    Func.SystemLogger(Define.LogStatus.EVENT, this, "send topic CTP_SETTLEMENT lParam=0 strParam=" + lParam);
                    MainContent.memberAPI.TopicPublish("CTP_SETTLEMENT", 0, lParam, "");
                    StartTimer();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Clears the report, shows the localized downloading text and hides reload until the
        /// result or the timeout. Any pending timer is disposed first. The new one fires once after
        /// 5000 ms, and its Infinite period stops it from repeating.
        /// </summary>
        public void StartTimer()
        {
            textbox_msg.Text = "";

            text_date.Text = "";
            text_info.Text = Func.GetResource("APPM.k1506", "Downloading...").ToString(); //Downloading...
            btn_reload.Visibility = Visibility.Hidden;
            this.border_info.Visibility = Visibility.Visible;

            if (noResultTimer != null)
            {
                noResultTimer.Dispose();
                noResultTimer = null;
            }

            noResultTimer = new System.Threading.Timer(ShowNoResult, null, 5000, Timeout.Infinite);
        }
        
        /// <summary>
        /// Runs on a thread-pool thread, so the UI changes are sent to the dispatcher. The
        /// no-result notice appears only if ShowMessage has not filled the text box by then; it
        /// shows the requested date and brings back reload.
        /// </summary>
        private void ShowNoResult(object state)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ThreadStart)delegate()
            {
                if (textbox_msg.Text == "")
                {
                    text_date.Text = select_date;
                    text_info.Text = Func.GetResource("APPM.k1505", "No settlement information!!").ToString(); //No settlement information!!
                    btn_reload.Visibility = Visibility.Visible;
                }
            });
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            // Restores the main window from its grayed state before hiding; nothing is published.
            MainContent.GrayWindow(false);
            this.Hide();   
        }

        /// <summary>
        /// Publishes "acc,OK" for the current account. The window is hidden even when publishing
        /// throws, because Hide sits outside the try.
        /// </summary>
        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainContent.GrayWindow(false);
                Func.SystemLogger(Define.LogStatus.EVENT, this, "send topic CTP_SETTLEMENT lParam=0 strParam=" + broker_acc + ",OK");
                MainContent.memberAPI.TopicPublish("CTP_SETTLEMENT", 0, broker_acc + ",OK", "");
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }

            this.Hide();
        }

        /// <summary>
        /// Replaces the DatePicker's built-in watermark with a localized prompt by digging into its
        /// template; it quietly returns if any template part is not found.
        /// </summary>
        private void datePicker_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DatePicker dp = sender as DatePicker;
                if (dp == null) return;
 
                DatePickerTextBox dptb = GetChildOfType<DatePickerTextBox>(dp);
                if (dptb == null) return;
  
                ContentControl watermark = dptb.Template.FindName("PART_Watermark", dptb) as ContentControl;
                if (watermark == null) return;
  
                watermark.Content = Func.GetResource("APPM.k1504", "Select a date").ToString(); //Select a date
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Depth-first search that checks each child in index order and searches a child's whole
        /// subtree before its next sibling. It returns the first element of type T, or null when
        /// there is none or the input is null.
        /// </summary>
        public static T GetChildOfType<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj == null) return null;
  
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
  
                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
  
            return null;
        }

        private void stackPanel_marginCenter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string url = Func.GetAppGlobalPermanentData("MarginCenterUrl", "", false);
                // Opens the stored URL through the shell; an empty or invalid value throws, and
                // the catch below logs it.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url));
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Escape acts as cancel and Enter as OK. The handlers ignore their arguments, so passing
        /// null is fine.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btn_cancel_Click(null, null);
                return;
            }
            else if (e.Key == Key.Enter)
            {
                btn_ok_Click(null, null);
            }
        }

    }
}
