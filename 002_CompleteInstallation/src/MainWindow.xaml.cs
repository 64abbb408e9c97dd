/*
 * Runs as a one-shot post-install step: all the work happens in the window's constructor, which
 * ends the process, so the window is never shown. It reads the service name and component versions
 * from the command line, then rewrites XML config files, AppInfo.xml properties, update.xml
 * version entries and an INI file under the program's base directory. The service name from
 * argument 1 goes to root-level configs as AppID, to each app config, to TCore.exe's description
 * and to SystemSettings.ini. Helpers run in a fixed order, and TCoreServiceName must be set before
 * UpdateTCoreDescription runs. Most errors show a message box, while two helpers silently swallow
 * theirs.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Collections;
using System.Xml;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using System.Runtime.InteropServices;

namespace CompleteInstallation
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Win32 profile API that writes one key under a section of an INI file; it signals failure
        /// through its bool result, which WriteINISetting does not check.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        internal static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// Set from command-line argument 1 in the constructor; UpdateTCoreDescription reads it, so
        /// the assignment must come before that call.
        /// </summary>
        private string TCoreServiceName = "";

        /// <summary>
        /// Expected arguments after the executable path: service name, then the versions for app
        /// manager, permanent data, TCore, update manager and files, then any number of
        /// appId:version:key entries.
        /// </summary>
        public MainWindow()
        {
            try
            {
                string amVer = "";
                string TCoreVer = "";
                string UpdateManagerVer = "";
                string PermanentDataVer = "";
                string FilesVer = "";
                Hashtable appVersions = new Hashtable();
                Hashtable appKeys = new Hashtable();

                string[] rargs = Environment.GetCommandLineArgs();

                // Starting at index 2 skips the executable path at 0 and the service name at 1;
                // any version argument not supplied stays an empty string and is written out as
                // such later.
                for (int i=2;i<rargs.Length;i++)
                {
                    if (i == 2) { amVer = rargs[i]; }
                    else if (i == 3) { PermanentDataVer = rargs[i]; }
                    else if (i == 4) { TCoreVer = rargs[i]; }
                    else if (i == 5) { UpdateManagerVer = rargs[i]; }
                    else if (i == 6) { FilesVer = rargs[i]; }
                    else
                    {
                        // For example, AppA:1.2:k9 maps AppA to version 1.2 and key k9; entries
                        // with fewer than three parts are skipped, parts after the third are
                        // dropped, and a repeated app id keeps the last one seen.
                        string[] arr = rargs[i].Split(':');
                        if (arr.Length > 2)
                        {
                            appVersions[arr[0]] = arr[1];
                            appKeys[arr[0]]=arr[2];
                        }
                    }
                }

                //tag ; tcore service name
                TCoreServiceName = Environment.GetCommandLineArgs()[1];
                // Sets AppID in the root-level config files before any per-app work below.
                ChangeAppManagerConfigFile(TCoreServiceName);

                // BaseDirectory normally ends with a separator, so paths built from it below
                // contain a doubled backslash, which Windows path APIs accept.
                string filePath = System.AppDomain.CurrentDomain.BaseDirectory;

                //tag : 20160405 - APVER 後修正成 update_quick 用 (原本的也要 run，但他的appVer是對的)
                if (Directory.Exists(filePath + "\\AppFiles"))
                {
                    // Each immediate subfolder of AppFiles is treated as one app, and its folder
                    // name is the id matched against the command-line entries.
                    DirectoryInfo dDir = new DirectoryInfo(filePath + "\\AppFiles");
                    DirectoryInfo[] subDir = dDir.GetDirectories();
                    foreach (DirectoryInfo dirInfo in subDir)
                    {
                        // A failure in one app folder is reported here and the loop continues with
                        // the next folder.
                        try
                        {
                            // These stay empty when AppInfo.xml or a property is missing; the
                            // .config path below is then built from empty parts and is used only
                            // if such a file exists.
                            string appInfoExeName = "";
                            string appInfoExeDir = "";
                            string appInfoServiceKey = "";
                            string appInfoPath = dirInfo.FullName + "\\AppInfo.xml";
                            string appFilePath = dirInfo.Name;
                            string appInfoAppVer = "";
                            if (File.Exists(appInfoPath))
                            {
                                XDocument aiDoc = XDocument.Load(appInfoPath);
                                // The value comes from the element's last attribute rather than a
                                // named one, so each property is expected to list key before
                                // value; the first matching element wins.
                                XElement aiProperty1 = aiDoc.Descendants("property").Where(e => (string)e.Attribute("key") == "APPEXE").FirstOrDefault();
                                if (aiProperty1 != null)
                                {
                                    appInfoExeName = aiProperty1.LastAttribute.Value;
                                }
                                XElement aiProperty2 = aiDoc.Descendants("property").Where(e => (string)e.Attribute("key") == "APPDIR").FirstOrDefault();
                                if (aiProperty2 != null)
                                {
                                    appInfoExeDir = aiProperty2.LastAttribute.Value;
                                }
                                XElement aiProperty3 = aiDoc.Descendants("property").Where(e => (string)e.Attribute("key") == "ServiceKey").FirstOrDefault();
                                if (aiProperty3 != null)
                                {
                                    appInfoServiceKey = aiProperty3.LastAttribute.Value;
                                }
                                XElement aiProperty4 = aiDoc.Descendants("property").Where(e => (string)e.Attribute("key") == "APPVER").FirstOrDefault();
                                if (aiProperty4 != null)
                                {
                                    // Read before this run appends its own properties, so the
                                    // AppVersion written to the app config later is the version
                                    // already in AppInfo.xml, not the one from the command line.
                                    appInfoAppVer = aiProperty4.LastAttribute.Value.Trim();
                                }
                            
                                //20160405 - APVER 後修正成 update_quick 用
                                if (appVersions.ContainsKey(appFilePath))
                                {
                                    // SIGN input is the relative exe path, the new version and the
                                    // exe's byte length joined; e.g. AppFiles\AppA\bin\a.exe,
                                    // version 1.2 and 5000 bytes give the text
                                    // AppFiles\AppA\bin\a.exe1.25000, which is MD5-hashed and
                                    // stored in Base64.
                                    StringBuilder md5Str = new StringBuilder();
                                    string exePath = "AppFiles\\" + appFilePath + "\\" + appInfoExeDir + "\\" + appInfoExeName;
                                    md5Str.Append(exePath + appVersions[appFilePath]);
                                    // The .\ prefix is added after the hash text is taken, so it
                                    // is not signed, and FileInfo resolves it against the current
                                    // working directory rather than the base directory.
                                    exePath = ".\\" + exePath;
                                    FileInfo fi = new FileInfo(exePath);
                                    if (!fi.Exists)
                                    {
                                        MessageBox.Show("exeFileInfo not exist " + exePath);
                                    }
                                    md5Str.Append(fi.Length);
                                    // One MD5 instance serves both hashes; each ComputeHash call
                                    // is independent of the previous one.
                                    MD5 md5Hash = MD5.Create();
                                    string md5Str2 = Convert.ToBase64String(md5Hash.ComputeHash(Encoding.UTF8.GetBytes(md5Str.ToString())));

                                    // RUNKEY hashes the app id followed by its key from the
                                    // command line; e.g. AppA with key k9 hashes the text AppAk9.
                                    string runKeyInput = appFilePath + appKeys[appFilePath].ToString();
                                    string md5RunKey = Convert.ToBase64String(md5Hash.ComputeHash(Encoding.UTF8.GetBytes(runKeyInput)));

                                    // Reloaded as an XmlDocument so nodes can be appended;
                                    // clearing the resolver stops external resources from being
                                    // fetched during the load.
                                    XmlDocument appinfoXmlDoc = new XmlDocument();
                                    appinfoXmlDoc.XmlResolver = null;
                                    appinfoXmlDoc.Load(appInfoPath);
                                    // Appends six property elements in the order APPVER, DATE,
                                    // CATE, TIMESTAMP, SIGN, RUNKEY; existing properties with
                                    // these keys are not removed, and the first-match lookups
                                    // above keep returning the earliest ones.
                                    for (int i = 0; i < 6; i++)
                                    {
                                        XmlAttribute Attribute1 = appinfoXmlDoc.CreateAttribute("key");
                                        XmlAttribute Attribute2 = appinfoXmlDoc.CreateAttribute("value");
                                        switch (i)
                                        {
                                            case 0:
                                                Attribute1.Value = "APPVER";
                                                Attribute2.Value = appVersions[appFilePath].ToString();
                                                break;
                                            case 1:
                                                Attribute1.Value = "DATE";
                                                // Formatted with the current culture's default date
                                                // and time pattern.
                                                Attribute2.Value = DateTime.Now.ToString();
                                                break;
                                            case 2:
                                                Attribute1.Value = "CATE";
                                                Attribute2.Value = "";
                                                break;
                                            case 3:
                                                Attribute1.Value = "TIMESTAMP";
                                                Attribute2.Value = "";
                                                break;
                                            case 4:
                                                Attribute1.Value = "SIGN";
                                                Attribute2.Value = md5Str2;
                                                break;
                                            //20160405 - APVER 後修正成 update_quick 用
                                            case 5:
                                                Attribute1.Value = "RUNKEY";
                                                Attribute2.Value = md5RunKey;
                                                break;
                                        }
                                        // The document must contain an element named root;
                                        // otherwise the lookup returns null, AppendChild throws,
                                        // and the per-app catch reports it.
                                        XmlNode Node1 = appinfoXmlDoc.SelectSingleNode("//root");
                                        XmlNode Node2 = appinfoXmlDoc.CreateNode(XmlNodeType.Element, "property", null);
                                        Node2.Attributes.Append(Attribute1);
                                        Node2.Attributes.Append(Attribute2);
                                        Node1.AppendChild(Node2);
                                    }
                                    appinfoXmlDoc.Save(appInfoPath);
                                }
                            }

                            // The app's own executable config, found through the APPDIR and APPEXE
                            // values; its settings are pointed back at this installation.
                            string appManagerConfigPath = dirInfo.FullName + "\\" + appInfoExeDir + "\\" + appInfoExeName + ".config";

                            if (File.Exists(appManagerConfigPath))
                            {
                                XDocument doc = XDocument.Load(appManagerConfigPath);

                                // Each setting found has its value child replaced and the file
                                // saved at once, so the file is written once per matching setting;
                                // a setting without a value child throws into the per-app catch.
                                XElement amInstallDir = doc.Descendants("setting").Where(e => (string)e.Attribute("name") == "AppManager").FirstOrDefault();
                                if (amInstallDir != null)
                                {
                                    // The base directory path, including its trailing separator.
                                    amInstallDir.Element("value").Value = filePath;
                                    doc.Save(appManagerConfigPath);
                                }

                                XElement amRegister = doc.Descendants("setting").Where(e => (string)e.Attribute("name") == "AppManagerRegister").FirstOrDefault();
                                if (amRegister != null)
                                {
                                    // The same service name held in TCoreServiceName, read again
                                    // from argument 1.
                                    amRegister.Element("value").Value = Environment.GetCommandLineArgs()[1];
                                    doc.Save(appManagerConfigPath);
                                }

                                XElement amServiceKey = doc.Descendants("setting").Where(e => (string)e.Attribute("name") == "ServiceKey").FirstOrDefault();
                                if (amServiceKey != null)
                                {
                                    amServiceKey.Element("value").Value = appInfoServiceKey;
                                    doc.Save(appManagerConfigPath);
                                }

                                XElement amAppID = doc.Descendants("setting").Where(e => (string)e.Attribute("name") == "AppID").FirstOrDefault();
                                if (amAppID != null)
                                {
                                    // Here AppID is the app's folder name, whereas the root-level
                                    // configs receive the service name as AppID.
                                    amAppID.Element("value").Value = appFilePath;
                                    doc.Save(appManagerConfigPath);
                                }

                                XElement amAppVersion = doc.Descendants("setting").Where(e => (string)e.Attribute("name") == "AppVersion").FirstOrDefault();
                                if (amAppVersion != null)
                                {
                                    amAppVersion.Element("value").Value = appInfoAppVer;
                                    doc.Save(appManagerConfigPath);
                                }
                            }

                        }
                        catch (Exception e2)
                        {
                            System.Windows.MessageBox.Show(e2.Message + Environment.NewLine + e2.StackTrace);
                        }
                    }
                }

                //tag : 變更系統層設定值於update.xml 中
                string UpdateManagerXMLPath = filePath + "\\update.xml";
                // For each component, both the current and the new version entry receive the same
                // command-line value; keys absent from the file are not added.
                if (File.Exists(UpdateManagerXMLPath))
                {
                    XDocument doc = XDocument.Load(UpdateManagerXMLPath);

                    //tag : 更新 automanager 版號
                    XElement amCurr = doc.Descendants("property").Where(e => (string)e.Attribute("key") == "AppManagerCurrVer").FirstOrDefault();
                    if (amCurr != null)
                    {
                        amCurr.SetAttributeValue("value", amVer);
                    }
                    XElement amNew = doc.Descendants("property").Where(e => (string)e.Attribute("key") == "AppManagerNewVer").FirstOrDefault();
                    if (amNew != null)
                    {
                        amNew.SetAttributeValue("value", amVer);
                    }


                    // The TCore version, argument 4, is also written to SystemSettings.ini below.
                    XElement tcoreCurr = doc.Descendants("property").Where(e => (string)e.Attribute("key") == "TCoreCurrVer").FirstOrDefault();
                    if (tcoreCurr != null)
                    {
                        tcoreCurr.SetAttributeValue("value", TCoreVer);
                    }
                    XElement tcoreNew = doc.Descendants("property").Where(e => (string)e.Attribute("key") == "TCoreNewVer").FirstOrDefault();
                    if (tcoreNew != null)
                    {
                        tcoreNew.SetAttributeValue("value", TCoreVer);
                    }


                    XElement umCurr = doc.Descendants("property").Where(e => (string)e.Attribute("key") == "UpdateManagerCurrVer").FirstOrDefault();
                    if (umCurr != null)
                    {
                        umCurr.SetAttributeValue("value", UpdateManagerVer);
                    }
                    XElement umNew = doc.Descendants("property").Where(e => (string)e.Attribute("key") == "UpdateManagerNewVer").FirstOrDefault();
                    if (umNew != null)
                    {
                        umNew.SetAttributeValue("value", UpdateManagerVer);
                    }


                    // Permanent data comes from argument 3, which comes before TCore in the
                    // argument order.
                    XElement pdCurr = doc.Descendants("property").Where(e => (string)e.Attribute("key") == "PermanentDataCurrVer").FirstOrDefault();
                    if (pdCurr != null)
                    {
                        pdCurr.SetAttributeValue("value", PermanentDataVer);
                    }
                    XElement pdNew = doc.Descendants("property").Where(e => (string)e.Attribute("key") == "PermanentDataNewVer").FirstOrDefault();
                    if (pdNew != null)
                    {
                        pdNew.SetAttributeValue("value", PermanentDataVer);
                    }


                    XElement fCurr = doc.Descendants("property").Where(e => (string)e.Attribute("key") == "FilesCurrVer").FirstOrDefault();
                    if (fCurr != null)
                    {
                        fCurr.SetAttributeValue("value", FilesVer);
                    }
                    XElement fNew= doc.Descendants("property").Where(e => (string)e.Attribute("key") == "FilesNewVer").FirstOrDefault();
                    if (fNew != null)
                    {
                        fNew.SetAttributeValue("value", FilesVer);
                    }

                    // Saved through an XmlWriter so the output is indented and has no XML
                    // declaration.
                    XmlWriterSettings settings = new XmlWriterSettings()
                    {
                        OmitXmlDeclaration = true,
                        Indent = true
                    };

                    using (var writer = XmlWriter.Create(UpdateManagerXMLPath, settings))
                        doc.Save(writer);
                }
                
                // Runs whether or not update.xml exists, and relies on TCoreServiceName having
                // been set above.
                UpdateTCoreDescription();


                //tag : TCore SystemSettings.ini
                string TCoreINIPath = filePath + "\\TCoreRelease\\ComShared\\SystemSettings.ini";
                // A missing INI is reported, but the process still reaches the exit below.
                if (File.Exists(TCoreINIPath))
                {
                    // Both keys go under the SYSTEM section: SystemName gets the service name and
                    // Version the TCore version.
                    WriteINISetting(TCoreINIPath, "SYSTEM", "SystemName", Environment.GetCommandLineArgs()[1]);
                    WriteINISetting(TCoreINIPath, "SYSTEM", "Version", TCoreVer);
                }
                else
                {
                    MessageBox.Show("TCore SystemSettings.ini not exist!! (" + TCoreINIPath + ")");
                }
            }
            catch(Exception ee)
            {
                System.Windows.MessageBox.Show(ee.Message + Environment.NewLine + ee.StackTrace);
            }

            // Ends the process with exit code 1 whether or not an error occurred, so the window
            // never appears.
            Environment.Exit(1);
        }

        /// <summary>
        /// Sets AppID to the service name in every file directly in the base directory that loads
        /// as XML and has such a setting; files that fail to parse, such as executables, are
        /// skipped by the empty catch.
        /// </summary>
        private void ChangeAppManagerConfigFile(string service_name)
        {
            string[] fileEntries = Directory.GetFiles(System.AppDomain.CurrentDomain.BaseDirectory);
            foreach (string fileName in fileEntries)
            {
                try
                {
                    FileInfo fi = new FileInfo(fileName);

                    // Names starting with updatei4framework, compared case-insensitively, are left
                    // untouched.
                    if (fi.Name.ToLower().StartsWith("updatei4framework"))
                    {
                        continue;
                    }

                    // Rebuilt from the base directory and file name, so it names the same file as
                    // fileName.
                    string appManagerConfigPath = System.AppDomain.CurrentDomain.BaseDirectory + "\\" + fi.Name;
                    if (File.Exists(appManagerConfigPath))
                    {
                        XDocument doc = XDocument.Load(appManagerConfigPath);

                        XElement amAppID = doc.Descendants("setting").Where(e => (string)e.Attribute("name") == "AppID").FirstOrDefault();
                        if (amAppID != null)
                        {
                            amAppID.Element("value").Value = service_name;
                            doc.Save(appManagerConfigPath);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Stamps TCore.exe's description and product name with the service name plus " TCore" by
        /// running the helper executable beside this program and waiting for it; if either file is
        /// missing nothing happens, and any error is swallowed.
        /// </summary>
        private void UpdateTCoreDescription()
        {
            try
            {
                string currDir = System.AppDomain.CurrentDomain.BaseDirectory + "\\";

                string verpatchPath = currDir + "verpatch.exe";
                string tcoreExePath = currDir + "TCoreRelease\\TCore.exe";
                // Quotes are removed because the text is wrapped in quotes on the command line;
                // e.g. service name ABC gives ABC TCore.
                string description = (TCoreServiceName + " TCore").Replace("\"", "");

                if (File.Exists(verpatchPath) && File.Exists(tcoreExePath))
                {
                    FileInfo fi1 = new FileInfo(verpatchPath);
                    ProcessStartInfo start = new ProcessStartInfo();
                    start.FileName = verpatchPath;
                    start.WorkingDirectory = fi1.DirectoryName;
                    // The same text is set for both resource fields; the target path is quoted so
                    // spaces in it survive argument parsing.
                    string arg = "\"" + tcoreExePath + "\" /s description " + "\"" + description + "\"" + " /s ProductName " + "\"" + description + "\"";
                    start.Arguments = arg;
                    start.UseShellExecute = false;
                    start.CreateNoWindow = true;

                    // Blocks until the helper exits; Close then releases the process handle.
                    Process _Process = Process.Start(start);
                    _Process.WaitForExit();
                    _Process.Close();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The API's false return is not checked, so this message appears only when the call itself
        /// throws.
        /// </summary>
        private static void WriteINISetting(string iniFilePath, string section, string key, string value)
        {
            try
            {
                WritePrivateProfileString(section, key, value, iniFilePath);
            }
            catch (System.Exception)
            {
                System.Windows.MessageBox.Show("Update TCore SystemSettings.ini error!!");
            }
        }
    }
}
