// A category header between the app tiles of the classic layout: cate is the category id, text its
// shown name. Written for the build from its callers.
using System.Windows;
using System.Windows.Controls;

namespace APPManager
{
    public class AppListCategoryItem : UserControl
    {
        public string cate = "";
        public TextBlock text = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(4, 8, 4, 4) };

        public AppListCategoryItem()
        {
            Content = text;
        }
    }
}
