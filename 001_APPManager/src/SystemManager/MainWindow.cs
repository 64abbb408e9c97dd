/*
 * The main shell window swaps one of four pages into Context when a navigation button is clicked.
 * Each button's Tag holds the page number. The pages are built once in the constructor and reused,
 * so their state survives switching. Closing only hides the window, which keeps it and its pages
 * alive.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using I4Framework;

namespace APPManager.SystemManager
{
	/// <summary>
	/// MainWindow.xaml 的互動邏輯
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Points to the most recently constructed MainWindow.
		/// </summary>
		public static MainWindow	self;
		
		TradeAccount page1;
        QuoteAccount page2;
        Setting page3;
        Help page4;
        
		public MainWindow()
		{
			InitializeComponent();
			
			self = this;
		    
			this.btn1.Click += new RoutedEventHandler(btn_Click);
			this.btn2.Click += new RoutedEventHandler(btn_Click);
			this.btn3.Click += new RoutedEventHandler(btn_Click);
            this.btn4.Click += new RoutedEventHandler(btn_Click);

			
			// Created once here and reused by ShowPage, never rebuilt.
			this.page1 = new TradeAccount();
			this.page2 = new QuoteAccount();
			this.page3 = new Setting();
            this.page4 = new Help();
    
			
			this.border.MouseLeftButtonDown += new MouseButtonEventHandler(border_MouseLeftButtonDown);
			this.btn_min.Click              += new RoutedEventHandler(btn_min_Click);
			this.btn_close.Click            += new RoutedEventHandler(btn_close_Click);

			Context.Content = page1;
		}
        
		void btn_close_Click(object sender, RoutedEventArgs e)
		{
			// Hide rather than Close, so the window can be shown again with its pages intact.
			this.Hide();    
		}  

		void btn_min_Click(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Minimized;    
		}

		void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();    
		}
        
		void btn_Click(object sender, RoutedEventArgs e)
		{
			Button btn = sender as Button;   
			// Tag must be the string form of an integer; a null or non-numeric Tag throws here.
			this.ShowPage(int.Parse(btn.Tag.ToString()));
		}
  
		public void ShowPage(int page)
		{
			// Any number outside 1 to 4 leaves the current page shown.
			switch(page)
			{
				case 1:               
					this.Context.Content = this.page1;
					break;
				case 2:
					this.Context.Content = this.page2;
					break;         
				case 3:  
					this.Context.Content = this.page3; 
					break;  
                case 4:
                    this.Context.Content = this.page4; 
                    break; 
			}	
		}
	}

}
