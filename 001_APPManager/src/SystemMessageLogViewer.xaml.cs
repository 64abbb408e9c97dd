/*
 * Shows the system message log as a filterable list of rows. The constructor reads the log file
 * once and turns each well-formed line into a SystemMessageLogItem through AddLogItem, which
 * inserts every new row at the top of stackPanel. The seven radio buttons share one handler, which
 * reads a category number from the button's Tag and passes it to ChangeType to show or collapse
 * rows. m_type keeps that filter so that rows added later through AddLogItem obey it too. Failures
 * are written to the system logger rather than thrown.
 */
using I4Framework;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;

namespace APPManager
{
    /// <summary>
    /// SystemMessageLogViewer.xaml 的交互逻辑
    /// </summary>
    public partial class SystemMessageLogViewer : UserControl
    {
        public SystemMessageLogViewer()
        {
            InitializeComponent();
            // Runs before the radio handlers are attached, while m_type is still 0, so every row
            // read from the file starts visible.
            this.ReadMessageLog();
            this.radioBtn1.Click += radioBtn_Click;
            this.radioBtn2.Click += radioBtn_Click;
            this.radioBtn3.Click += radioBtn_Click;
            this.radioBtn4.Click += radioBtn_Click;
            this.radioBtn5.Click += radioBtn_Click;
            this.radioBtn6.Click += radioBtn_Click;
            this.radioBtn7.Click += radioBtn_Click;
            if (MainContent.AppExtendedResources == "Dark")
            {
                this.border.Background = new BrushConverter().ConvertFromString("#2D2D30") as Brush;
                this.grid.Background = new BrushConverter().ConvertFromString("#252526") as Brush;
                this.radioBtn1.Foreground = System.Windows.Media.Brushes.White;
                this.radioBtn2.Foreground = System.Windows.Media.Brushes.White;
                this.radioBtn3.Foreground = System.Windows.Media.Brushes.White;
                this.radioBtn4.Foreground = System.Windows.Media.Brushes.White;
                this.radioBtn5.Foreground = System.Windows.Media.Brushes.White;
                this.radioBtn6.Foreground = System.Windows.Media.Brushes.White;
                this.radioBtn7.Foreground = System.Windows.Media.Brushes.White;
            }
        }

        /// <summary>
        /// Current category filter: 0 shows all rows, and any other value shows only rows whose
        /// type equals it.
        /// </summary>
        private int m_type = 0;

        public void ChangeType(int type)
        {
            try
            {
                m_type = type;
                // The cast assumes every child is a SystemMessageLogItem. Any other child throws,
                // the rest of the loop is skipped, and the exception is only logged.
                foreach (SystemMessageLogItem item in this.stackPanel.Children)
                {
                    if (type == 0)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else if (item.type == type)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ee) { Func.SystemLogger(Define.LogStatus.FATAL, this, ee.Message + Environment.NewLine + ee.StackTrace); }
        }

        private void radioBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton radio = sender as RadioButton;
                // Click also fires on a button that was already checked, which just reapplies the
                // same filter.
                if (radio.IsChecked == true)
                {
                    // The Tag must hold an integer. A missing or non-numeric Tag throws and is
                    // logged, and the filter is left unchanged.
                    int type = int.Parse(radio.Tag.ToString());
                    ChangeType(type);
                }
            }
            catch (Exception ee) { Func.SystemLogger(Define.LogStatus.FATAL, this, ee.Message + Environment.NewLine + ee.StackTrace); }
        }

        private void ReadMessageLog()
        {
            try
            {
                string tFilePath = Prop.AppGlobalRootPath + "\\Logs\\SystemMessageLog.txt";
                // When the file does not exist, the list simply stays empty.
                if (File.Exists(tFilePath))
                {
                    List<string> list = new List<string>();
                    StreamReader vStreamReader = new StreamReader(tFilePath);

                    string tlineStr = null;
                    while ((tlineStr = vStreamReader.ReadLine()) != null)
                    {
                        // Each "{,}" in a stored line becomes a line break, so one line of the
                        // file can carry a multi-line entry.
                        tlineStr = tlineStr.Replace("{,}", Environment.NewLine);
                        list.Add(tlineStr);
                    }
                    //关闭此StreamReader对象  
                    vStreamReader.Close();

                    foreach (string info in list)
                    {
                        // Each line is parsed in its own try block, so a malformed line is logged
                        // and skipped without stopping the others.
                        try
                        {
                            // Splitting on ']' leaves the leading '[' on each piece, which is
                            // removed below. Whatever follows the last ']' also counts as a piece,
                            // so "[a][b][c][d]" gives five pieces, the last one empty.
                            string[] infos = info.Split(']');
                            string t = "";
                            string d = "";
                            string m = "";
                            string a = "";
                            string c = "";
                            // These defaults are used when the line has no type or code piece.
                            // Both must still parse as integers further down.
                            string type = "0";
                            string code = "0";
                            // With six or more pieces the order is stamp, type, code, app id,
                            // title, message; any extra pieces are ignored.
                            if (infos.Length > 5)
                            {
                                t = infos[0];
                                d = infos[0];
                                type = infos[1];
                                code = infos[2];
                                m = infos[3];
                                a = infos[4];
                                c = infos[5];
                            }
                            else if (infos.Length > 4)
                            {
                                t = infos[0];
                                d = infos[0];

                                // With five pieces there is no code piece, so code stays "0" and
                                // infos[1] must be an integer type.
                                type = infos[1];
                                m = infos[2];
                                a = infos[3];
                                c = infos[4];
                            }
                            else if (infos.Length > 3)
                            {
                                t = infos[0];
                                d = infos[0];

                                // With four pieces, type and code both stay "0", so the row is
                                // visible only under the show-all filter.
                                m = infos[1];
                                a = infos[2];
                                c = infos[3];
                            }
                            else
                            {
                                // Fewer than four pieces cannot fill the app id, title and
                                // message, so the line is dropped without logging.
                                continue;
                            }


                            // Only one leading '[' is removed from each piece.
                            if (t.StartsWith("["))
                            {
                                t = t.Substring(1);
                            }
                            if (d.StartsWith("["))
                            {
                                d = d.Substring(1);
                            }
                            if (m.StartsWith("["))
                            {
                                m = m.Substring(1);
                            }
                            if (a.StartsWith("["))
                            {
                                a = a.Substring(1);
                            }
                            if (c.StartsWith("["))
                            {
                                c = c.Substring(1);
                            }
                            if (type.StartsWith("["))
                            {
                                type = type.Substring(1);
                            }
                            if (code.StartsWith("["))
                            {
                                code = code.Substring(1);
                            }
                            // Both slices come from the same first piece: for "12-31 23:59:59"
                            // they give "12-31" and "23:59:59". A piece shorter than 14 characters
                            // throws, and the line is skipped.
                            t = t.Substring(0, 5);
                            d = d.Substring(6, 8);
                            
                            // Note the order: d goes into the time parameter, t into the date
                            // parameter, and m is the app id used for the icon lookup. A
                            // non-numeric type or code throws here.
                            this.AddLogItem(a, c, d, t, m,int.Parse(type),int.Parse(code));
                        }
                        catch (Exception ee) { Func.SystemLogger(Define.LogStatus.FATAL, this, ee.Message + Environment.NewLine + ee.StackTrace); }

                    }
                }

            }
            catch (Exception ee) { Func.SystemLogger(Define.LogStatus.FATAL, this, ee.Message + Environment.NewLine + ee.StackTrace); }

        }

        /// <summary>
        /// Builds one row, copies its icon from the matching app in the current app list, and puts
        /// it first in stackPanel. As a result, the last line read from the file ends up at the
        /// top.
        /// </summary>
        public void AddLogItem(string title, string msg, string time, string date, string appid,int type,int code)
        {
            try
            {
                SystemMessageLogItem item = new SystemMessageLogItem();
                item.txt_appname.Text = title;
                item.txt_info.Text = msg;
                item.txt_time.Text = time;
                item.txt_date.Text = date;
                item.type = type;
                item.msgCode = code.ToString();
                // Rows that do not match the current filter start collapsed, so a filter the user
                // picked still holds for rows added afterwards.
                if (m_type != 0 && m_type != type)
                {
                    item.Visibility = Visibility.Collapsed;
                }
                bool found = false;
                try
                {
                    // MainContent.NewAppManager selects which app list to search: "1" and "2" pick
                    // specific lists, and any other value picks the two-panel list.
                    if (MainContent.NewAppManager == "1")
                    {
                        // This cast requires every child to be an AppListItemSmall. Otherwise the
                        // exception drops to the catch below, and the window icon is used.
                        foreach (AppListItemSmall app in AppManagement.self.stackPanel.Children)
                        {
                            if (app.appId == appid && app.image.Source != null)
                            {
                                item.image.Source = app.image.Source;
                                found = true;
                                break;
                            }
                        }
                    }
                    else if (MainContent.NewAppManager == "2")
                    {
                        foreach (AppListItemBig2 app in AppList3.self.wrapPanel.Children)
                        {
                            if (app.appId == appid && app.image.Source != null)
                            {
                                item.image.Source = app.image.Source;
                                found = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Both panels are searched, and break only leaves the current loop, so a
                        // match in stackPanel2 replaces one already found in stackPanel1.
                        foreach (object o in AppList.self.stackPanel1.Children)
                        {
                            // The 'as' cast skips children of other types instead of throwing.
                            AppListItem app = o as AppListItem;
                            if (app != null && app.appId == appid && app.image.Source != null)
                            {
                                item.image.Source = app.image.Source;
                                found = true;
                                break;
                            }
                        }
                        foreach (object o in AppList.self.stackPanel2.Children)
                        {
                            AppListItem app = o as AppListItem;
                            if (app != null && app.appId == appid && app.image.Source != null)
                            {
                                item.image.Source = app.image.Source;
                                found = true;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ee) { found = false; Func.SystemLogger(Define.LogStatus.FATAL, this, ee.Message + Environment.NewLine + ee.StackTrace); }
                // This is also reached when the lookup threw after a match, because the catch
                // resets found; the main window icon then replaces the copied image.
                if (!found)
                {
                    item.image.Source = Prop.MainWindow.Icon;
                }
                this.stackPanel.Children.Insert(0, item);
            }
            catch (Exception ee) { Func.SystemLogger(Define.LogStatus.FATAL, this, ee.Message + Environment.NewLine + ee.StackTrace); }
        }
    }
}
