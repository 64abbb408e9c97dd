// The app detail page of the classic layout (AppListItem.GoInfoPage): the app's icon, name, installed
// and new version, and its description from the installed AppInfo.xml, with a launch button. Written
// for the build from its caller.
using System.Windows;
using System.Windows.Controls;
using APPManager.Download;

namespace APPManager
{
    /// <summary>
    /// The caller sets the public fields first, then calls LoadAppInfo to copy them into the
    /// controls; the run button reads the fields when it is clicked.
    /// </summary>
    public class AppInfoPage : UserControl
    {
        public static AppInfoPage self;
        public string appId = "";
        public string appName = "";
        public string appVersion = "";
        public string appNewVersion = "";
        public string exeFileName = "";
        public string statusCode = "";
        public bool TSR = false;
        public Image image = new Image { Width = 64, Height = 64, Margin = new Thickness(8) };
        readonly TextBlock text_name = new TextBlock { FontSize = 18, Margin = new Thickness(8, 8, 8, 2) };
        readonly TextBlock text_version = new TextBlock { Margin = new Thickness(8, 2, 8, 2) };
        readonly TextBlock text_description = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) };
        readonly Button btn_run = new Button { Margin = new Thickness(8), Width = 100, HorizontalAlignment = HorizontalAlignment.Left };

        public AppInfoPage()
        {
            // The label comes from the resource key, with "Execute" as the fallback text.
            btn_run.Content = I4Framework.Func.GetResource("APPM.k2001", "Execute").ToString();
            // The lambda reads exeFileName, appId and appName at click time, so it uses whatever
            // values the last LoadAppInfo call was made with.
            btn_run.Click += (s, e) => MainContent.self.ExecuteApp(exeFileName, appId, "", "", appName);
            StackPanel head = new StackPanel { Orientation = Orientation.Horizontal };
            head.Children.Add(image);
            StackPanel names = new StackPanel();
            names.Children.Add(text_name);
            names.Children.Add(text_version);
            names.Children.Add(btn_run);
            head.Children.Add(names);
            StackPanel root = new StackPanel();
            root.Children.Add(head);
            root.Children.Add(text_description);
            Content = new ScrollViewer { Content = root, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// LoadAppInfo can be called again for another app; each control is overwritten, so nothing
        /// from the previous app is left behind.
        /// </summary>
        public void LoadAppInfo()
        {
            text_name.Text = appName;
            // For example, "1.0" and "1.2" give "1.0 -> 1.2"; an empty or equal new version shows
            // just "1.0".
            text_version.Text = appVersion + (appNewVersion != "" && appNewVersion != appVersion ? " -> " + appNewVersion : "");
            // The path is AppFilesPath, then the app id folder, then AppInfo.xml; for an app id of
            // X that is AppFilesPath + "X\AppInfo.xml".
            var map = AppInfo.GetAppInfoMap(MainContent.AppFilesPath + appId + "\\AppInfo.xml", this, false);
            // A null map or a missing DESCRIPTION key clears the description.
            text_description.Text = map != null && map.ContainsKey("DESCRIPTION") ? map["DESCRIPTION"] : "";
            // Without an exe name, the button is disabled so ExecuteApp is never called with an
            // empty file name.
            btn_run.IsEnabled = exeFileName != "";
        }
    }
}
