/*
 * Checks whether the update manager, TCore, the app manager, its permanent data and its parameter
 * files have newer versions on the server, and starts their updates. CheckAvailableUpdate reads
 * the local keys and versions from update.xml into instance fields and sends the keys to
 * AppManagerInfoSync.CheckAndDownload. It stores the returned server versions in static fields and
 * compares each with its local version through MainContent.CompareVersion. A newer update manager
 * is downloaded through events, and UpdateManager unpacks it into the app root and raises its
 * recorded version. Each other component that needs updating gets its own modal DownloadWindow,
 * one after another, and then MainContent.DoSystemUpdate runs.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Linq;
using Microsoft.Win32;

using SevenZip;

using I4Framework;
using static I4Framework.Define;
using I4Framework.Serializable;
using System.Collections.Generic;

namespace APPManager.Download
{
    class CheckSystemUpdateSync
    {
        /// <summary>
        /// Local key and version values read from update.xml; they stay empty until
        /// CheckAvailableUpdate reads the file, and are overwritten on each call.
        /// </summary>
        public string uptm_id = "";
        public string uptm_ver = "";
        public string uptm_new_ver = "";
        public string tcore_id = "";
        public string tcore_ver = "";
        public string tcore_new_ver = "";
        public string appm_id = "";
        public string appm_ver = "";
        public string appm_new_ver = "";
        /// <summary>
        /// Derived from AppManagerKey rather than read directly: with an AppManagerKey of "AM" this
        /// becomes "AM.PermanentData", and FilesKey becomes "AM.Files".
        /// </summary>
        public string PermanentDataKey = "";
        public string PermanentDataCurrVer = "";
        public string PermanentDataNewVer = "";
        public string FilesKey = "";
        public string FilesCurrVer = "";
        public string FilesNewVer = "";

        public static CheckSystemUpdateSync self = null;
        /// <summary>
        /// Server versions are static, so they are shared by every instance and keep their values
        /// between calls; FilesServerVer is only assigned when the server reply contains FilesKey,
        /// so otherwise it keeps the value from an earlier call.
        /// </summary>
        public static string uptm_server_ver = "";
        public static string tcore_server_ver = "";
        public static string appm_server_ver = "";
        public static string PermanentDataServerVer = "";
        public static string FilesServerVer = "";

        /// <summary>
        /// Static, so the startup screen logic below runs only on the first call in the process.
        /// </summary>
        public static Boolean firstCheck = true;

        /// <summary>
        /// Runs the whole check: read update.xml, query the server, compare versions, then download
        /// what is newer. A missing file or any exception ends the check without updating.
        /// </summary>
        public void CheckAvailableUpdate()
        {
            Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "CheckTCoreUpdateSync.CheckAvailableTC" });

            XmlTextReader reader = null;

            if (firstCheck)
            {
                // Cleared before anything else, so the startup screen is not shown again even if
                // this check fails.
                firstCheck = false;
                // An absent ShowStartupScreen setting defaults to "1", so the screen shows unless
                // it is turned off; it is also skipped when extern_login is true.
                String showScreen = Func.GetAppGlobalPermanentData("ShowStartupScreen", "1");
                if (showScreen == "1")
                {
                    if (MainContent.extern_login == false)
                    {
                        MainContent.startWin.Show();
                        MainContent.startWin.Activate();
                    }
                }
            }

            try
            {
                // With no update.xml, the backup is restored and the check stops; the restored
                // file is only read on a later call.
                var path = Prop.AppRootPath + "update.xml";
                if (!File.Exists(path))
                {
                    MainContent.RestoreUpdateXml();
                    return;
                }
                // The file is backed up before it is read, so the catch block at the end can
                // restore it if reading or rewriting fails.
                MainContent.BackUpdateXml(path);

                Property<string, string> property = new Property<string, string>();
                reader = new XmlTextReader(path);
                property.ReadXml(reader);
                reader.Close();
                // Nulled after closing so the catch block does not close the reader a second time.
                reader = null;
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "================start================" });

                uptm_id = property["UpdateManagerKey"];
                uptm_ver = property["UpdateManagerCurrVer"];
                uptm_new_ver = property["UpdateManagerNewVer"];
                tcore_id = property["TCoreKey"];
                tcore_ver = property["TCoreCurrVer"];
                tcore_new_ver = property["TCoreNewVer"];
                appm_id = property["AppManagerKey"];
                appm_ver = property["AppManagerCurrVer"];
                appm_new_ver = property["AppManagerNewVer"];
                PermanentDataKey = property["AppManagerKey"] + ".PermanentData";
                PermanentDataCurrVer = property["PermanentDataCurrVer"];
                PermanentDataNewVer = property["PermanentDataNewVer"];
                FilesKey = property["AppManagerKey"] + ".Files";

                // An update.xml without the Files entries gets them added with empty values. The
                // file is then rewritten as indented UTF-8, so later reads find both keys. An
                // empty FilesCurrVer is still compared when the server reports a Files version.
                if (property.ContainsKey("FilesCurrVer") == true)
                {
                    FilesCurrVer = property["FilesCurrVer"];
                    FilesNewVer = property["FilesNewVer"];
                }
                else
                {
                    FilesCurrVer = "";
                    FilesNewVer = "";
                    property["FilesCurrVer"] = "";
                    property["FilesNewVer"] = "";
                    XmlTextWriter writer = new XmlTextWriter(path, System.Text.Encoding.UTF8);
                    writer.Formatting = Formatting.Indented;
                    property.WriteXml(writer);
                    writer.Close();
                }

                String ids = "";
                // The keys are sent as one comma-joined list; with keys "UM", "TC" and "AM" this
                // is "UM,TC,AM,AM.PermanentData,AM.Files".
                ids = uptm_id + "," + tcore_id + "," + appm_id + "," + PermanentDataKey + "," + FilesKey;

                AppManagerInfoSync amInfo = new AppManagerInfoSync();
                // The returned dictionary maps each key the server knows to its server version
                // string.
                Dictionary<string, string> ret = amInfo.CheckAndDownload(ids);

                // The first four keys are required, and if any is missing from the reply the whole
                // check stops without updating anything. FilesKey is optional and is handled
                // further down.
                if (ret.ContainsKey(uptm_id) == false ||
                    ret.ContainsKey(tcore_id) == false ||
                    ret.ContainsKey(appm_id) == false ||
                    ret.ContainsKey(PermanentDataKey) == false)
                {
                    Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "[CheckAvailableTC] update key not found" });
                    return;
                }

                uptm_server_ver = ret[uptm_id];
                tcore_server_ver = ret[tcore_id];
                appm_server_ver = ret[appm_id];
                PermanentDataServerVer = ret[PermanentDataKey];

                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "uptm_id=" + uptm_id });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "uptm_ver=" + uptm_ver });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "uptm_new_ver=" + uptm_new_ver });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "uptm_server_ver=" + uptm_server_ver });

                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "tcore_id=" + tcore_id });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "tcore_ver=" + tcore_ver });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "tcore_new_ver=" + tcore_new_ver });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "tcore_server_ver=" + tcore_server_ver });

                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "appm_id=" + appm_id });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "appm_ver=" + appm_ver });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "appm_new_ver=" + appm_new_ver });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "appm_server_ver=" + appm_server_ver });

                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "PermanentDataKey=" + PermanentDataKey });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "PermanentDataCurrVer=" + PermanentDataCurrVer });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "PermanentDataNewVer=" + PermanentDataNewVer });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "PermanentDataServerVer=" + PermanentDataServerVer });

                if (ret.ContainsKey(FilesKey) == true)
                {
                    FilesServerVer = ret[FilesKey];
                }
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "FilesKey=" + FilesKey });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "FilesCurrVer=" + FilesCurrVer });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "FilesNewVer=" + FilesNewVer });
                Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "FilesServerVer=" + FilesServerVer });

                // An empty server version skips the comparison and leaves the flag false. A true
                // result from CompareVersion(server, local) is treated as an update being needed.
                bool IsUptmUpdate = false;
                if (uptm_server_ver != "")
                {
                    IsUptmUpdate = MainContent.CompareVersion(uptm_server_ver, uptm_ver);
                }
                bool IsTCoreUpdate = false;
                if (tcore_server_ver != "")
                {
                    IsTCoreUpdate = MainContent.CompareVersion(tcore_server_ver, tcore_ver);
                }
                bool IsAMUpdate = false;
                if (appm_server_ver != "")
                {
                    IsAMUpdate = MainContent.CompareVersion(appm_server_ver, appm_ver);
                }
                bool IsPermanentDataUpdate = false;
                if (PermanentDataServerVer != "")
                {
                    IsPermanentDataUpdate = MainContent.CompareVersion(PermanentDataServerVer, PermanentDataCurrVer);
                }
                bool IsFilesUpdate = false;
                if (FilesServerVer != "")
                {
                    IsFilesUpdate = MainContent.CompareVersion(FilesServerVer, FilesCurrVer);
                }

                // The update manager download runs through events, not a dialog. Its completion
                // handler does the install, and it has no effect on whether DoSystemUpdate runs
                // below.
                if (IsUptmUpdate == true)
                {
                    AppManagerBinary amBinary = new AppManagerBinary();
                    amBinary.OnDownloadCompletedEvent += updateManagerBinary_OnCompletedEvent;
                    amBinary.OnFailedEvent += updateManagerBinary_OnFailedEvent;
                    amBinary.Download(uptm_id, uptm_server_ver, "UpdateManagerNewVer");
                }

                if (IsTCoreUpdate == true ||
                    IsAMUpdate == true ||
                    IsPermanentDataUpdate == true ||
                    IsFilesUpdate == true)
                {
                    // When DebugMode.txt exists, everything inside the Update folder is deleted,
                    // including subfolders, but the folder itself stays. The method then returns
                    // without showing download dialogs or calling DoSystemUpdate. If the Update
                    // folder does not exist, GetFiles throws and the catch block restores
                    // update.xml.
                    if (File.Exists(Prop.AppRootPath + "DebugMode.txt") == true)
                    {
                        DirectoryInfo dirUpdate = new DirectoryInfo(Prop.AppRootPath + "Update");
                        foreach (FileInfo file in dirUpdate.GetFiles())
                        {
                            file.Delete();
                        }
                        foreach (DirectoryInfo dir in dirUpdate.GetDirectories())
                        {
                            dir.Delete(true);
                        }
                        return;
                    }

                    // The components run in a fixed order: TCore, app manager, permanent data,
                    // files. Each closes the start window and splash first so its modal dialog is
                    // not hidden, and ShowDialog blocks until that window closes before the next
                    // one starts.
                    if (IsTCoreUpdate == true)
                    {
                        if (MainContent.startWin != null) MainContent.startWin.Close();
                        Func.CloseSplashScreen();
                        CheckTCoreUpdate();
                    }
                    if (IsAMUpdate == true)
                    {
                        if (MainContent.startWin != null) MainContent.startWin.Close();
                        Func.CloseSplashScreen();
                        CheckAppManagerUpdate();
                    }
                    if (IsPermanentDataUpdate == true)
                    {
                        if (MainContent.startWin != null) MainContent.startWin.Close();
                        Func.CloseSplashScreen();
                        CheckPermanentDataUpdate();
                    }
                    if (IsFilesUpdate == true)
                    {
                        if (MainContent.startWin != null) MainContent.startWin.Close();
                        Func.CloseSplashScreen();
                        CheckFilesUpdate();
                    }
                    // Reached only after every needed download dialog has closed, whatever result
                    // each dialog returned.
                    MainContent.DoSystemUpdate();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the check is logged with its stack trace. The reader is closed if
                // it is still open, and update.xml is restored from the backup made above.
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message +  Environment.NewLine + ex.StackTrace });

                if (reader != null) reader.Close();
                MainContent.RestoreUpdateXml();
            }
        }

        /// <summary>
        /// A failed update manager download is only logged, so update.xml and the app files stay
        /// unchanged.
        /// </summary>
        private void updateManagerBinary_OnFailedEvent(Object sender, EventArgs e)
        {
            Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "updateManagerBinary_OnFailedEvent" });
        }

        /// <summary>
        /// A finished update manager download hands over to UpdateManager, which installs the zip
        /// and records the new version.
        /// </summary>
        private void updateManagerBinary_OnCompletedEvent(Object sender, EventArgs e)
        {
            UpdateManager();
        }

        /// <summary>
        /// Installs a downloaded update manager zip. It re-reads update.xml as a plain XmlDocument
        /// and reads each property element by position, taking attribute 0 as the name and
        /// attribute 1 as the value. An element with fewer than two attributes throws, and the
        /// outer catch logs it.
        /// </summary>
        private void UpdateManager()
        {
            try
            {
                String uptm_id = "";
                String ver = "";
                String newVer = "";
                var path = Prop.AppRootPath + "update.xml";
                if (!File.Exists(path)) return;

                var doc = new XmlDocument();
                doc.Load(path);
                XmlNodeList xNodeList = doc.SelectNodes("//property");
                foreach (XmlNode xNode in xNodeList)
                {
                    XmlAttributeCollection xAttrColl = xNode.Attributes;

                    switch (xAttrColl[0].Value)
                    {
                        case "UpdateManagerKey":
                            uptm_id = xAttrColl[1].Value;
                            break;
                        case "UpdateManagerCurrVer":
                            ver = xAttrColl[1].Value;
                            break;
                        case "UpdateManagerNewVer":
                            newVer = xAttrColl[1].Value;
                            break;
                        default:
                            break;
                    }
                }
                // Nothing has been changed at this point, so this save writes back the same
                // content.
                doc.Save(path);

                // Installs only when the key and new version are known and differ from the current
                // one; with ver "1.0" and newVer "1.1" it proceeds, and with both "1.1" it does
                // nothing.
                if (uptm_id != "" && newVer != "" && ver != newVer)
                {
                    var rootDir = Prop.AppRootPath;
                    var updateDir = Prop.AppRootPath + @"Update";
                    var unzipDir = Prop.AppRootPath + @"Update\Unzip";
                    // The zip is looked for as Update\<key>.<version>.zip; key "UM" and newVer
                    // "1.1" give Update\UM.1.1.zip under the app root.
                    var filePath = updateDir + @"\" + uptm_id + "." + newVer + ".zip";
                    var file = new System.IO.FileInfo(@filePath);
                    if (File.Exists(filePath))
                    {
                        // A zero-length zip is deleted without extracting, and the current version
                        // is left unchanged.
                        if (file.Length > 0)
                        {
                            // Any earlier Unzip folder is removed and created again, so files left
                            // from another extraction are not copied over the app.
                            if (Directory.Exists(@unzipDir)) MainContent.DeleteDirectory(@unzipDir);

                            Directory.CreateDirectory(@unzipDir);
                            // The name in the AppBinaryEncoding property, "UTF8" by default, is
                            // passed to Encoding.GetEncoding for the zip's entry names. A name it
                            // does not know throws, and the outer catch logs it.
                            Encoding encoding1252 = Encoding.GetEncoding(Func.GetAppProperty("AppBinaryEncoding", "UTF8").ToString());
                            var ret = MainContent.UnZip(@filePath, @unzipDir, encoding1252);
                            if (ret == true)
                            {
                                try
                                {
                                    // Both directory checks only log; the copy is attempted anyway
                                    // and throws into the catch below if a directory is missing.
                                    if (!Directory.Exists(unzipDir))
                                    {
                                        Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "unzipDir not exist   " + unzipDir });
                                    }

                                    if (!Directory.Exists(rootDir))
                                    {
                                        Func.SystemLogger(LogStatus.DEBUG, this, new string[] { "rootDir not exist   " + rootDir });
                                    }

                                    var dt = new DirectoryInfo(@unzipDir);
                                    // The extracted tree is copied over the app root, and the true
                                    // argument is passed for overwriting existing files.
                                    MainContent.CopyTo(dt, rootDir, true);

                                    // The zip and the extraction folder are removed once copied,
                                    // so the next check does not find them again.
                                    if (File.Exists(filePath)) File.Delete(filePath);
                                    if (Directory.Exists(unzipDir)) MainContent.DeleteDirectory(@unzipDir);

                                    // These nodes belong to the document loaded above, so changing
                                    // them changes what doc.Save writes. From now on the current
                                    // version equals newVer, and a later check compares the server
                                    // against it.
                                    foreach (XmlNode xNode in xNodeList)
                                    {
                                        XmlAttributeCollection xAttrColl = xNode.Attributes;

                                        if (xAttrColl[0].Value == "UpdateManagerCurrVer")
                                        {
                                            xAttrColl[1].Value = newVer;
                                        }
                                    }
                                    doc.Save(path);

                                    // Each of the two executable config files gets its AppVersion
                                    // setting value set to newVer. Each has its own try block, so
                                    // a failure on one does not stop the other, and a file or
                                    // setting that does not exist is skipped.
                                    var configFilePath = rootDir + "UpdateI4Framework.exe.config";
                                    if (File.Exists(@configFilePath))
                                    {
                                        try
                                        {
                                            XDocument xDoc = XDocument.Load(@configFilePath);
                                            var element = xDoc.Descendants("setting").Where(
                                                node => (string)node.Attribute("name") == "AppVersion").FirstOrDefault();
                                            if (element != null)
                                            {
                                                // A setting with no value child makes Element return
                                                // null and throw here, and the catch just below only
                                                // logs it.
                                                element.Element("value").Value = newVer;
                                                xDoc.Save(@configFilePath);
                                            }
                                        }
                                        catch (Exception er)
                                        {
                                            Func.SystemLogger(LogStatus.ERROR, this, new string[] { er.Message +  Environment.NewLine + er.StackTrace });
                                        }
                                    }

                                    configFilePath = rootDir + "UpdateI4Framework2.exe.config";
                                    if (File.Exists(@configFilePath))
                                    {
                                        try
                                        {
                                            XDocument xDoc = XDocument.Load(@configFilePath);
                                            var element = xDoc.Descendants("setting").Where(
                                                node => (string)node.Attribute("name") == "AppVersion").FirstOrDefault();
                                            if (element != null)
                                            {
                                                element.Element("value").Value = newVer;
                                                xDoc.Save(@configFilePath);
                                            }
                                        }
                                        catch (Exception er)
                                        {
                                            Func.SystemLogger(LogStatus.ERROR, this, new string[] { er.Message +  Environment.NewLine + er.StackTrace });
                                        }
                                    }
                                }
                                catch (Exception er)
                                {
                                    // A failure during copy or version update is logged, and the
                                    // zip and Unzip folder are removed. If it happened before
                                    // doc.Save, UpdateManagerCurrVer keeps its old value.
                                    Func.SystemLogger(LogStatus.ERROR, this, new string[] { er.Message +  Environment.NewLine + er.StackTrace });
                                    if (File.Exists(filePath)) File.Delete(filePath);
                                    if (Directory.Exists(@unzipDir)) MainContent.DeleteDirectory(@unzipDir);
                                }
                            }
                            else
                            {
                                // When extraction fails, the zip and partial output are removed,
                                // so the current version stays as it was.
                                if (File.Exists(filePath)) File.Delete(filePath);
                                if (Directory.Exists(@unzipDir)) MainContent.DeleteDirectory(@unzipDir);
                            }
                        }
                        else
                        {
                            File.Delete(filePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.ERROR, this, new string[] { ex.Message +  Environment.NewLine + ex.StackTrace });
            }
        }

        /// <summary>
        /// Shows a modal download window for TCore, titled with the TCoreName global setting
        /// ("TCore" if unset) and given the TCore key and server version. ShowDialog blocks until
        /// the window closes, so Activate runs only after it has been shut.
        /// </summary>
        private void CheckTCoreUpdate()
        {
            var appInfo = Func.GetAppGlobalPermanentData("TCoreName", "TCore");
            DownloadWindow downloadWindow = new DownloadWindow(appInfo, tcore_server_ver, Func.GetResource("APPM.k908", "is downloading...").ToString());
            downloadWindow.tcore_id = tcore_id;
            downloadWindow.tcore_server_ver = tcore_server_ver;
            downloadWindow.ShowInTaskbar = true;
            downloadWindow.ShowDialog();
            downloadWindow.Activate();
        }

        /// <summary>
        /// Same modal download flow for the app manager, titled from the App.Name resource and
        /// given the app manager key and server version.
        /// </summary>
        private void CheckAppManagerUpdate()
        {
            var appInfo = Func.GetResource("App.Name", "APP Manager").ToString();
            DownloadWindow downloadWindow = new DownloadWindow(appInfo, appm_server_ver, Func.GetResource("APPM.k908", "is downloading...").ToString());
            downloadWindow.appm_id = appm_id;
            downloadWindow.appm_server_ver = appm_server_ver;
            downloadWindow.ShowInTaskbar = true;
            downloadWindow.ShowDialog();
            downloadWindow.Activate();

            // The dialog result is read, but neither outcome changes what the caller does next.
            if (downloadWindow.DialogResult.HasValue)
            {
                if (downloadWindow.DialogResult == true)
                {
                    // ok
                }
            }
        }

        /// <summary>
        /// Modal download flow for the permanent data, with the derived PermanentDataKey and its
        /// server version passed as pdata fields.
        /// </summary>
        private void CheckPermanentDataUpdate()
        {
            var appInfo = Func.GetResource("APPM.k942", "Setting File").ToString();
            DownloadWindow downloadWindow = new DownloadWindow(appInfo, PermanentDataServerVer, Func.GetResource("APPM.k908", "is downloading...").ToString());
            downloadWindow.ShowInTaskbar = true;
            downloadWindow.pdata_id = PermanentDataKey;
            downloadWindow.pdata_server_ver = PermanentDataServerVer;
            downloadWindow.ShowInTaskbar = true;
            downloadWindow.ShowDialog();
            downloadWindow.Activate();

            if (downloadWindow.DialogResult.HasValue)
            {
                if (downloadWindow.DialogResult == true)
                {
                    // ok
                }
            }
        }

        /// <summary>
        /// Modal download flow for the parameter files, with the derived FilesKey and
        /// FilesServerVer passed as files fields. FilesServerVer may be left over from an earlier
        /// check if this one's reply had no Files entry.
        /// </summary>
        private void CheckFilesUpdate()
        {
            var appInfo = Func.GetResource("APPM.k946", "Parameter Files").ToString();
            DownloadWindow downloadWindow = new DownloadWindow(appInfo, FilesServerVer, Func.GetResource("APPM.k908", "is downloading...").ToString());
            downloadWindow.ShowInTaskbar = true;
            downloadWindow.files_id = FilesKey;
            downloadWindow.files_server_ver = FilesServerVer;
            downloadWindow.ShowInTaskbar = true;
            downloadWindow.ShowDialog();
            downloadWindow.Activate();

            if (downloadWindow.DialogResult.HasValue)
            {
                if (downloadWindow.DialogResult == true)
                {
                    // ok
                }
            }
        }
    }
}
