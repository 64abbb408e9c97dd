/*
 * Switches between two pages, Page1 and Page2, through Func.ChangePage, showing Page1 on load and
 * toggling whenever an edge canvas is pressed. Hovering a canvas widens it to 50, and leaving
 * narrows it to 15 and then resets both canvases' opacities. currPageName is the only navigation
 * state. RC1 and RC2 have their IsEnabled flipped on each switch, so only the canvas pointing to
 * the other page takes mouse input.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using I4Framework;

namespace Containers
{
    /// <summary>
    /// SlideContainer.xaml 的互動邏輯
    /// </summary>
    public partial class SlideContainer : UserControl
    {
        /// <summary>
        /// Name of the page on screen. It is compared as a string, so any value other than "Page1"
        /// switches to Page1 on the next press.
        /// </summary>
        String currPageName=String.Empty;

        BitmapImage arrow_l;
        BitmapImage arrow_r;
        public SlideContainer()
        {
            InitializeComponent();

            // The arrow images are loaded once. arrow_r goes into CP1 and arrow_l into CP2.
            arrow_l = Func.GetBitmapImage(this,"arrow_l.png",true,true);
            arrow_r = Func.GetBitmapImage(this, "arrow_r.png", true, true);
            CP1.ImageSource = arrow_r;
            CP2.ImageSource = arrow_l;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            currPageName = "Page1";

            // A failure while showing the first page is logged instead of thrown, so the canvas
            // states below are still set.
            try
            {
                Func.ChangePage(currPageName, true, true, null);
            }
            catch (Exception ex)
            {
                Func.SystemLogger(Define.LogStatus.ERROR, this, ex.Message);
            }

            RC1.IsEnabled = false;
            RC2.IsEnabled = true;
        }

        /// <summary>
        /// Widens the canvas to 50 from whatever width it has now. beginTime is whole seconds
        /// (hours, minutes, seconds). When isAutoHide is set, HideIndicator is chained with the
        /// same duration once the widening finishes.
        /// </summary>
        private void ShowIndicator(Canvas RC, double duration = .3, int beginTime = 0, bool isAutoHide = false)
        {
            // Full opacity is set before the animation, so a canvas that was hidden at 0 becomes
            // visible straight away.
            RC.Opacity = 1;
            DoubleAnimation widthAnimatio = new DoubleAnimation
                        {
                            To = 50,
                            BeginTime = new TimeSpan(0, 0, beginTime),
                            Duration = new Duration(TimeSpan.FromSeconds(duration)),

                        };
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(widthAnimatio);
            Storyboard.SetTarget(widthAnimatio, RC);
            Storyboard.SetTargetProperty(widthAnimatio, new PropertyPath(Canvas.WidthProperty));
            storyboard.Completed += (s, a) =>
            {
                if (isAutoHide)
                    HideIndicator(RC, duration, 0);
            };
            storyboard.Begin();
        }

        /// <summary>
        /// Narrows the canvas to 15, then resets opacity based only on which canvas was narrowed,
        /// not on the current page.
        /// </summary>
        private void HideIndicator(Canvas RC, double duration = .3, int beginTime = 0)
        {
            DoubleAnimation widthAnimatio = new DoubleAnimation
            {
                To = 15,
                BeginTime = new TimeSpan(0, 0, beginTime),
                Duration = new Duration(TimeSpan.FromSeconds(duration))
            };
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(widthAnimatio);
            Storyboard.SetTarget(widthAnimatio, RC);
            Storyboard.SetTargetProperty(widthAnimatio, new PropertyPath(Canvas.WidthProperty));
            storyboard.Completed += (s, a) =>
                {
                    // After RC1 narrows, RC1 is hidden and RC2 is dimmed to 0.7. After RC2
                    // narrows, the reverse happens.
                    if (RC == RC1)
                    {
                        RC1.Opacity = 0;
                        RC2.Opacity = .7;
                    }
                    else
                    {
                        RC1.Opacity = .7;
                        RC2.Opacity = 0;
                    }
                };
            storyboard.Begin();
        }

        /// <summary>
        /// Uses the hand cursor and widens the hovered canvas over 0.3 s.
        /// </summary>
        private void Canvas_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
            Canvas RC = sender as Canvas;
            ShowIndicator(RC, .3, 0);
        }

        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            Canvas RC = sender as Canvas;
            HideIndicator(RC);
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Toggles the page. The third ChangePage argument is true toward Page2 and false toward
        /// Page1, and finished is passed as the completion callback.
        /// </summary>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Canvas RC = sender as Canvas;
            if (RC != null)
            {
                if (currPageName.Equals("Page1"))
                {
                    currPageName = "Page2";
                    Func.ChangePage(currPageName,true,true, new ChangeFinished(finished));
                    RC1.IsEnabled = true;
                    RC2.IsEnabled = false;

                }
                else
                {
                    currPageName = "Page1";
                    Func.ChangePage(currPageName, true, false, new ChangeFinished(finished));
                    RC1.IsEnabled = false;
                    RC2.IsEnabled = true;
                }
                 // Marking the press handled stops it from bubbling further up the tree.
                 e.Handled = true;               
                } 
            }

        /// <summary>
        /// Callback signature that receives the page name. The finished handler that fills it has
        /// an empty body.
        /// </summary>
        public delegate void ChangeFinished(String pageName);

        private void finished(String pageName)
        { 
            
        }

        /// <summary>
        /// Swallows double clicks in the preview phase, so elements inside the frame never receive
        /// them.
        /// </summary>
        private void MainFrame_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }

}
