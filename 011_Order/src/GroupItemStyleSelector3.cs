// Order.GroupItemStyleSelector3: the group header selector of UserControl4_1, the counterpart of
// GroupItemStyleSelector2: with more than one grouping level the outer groups get
// GroupHeaderStyleFirstLevel and the innermost GroupHeaderStyleSecondLevel, otherwise every group
// gets the first-level style. The styles live in UserControl4_1's resources.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Order
{
    public class GroupItemStyleSelector3 : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            CollectionViewGroup group = item as CollectionViewGroup;
            if (UserControl4_1.self == null)
            {
                UserControl4_1.self = new UserControl4_1();
            }

            if (UserControl4_1.self.group_list.Count > 1 && group != null && group.IsBottomLevel)
            {
                return UserControl4_1.self.FindResource("GroupHeaderStyleSecondLevel") as Style;
            }
            return UserControl4_1.self.FindResource("GroupHeaderStyleFirstLevel") as Style;
        }
    }
}
