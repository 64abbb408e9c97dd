/*
 * Code-behind for a WPF user control whose construction only loads its markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using I4Framework.Interface;

namespace APPManager
{
    public partial class SystemTrayMessageBoxContainer : UserControl
    {
        public SystemTrayMessageBoxContainer()
        {
            // Any XAML-named element fields stay null until this call builds the tree.
            InitializeComponent();
        }
    }
}
