// The workspace page (MainContent.page11, layout "2"): the saved app layouts with a button to start
// each. LoadLayout and ExecuteLayoutApps work like LayoutSetting's. Written for the build.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using I4Framework;

namespace APPManager.SystemManager
{
    public class WorkSpace : UserControl
    {
        /// <summary>
        /// Each new instance overwrites this, so it points to the most recently constructed
        /// WorkSpace.
        /// </summary>
        public static WorkSpace self;
        readonly StackPanel list = new StackPanel { Margin = new Thickness(8) };

        public WorkSpace()
        {
            self = this;
            Content = new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            // Loaded can fire again when the control is re-added to the tree, so the list is
            // rebuilt each time rather than once in the constructor.
            Loaded += (s, e) => Refresh();
        }

        void Refresh()
        {
            list.Children.Clear();
            // With no root folder the page stays empty instead of GetFiles throwing.
            if (!Directory.Exists(Prop.AppRootPath))
                return;
            foreach (string file in Directory.GetFiles(Prop.AppRootPath, "AppLayout_*.txt"))
            {
                // The search pattern ensures the prefix is present; for example,
                // AppLayout_Trading.txt becomes the button "Trading".
                string name = Path.GetFileNameWithoutExtension(file).Substring("AppLayout_".Length);
                Button b = new Button { Content = name, Margin = new Thickness(2), HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 160 };
                // A foreach variable is fresh on each pass, so each button's handler loads its own
                // layout name.
                b.Click += (s, e) => LoadLayout(name);
                list.Children.Add(b);
            }
        }

        public void LoadLayout(string name) => Layouts.Load(name);

        public void ExecuteLayoutApps(object sender, string layout_name) => Layouts.Execute(layout_name);
    }
}
