// Checks for and downloads the parameter-files package of the system update, like CheckTCoreUpdate
// does for the platform core. Written for the build from its caller (MainContent.CheckUpdate).
using System;
using System.Threading;
using I4Framework;

namespace APPManager.Download
{
    class CheckFilesUpdate
    {
        public static CheckFilesUpdate self = null;

        public String files_id = "";
        public String files_server_ver = "";

        /// <summary>Downloads version of the files package id into Update\ (the update.xml key
        /// FilesNewVer records it); DoSystemUpdate applies it. With AutoDownloadSystemUpdate "0" only
        /// the update icon is shown.</summary>
        public void DownloadBinary(String id, String version)
        {
            try
            {
                files_id = id;
                files_server_ver = version;
                if (Func.GetAppGlobalPermanentData("AutoDownloadSystemUpdate", "1").ToString() == "0")
                {
                    MainContent.self.ChangeSystemTrayIcon(true);
                    return;
                }
                Thread startDownloadThread = new Thread(new ThreadStart(delegate ()
                {
                    try
                    {
                        AppManagerBinary filesBinary = new AppManagerBinary();
                        filesBinary.OnDownloadCompletedEvent += (s, e) => MainContent.self.ChangeSystemTrayIcon(true);
                        filesBinary.OnFailedEvent += (s, e) => Func.SystemLogger(Define.LogStatus.FAIL, this, "[CheckFilesUpdate] download failed " + files_id + " " + files_server_ver);
                        filesBinary.Download(id, version, "FilesNewVer");
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }));
                startDownloadThread.SetApartmentState(ApartmentState.MTA);
                startDownloadThread.Start();
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
