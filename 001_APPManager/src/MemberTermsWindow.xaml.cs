/*
 * Shows the member terms in a window. The constructor wires the close border and then loads a
 * culture-specific text file into text_terms. If the file is missing, the text is left as it was.
 * Read errors are logged, not thrown.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using I4Framework;
using static I4Framework.Define;

namespace APPManager
{
    /// <summary>
    /// MemberTermsWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MemberTermsWindow : Window
    {
        public MemberTermsWindow()
        {
            InitializeComponent();
            border_close.MouseLeftButtonUp += border_close_MouseLeftButtonUp;
            ReadFile();
        }

        private void border_close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void ReadFile()
        {
            try
            {
                // No separator is inserted between the parts. For culture X, the file read is
                // AppRootPath followed directly by MemberTerms_X.txt.
                string path = Prop.AppRootPath + "MemberTerms_" + Prop.AppCulture + ".txt";
                if (File.Exists(path))
                {
                    var sr = new StreamReader(path);
                    text_terms.Text = sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                Func.SystemLogger(LogStatus.Exception, this, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
