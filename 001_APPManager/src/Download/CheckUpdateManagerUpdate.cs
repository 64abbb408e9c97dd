/*
 * Checks for, downloads and installs a newer build of an update-manager component listed in
 * update.xml under the application root. CheckAvailableUpdateManager reads the key and version
 * entries into the shared string fields on a background thread and asks AppManagerInfo about the
 * server's version. The info callback then downloads a binary, applies a zip already in Update, or
 * does nothing. A finished binary download calls UpdateManager. UpdateManager extracts the zip,
 * copies its files over the application root, records the new version in update.xml and sets
 * AppVersion in two config files. Errors along the way are only logged.
 */
using I4Framework;
using static I4Framework.Define;
using I4Framework.Serializable;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace APPManager.Download
{
    class CheckUpdateManagerUpdate
    {
        public static CheckUpdateManagerUpdate self;

        /// <summary>
        /// Value of UpdateManagerKey from update.xml; it is the id passed to AppManagerInfo and
        /// AppManagerBinary and the first part of the zip file name.
        /// </summary>
        public string update_manager_id = "";
        /// <summary>
        /// Value of UpdateManagerCurrVer, the version recorded as installed; the info callback
        /// compares it with update_manager_new_ver to decide whether a download is still needed.
        /// </summary>
        public string update_manager_ver = "";
        /// <summary>
        /// Value of UpdateManagerNewVer, the version expected to be staged; it names the zip looked
        /// for under the Update folder.
        /// </summary>
        public string update_manager_new_ver = "";
        /// <summary>
        /// Version reported by the server, set by the info callback, or by DownloadBinary before
        /// its thread starts.
        /// </summary>
        public string update_manager_server_ver = "";

        /// <summary>
        /// Returns at once and does its work on a new MTA thread. Nothing further happens when
        /// update.xml is missing, and any exception, including a failed read, is only logged.
        /// </summary>
        public void CheckAvailableUpdateManager()
        {
            var thread = new Thread(() =>
            {
                try
                {
                    #region MyRegio
                    string updateFile = Prop.AppRootPath + "update.xml";
                    if (!File.Exists(updateFile)) { return; }

                    var property = new Property<string, string>();
                    XmlTextReader textReader = new XmlTextReader(updateFile);
                    // With the resolver cleared, the reader resolves no external entities or DTD
                    // references while loading update.xml.
                    textReader.XmlResolver = null;
                    property.ReadXml(textReader);
                    // The reader is closed before the download starts, so update.xml is not held
                    // open when UpdateManager later loads and saves it.
                    textReader.Close();

                    update_manager_id = (string)property["UpdateManagerKey"];
                    update_manager_ver = (string)property["UpdateManagerCurrVer"];
                    update_manager_new_ver = (string)property["UpdateManagerNewVer"];
                    
                    AppManagerInfo updateManagerInfo = new AppManagerInfo();
                    // Handlers are attached before Download is called, so a completion or failure
                    // raised during that call still reaches them.
                    updateManagerInfo.OnCompletedEvent += updateManagerInfo_OnCompletedEvent;
                    updateManagerInfo.OnFailedEvent += updateManagerInfo_OnFailedEvent;

                    updateManagerInfo.Download(update_manager_id);
                    #endregion
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            });
            thread.SetApartmentState(ApartmentState.MTA);
            thread.Start();
        }
        private void updateManagerInfo_OnFailedEvent(object sender, EventArgs e)
        {
            Func.SystemLogger(LogStatus.Fail, this, $"updateManagerInfo_OnFailedEvent");
        }

        /// <summary>
        /// Stores version as the server version, then downloads id at that version on its own MTA
        /// thread, passing the key name UpdateManagerNewVer as the third argument. A completed
        /// download leads to UpdateManager.
        /// </summary>
        public void DownloadBinary(string id, string version)
        {
            update_manager_server_ver = version;

            var thread = new Thread(() =>
            {
                try
                {
                    AppManagerBinary updateManagerBinary = new AppManagerBinary();
                    updateManagerBinary.OnDownloadCompletedEvent += updateManagerBinary_OnCompletedEvent;
                    updateManagerBinary.OnFailedEvent += updateManagerBinary_OnFailedEvent;

                    updateManagerBinary.Download(id, version, "UpdateManagerNewVer");
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            });
            thread.SetApartmentState(ApartmentState.MTA);
            thread.Start();
        }
        /// <summary>
        /// Chooses one of three paths from the server version and the two versions read from
        /// update.xml. Example: with current 1.0 and new 1.1, and CompareVersion returning false,
        /// the file &lt;root&gt;Update\&lt;id&gt;.1.1.zip is applied if it exists; otherwise
        /// version 1.1 is downloaded. With new equal to current and no zip present, nothing
        /// happens.
        /// </summary>
        private void updateManagerInfo_OnCompletedEvent(object sender, EventArgs e)
        {
            AppManagerInfo appManagerInfo = sender as AppManagerInfo;

            update_manager_server_ver = appManagerInfo.version;
            var compVer = MainContent.CompareVersion(update_manager_server_ver, update_manager_new_ver);

            #region DownloadBinary
            // When CompareVersion returns true, the server's version is downloaded instead of the
            // recorded one, and the local checks below are skipped.
            if (compVer)
            {
                DownloadBinary(update_manager_id, update_manager_server_ver);
                return;
            }
            #endregion

            #region No Update
            string updateMgr_ZipPath = Prop.AppRootPath + "Update\\" + update_manager_id + "." + update_manager_new_ver + ".zip";
            if (File.Exists(updateMgr_ZipPath)) //zip 파일이 있으면
            {
                UpdateManager();
                return;
            }

            if (update_manager_new_ver != update_manager_ver) //버전이 다르면
            {
                // Same download as DownloadBinary, but for the recorded new version;
                // update_manager_server_ver keeps the value the server reported.
                var thr = new Thread(() =>
                {
                    try
                    {
                        AppManagerBinary updateManagerBinary = new AppManagerBinary();
                        updateManagerBinary.OnDownloadCompletedEvent += updateManagerBinary_OnCompletedEvent;
                        updateManagerBinary.OnFailedEvent += updateManagerBinary_OnFailedEvent;

                        updateManagerBinary.Download(update_manager_id, update_manager_new_ver, "UpdateManagerNewVer");
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                });
                thr.SetApartmentState(ApartmentState.MTA);
                thr.Start();
            }
            #endregion
        }
        private void updateManagerBinary_OnFailedEvent(object sender, EventArgs e)
        {
            Func.SystemLogger(LogStatus.Fail, this, $"updateManagerBinary_OnFailedEvent");
        }

        /// <summary>
        /// Installation starts only after a successful download. A failed download is only logged
        /// by the handler above, and nothing is applied.
        /// </summary>
        private void updateManagerBinary_OnCompletedEvent(object sender, EventArgs e)
        {
            UpdateManager();
        }
        /// <summary>
        /// Rereads update.xml with XmlDocument rather than using the fields, so it applies whatever
        /// versions the file holds at this moment. Each property node is read with the key name in
        /// its first attribute and the value in its second.
        /// </summary>
        private void UpdateManager()
        {
            try
            {
                string sID = "";
                string sOldVer = "";
                string sNewVer = "";

                string updateFile = Prop.AppRootPath + "update.xml";
                if (!File.Exists(updateFile)) { return; }

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(updateFile);
                XmlNodeList nodes = xmlDocument.SelectNodes("//property");
                foreach (XmlNode node in nodes)
                {
                    XmlAttributeCollection attributes = node.Attributes;
                    switch (attributes[0].Value)
                    {
                        case "UpdateManagerKey":
                            sID = attributes[1].Value;
                            break;
                        case "UpdateManagerCurrVer":
                            sOldVer = attributes[1].Value;
                            break;
                        case "UpdateManagerNewVer":
                            sNewVer = attributes[1].Value;
                            break;
                    }
                }
                xmlDocument.Save(updateFile);

                #region ZipUnzip
                // Proceeds only when a key and a new version are present and the new version
                // differs from the current one; for example, current 2.0 and new 2.0 leaves
                // everything untouched.
                if ((sID != "") && (sNewVer != "") && (sOldVer != sNewVer))
                {
                    string extPath = Prop.AppRootPath;
                    string updateMgrPath = Prop.AppRootPath + "Update";
                    string updateMgrUnzipPath = Prop.AppRootPath + "Update\\Unzip";
                    string updateMgr_ZipPath = updateMgrPath + "\\" + sID + "." + sNewVer + ".zip";

                    #region update
                    FileInfo fileInfo = new FileInfo(updateMgr_ZipPath);
                    if (File.Exists(updateMgr_ZipPath))
                    {
                        // A zero-length zip is not extracted; the else branch below deletes it.
                        if (fileInfo.Length > 0)
                        {
                            // The extraction folder is emptied first, so files left from an
                            // earlier attempt are not copied along with this one.
                            if (Directory.Exists(updateMgrUnzipPath))
                            {
                                MainContent.DeleteDirectory(updateMgrUnzipPath);
                            }
                            Directory.CreateDirectory(updateMgrUnzipPath);

                            // The encoding used by UnZip comes from the AppBinaryEncoding
                            // application property, with "UTF8" passed as the fallback;
                            // Encoding.GetEncoding throws for an unknown name, and the outer catch
                            // logs that.
                            Encoding eKSC5601 = Encoding.GetEncoding(Func.GetAppProperty("AppBinaryEncoding", "UTF8").ToString());
                            // When UnZip returns false, the else branch removes both the zip and
                            // the extraction folder.
                            bool updateManager = MainContent.UnZip(updateMgr_ZipPath, updateMgrUnzipPath, eKSC5601);
                            if (updateManager)
                            {
                                try
                                {
                                    DirectoryInfo newDir = new DirectoryInfo(updateMgrUnzipPath);
                                    // The extracted files are copied over the application root,
                                    // with true passed as the third argument to
                                    // MainContent.CopyTo.
                                    MainContent.CopyTo(newDir, extPath, true);

                                    if (File.Exists(updateMgr_ZipPath))
                                    {
                                        File.Delete(updateMgr_ZipPath);
                                    }
                                    if (Directory.Exists(updateMgrUnzipPath))
                                    {
                                        MainContent.DeleteDirectory(updateMgrUnzipPath);
                                    }

                                    // UpdateManagerCurrVer is set to sNewVer only after the copy
                                    // and cleanup succeed. The nodes come from the loaded
                                    // document, so the next Save writes the change.
                                    foreach (XmlNode node in nodes)
                                    {
                                        XmlAttributeCollection attributes = node.Attributes;
                                        if (attributes[0].Value == "UpdateManagerCurrVer")
                                        {
                                            attributes[1].Value = sNewVer;
                                        }
                                    }
                                    xmlDocument.Save(updateFile);
                                    string sDestFileConfig = extPath + "UpdateI4Framework.exe.config";
                                    if (File.Exists(sDestFileConfig))
                                    {
                                        try
                                        {
                                            var config = XDocument.Load(sDestFileConfig);
                                            // Takes the first setting element whose name attribute
                                            // is AppVersion and sets its value child. A setting
                                            // without a value child throws here; the error is
                                            // logged and does not stop the second config.
                                            var setting = config.Descendants("setting").Where(element => (string)element.Attribute("name") == "AppVersion").FirstOrDefault();
                                            if (setting != null)
                                            {
                                                setting.Element("value").Value = sNewVer;
                                                config.Save(sDestFileConfig);
                                            }
                                        }
                                        catch(Exception ex)
                                        {
                                            Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
                                        }
                                    }
                                    // The second config file gets the same edit separately, so a
                                    // missing or failing first file does not block this one.
                                    sDestFileConfig = extPath + "UpdateI4Framework2.exe.config";
                                    if (File.Exists(sDestFileConfig))
                                    {
                                        try
                                        {
                                            var config = XDocument.Load(sDestFileConfig);
                                            var setting = config.Descendants("setting").Where(element => (string)element.Attribute("name") == "AppVersion").FirstOrDefault();
                                            if (setting != null)
                                            {
                                                setting.Element("value").Value = sNewVer;
                                                config.Save(sDestFileConfig);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
                                        }
                                    }
                                }
                                catch(Exception ex)
                                {
                                    Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
                                    if (File.Exists(updateMgr_ZipPath))
                                    {
                                        File.Delete(updateMgr_ZipPath);
                                    }
                                    if (Directory.Exists(updateMgrUnzipPath))
                                    {
                                        MainContent.DeleteDirectory(updateMgrUnzipPath);
                                    }
                                }
                            }
                            else
                            {
                                if (File.Exists(updateMgr_ZipPath))
                                {
                                    File.Delete(updateMgr_ZipPath);
                                }
                                if (Directory.Exists(updateMgrUnzipPath))
                                {
                                    MainContent.DeleteDirectory(updateMgrUnzipPath);
                                }
                            }
                        }
                        else
                        {
                            File.Delete(updateMgr_ZipPath);
                        }
                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }

}
