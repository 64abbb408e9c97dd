/*
 * Builds a dialog that lists apps, each with a checkbox and the size of its data folder, and
 * reports the user's choice through DialogResult. On load, app ids and names come from one of two
 * sources chosen by NewAppManager. Apps whose AppInfo.xml yields no map get no row. Each row's
 * checkbox carries the app id in Tag and is also kept in the public list_checkBox, so after
 * ShowDialog a caller can read which ids were ticked. The select-all box pushes its state to every
 * row, and unticking any row clears the select-all box.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System;
using I4Framework;
using I4Framework.WPF.Component;
using static I4Framework.Define;
using APPManager.Download;
using System.Windows.Media;

namespace APPManager.SystemManager
{
    /// <summary>
    /// ClearUsersDataWindow.xaml 的互動邏輯
    /// </summary>
    public partial class ClearUsersDataWindow : Window
    {
        /// <summary>
        /// Filled only by the Loaded handler, in row order, so it is empty until the window has
        /// loaded.
        /// </summary>
        public List<CheckBox> list_checkBox = new List<CheckBox>();
        public ClearUsersDataWindow()
        {
            InitializeComponent();
            btn_ok.Click += btn_ok_Click;
            btn_no.Click += btn_no_Click;
            checkBox_all.Click += checkBox_all_Click;
            Loaded += ClearUsersDataWindow_Loaded;

            #region 主題美化
            // The theme is matched exactly against "Dark". Only in that theme are the focus
            // handlers attached, so the border colour follows window activation only there.
            if (MainContent.AppExtendedResources == "Dark")
            {
                border.BorderBrush = new BrushConverter().ConvertFromString("#575757") as Brush;
                border.BorderThickness = new Thickness(1);
                PART_Title.Background = Func.GetResource("MainPageBG") as SolidColorBrush;
                border_apps.Background = Func.GetResource("DataGridBG") as SolidColorBrush;

                Activated += ClearUsersDataWindow_Activated;
                Deactivated += ClearUsersDataWindow_Deactivated;
            }
            #endregion
        }

        private void ClearUsersDataWindow_Deactivated(object sender, System.EventArgs e)
        {
            border.BorderBrush = Func.GetResource("WindowDeactivatedBorderBrush") as SolidColorBrush;
        }

        private void ClearUsersDataWindow_Activated(object sender, System.EventArgs e)
        {
            border.BorderBrush = Func.GetResource("WindowActivatedBorderBrush") as SolidColorBrush;
        }

        private void checkBox_all_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each child of stackPanel_app is one row panel built in Loaded. Every CheckBox
                // inside a row receives the select-all box's IsChecked value.
                foreach (StackPanel _panel in stackPanel_app.Children)
                {
                    foreach (var _item in _panel.Children)
                    {
                        CheckBox _checkBox = _item as CheckBox;
                        if (_checkBox != null)
                        {
                            _checkBox.IsChecked = checkBox_all.IsChecked;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void ClearUsersDataWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 取得App ID
                List<string> _list_id = new List<string>();
                List<string> _list_name = new List<string>();
                // NewAppManager values "1" and "2" read from the small list items. Any other value
                // reads the AppListItem children of AppList.self.stackPanel1 and skips children of
                // other types.
                if (MainContent.NewAppManager == "1" || MainContent.NewAppManager == "2")
                {
                    foreach (AppListItemSmall item in MainContent.list_appListItemSmall)
                    {
                        _list_id.Add(item.appId);
                        _list_name.Add(item.appName);
                    }
                }
                else
                {
                    foreach (var _item in AppList.self.stackPanel1.Children)
                    {
                        AppListItem _appItem = _item as AppListItem;
                        if (_appItem != null)
                        {
                            _list_id.Add(_appItem.appId);
                            _list_name.Add(_appItem.appName);
                        }
                    }
                }


                // The id and name lists are filled together, so index i pairs an app id with its
                // name.
                for (int i = 0; i < _list_id.Count; i++)
                {
                    var __item = _list_id[i];
                    string __item_name = _list_name[i];


                    // The metadata path is AppFilesPath + id + "\AppInfo.xml". A null map means
                    // this app gets no row and no checkbox.
                    var _dict = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + __item + "\\AppInfo.xml", this, true);
                    if (_dict != null)
                    {
                        long _size = 0;
                        // The measured folder is a sibling of the users root, not inside it. For
                        // example, with AppUsersRootPath C:\Data\Users, app abc is measured at
                        // C:\Data\abc. If either folder is missing, the size stays 0.
                        string usersRootPath = Prop.AppUsersRootPath;
                        if (System.IO.Directory.Exists(usersRootPath))
                        {
                            System.IO.DirectoryInfo usersRootInfo = new System.IO.DirectoryInfo(usersRootPath);
                            System.IO.DirectoryInfo parentInfo = usersRootInfo.Parent;
                            if (System.IO.Directory.Exists(parentInfo.FullName + "\\" + __item))
                            {
                                _size = DirSize(parentInfo.FullName + "\\" + __item, true);
                            }
                        }

                        StackPanel stackPanel = new StackPanel();
                        stackPanel.Margin = new Thickness(0, 3, 0, 3);
                        stackPanel.Orientation = Orientation.Horizontal;

                        CheckBox checkBox = new CheckBox();
                        checkBox.Tag = __item;
                        checkBox.Content = __item_name;
                        checkBox.Margin = new Thickness(0, 0, 10, 0);
                        checkBox.VerticalAlignment = VerticalAlignment.Center;
                        checkBox.HorizontalAlignment = HorizontalAlignment.Left;
                        checkBox.Click += checkbox_Click;
                        if (MainContent.AppExtendedResources == "Dark")
                        {
                            checkBox.Foreground = Func.GetResource("DataGridFG") as SolidColorBrush;
                        }

                        TextBlock textblock = new TextBlock();
                        // Bytes are converted to KB with two decimals, rounding midpoints away
                        // from zero. For example, 1536 bytes shows as "( 1.5 KB )", and 1000 bytes
                        // (0.9765625) shows as "( 0.98 KB )".
                        textblock.Text = "( " + Math.Round(_size / 1024.00, 2, MidpointRounding.AwayFromZero) + " KB )";
                        textblock.Foreground = Brushes.Gray;
                        textblock.FontSize = 12;
                        textblock.HorizontalAlignment = HorizontalAlignment.Right;
                        textblock.VerticalAlignment = VerticalAlignment.Center;
                        if (MainContent.AppExtendedResources == "Dark")
                        {
                            textblock.Foreground = Func.GetResource("DataGridFG") as SolidColorBrush;
                        }

                        // The same checkbox instance is placed both in the public list and in the
                        // visual row, so ticking it on screen is visible through list_checkBox.
                        list_checkBox.Add(checkBox);
                        stackPanel.Children.Add(checkBox);
                        stackPanel.Children.Add(textblock);
                        stackPanel_app.Children.Add(stackPanel);
                    }
                }




            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Adds up the lengths of the files directly in sourceDir. When recurse is set, it adds
        /// each subdirectory's total, computed in parallel through recursive calls. Any exception
        /// is logged and the amount summed so far is returned. A failing subfolder therefore lowers
        /// the total instead of aborting the whole measurement.
        /// </summary>
        private long DirSize(string sourceDir, bool recurse)
        {
            long size = 0;
            try
            {
                // Add file sizes.
                string[] fileEntries = System.IO.Directory.GetFiles(sourceDir);

                foreach (string fileName in fileEntries)
                {
                    System.Threading.Interlocked.Add(ref size, (new System.IO.FileInfo(fileName)).Length);
                }

                // Add subdirectory sizes.
                if (recurse)
                {
                    string[] subdirEntries = System.IO.Directory.GetDirectories(sourceDir);
                    // Each worker keeps its own subtotal starting at 0. The final delegate merges
                    // each subtotal into size with Interlocked.Add, because several workers finish
                    // concurrently.
                    System.Threading.Tasks.Parallel.For<long>(0, subdirEntries.Length, () => 0, (i, loop, subtotal) =>
                    {
                        // Reparse points such as junctions and symbolic links are skipped. Linked
                        // folders are therefore not counted and cannot cause the recursion to
                        // loop.
                        if ((System.IO.File.GetAttributes(subdirEntries[i]) & System.IO.FileAttributes.ReparsePoint) != System.IO.FileAttributes.ReparsePoint)
                        {
                            subtotal += DirSize(subdirEntries[i], true);
                            return subtotal;
                        }
                        return subtotal;
                    },
                         (x) => System.Threading.Interlocked.Add(ref size, x)
                         );
                }
                return size;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return size;
        }

        private void checkbox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox _checkBox = sender as CheckBox;
                // Unticking a row clears select-all. Ticking rows never sets it back, even when
                // every row ends up ticked.
                if (_checkBox.IsChecked == false)
                {
                    checkBox_all.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btn_no_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return false. This
            // requires the window to have been opened with ShowDialog.
            this.DialogResult = false;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns true, and the caller then reads the ticked boxes from
            // list_checkBox.
            this.DialogResult = true;
        }
    }
}
