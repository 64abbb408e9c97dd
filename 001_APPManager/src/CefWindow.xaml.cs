/*
 * A window that copies the main window's icon and uses a new MainViewModel as its data binding
 * source.
 */
using System;

using System.Windows;



namespace APPManager

{

    /// <summary>

    /// CefWindow.xaml 的互動邏輯

    /// </summary>

    public partial class CEFWindow : Window

    {

        private System.Windows.Forms.Integration.WindowsFormsHost host;



        static CEFWindow()

        {

        }



        public CEFWindow(string url)

        {

            InitializeComponent();

            this.Closed += new EventHandler(CEFWindow_Closed);

            this.DataContext = new MainViewModel();

            // Application.Current.MainWindow must already exist when this is constructed.
            this.Icon = Application.Current.MainWindow.Icon;

        }

        

        void CEFWindow_Closed(object sender, EventArgs e)

        {

        }

    }

}
