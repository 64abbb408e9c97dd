/*
 * Builds a paged view with two parallel grids: on load it asks Func for the page names, wraps each
 * page that has a Tag in a Frame inside bottomGrid, and adds a matching TextBlock indicator to
 * topGrid whose Tag holds its position. Clicking an indicator runs one storyboard that slides the
 * current page out and the chosen page in across the full width. The same storyboard moves the
 * indicators and containerImg by a smaller offset in two half-length steps. currPageIndex ties the
 * two grids together, so child i of bottomGrid and child i of topGrid must always belong to the
 * same page. Resizing recomputes the offsets and moves the indicators that are not current.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using I4Framework;

namespace Containers
{
    /// <summary>
    /// AnimationContainer.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationContainer : UserControl
    {
        /// <summary>
        /// Length of the page slide in milliseconds. The indicator and background moves each take
        /// half of it (200 ms), one after the other.
        /// </summary>
        int animationTime = 400;

        /// <summary>
        /// Index of the active page in both grids. It changes only in tb_MouseLeftButtonUp, and it
        /// is set when an animation starts rather than when it finishes.
        /// </summary>
        int currPageIndex=0;


        /// <summary>
        /// Full control width, which is the distance a page travels during a switch.
        /// </summary>
        double m_width;
        /// <summary>
        /// Horizontal offset that puts an indicator left or right of centre. For example, a width
        /// of 800 gives 800/2 - 62 = 338.
        /// </summary>
        double m_helfwidth;

        public AnimationContainer()
        {
            InitializeComponent();
            // Loads the Styles.xaml dictionary from the Containers assembly through Func before
            // any indicator styles are looked up.
            Func.LoadResourceDictionary("pack://application:,,,/Containers;component/Styles.xaml");

            // Keeps the indicator offsets in step with the control's width after every resize.
            this.SizeChanged += new SizeChangedEventHandler(PageContainer_SizeChanged);
        }

        void PageContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_width = this.ActualWidth;
            // For example, a width of 1000 gives an offset of 438.
            m_helfwidth = m_width / 2- 62;  //62=140/2+10     


            // Indicators before the current one are parked at -offset and those after it at
            // +offset. The current indicator keeps its transform, and the pages in bottomGrid are
            // not moved here.
            for (int i = 0; i < topGrid.Children.Count; i++)
            {
                // The cast relies on topGrid holding the TextBlocks added in UserControl_Loaded.
                TextBlock tb = topGrid.Children[i] as TextBlock;
                if (i < currPageIndex)
                {
                    TranslateTransform translate1 = new TranslateTransform();
                    translate1.X = -m_helfwidth;
                    translate1.Y = 0;
                    tb.RenderTransform = translate1;
                }
                else if (i > currPageIndex)
                {
                    TranslateTransform translate2 = new TranslateTransform();
                    translate2.X = m_helfwidth;
                    translate2.Y = 0;
                    tb.RenderTransform = translate2;
                }
            }
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            m_width = this.ActualWidth;
            // Computed again here because Loaded may run before any SizeChanged has set the
            // fields.
            m_helfwidth = m_width / 2 - 62;  //62=140/2+10     

            //頁面初始化顯示

            List<String> pageNameList = Func.GetPageNameList();
            // Each accepted page adds exactly one Frame and one TextBlock, which keeps the two
            // grids index-aligned.
            foreach (String pageName in pageNameList)
            {
                //Frame
                Frame frame = new Frame();

                //Page
                Page newPage = Func.GetPageByName(pageName);
                // A page without a Tag gets neither a frame nor an indicator, so it is skipped in
                // both grids and the indices stay aligned.
                if (newPage.Tag == null)
                    continue;

                frame.Content = newPage;

                // Only the first accepted page starts at X = 0. Every later page is parked 3000
                // units to the right, outside a control narrower than that.
                if (bottomGrid.Children.Count != 0)
                {
                    TranslateTransform t = new TranslateTransform();
                    t.X = 3000;
                    t.Y = 0;
                    newPage.RenderTransform = t;
                }
                else
                    newPage.RenderTransform = new TranslateTransform();

                bottomGrid.Children.Add(frame);


                //Indicator
                TextBlock tb = new TextBlock();
                tb.Text = newPage.Tag.ToString();
                // The indicator's position is stored before it is added, so it equals its index in
                // topGrid. The click handler reads it back with int.Parse.
                tb.Tag = topGrid.Children.Count;
                tb.MouseLeftButtonUp += new MouseButtonEventHandler(tb_MouseLeftButtonUp);


                // The first indicator marks the active page, so it gets the unclickable style and
                // sits at the centre.
                if (topGrid.Children.Count == 0) //第一個為active page
                {
                    tb.Style = Func.GetResource("PageTextBlockStyle_unclickable",null) as Style;

                    TranslateTransform translate = new TranslateTransform();
                    translate.X = 0;
                    translate.Y = 0;
                    tb.RenderTransform = translate;
                }
                else
                {
                    // The other indicators start to the right of centre with the clickable style.
                    tb.Style = Func.GetResource("PageTextBlockStyle_clickable", null) as Style;
                            
                    TranslateTransform translate = new TranslateTransform();
                    translate.X = m_helfwidth;
                    translate.Y = 0;
                    tb.RenderTransform = translate;
                }


                topGrid.Children.Add(tb);
            }
        }

        /// <summary>
        /// Switches to the page whose indicator was clicked by animating from currPageIndex to the
        /// clicked index. A higher index slides content to the left, and a lower one slides it to
        /// the right.
        /// </summary>
        void tb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The outgoing indicator is read before currPageIndex changes.
            TextBlock currTb = topGrid.Children[currPageIndex] as TextBlock;
            TextBlock tb = sender as TextBlock;

            int index = int.Parse(tb.Tag.ToString());
            // Clicking the indicator that is already active does nothing.
            if (index == currPageIndex)
                return;

            Frame currFrame = bottomGrid.Children[currPageIndex] as Frame;
            Frame frame = bottomGrid.Children[index] as Frame;

            Page currPage = currFrame.Content as Page;
            Page page = frame.Content as Page;
                
            //BackWard
            if (index > currPageIndex)
            {
                #region bottom
                // The outgoing page moves from 0 to -width over the full 400 ms, which assumes it
                // is currently resting at X = 0.
                DoubleAnimation currPageFA = new DoubleAnimation
                {
                    From = 0,
                    To = -m_width,
                    BeginTime = new TimeSpan(0, 0, 0),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime))
                };
                Storyboard.SetTarget(currPageFA, currPage);
                Storyboard.SetTargetProperty(currPageFA, new PropertyPath("(Page.RenderTransform).(TranslateTransform.X)"));

                // The incoming page always starts at +width, whatever offset it was parked at.
                DoubleAnimation pageFA = new DoubleAnimation
                {
                    From = m_width,
                    To = 0,
                    BeginTime = new TimeSpan(0, 0, 0),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime))
                };
                Storyboard.SetTarget(pageFA, page);
                Storyboard.SetTargetProperty(pageFA, new PropertyPath("(Page.RenderTransform).(TranslateTransform.X)"));
                #endregion

                #region top
                // The old indicator slides left during the first half (0 to 200 ms).
                DoubleAnimation currTbFA1 = new DoubleAnimation
                {
                    From = 0,
                    To = -m_helfwidth,
                    BeginTime = new TimeSpan(0, 0,0),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime/2))
                };
                Storyboard.SetTarget(currTbFA1, currTb);
                Storyboard.SetTargetProperty(currTbFA1, new PropertyPath("(TextBlock.RenderTransform).(TranslateTransform.X)"));

                // The new indicator waits 200 ms and then slides in from the right during the
                // second half. The five-argument TimeSpan is days, hours, minutes, seconds and
                // milliseconds.
                DoubleAnimation tbFA1 = new DoubleAnimation
                {
                    From = m_helfwidth,
                    To = 0,
                    BeginTime = new TimeSpan(0, 0, 0,0,animationTime/2),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime/2))
                };
                Storyboard.SetTarget(tbFA1, tb);
                Storyboard.SetTargetProperty(tbFA1, new PropertyPath("(TextBlock.RenderTransform).(TranslateTransform.X)"));

                #endregion

                #region bg
                // Both background animations target the same property of containerImg. Their
                // BeginTimes keep them in sequence: the image first slides out to the left, then
                // jumps to +offset and slides back to 0.
                DoubleAnimation currTbFA2 = new DoubleAnimation
                {
                    From = 0,
                    To = -m_helfwidth,
                    BeginTime = new TimeSpan(0, 0, 0),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime/2))
                };
                Storyboard.SetTarget(currTbFA2, containerImg);
                Storyboard.SetTargetProperty(currTbFA2, new PropertyPath("(Image.RenderTransform).(TranslateTransform.X)"));

                DoubleAnimation tbFA2 = new DoubleAnimation
                {
                    From = m_helfwidth,
                    To = 0,
                    BeginTime = new TimeSpan(0, 0, 0, 0, animationTime / 2),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime/2))
                };
                Storyboard.SetTarget(tbFA2, containerImg);
                Storyboard.SetTargetProperty(tbFA2, new PropertyPath("(Image.RenderTransform).(TranslateTransform.X)"));
                #endregion


                // All six animations share one storyboard, so they run on one clock and Completed
                // fires only once, after the longest one ends.
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(currPageFA);
                storyboard.Children.Add(pageFA);
                storyboard.Children.Add(currTbFA1);
                storyboard.Children.Add(tbFA1);
                storyboard.Children.Add(currTbFA2);
                storyboard.Children.Add(tbFA2);

                // The default HoldEnd fill keeps the animated X on the old transform object.
                // Assigning a new TranslateTransform is what actually parks the old page at -3000.
                // The styles are then swapped so only the new page's indicator is unclickable.
                storyboard.Completed += (s,a) =>
                {
                    currPage.RenderTransform = new TranslateTransform
                    {
                        X = -3000,
                        Y = 0
                    };

                    LArrow.Visibility = Visibility.Visible;

                    currTb.Style = Func.GetResource("PageTextBlockStyle_clickable", null) as Style;
                    tb.Style = Func.GetResource("PageTextBlockStyle_unclickable", null) as Style;
                };

                // RArrow is hidden as this switch starts and is shown again only when a switch in
                // the other direction completes.
                RArrow.Visibility = Visibility.Collapsed;
                storyboard.Begin();
                // Because the index is updated immediately, a click during the animation treats
                // the clicked page as already current.
                currPageIndex = index;
            }
            //Forward
            else
            {
                #region bottom
                // This mirrors the branch above: the outgoing page leaves to the right and the
                // incoming page enters from -width.
                DoubleAnimation currPageFA = new DoubleAnimation
                {
                    From = 0,
                    To = m_width,
                    BeginTime = new TimeSpan(0, 0, 0),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime))
                };
                Storyboard.SetTarget(currPageFA, currPage);
                Storyboard.SetTargetProperty(currPageFA, new PropertyPath("(Page.RenderTransform).(TranslateTransform.X)"));

                DoubleAnimation pageFA = new DoubleAnimation
                {
                    From = -m_width,
                    To = 0,
                    BeginTime = new TimeSpan(0, 0, 0),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime))
                };
                Storyboard.SetTarget(pageFA, page);
                Storyboard.SetTargetProperty(pageFA, new PropertyPath("(Page.RenderTransform).(TranslateTransform.X)"));
                #endregion

                #region top
                // The old indicator moves right in the first half, and the new one comes in from
                // the left after 200 ms.
                DoubleAnimation currTbFA1 = new DoubleAnimation
                {
                    From = 0,
                    To = m_helfwidth,
                    BeginTime = new TimeSpan(0,0,0),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime/2))
                };
                Storyboard.SetTarget(currTbFA1, currTb);
                Storyboard.SetTargetProperty(currTbFA1, new PropertyPath("(TextBlock.RenderTransform).(TranslateTransform.X)"));

                DoubleAnimation tbFA1 = new DoubleAnimation
                {
                    From = -m_helfwidth,
                    To = 0,
                    BeginTime = new TimeSpan(0,0,0,0,animationTime/2),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime/2))
                };
                Storyboard.SetTarget(tbFA1, tb);
                Storyboard.SetTargetProperty(tbFA1, new PropertyPath("(TextBlock.RenderTransform).(TranslateTransform.X)"));
                #endregion

                #region bg
                // The background slides out to the right, then comes back from the left in the
                // second half.
                DoubleAnimation currTbFA2 = new DoubleAnimation
                {
                    From = 0,
                    To = m_helfwidth,
                    BeginTime = new TimeSpan(0, 0, 0),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime / 2))
                };
                Storyboard.SetTarget(currTbFA2, containerImg);
                Storyboard.SetTargetProperty(currTbFA2, new PropertyPath("(Image.RenderTransform).(TranslateTransform.X)"));

                DoubleAnimation tbFA2 = new DoubleAnimation
                {
                    From = -m_helfwidth,
                    To = 0,
                    BeginTime = new TimeSpan(0, 0, 0, 0, animationTime / 2),
                    Duration = new Duration(TimeSpan.FromMilliseconds(animationTime / 2))
                };
                Storyboard.SetTarget(tbFA2, containerImg);
                Storyboard.SetTargetProperty(tbFA2, new PropertyPath("(Image.RenderTransform).(TranslateTransform.X)"));
                #endregion


                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(currPageFA);
                storyboard.Children.Add(pageFA);
                storyboard.Children.Add(currTbFA1);
                storyboard.Children.Add(tbFA1);
                storyboard.Children.Add(currTbFA2);
                storyboard.Children.Add(tbFA2);

                // The old page is parked at +3000 on a fresh transform, RArrow returns, and the
                // indicator styles are swapped.
                storyboard.Completed += (s, a) =>
                {
                    currPage.RenderTransform = new TranslateTransform
                    {
                        X = 3000,
                        Y = 0
                    };

                    RArrow.Visibility = Visibility.Visible;

                    currTb.Style = Func.GetResource("PageTextBlockStyle_clickable", null) as Style;
                    tb.Style = Func.GetResource("PageTextBlockStyle_unclickable", null) as Style;
                };

                // LArrow stays hidden until a later leftward switch completes.
                LArrow.Visibility = Visibility.Collapsed;
                storyboard.Begin();
                currPageIndex = index;
            }
        }
    }
}
