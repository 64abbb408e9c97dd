/*
 * Collects diagnostic data for a chosen application into Logs\ReportFiles, packs it into a .7z
 * archive and posts it, with a separate text summary, to the server's ReceiveFile endpoint. The
 * window hosts an ErrorReport control. Pressing OK reads that control's selection, description and
 * attachment, then starts a worker thread. The worker writes the summary, file lists and process
 * list, copies logs, user data and app-defined feedback files, packs and deletes the folder, and
 * starts an upload thread. UploadFile shows result dialogs on the UI thread, can retry the archive
 * upload, and then closes or re-enables the window. The loading_win reference and the
 * upload_result_ok and upload_error_msg flags are shared across these threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using I4Framework;
using APPManager.Download;
using System.Net.Cache;
using System.Collections.Specialized;
using System.Net.NetworkInformation;

namespace APPManager
{
    /// <summary>
    /// DialogWindow_ErrorReport.xaml 的互動邏輯
    /// </summary>
    public partial class DialogWindow_ErrorReport : Window
    {
        /// <summary>
        /// Loading window shown while the report is built and uploaded. It is created and closed on
        /// the UI thread. It is set to null after closing, so UploadFile can tell whether to reopen
        /// it for a retry.
        /// </summary>
        DialogWindow loading_win = null;
        /// <summary>
        /// Embedded input control that supplies the application combo box, the description text and
        /// the attachment path read in btn_ok_Click.
        /// </summary>
        ErrorReport errorReport = null;
        /// <summary>
        /// Application id taken by the worker thread from the selected item's tag. UploadFile sends
        /// it as the APPID query parameter, and it also names the summary, the archive and the
        /// per-app folders that are read.
        /// </summary>
        private string m_appid = "";
        /// <summary>
        /// Outcome of the latest upload. It is set true before the .txt/.7z pair and before each
        /// retry, and any failed upload sets it false. The result dialog and the finally block in
        /// UploadFile read it to choose between success and failure handling.
        /// </summary>
        private bool upload_result_ok = true;
        private string upload_error_msg = "";
        /// <summary>
        /// type 0 hides the info panel and lets the user choose the application. type 1 shows the
        /// panel and locks the combo box. Any other value leaves both as the XAML defines them.
        /// appid and msg are handed to the ErrorReport control.
        /// </summary>
        public DialogWindow_ErrorReport(int type, string appid = "", string msg = "")
        {
            InitializeComponent();

            if (type == 0)
                info_stackPanel.Visibility = Visibility.Collapsed;
            else if (type == 1)
                info_stackPanel.Visibility = Visibility.Visible;

            this.btn_ok.Click += new RoutedEventHandler(this.btn_ok_Click);
            this.btn_no.Click += new RoutedEventHandler(this.btn_no_Click);

            text_click.MouseLeftButtonUp += new MouseButtonEventHandler(text_click_MouseLeftButtonUp);

            if (errorReport == null)
            {
                errorReport = new ErrorReport(appid,msg);

                // Places the embedded control in column 0, row 1 of the window's grid before it is
                // added as a child below.
                Grid.SetColumn(errorReport, 0);
                Grid.SetRow(errorReport, 1);
            }

            if (type == 0)
                errorReport.combobox_app.IsEnabled = true;
            else if (type == 1)
                errorReport.combobox_app.IsEnabled = false;

            this.grid.Children.Add(errorReport);

            Loaded += new RoutedEventHandler(DialogWindow_ErrorReport_Loaded);

            // The border colour follows window activation only under the "Dark" resource set.
            // Other themes keep the XAML border brush.
            if (MainContent.AppExtendedResources == "Dark")
            {
                Activated += new EventHandler(DialogWindow_ErrorReport_Activated);
                Deactivated += new EventHandler(DialogWindow_ErrorReport_Deactivated);
            }
        }

        private void DialogWindow_ErrorReport_Deactivated(object sender, EventArgs e)
        {
            border.BorderBrush = Func.GetResource("WindowDeactivatedBorderBrush", null) as SolidColorBrush;
        }

        private void DialogWindow_ErrorReport_Activated(object sender, EventArgs e)
        {
            border.BorderBrush = Func.GetResource("WindowActivatedBorderBrush", null) as SolidColorBrush;
        }

        private void text_click_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the TCore log folder through the shell. Nothing happens when the folder does
            // not exist.
            string filePath = Prop.AppRootPath + @"TCoreRelease\Logs";

            if (System.IO.Directory.Exists(filePath))
                Process.Start(filePath);
        }

        private void DialogWindow_ErrorReport_Loaded(object sender, RoutedEventArgs e)
        {
            // Grays the main window while this dialog is open. The cancel button and the
            // completion handlers in UploadFile undo it.
            MainContent.GrayWindow(true);
        }

        private void btn_no_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and returns false to its
            // caller.
            DialogResult = false;

            MainContent.GrayWindow(false);
        }

        /// <summary>
        /// Attachment path copied from the control on the UI thread before the worker starts. The
        /// worker and GenerateErrorReport then read this field instead of the control.
        /// </summary>
        private string attach_file = "";
        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                attach_file = errorReport.attach_file_path;

                //檢查是否還存在Logs\ReportFiles路徑，並且移除
                if (System.IO.Directory.Exists(Prop.AppRootPath + "Logs\\ReportFiles\\"))
                {
                    // Clears leftovers of an earlier report. Several copies below use File.Copy
                    // without overwrite and would otherwise meet old files of the same name.
                    MainContent.DeleteDirectory(Prop.AppRootPath + "Logs\\ReportFiles\\", this);
                }

                //檢查是否有選擇Application
                if (errorReport.combobox_app.SelectedIndex == -1 || errorReport.combobox_app.SelectedIndex == 0)
                    return;//app not select

                // Index 0 or -1 means no application was chosen, so the click does nothing beyond
                // the cleanup above. The item tag is a comma list: [0] application id, [1]
                // application name, [2] a flag where "0" skips listing the app's own folder. The
                // description is read here, on the UI thread, for the same reason as attach_file.
                string[] appid_name = ((ComboBoxItem)errorReport.combobox_app.SelectedItem).Tag.ToString().Split(',');
                string description = errorReport.text_description.Text;

                //顯示loading畫面
                this.IsEnabled = false;

                // The window is disabled and the loading window shown before the worker starts.
                // Each failure path in the worker re-enables the window and closes the loading
                // window through the dispatcher.
                loading_win = new DialogWindow(15, true, "", "", true);
                try
                {
                    loading_win.Owner = this;
                }
                catch (Exception ex)
                {

                }
                loading_win.Show();
                loading_win.Activate();

                // All file gathering runs on this thread. Dialogs and changes to window state are
                // sent back to the UI thread with Dispatcher.Invoke, which waits until they
                // finish.
                System.Threading.Thread load_run = new System.Threading.Thread(() =>
                {
                    try
                    {
                        m_appid = appid_name[0];

                        //讀取該appid的AppInfo.xml，檢查是否有包含FEEDBACK_PATH與FEEDBACK_FILE的資料
                        I4Framework.Serializable.Property<string, string> property = null;
                        // For any id other than "appmanager" (case-insensitive), the app's
                        // AppInfo.xml must load, and a null map stops the submission with the
                        // failure dialog. For the shell itself, property stays null, so no
                        // feedback files are copied later.
                        if (m_appid.ToLower() != "appmanager")
                        {
                            property = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + m_appid + @"\AppInfo.xml", this, true);

                            //如果為null有可能是該app尚未發佈後台還沒有資料，強制不讓user能送出
                            if (property == null)
                            {
                                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate ()
                                {
                                    DialogWindow dw14 = new DialogWindow(14, true, "", "", true);
                                    dw14.text3.Text = ((string)Func.GetResource("APPM.k706", "Submit fail")).ToString();

                                    try
                                    {
                                        dw14.Owner = this;
                                    }
                                    catch (Exception ex)
                                    {
                                        dw14.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        dw14.ShowInTaskbar = true;
                                        dw14.Title = ((string)Func.GetResource("App.LoginWindowTitle", ((string)Func.GetResource("App.Name", "")).ToString())).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                                    }

                                    dw14.ShowDialog();
                                    dw14.Activate();

                                    //close loading win
                                    loading_win.Close();
                                    loading_win = null;
                                    this.IsEnabled = true;
                                });

                                // Leaves the worker lambda after the synchronous Invoke has shown
                                // the dialog and restored the window. Nothing has been written yet
                                // at this point.
                                return;
                            }
                        }

                        //產生回報報告
                        string strErrorFile = GenerateErrorReport(appid_name[1], appid_name[0], description);

                        //產生該appid的image底下的所有FileList
                        if (appid_name[2] != "0")
                        {
                            // Skipped when the tag's third part is "0". Otherwise the whole
                            // AppFiles\<appid> tree is listed with file versions into
                            // FilesList_<appid>.txt.
                            List<string> list_file = new List<string>();
                            DirectoryInfo di = new DirectoryInfo(Prop.AppRootPath + @"AppFiles\" + m_appid);
                            FullDirList(di, 0, list_file);

                            GenerateFileList(list_file, m_appid);
                        }

                        //產生當前process清單
                        GenerateProcessList();

                        //複製TCore Log cur, before one, before two, before three, before four
                        if (Directory.Exists(Prop.AppRootPath + "TCoreRelease\\Logs"))
                        {
                            // Copies TCore logs from today and the four previous days. For each
                            // file, the inner loop builds yyyyMMdd strings for offsets 0 to -4,
                            // and the file is copied when its name contains one of those five
                            // dates. The TCore subfolder is created on the first match only.
                            DirectoryInfo dir = new DirectoryInfo(Prop.AppRootPath + "TCoreRelease\\Logs");

                            foreach (FileInfo file in dir.GetFiles())
                            {
                                // Read once per file, so the five-day window is measured from the
                                // moment each file is checked.
                                DateTime dt_now = DateTime.Now;
                                for (int i = 0; i < 5; i++)
                                {
                                    string day = dt_now.AddDays(-i).ToString("yyyyMMdd");
                                    
                                    if (file.Name.Contains(day))
                                    {
                                        if (!System.IO.Directory.Exists(Prop.AppRootPath + "Logs\\ReportFiles\\TCore\\"))
                                            System.IO.Directory.CreateDirectory(Prop.AppRootPath + "Logs\\ReportFiles\\TCore\\");

                                        System.IO.File.Copy(file.FullName, Prop.AppRootPath + "Logs\\ReportFiles\\TCore\\" + file.Name);
                                    }
                                }
                            }
                        }

                        //產生APPManager的FileList
                        List<string> list_file_AM = new List<string>();
                        // Lists the shell's own install tree. FullDirList skips the AppFiles,
                        // Logs, TCoreRelease, Users and VC folders, so app data and the report
                        // itself stay out of FilesList_APPManager.txt.
                        DirectoryInfo di_AM = new DirectoryInfo(Prop.AppRootPath);
                        FullDirList(di_AM, 0, list_file_AM);

                        GenerateFileList(list_file_AM, "APPManager");

                        //指定某些檔案複製到ReportFiles
                        if (strErrorFile != "")
                        {

                            //附件上傳
                            if (System.IO.File.Exists(attach_file))
                            {
                                // Attachments up to 3145728 bytes (3 MB) are copied into the
                                // report root. Larger ones are left out without notice, though the
                                // summary still names them with their size.
                                FileInfo fi = new FileInfo(attach_file);
                                if (fi.Length <= 3145728)
                                    System.IO.File.Copy(fi.FullName, Prop.AppRootPath + "Logs\\ReportFiles\\" + fi.Name);
                            }

                            //指定目錄 or 指定檔
                            string feedback_path = "";
                            string feedback_file = "";

                            if (property != null)
                            {
                                if (property.ContainsKey("FEEDBACKPATH"))
                                {
                                    feedback_path = property["FEEDBACKPATH"];
                                }
                                if (property.ContainsKey("FEEDBACKFILE"))
                                {
                                    feedback_file = property["FEEDBACKFILE"];
                                }
                            }

                            // Feedback paths are relative to AppFiles\<appid>\<APPDIR>, and a key
                            // present with an empty value counts as absent. A feedback folder is
                            // copied recursively under its own name, with CopyTo's size rule. A
                            // single feedback file goes to the report root.
                            if (feedback_file != "" || feedback_path != "")
                            {
                                string strDir = property["APPDIR"];

                                if (feedback_path != "")
                                {
                                    feedback_path = Prop.AppRootPath + "AppFiles\\" + m_appid + "\\" + strDir + "\\" + feedback_path;

                                    Func.SystemLogger(Define.LogStatus.INFO, this, new string[] { "FEEDBACKPATH=" + feedback_path });

                                    if (System.IO.Directory.Exists(feedback_path))
                                    {
                                        DirectoryInfo fp = new DirectoryInfo(feedback_path);

                                        CopyTo(new DirectoryInfo(feedback_path), Prop.AppRootPath + "\\Logs\\ReportFiles\\" + fp.Name, true);
                                    }
                                }

                                if (feedback_file != "")
                                {
                                    feedback_file = Prop.AppRootPath + "AppFiles\\" + m_appid + "\\" + strDir + "\\" + feedback_file;

                                    Func.SystemLogger(Define.LogStatus.INFO, this, new string[] { "FEEDBACKFILE=" + feedback_file });

                                    if (System.IO.File.Exists(feedback_file))
                                    {
                                        FileInfo sl = new FileInfo(feedback_file);

                                        System.IO.File.Copy(feedback_file, Prop.AppRootPath + "Logs\\ReportFiles\\" + sl.Name);
                                    }
                                }
                            }


                            //Users folder copy
                            CopyTo(new DirectoryInfo(Prop.AppRootPath + "Users"), Prop.AppRootPath + "Logs\\ReportFiles\\Users", true);

                            //Logs files copy
                            string[] files = System.IO.Directory.GetFiles(Prop.AppRootPath + "Logs");
                            // Copies only the top-level files of Logs, which include the summary
                            // and ProcessList.txt duplicates written earlier. ReportFiles is a
                            // subfolder, so it is not picked up. The app's Release\Logs tree is
                            // merged into the same folder next, with overwrite on and subject to
                            // CopyTo's size rule.
                            if (!System.IO.Directory.Exists(Prop.AppRootPath + "Logs\\ReportFiles\\Logs"))
                                System.IO.Directory.CreateDirectory(Prop.AppRootPath + "Logs\\ReportFiles\\Logs");

                            for (int i = 0; i < files.Length; i++)
                            {
                                FileInfo fi = new FileInfo(files[i]);

                                System.IO.File.Copy(files[i], Prop.AppRootPath + "Logs\\ReportFiles\\Logs\\" + fi.Name);
                            }

                            //Logs files copy
                            CopyTo(new DirectoryInfo(Prop.AppRootPath + "AppFiles\\" + m_appid + "\\Release\\Logs"), Prop.AppRootPath + "Logs\\ReportFiles\\Logs", true);

                            //開始壓縮檔案並刪除
                            string src = Prop.AppRootPath + "Logs\\ReportFiles";
                            // The archive stem is <TCSystemName>_<login id>_<appid>. In SIM
                            // sessions "_SIM_" replaces the first underscore, so SYS_u1_app
                            // becomes SYS_SIM_u1_app. The summary .txt uses the same stem.
                            string destPath = Prop.AppRootPath + @"Logs";
                            string fileName = Func.GetAppGlobalPermanentData("TCSystemName", "", false).ToString() + "_" + MainContent.login_id + "_" + m_appid;

                            if (MainContent.SessionType == "SIM")
                                fileName = Func.GetAppGlobalPermanentData("TCSystemName", "", false).ToString() + "_SIM_" + MainContent.login_id + "_" + m_appid;

                            // Packing must come before the folder is removed. After
                            // DeleteDirectory, only the archive and the Logs-level duplicates
                            // remain.
                            Common.PackFiles(src, destPath, fileName);
                            MainContent.DeleteDirectory(src, this);

                            //由於要先複製passed.xml進ReportFiles才能開始壓縮，所以新增最後複製這兩個檔案
                            string txtFile = destPath + @"\" + Func.GetAppGlobalPermanentData("TCSystemName", "", false).ToString() + "_" + MainContent.login_id + "_" + m_appid + ".txt";

                            // txtFile points to the copy GenerateErrorReport left directly in
                            // Logs, built with the same naming rule, because the ReportFiles
                            // original has just been deleted.
                            if (MainContent.SessionType == "SIM")
                                txtFile = destPath + @"\" + Func.GetAppGlobalPermanentData("TCSystemName", "", false).ToString() + "_SIM_" + MainContent.login_id + "_" + m_appid + ".txt";

                            // PackFiles writes fileName plus ".7z" into destPath. If packing
                            // failed, FileInfo.Length below throws and the outer catch shows the
                            // failure dialog.
                            string zipFile = destPath + @"\" + fileName + ".7z";
                            FileInfo fileDetial = new FileInfo(zipFile);

                                // The size is logged in kilobytes: a 2,560,000-byte archive logs
                                // as 2500KB.
                                Func.SystemLogger(Define.LogStatus.INFO, this, new string[] { "start upload log file (size=" + (fileDetial.Length / 1024f).ToString() + "KB) " + zipFile });

                            // Uploads run on their own MTA thread, so this worker ends here. The
                            // summary goes first with no dialog. The archive follows, and its
                            // upload shows the result and drives the retry and close logic. The
                            // loading window stays open until that result dialog appears.
                            System.Threading.Thread _thread = new System.Threading.Thread(() =>
                            {
                                string url = MainContent.ServerURL + "ReceiveFile";

                                //main
                                upload_result_ok = true;
                                UploadFile(url, txtFile, false);
                                UploadFile(url, zipFile, true);
                            });
                            _thread.SetApartmentState(System.Threading.ApartmentState.MTA);
                            _thread.Start();
                        }
                        //如果為空代表上傳錯誤
                        else
                        {
                            // Reached when GenerateErrorReport returned an empty path after
                            // logging its exception. Nothing is packed or uploaded, and the window
                            // is restored for another try.
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate ()
                            {
                                DialogWindow dw14 = new DialogWindow(14, true, "", "", true);
                                dw14.text3.Text = ((string)Func.GetResource("APPM.k706", "Submit fail")).ToString();

                                try
                                {
                                    dw14.Owner = this;
                                }
                                catch (Exception ex)
                                {
                                    dw14.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                    dw14.ShowInTaskbar = true;
                                    dw14.Title = ((string)Func.GetResource("App.LoginWindowTitle", ((string)Func.GetResource("App.Name", "")).ToString())).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                                }

                                dw14.ShowDialog();
                                dw14.Activate();

                                //close loading win
                                loading_win.Close();
                                loading_win = null;
                                this.IsEnabled = true;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the worker is logged. The same failure dialog and
                        // window restore as in the other branches then run on the UI thread.
                        Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });

                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate ()
                        {
                            DialogWindow dw14 = new DialogWindow(14, true, "", "", true);
                            dw14.text3.Text = ((string)Func.GetResource("APPM.k706", "Submit fail")).ToString();

                            try
                            {
                                dw14.Owner = this;
                            }
                            catch (Exception exp)
                            {
                                dw14.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                dw14.ShowInTaskbar = true;
                                dw14.Title = ((string)Func.GetResource("App.LoginWindowTitle", ((string)Func.GetResource("App.Name", "")).ToString())).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                            }

                            dw14.ShowDialog();
                            dw14.Activate();

                            //close loading win
                            loading_win.Close();
                            loading_win = null;
                            this.IsEnabled = true;
                        });
                    }

                });
                load_run.Start();
            }
            catch (Exception ex)
            {
                // Catches errors raised on the UI thread before the worker starts. loading_win may
                // still be null here, which is why it is checked before closing.
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });

                DialogWindow dw14 = new DialogWindow(14, true, "", "", true);
                dw14.text3.Text = ((string)Func.GetResource("APPM.k706", "Submit fail")).ToString();

                try
                {
                    dw14.Owner = this;
                }
                catch (Exception exp)
                {
                    dw14.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dw14.ShowInTaskbar = true;
                    dw14.Title = ((string)Func.GetResource("App.LoginWindowTitle", ((string)Func.GetResource("App.Name", "")).ToString())).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                }

                dw14.ShowDialog();
                dw14.Activate();

                //close loading win
                if (loading_win != null)
                    loading_win.Close();
                loading_win = null;
                this.IsEnabled = true;
            }
        }

        //產生現在process清單
        private string GenerateProcessList()
        {
            // Writes the executable path of each matched process into the report folder. This
            // method does not create the folder; GenerateErrorReport or GenerateFileList has
            // already made it.
            string filePath = Prop.AppRootPath + "Logs\\ReportFiles\\ProcessList.txt";
            System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath);

            string query = "SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process";
            // WMI rows are joined to Process.GetProcesses by id, so only processes present in both
            // snapshots appear. ExecutablePath is null for processes WMI cannot inspect, and those
            // produce empty lines.
            using (var searcher = new ManagementObjectSearcher(query))
            using (var results = searcher.Get())
            {
                var query_result = from p in Process.GetProcesses()
                                   join mo in results.Cast<ManagementObject>()
                                   on p.Id equals (int)(uint)mo["ProcessId"]
                                   select new
                                   {
                                       Process = p,
                                       Path = (string)mo["ExecutablePath"],
                                       CommandLine = (string)mo["CommandLine"],
                                   };
                foreach (var item in query_result)
                {
                    try
                    {
                        sw.WriteLine(item.Path);
                    }
                    catch (Exception exp)
                    { }
                }
            }
            sw.Close();

            //delete old file and replace ProcessList.txt
            string destFile = Prop.AppRootPath + @"Logs\ProcessList.txt";
            // A copy replaces any earlier ProcessList.txt directly in Logs. It therefore survives
            // the deletion of ReportFiles and is among the Logs files copied back into the report.
            if (System.IO.File.Exists(destFile))
            {
                System.IO.File.Delete(destFile);
            }

            System.IO.File.Copy(filePath, Prop.AppRootPath + @"Logs\ProcessList.txt");

            return filePath;
        }

        private string GenerateErrorReport(string appname, string appid, string description)
        {
            try
            {
                //check root directory
                if (!System.IO.Directory.Exists(Prop.AppRootPath + @"Logs\ReportFiles"))
                {
                    System.IO.Directory.CreateDirectory(Prop.AppRootPath + @"Logs\ReportFiles");
                }

                // Summary path inside ReportFiles. Its name matches the archive stem built in
                // btn_ok_Click, including the _SIM_ form.
                string tempPath = Prop.AppRootPath + @"Logs\ReportFiles\" + Func.GetAppGlobalPermanentData("TCSystemName", "", false).ToString() + "_" + MainContent.login_id + "_" + appid + ".txt";

                if (MainContent.SessionType == "SIM")
                    tempPath = Prop.AppRootPath + @"Logs\ReportFiles\" + Func.GetAppGlobalPermanentData("TCSystemName", "", false).ToString() + "_SIM_" + MainContent.login_id + "_" + appid + ".txt";

                // The summary is written as "[KEY] value" lines in a fixed order. The free-text
                // description comes last so it can span several lines.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(tempPath);

                //appid
                string text = "[APPID] " + appid;
                sw.WriteLine(text);

                //appname
                text = "[APP NAME] " + appname;
                sw.WriteLine(text);

                string appver = "";
                // The shell's version comes from AppManagerCurrVer in update.xml, and other apps
                // use APPVER from their AppInfo.xml. If the file is missing or the map is null,
                // the version line stays empty.
                if (appname == "APPManager")
                {
                    string filePath = Prop.AppRootPath + "update.xml";

                    if (System.IO.File.Exists(filePath))
                    {
                        I4Framework.Serializable.Property<string, string> data = new I4Framework.Serializable.Property<string, string>();

                        System.Xml.XmlTextReader readerXml = new System.Xml.XmlTextReader(filePath);
                        data.ReadXml(readerXml);
                        readerXml.Close();

                        appver = data["AppManagerCurrVer"];
                    }
                }
                else
                {
                    if (File.Exists(Prop.AppRootPath + "AppFiles\\" + appid + "\\AppInfo.xml"))
                    {
                        I4Framework.Serializable.Property<string, string> data = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + appid + @"\AppInfo.xml", this, true);

                        if (data != null)
                            appver = data["APPVER"];
                    }
                }

                text = "[APP VERSION] " + appver;
                sw.WriteLine(text);

                //AppCulture
                string AppCulture = Func.GetAppGlobalPermanentData("AppCulture", "", false).ToString();
                text = "[AppCulture] " + AppCulture;
                sw.WriteLine(text);

                //TCHostAddress
                string TCHostAddress = Func.GetAppGlobalPermanentData("TCHostAddress", "", false).ToString();
                text = "[TCHostAddress] " + TCHostAddress;
                sw.WriteLine(text);

                //TCSystemName
                string TCSystemName = Func.GetAppGlobalPermanentData("TCSystemName", "", false).ToString();

                text = "[TCSystemName] " + TCSystemName;

                // In SIM sessions the system name gets a _SIM suffix, so SYS is written as
                // SYS_SIM.
                if (MainContent.SessionType == "SIM")
                    text = "[TCSystemName] " + TCSystemName + "_SIM";

                sw.WriteLine(text);

                //REGIONS
                string REGIONS = Func.GetAppGlobalPermanentData("REGIONS", "", false).ToString();
                text = "[REGIONS] " + REGIONS;
                sw.WriteLine(text);

                //AppManagerServer
                string AppManagerServer = Func.GetAppGlobalPermanentData("AppManagerServer", "", false).ToString();
                text = "[AppManagerServer] " + AppManagerServer;
                sw.WriteLine(text);

                //UpdateReview
                string UpdateReview = Func.GetAppGlobalPermanentData("UpdateReview", "0", false).ToString();//預設是0
                text = "[UpdateReview] " + UpdateReview;
                sw.WriteLine(text);

                //OS
                text = "[OS] " + GetOS();
                sw.WriteLine(text);

                //IP
                string strHostName = System.Net.Dns.GetHostName();
                // Lists every address the host name resolves to, numbered from 1 as [IP #1], [IP
                // #2] and so on.
                IPHostEntry iphostentry = Dns.GetHostByName(strHostName);
                int ipcnt = 1;
                foreach (IPAddress ipaddress in iphostentry.AddressList)
                {
                    sw.WriteLine("[IP #" + ipcnt + "] " + ipaddress.ToString());
                    ipcnt++;
                }

                //MAC
                text = "[MAC] " + GetMAC();
                sw.WriteLine(text);

                //attch
                string attach = "";

                // Records the attachment as name,size in bytes, for example log.zip,2048. This
                // happens whether or not the file is small enough to be copied into the archive.
                if (System.IO.File.Exists(attach_file))
                {
                    FileInfo fi = new FileInfo(attach_file);
                    attach = fi.Name + "," + fi.Length.ToString();
                }

                text = "[ATTACHMENT] " + attach;
                sw.WriteLine(text);

                //Description
                text = "[DESCRIPTION] ";
                sw.WriteLine(text);
                text = description;
                sw.WriteLine(text);

                sw.Close();

                //duplicate copy to Logs
                string destFile = Prop.AppRootPath + @"Logs\" + Func.GetAppGlobalPermanentData("TCSystemName", "", false).ToString() + "_" + MainContent.login_id + "_" + appid + ".txt";

                // A duplicate replaces any earlier one directly in Logs. The upload step sends
                // this duplicate, because ReportFiles is deleted after packing.
                if (MainContent.SessionType == "SIM")
                    destFile = Prop.AppRootPath + @"Logs\" + Func.GetAppGlobalPermanentData("TCSystemName", "", false).ToString() + "_SIM_" + MainContent.login_id + "_" + appid + ".txt";

                if (System.IO.File.Exists(destFile))
                {
                    System.IO.File.Delete(destFile);
                }

                System.IO.File.Copy(tempPath, destFile);
                return tempPath;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
                // An empty string tells btn_ok_Click to skip packing and show the failure dialog.
                return "";
            }
        }

        private string GetOS()
        {
            string os = "";
            try
            {
                //取得OS Major Version 
                //10 = Windows 10 / Windows Server 2016 Technical Preview / Windows Server 2019 Technical Preview
                //6.3 = Windows 8.1 / Windows Server 2012 R2
                //6.2 = Windows 8 / Windows Server 2012
                //6.1 = Windows 7 / Windows Server 2008 R2
                //6.0 = Windows Vista / Windows Server 2008
                //5.2 = Windows XP 64-Bit Edition
                //5.1 = Windows XP
                string strMajorVer = "";
                // Registry.GetValue returns null when the key is missing and the default "" when
                // the value is missing. Both cases leave this part of the line empty.
                object o = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", "");
                if (o != null) { strMajorVer = o.ToString(); }
                // Result: [System.String] 10

                //取得作業系統名稱
                string strOSName = "";
                object o2 = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "");
                if (o2 != null) { strOSName = o2.ToString(); }
                // Result: [System.String] Windows 10 Enterprise Evaluation

                OperatingSystem OS = Environment.OSVersion;
                // The result joins the runtime version string with the registry product name and
                // major version in the form "<VersionString> ProductName:<name>
                // CurrentMajorVersionNumber:<n>".
                string strVersionString = OS.VersionString;
                // strVersionString : Microsoft Windows NT 10.0.10240.0
                // strMajorVer : 10
                // strOSName : Windows 10

                os = strVersionString + " ProductName:" + strOSName + " CurrentMajorVersionNumber:" + strMajorVer;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }

            // After a logged exception this is still an empty string, which leaves the [OS] line
            // blank.
            return os;
        }

        /// <summary>
        /// Chooses the MAC of the fastest interface whose address has at least 12 hex digits, which
        /// excludes interfaces without a hardware address. An adapter at 1,000,000,000 bit/s beats
        /// one at 300,000,000, and on equal speed the first one enumerated is kept. Returns an
        /// empty string when no interface qualifies.
        /// </summary>
        private string GetMAC()
        {
            string physicalAddress = string.Empty;
            // Starting at -1 lets an interface reporting speed 0 still be chosen when it is the
            // only one with an address.
            long intMaxSpeed = -1;
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                string tempMac = ni.GetPhysicalAddress().ToString();
                if (ni.Speed > intMaxSpeed && !String.IsNullOrEmpty(tempMac) && tempMac.Length >= 12)
                {
                    intMaxSpeed = ni.Speed;
                    physicalAddress = tempMac;
                }
            }
            return physicalAddress;
        }

        private string GenerateFileList(List<string> list_file, string postfix)
        {
            try
            {
                //check root directory
                if (!System.IO.Directory.Exists(Prop.AppRootPath + @"Logs\ReportFiles"))
                {
                    System.IO.Directory.CreateDirectory(Prop.AppRootPath + @"Logs\ReportFiles");
                }

                // One list per postfix, and an existing file of the same name is overwritten.
                // Returns the path, or "" after logging any error.
                string tempPath = Prop.AppRootPath + @"Logs\ReportFiles\FilesList_" + postfix + ".txt";
                System.IO.StreamWriter sw = new System.IO.StreamWriter(tempPath);

                foreach (string text in list_file)
                {
                    sw.WriteLine(text);
                }
                sw.Close();
                return tempPath;
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
                return "";
            }
        }

        List<FileInfo> files = new List<FileInfo>();

        /// <summary>
        /// 取得指定路徑底下的所有資料夾與檔案(含子目錄)，並作為TXT檔案暨程式維護版號
        /// </summary>
        List<DirectoryInfo> folders = new List<DirectoryInfo>();

        private void FullDirList(DirectoryInfo dir, int tab, List<string> list_file)
        {
            //files
            try
            {
                foreach (FileInfo file in dir.GetFiles())
                {
                    //取得fileversion
                    FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(file.FullName);

                    //取得tab
                    string strTab = "";
                    for (int i = 0; i < tab; i++)
                        strTab += "\t";

                    list_file.Add(strTab + file.Name + "\t" + fvi.FileVersion);
                }
            }
            catch
            {
                // If a folder's files cannot be read, its subfolders are skipped as well. An error
                // from GetDirectories below is not caught here and reaches the caller's handler.
                return;
            }

            //dirs
            foreach (DirectoryInfo d in dir.GetDirectories())
            {
                // Every subfolder visited is added to the folders field, including skipped ones.
                // The list is not cleared anywhere in this class.
                folders.Add(d);

                // These names are skipped at every depth, not only at the root, so the
                // AppFiles\<appid> listing also omits any subfolder with one of these names.
                if (d.Name == "AppFiles" ||
                    d.Name == "Logs" ||
                    d.Name == "TCoreRelease" ||
                    d.Name == "Users" ||
                    d.Name == "VC")
                    continue;

                string strTab = "";
                for (int i = 0; i < tab; i++)
                    strTab += "\t";

                list_file.Add(strTab + "[" + d.Name + "]");

                FullDirList(d, tab + 1, list_file);
            }

        }

        /// <summary>
        /// Mirrors a directory into destDirectory, creating folders as needed and overwriting
        /// files. It does nothing if the source does not exist. Errors for single files and
        /// subfolders are logged, and the copy continues with the next item.
        /// </summary>
        public void CopyTo(DirectoryInfo source, string destDirectory, bool recursive)
        {
            try
            {
                if (!source.Exists)
                {
                    return;//do nothing
                }

                DirectoryInfo destDir = new DirectoryInfo(destDirectory);
                if (!destDir.Exists)//如果目的地目錄沒有時，就Create
                {
                    destDir.Create();
                }

                // 將來源目錄中的所由檔案複製到目的地目錄
                foreach (FileInfo file in source.GetFiles())
                {
                    try
                    {
                        //txt檔跟檔案size小於1MB可以複製
                        if (file.Extension != ".txt" && file.Length > 1048576)
                            continue;

                        // The extension test is case-sensitive, so a .TXT file over 1048576 bytes
                        // is skipped like any other large file.
                        file.CopyTo(destDir.FullName + @"\" + file.Name, true);
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
                    }
                }

                //是否遞迴處理子目錄中的所有檔案
                if (recursive)
                {
                    // 將來源根目錄中的所由子目錄中的檔案複製到目的地目錄中相同名稱的子目錄中
                    foreach (DirectoryInfo subDir in source.GetDirectories())
                    {
                        try
                        {
                            // CEF_Cache folders are left out at any depth of the tree.
                            if (subDir.Name == "CEF_Cache")
                                continue;

                            //因為遞迴(Recursive)會不斷的遍歷整棵目錄樹，存在不斷的呼用自己本身的方法CopyTo()，調用自己本身完成這項工作
                            CopyTo(subDir, destDir.FullName + @"\" + subDir.Name, recursive);
                        }
                        catch (Exception ex)
                        {
                            Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }

        }

        /// <summary>
        /// Posts one file and reacts to the reply. The server signals success with the exact body
        /// "OK"; anything else, including error text from UploadFileEx, counts as failure. With
        /// showMsg set, the result dialog runs on the UI thread while this thread waits for it, and
        /// the answer decides between retrying and finishing. Unless a retry is queued, the local
        /// file is deleted afterwards.
        /// </summary>
        public void UploadFile(string url, string file, bool showMsg = false)
        {
            bool needResend = false;
            bool cancelSend = false;
            try
            {
                NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
                nvc["APPID"] = m_appid;

                string result = UploadFileEx(file, url, "file", null, nvc, null);

                if (result == "OK")
                {
                    result = ((string)Func.GetResource("APPM.k705", "Submit success")).ToString();
                }
                else
                {
                    Func.SystemLogger(Define.LogStatus.INFO, this, new string[] { "[UploadFile] upload failed msg=" + result });
                    result = ((string)Func.GetResource("APPM.k706", "Submit fail")).ToString() + Environment.NewLine + result;
                    // upload_result_ok is shared by the .txt and .7z uploads and reset before the
                    // pair and before each retry. So if the .txt upload fails, the first .7z dialog
                    // reports failure with the .txt error even when the archive succeeds.
                    upload_result_ok = false;
                    upload_error_msg = result;
                }

                //顯示訊息
                if (showMsg)
                {
                    // BeginInvoke followed by Wait blocks this upload thread until the dialog
                    // closes, so needResend and cancelSend are set before they are read below.
                    System.Windows.Threading.DispatcherOperation operation = this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate ()
                    {
                        //關閉loading畫面
                        if (loading_win != null)
                        {
                            loading_win.Close();
                            loading_win = null;
                        }

                        DialogWindow dw14 = new DialogWindow(14, true, "", "", true);
                        // On success the OK button is hidden and Cancel is relabelled OK, so
                        // closing the dialog yields DialogResult false and sets cancelSend. Only
                        // the failure dialog offers a real OK, which requests a resend.
                        if (upload_result_ok)
                        {
                            dw14.text3.Text = result;
                            dw14.btn_ok.Visibility = Visibility.Collapsed;
                            dw14.btn_cancel.Style = (Style)Func.GetResource("RedButtonSquare", null);
                            dw14.btn_cancel.Content = ((string)Func.GetResource("APPM.k933", "OK")).ToString();
                        }
                        else
                            dw14.text3.Text = upload_error_msg;

                        try
                        {
                            dw14.Owner = this;
                        }
                        catch (Exception ex)
                        {
                            dw14.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            dw14.ShowInTaskbar = true;
                            dw14.Title = ((string)Func.GetResource("App.LoginWindowTitle", ((string)Func.GetResource("App.Name", "")).ToString())).ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false).ToString();
                        }

                        dw14.ShowDialog();
                        dw14.Activate();

                        // A dialog closed without a result leaves both flags false. The upload
                        // then ends like a finished one, but this window is not closed through
                        // cancelSend.
                        if (dw14.DialogResult.HasValue)
                        {
                            if (dw14.DialogResult.Value)//OK
                            {
                                needResend = true;
                            }
                            else//Cancel
                            {
                                cancelSend = true;
                            }
                        }
                    });
                    operation.Wait();
                }

                //重複上傳的機制
                if (needResend)
                {
                    // The loading window is reopened only if the result dialog closed it. The
                    // retry runs on a new MTA thread, so this call returns and its finally block
                    // skips the closing steps.
                    if (loading_win == null)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate ()
                        {
                            loading_win = new DialogWindow(15, true, "", "", true);
                            try
                            {
                                loading_win.Owner = this;
                            }
                            catch (Exception ex)
                            {

                            }
                            loading_win.Show();
                            loading_win.Activate();
                        });
                    }

                    System.Threading.Thread load_run = new System.Threading.Thread(() =>
                    {
                        upload_result_ok = true;
                        UploadFile(url, file, showMsg);
                    });
                    load_run.SetApartmentState(System.Threading.ApartmentState.MTA);
                    load_run.Start();
                }
                else
                {
                    // The uploaded file is deleted after a final result. When a retry is queued,
                    // it is kept for the next attempt.
                    if (System.IO.File.Exists(file))
                        System.IO.File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + System.Environment.NewLine + ex.StackTrace });
            }
            finally
            {
                // Closing runs only for a final outcome. After the archive upload, success sets
                // DialogResult true and restores the main window, while failure re-enables this
                // window so the user can edit and submit again. A dismissed dialog also closes
                // this window, restoring the main window first if the upload had failed.
                if (!needResend)
                {
                    //關閉回報錯誤畫面
                    if (showMsg)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate ()
                        {
                            if (upload_result_ok)
                            {
                                DialogResult = true;

                                MainContent.GrayWindow(false);
                            }
                            else
                                this.IsEnabled = true;
                        });
                    }
                    //關閉感謝您回報畫面
                    if (cancelSend)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate ()
                        {
                            if (!upload_result_ok)
                                MainContent.GrayWindow(false);
                            Close();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 上傳檔案
        /// </summary>
        /// <param name="uploadfile">要上傳的檔案(路徑+檔名)</param>
        /// <param name="url">要上傳的網址URL </param>
        /// <param name="fileFormName">表單名稱(預設為file)</param>
        /// <param name="contenttype">內容類型(例如text/html - 預設為application/octet-stream)</param>
        /// <param name="querystring">QueryString集合 </param>
        /// <param name="cookies">COOKIES資訊</param>
        /// <returns></returns>
        public string UploadFileEx(string uploadfile, string url, string fileFormName, string contenttype, NameValueCollection querystring, System.Net.CookieContainer cookies)
        {

            // Builds a multipart/form-data POST by hand: opening boundary and part headers, then
            // the raw file bytes, then a trailing boundary line. Returns the response body as
            // text, "(status) message" for a WebException, or the message of any other exception.
            try
            {

                // A null or empty form field name falls back to "file", and a null or empty
                // content type falls back to application/octet-stream.
                if ((fileFormName == null) ||

                  (fileFormName.Length == 0))
                {

                    fileFormName = "file";

                }



                if ((contenttype == null) ||

                  (contenttype.Length == 0))
                {

                    contenttype = "application/octet-stream";

                }



                // Query pairs are appended as ?key=value& with a trailing &. UploadFile's single
                // key gives ?APPID=abc&. Values are appended as given.
                string postdata = "?";

                if (querystring != null)
                {

                    foreach (string key in querystring.Keys)
                    {

                        postdata += key + "=" + querystring.Get(key) + "&";

                    }

                }



                Uri uri = new Uri(url + postdata);



                // The boundary is ten dashes plus the current tick count in hex, so each request
                // gets its own marker.
                string boundary = "----------" + DateTime.Now.Ticks.ToString("x");



                System.Net.HttpWebRequest webrequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uri);

                // No caching, no keep-alive, HTTP/1.0 and no Expect: 100-continue make each upload
                // a single request whose body is sent without waiting for an interim reply.
                var policy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                webrequest.CachePolicy = policy;
                webrequest.ContentType = "multipart/form-data; boundary=" + boundary;

                webrequest.Method = "POST";

                webrequest.KeepAlive = false;



                //Cache，重要寫法

                CredentialCache cache = new CredentialCache();

                // Credentials are registered for the base URL without the query string; the cache
                // matches them to the request URI by prefix. The password is the shell's global
                // setting ReceiveFilePassword, next to the AppManagerServer address it belongs to.
                cache.Add(new Uri(url), "Basic", new NetworkCredential("servlet", Func.GetAppGlobalPermanentData("ReceiveFilePassword", "", false)));

                webrequest.Credentials = cache;

                webrequest.ProtocolVersion = HttpVersion.Version10;

                webrequest.ServicePoint.Expect100Continue = false;

                webrequest.ServicePoint.MaxIdleTime = 60000;

                // Timeout (60 s) covers obtaining the request stream and the response.
                // ReadWriteTimeout (300 s) covers each write of the body, which gives large
                // archives more time.
                webrequest.Timeout = 60000;

                //大檔案上傳timeout加久一點
                webrequest.ReadWriteTimeout = 300000;


                //轉成byte

                StringBuilder sb = new StringBuilder();

                // The part header is encoded as UTF-8, so non-ASCII file names are kept. It ends
                // with a blank line before the data.
                sb.Append("--");

                sb.Append(boundary);

                sb.Append("\r\n");

                sb.Append("Content-Disposition: form-data; name=\"");

                sb.Append(fileFormName);

                sb.Append("\"; filename=\"");

                sb.Append(Path.GetFileName(uploadfile));

                sb.Append("\"");

                sb.Append("\r\n");

                sb.Append("Content-Type: ");

                sb.Append(contenttype);

                sb.Append("\r\n");

                sb.Append("\r\n");



                string strPostData = sb.ToString();

                byte[] postdatabytes = Encoding.UTF8.GetBytes(strPostData);

                byte[] boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");



                //取得資料

                FileStream fileStream = new FileStream(uploadfile, FileMode.Open, FileAccess.Read);

                // ContentLength must equal the bytes actually written: header bytes plus file
                // length plus trailing boundary bytes. A 200-byte header, a 10,000-byte file and a
                // 40-byte boundary give 10,240.
                long length = postdatabytes.Length + fileStream.Length + boundarybytes.Length;

                webrequest.ContentLength = length;



                //準備

                Stream requestStream = webrequest.GetRequestStream();



                //傳送檔案

                requestStream.Write(postdatabytes, 0, postdatabytes.Length);



                // The buffer is 4096 bytes, or the file size when that is smaller. For an empty
                // file it has length 0, the first Read returns 0, and only the header and boundary
                // are sent.
                byte[] buffer = new Byte[checked((uint)Math.Min(4096, (int)fileStream.Length))];


                int bytesRead = 0;

                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    requestStream.Write(buffer, 0, bytesRead);



                //最後結束

                requestStream.Write(boundarybytes, 0, boundarybytes.Length);



                // The request stream is closed before GetResponse, which completes the body and
                // sends the request.
                requestStream.Close();

                fileStream.Close();



                //WebReponse能取得網站回應的訊息

                System.Net.WebResponse responce = webrequest.GetResponse();



                //讀取Stream

                Stream s = responce.GetResponseStream();

                StreamReader sr = new StreamReader(s);


                //取得值

                string result = sr.ReadToEnd();

                sr.Close();


                return result;

            }

            catch (WebException ex)
            {

                // Network and HTTP errors come back as text such as "(ProtocolError) ...".
                // UploadFile treats this as a failure and shows it to the user.
                return "(" + ex.Status + ") " + ex.Message;

            }

            catch (Exception ex)
            {
                return ex.Message;
            }

        }

    }
}
