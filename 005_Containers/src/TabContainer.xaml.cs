/*
 * Shows pages as tabs. The constructor stores MainTab in a static field, and the static
 * I4EventInitialize fills it on a PAGECREATE status with one styled TabItem per page that has a
 * Tag, each TabItem wrapping its page in a Frame. Because the field is static, the most recently
 * constructed TabContainer receives the tabs. If no instance exists yet, the call returns without
 * doing anything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using I4Framework;

namespace Containers
{
    /// <summary>
    /// TabContainer.xaml 的互動邏輯
    /// </summary>
    public partial class TabContainer : UserControl
    {
        public static TabControl mainTab;
        public TabContainer()
        {
            InitializeComponent();
            Func.LoadResourceDictionary("pack://application:,,,/Containers;component/Styles.xaml");
            mainTab = this.MainTab;
        }


        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }


        public static void I4EventInitialize(I4EventArgs i4e)
        {
            // Without a constructed instance there is no tab control to fill.
            if (mainTab == null)
                return;

            // Every status other than PAGECREATE is ignored.
            switch (i4e.Status)
            {
                case Define.Status.PAGECREATE:
                    List<String> pageNameList = Func.GetPageNameList();
                    foreach (String pageName in pageNameList)
                    {
                        try
                        {
                            //Frame
                            Frame frame = new Frame();

                            //Page
                            Page newPage = Func.GetPageByName(pageName);
                            // Pages without a Tag are left out, because the Tag becomes the tab
                            // header.
                            if (newPage.Tag == null)
                                continue;

                            //TabItem
                            TabItem newTabItem = new TabItem();
                            newTabItem.Style = Func.GetResource("MainTabItemStyle", null) as Style;
                            newTabItem.Header = newPage.Tag.ToString();

                            frame.Content = newPage;
                            newTabItem.Content = frame;

                            mainTab.Items.Add(newTabItem);
                        }

                        catch (Exception ex)
                        {
                            // An error is logged per page, so one failing page does not stop the
                            // rest from being added.
                            Func.SystemLogger(Define.LogStatus.ERROR, null, ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                    }
                    break;
            }
        }
    }
}
