// Saved app layouts (Prop.AppRootPath + "AppLayout_<name>.txt", one app per line:
// "appId,x,y,width,height,showCmd") and their launch: each app of the layout is started through
// MainContent.ExecuteApp with its window placement. LayoutSetting serves the classic layouts,
// SystemManager.WorkSpace (page 11) layout "2". Written for the build from their callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using APPManager.Download;
using I4Framework;

namespace APPManager
{
    public class LayoutSetting : UserControl
    {
        /// <summary>Made by MainContent.CreatePages for the classic layouts; null in layout "2".</summary>
        public static LayoutSetting self;

        /// <summary>Reads the layout into MainContent.hash_layout_appid and starts its apps.</summary>
        public void LoadLayout(string name) => Layouts.Load(name);

        public void ExecuteLayoutApps(object sender, string layout_name) => Layouts.Execute(layout_name);
    }

    static class Layouts
    {
        public static string FileOf(string name) => Prop.AppRootPath + "AppLayout_" + name + ".txt";

        public static List<layout_appid> Read(string name)
        {
            List<layout_appid> apps = new List<layout_appid>();
            if (!File.Exists(FileOf(name)))
                return apps;
            foreach (string line in File.ReadAllLines(FileOf(name)))
            {
                string[] f = line.Split(',');
                if (f[0].Trim() == "")
                    continue;
                layout_appid app = new layout_appid { appid = f[0].Trim() };
                int v;
                if (f.Length > 1 && int.TryParse(f[1], out v)) app.x = v;
                if (f.Length > 2 && int.TryParse(f[2], out v)) app.y = v;
                if (f.Length > 3 && int.TryParse(f[3], out v)) app.width = v;
                if (f.Length > 4 && int.TryParse(f[4], out v)) app.height = v;
                if (f.Length > 5 && int.TryParse(f[5], out v)) app.status = v;
                apps.Add(app);
            }
            return apps;
        }

        public static void Load(string name)
        {
            MainContent.hash_layout_appid.Clear();
            foreach (layout_appid app in Read(name))
                MainContent.hash_layout_appid[app.appid] = app;
            Execute(name);
        }

        public static void Execute(string name)
        {
            foreach (layout_appid app in Read(name))
            {
                try
                {
                    var map = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + app.appid + "\\AppInfo.xml", MainContent.self, true);
                    if (map == null)
                        continue;
                    MainContent.self.ExecuteApp(map["FULLEXENAME"], app.appid, map.ContainsKey("CATE") ? map["CATE"] : "", map.ContainsKey("TIMESTAMP") ? map["TIMESTAMP"] : "",
                        map.ContainsKey("APPNAME") ? map["APPNAME"] : app.appid, false, map.ContainsKey("FORCE") ? map["FORCE"] : "0", true, app, null, "", "", true, true, name);
                }
                catch (Exception ex)
                {
                    Func.SystemLogger(Define.LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
        }
    }
}
