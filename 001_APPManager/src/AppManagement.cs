// The list of installed apps in the classic layout (page 9): the small tiles that UpdateAppList adds
// and removes. Written for the build from its callers.
using System.Windows.Controls;

namespace APPManager
{
    public class AppManagement : UserControl
    {
        public static AppManagement self;
        public StackPanel stackPanel = new StackPanel();

        public AppManagement()
        {
            self = this;
            Content = new ScrollViewer { Content = stackPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        public void AddItem(UserControl item)
        {
            if (!stackPanel.Children.Contains(item))
                stackPanel.Children.Add(item);
        }

        public void RemoveItem(UserControl item)
        {
            stackPanel.Children.Remove(item);
        }
    }
}
