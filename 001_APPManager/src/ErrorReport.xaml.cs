/*
 * Builds the error-report form: an app picker with the reporting app preselected, a description
 * box with a watermark, and an optional attachment of at most 3 MB. The constructor only stores
 * the app id and message and wires handlers. The picker is filled on Loaded from one of three app
 * sources chosen by MainContent.NewAppManager. The chosen file is exposed through
 * attach_file_path.
 */
using APPManager.Download;
using Gma.QrCodeNet.Encoding.Windows.Render;
using I4Framework;
using static I4Framework.Define;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace APPManager
{
    /// <summary>
    /// ErrorReport.xaml 的互動邏輯
    /// </summary>
    public partial class ErrorReport : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// An empty id selects the placeholder, and an empty message leaves the description
        /// untouched.
        /// </summary>
        string m_appid = "";
        string m_msg = "";
        /// <summary>
        /// Full path of the accepted attachment. It is empty when nothing was chosen, the dialog
        /// was cancelled or the file was too large.
        /// </summary>
        public string attach_file_path = "";

        public ErrorReport(string appid="",string msg="")
        {
            this.InitializeComponent();


            m_appid = appid;
            m_msg = msg;

            btn_file.Click += btn_file_Click;
            text_description.GotFocus += text_description_GotFocus;
            text_description.LostFocus += text_description_LostFocus;
            this.Loaded += ErrorReport_Loaded;
        }

        /// <summary>
        /// The watermark returns only when the box is left empty or whitespace-only; GotFocus hides
        /// it unconditionally.
        /// </summary>
        private void text_description_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((text_description.Text == null)||(text_description.Text.Trim().Length == 0))
            {
                text_watermark.Visibility = Visibility.Visible;
            }
        }

        private void text_description_GotFocus(object sender, RoutedEventArgs e)
        {
                text_watermark.Visibility = Visibility.Collapsed;
        }



        private void ErrorReport_Loaded(object sender, RoutedEventArgs e)
        {
            // The placeholder sits at index 0 and has no Tag, unlike every app item added below.
            ComboBoxItem itm1 = new ComboBoxItem();
            itm1.Content = ((string)Func.GetResource("APPM.k718", "Choose APP..."));
            combobox_app.Items.Add(itm1);
            // sel takes Items.Count just before an item is added, which is that item's index. For
            // example, with the placeholder plus two apps already added, Count is 3, so a match on
            // the next app selects index 3. If several items share m_appid, the last one wins.
            int sel = -1;



            // "1" and "2" read the two big-item lists. Any other value walks
            // AppList.self.stackPanel1 and skips children that are not AppListItem.
            if (MainContent.NewAppManager == "1")
            {
                foreach (AppListItemBig appListItemBig in MainContent.list_appListItemBig)
                {
                    ComboBoxItem itm = new ComboBoxItem();
                    itm.Tag = appListItemBig.appId + "," + appListItemBig.appName + ",1";
                    if (m_appid == appListItemBig.appId)
                    {
                        sel = combobox_app.Items.Count;
                    }
                    itm.Content = appListItemBig.appName;
                    combobox_app.Items.Add(itm);
                }
            }
            else if (MainContent.NewAppManager == "2")
            {
                foreach (AppListItemBig2 appListItemBig2 in MainContent.list_appListItemBig2)
                {
                    ComboBoxItem itm = new ComboBoxItem();
                    itm.Tag = appListItemBig2.appId + "," + appListItemBig2.appName + ",1";
                    if (m_appid == appListItemBig2.appId)
                    {
                        sel = combobox_app.Items.Count;
                    }
                    itm.Content = appListItemBig2.appName;
                    combobox_app.Items.Add(itm);
                }
            }
            else
            {
                foreach (var item in AppList.self.stackPanel1.Children)
                {
                    AppListItem appListItem = item as AppListItem;
                    if (appListItem != null)
                    {
                        ComboBoxItem itm = new ComboBoxItem();
                        itm.Tag = appListItem.appId + "," + appListItem.appName + ",1";
                        if (m_appid == appListItem.appId)
                        {
                            sel = combobox_app.Items.Count;
                        }
                        itm.Content = appListItem.appName;
                        combobox_app.Items.Add(itm);
                    }
                }
            }
            // With no match the placeholder is selected. Count is at least 1 here because the
            // placeholder is always added.
            if (sel < 0)
            {
                if (combobox_app.Items.Count > 0)
                {
                    combobox_app.SelectedIndex = 0;
                }
            }
            else
            {
                combobox_app.SelectedIndex = sel;
            }

            if(m_msg!="")
            {
                text_description.Text = m_msg;
            }
        }




        private void btn_file_Click(object sender,RoutedEventArgs e)
        {
            // Cleared first so a cancelled dialog or an oversized file leaves no attachment from
            // an earlier pick.
            attach_file_path = "";
            string filename = SelectFile();
            if(filename == null)
            {
                text_file.Text = "";
                text_file.ToolTip = null;
            }
            else
            {
                FileInfo fileInfo = new FileInfo(filename);
                text_file.Text = fileInfo.Name;
                // 3145728 bytes is 3 × 1024 × 1024. A file of exactly that size is accepted; one
                // byte more replaces the name with the size warning.
                if(fileInfo.Length > 3145728)
                {
                    attach_file_path = "";
                    text_file.Text = ((string)Func.GetResource("APPM.k709", "( The file must be less than 3 MB )"));
                    text_file.ToolTip = null;
                }
                else
                {
                    attach_file_path = filename;
                    System.Windows.Controls.ToolTip tt = new System.Windows.Controls.ToolTip();
                    tt.Content = filename;
                    text_file.ToolTip = tt;
                }

            }
        }

        /// <summary>
        /// Returns null for any result other than OK. The dialog opens on the desktop and lists all
        /// file types.
        /// </summary>
        private string SelectFile()
        {
            OpenFileDialog selectDialog = new OpenFileDialog();
            selectDialog.Filter = "All files (*.*)|*.*";
            selectDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            selectDialog.Title = ((string)Func.GetResource("APPM.k708", "Choose file..."));
            DialogResult result = selectDialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
                return null;
            return selectDialog.FileName;
        }

    }
}
