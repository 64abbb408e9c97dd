/*
 * A class-name entry that opens its link through AppList3 when its text is clicked.
 */
using I4Framework;

using System;




using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;




namespace APPManager

{
    /// <summary>

    /// ClassItem.xaml 的互動邏輯

    /// </summary>

    public partial class ClassItem : UserControl

    {

        public ClassItem()

        {

            InitializeComponent();

            this.text_className.MouseLeftButtonUp += new MouseButtonEventHandler(text_className_MouseLeftButtonUp);

        }



        /// <summary>
        /// The link comes from this control's Tag. The locale is appended with "&amp;locale=", so
        /// Tag is expected to already contain a query string. For example, "x?c=1" becomes
        /// "x?c=1&amp;locale=" followed by MainContent.url_locale. A null Tag makes the click do
        /// nothing.
        /// </summary>
        private void text_className_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)

        {

            try

            {

                if (this.Tag != null)

                {

                    TextBlock tb = sender as TextBlock;

                    if (tb != null)

                    {

                        AppList3.self.OpenLink(this.Tag.ToString() + "&locale=" + MainContent.url_locale);

                    }

                }

            }

            catch (Exception ex)

            {

                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });

            }

        }

    }

}
