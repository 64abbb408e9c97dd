/*
 * Code-behind that only loads this control's XAML layout and has no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace APPManager.SystemManager
{
    public partial class QuoteGroupItem : UserControl
    {
        public QuoteGroupItem()
        {
            InitializeComponent();
        }
    }
}
