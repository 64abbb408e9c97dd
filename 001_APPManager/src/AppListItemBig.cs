/*
 * Displays one app as a clickable tile with its name, local icon and a favorite star. Clicking the
 * tile or icon finds the app's AppInfo.xml in the internal or external app folder and hands the
 * executable path to MainContent.self.ExecuteApp. Toggling the star updates the shared
 * MainContent.FavoriteApps list, then rewrites favorite_apps.txt from every tile in
 * MainContent.list_appListItemBig.
 */
using APPManager.Download;
using I4Framework;
using static I4Framework.Define;
using I4Framework.Serializable;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace APPManager
{
    /// <summary>
    /// AppListItemBig.xaml 的互動邏輯
    /// </summary>
    public partial class AppListItemBig : UserControl
    {
        //**====================
        //** Invoke from external
        //*********************
        //** Common variables
        //*********************
        [DefaultValue(DragDropEffects.None)]
        public DragDropEffects dragDropEffect { get; set; }
        public string statusCode;
        public bool isReview;
        public bool needUpdate;
        public System.Drawing.Image IconImage;
        public bool favorite;
        //*********************
        //** Specific variables
        //*********************
        public string appId = "", appName = "", appVersion = "", appNewVersion = "", cate="", appTimeStamp = "", ExeFileName = "", appWorkingPath = "", IconFileName = "", forceUpdate="";
        //**--------------------
        //** Structure
        //*********************
        public AppListItemBig(string appid, string appname, string appnewversion, string status_code, string cate, string force_update)
        {
            // Must run before any named element (text, image, image_star, border) is touched,
            // since they are only created here.
            InitializeComponent();
            appId           = appid;
            appName         = appname;
            appNewVersion   = appnewversion;
            this.statusCode = status_code;
            this.cate = cate;
            this.forceUpdate = force_update;

            #region -- Update&Review Status ------
            // isReview is true when UpdateBeta is "2", or when it is "1" and the common property
            // OnlyRelease reads "0"; every other combination gives false.
            if (MainContent.UpdateBeta == "2")
            {
                isReview = true; //** 1.0.1.10 added, extended admin mode
            }
            else if (MainContent.UpdateBeta == "1" && Func.GetAppCommonProperty("OnlyRelease", "1").ToString() == "0")
            {
                isReview = true;
            }
            else
            {
                isReview = false;
            }
            #endregion ------------------------------

            #region -- Basic Property -----------
            this.text.Text = appName;
            // An AppInfo.xml under AppFilesPath marks the app as present locally. Only then are
            // the icon loaded, IconFileName set and dragging allowed as a copy; otherwise
            // dragDropEffect stays None.
            if (File.Exists(MainContent.AppFilesPath + appid + "\\AppInfo.xml"))
            {
                //**--------------------
                //** Load App Icon Info
                //*********************
                LoadExistImage();       
                //**--------------------
                //** Load App Jump Info
                //*********************
                this.IconFileName = MainContent.AppFilesPath + appid + "\\AppImg.ico"; // local image
                this.dragDropEffect = DragDropEffects.Copy;
            }
            #endregion --------------------------

            #region -- Handle Events -----------
            // Both launch handlers set Handled, so if one element sits inside the other, the
            // bubbling click still launches the app only once.
            this.border.MouseLeftButtonUp += new MouseButtonEventHandler(border_MouseLeftButtonUp);
            this.image.MouseLeftButtonUp += new MouseButtonEventHandler(image_MouseLeftButtonUp);
            this.image_star.MouseLeftButtonUp += new MouseButtonEventHandler(image_star_MouseLeftButtonUp);
            #endregion ----------------------------

            #region --- Star favorite setting -----
            // The starting star state comes from the shared FavoriteApps list. For other apps,
            // favorite stays false and image_star keeps its default source.
            if (MainContent.FavoriteApps.Contains(appid))
            {
                image_star.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/star1.png", ImageFormat.Png, true);         
                favorite = true;
            }

            #endregion ----------------------------
        }

        //**====================
        //** Command & Function
        //*********************
        #region -- Events & Func ----------
        private void image_star_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // star1 marks a favorite and star2 a non-favorite. Handled stops the click from
            // bubbling to a launch handler.
            if (favorite)
            {
                favorite = false;
                image_star.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/star2.png", ImageFormat.Png, true);
            }
            else
            {
                favorite = true;
                image_star.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/star1.png", ImageFormat.Png, true);
            }
            this.AddToFavorite();
            e.Handled = true;
        }
        private void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ExecuteApp();
            e.Handled = true;
        }

        private void border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ExecuteApp();    
            e.Handled = true;
        }

        private void image_star_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (favorite)
            {
                favorite = false;
                image_star.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/star2.png", ImageFormat.Png, true);
            }
            else
            {
                favorite = true;
                image_star.Source = (ImageSource)Func.GetImageFromFile(this, Prop.AppDictionariesRPath + "Images/star1.png", ImageFormat.Png, true);
            }
            this.AddToFavorite();
            e.Handled = true;
        }

        /// <summary>
        /// Membership checks keep FavoriteApps free of duplicates. The whole file is then rewritten
        /// as comma-separated "id;name" pairs in FavoriteApps order, using only ids that have a
        /// tile in list_appListItemBig. Example: favorites A and B with tiles named Calc and Notes
        /// write "A;Calc,B;Notes". An empty list writes an empty line.
        /// </summary>
        private void AddToFavorite()
        {
            if (favorite)
            {
                if (!MainContent.FavoriteApps.Contains(appId))
                {
                    MainContent.FavoriteApps.Add(appId);
                }
            }
            else
            {
                if (MainContent.FavoriteApps.Contains(appId))
                {
                    MainContent.FavoriteApps.Remove(appId);
                }
            }
            string savePath = Prop.AppGlobalRootPath + "favorite_apps.txt";
            StreamWriter sw = new StreamWriter(savePath);
            String appIdFavorite = "";
            // Inside this loop appId is the loop variable, not the field.
            foreach (string appId in MainContent.FavoriteApps)
            {
                foreach (AppListItemBig appItem in MainContent.list_appListItemBig)
                {
                    if (appId == appItem.appId)
                    {
                        if (appIdFavorite.Length > 0)
                        {
                            appIdFavorite += ",";
                        }
                        appIdFavorite = appIdFavorite + appId + ";" + appItem.appName;
                        break;
                    }
                }
            }
            sw.WriteLine(appIdFavorite);
            sw.Close();
        }


        //* Execute app with local xml / exe FileName (update first)
        public void ExecuteApp(string ExeName = "", bool askUpdate = true, bool doNotShowLoading = false, bool registerTCore = true)
        {
            // Looks under appPath first, then ExternalPath. It returns silently if neither folder
            // has AppInfo.xml or the map cannot be read.
            string fileName = MainContent.appPath + appId + "\\";
            if (!System.IO.File.Exists(fileName + "AppInfo.xml"))
            {
                fileName = MainContent.ExternalPath + appId + "\\";
                if (!System.IO.File.Exists(fileName + "AppInfo.xml"))
                {
                    return;
                }
            }
            Property<String, String> appInfoMap = AppInfo.GetAppInfoMap(fileName + "AppInfo.xml", this);
            if (appInfoMap == null)
            {
                return;
            }
            // Example: appPath "C:\Apps\", id "X1", APPDIR "bin" and APPEXE "run.exe" give
            // "C:\Apps\X1\bin\run.exe".
            string ExeNamePath = fileName + appInfoMap["APPDIR"] + "\\" + appInfoMap["APPEXE"];
            // A non-empty ExeName replaces the path built from AppInfo.xml.
            if (ExeName != "")
            {
                ExeNamePath = ExeName;
            }

            string appName = appInfoMap["APPNAME"];
            // CATE defaults to "" and FORCE to "0" when the keys are missing. These re-read values
            // are passed on, not the tile's cate and forceUpdate fields.
            string cate = appInfoMap.ContainsKey("CATE") ? appInfoMap["CATE"] : "";
            string force_update = appInfoMap.ContainsKey("FORCE") ? appInfoMap["FORCE"] : "0";

            // Passes registerTCore through unchanged. The boolean just before it is always true
            // here, unlike AppListItemBig2, which decides it from MainWindowPostfix.
            MainContent.self.ExecuteApp(ExeNamePath, appId, cate, "", appName, false, force_update, askUpdate, null, null, "", "", true, registerTCore, "", doNotShowLoading);

        }
        #endregion =============================
        /// <summary>
        /// Sets image only when AppImg.png exists; otherwise the current source is left unchanged.
        /// </summary>
        public void LoadExistImage()
        {
            string appPath = MainContent.AppFilesPath + appId + "\\";
            
            if (File.Exists(appPath + "AppImg.png"))
            {
                image.Source = (ImageSource)Func.GetImageFromFile(this, appPath + "AppImg.png", ImageFormat.Png, true);       
            }
        }
    }
}
