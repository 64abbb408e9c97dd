/*
 * Chooses a WPF group header style by reading resources from a shared UserControl4 instance, which
 * is created on first use. When that control's group_list has more than one entry,
 * non-bottom-level groups get the first-level header style and bottom-level groups get the
 * second-level one. Otherwise every group gets the first-level style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Order
{
    public class GroupItemStyleSelector2 : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {

     

            Style style;
            CollectionViewGroup group =
                item as CollectionViewGroup;
            Order.VisualTreeHelpers.GetParentObject(container);
            // The shared control is created here if needed, because FindResource below needs an
            // instance to search.
            if (UserControl4.self==null)
            {
                UserControl4.self = new UserControl4();
            }

            if (UserControl4.self.group_list.Count > 1)
            {


                if (!group.IsBottomLevel)
                {
                    style =
                    UserControl4.self.FindResource("GroupHeaderStyleFirstLevel")
                    as Style;
                }
                else
                {
                    style =
                   UserControl4.self.FindResource("GroupHeaderStyleSecondLevel")
                   as Style;
                }

            }
            else {
                // With zero or one entry in group_list, every group, bottom level or not, uses the
                // first-level style.
                style =
                   UserControl4.self.FindResource("GroupHeaderStyleFirstLevel")
                   as Style;
            }
           
            return style;
        }

       /// <summary>
       /// Reads a property named Parent, public or non-public, from the group's runtime type by
       /// reflection. If the property is missing, reading it throws, or the cast fails, the catch
       /// returns null.
       /// </summary>
       public CollectionViewGroup GetParent(CollectionViewGroup group)
        {
            CollectionViewGroup parent = null;
            try
            {
                parent =
                    (CollectionViewGroup)group.GetType()
                    .GetProperty("Parent",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .GetValue(group, null);
            }
            catch (Exception)
            {
                return null;
            }

            return parent;
        }



    
    }
}
