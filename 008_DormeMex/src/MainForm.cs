/*
 * Main window of the portfolio backtester: an MDI container whose dock panel hosts four tool
 * windows (strategy tree, symbol grid, data range, portfolio settings) for one workspace at a
 * time. The Shown handler posts FinalConstruct to the message queue, and it builds a new workspace
 * or loads the one named on the command line. CreateWorkspaceImpl builds everything in a fixed
 * order: environment, workspace, controller, windows, views, command bindings, change
 * subscriptions, then the saved or default dock layout. CloseWorkspace and ResetWorkspace undo
 * this by saving the layout, unsubscribing, and disposing the parts in reverse dependency order.
 * Closing the form first offers to save, and a cancelled prompt keeps the form open.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;
using DormeMex.Persist;
using DormeMex.controllers;
using DormeMex.Common;
using DormeMex.views;
using DormeMex.menus;
using DormeMex.commands;
using DormeMex.windows;
using PMAdapterInterface.environment;
using PortfolioCommon;

namespace DormeMex {
	public partial class MainForm : System.Windows.Forms.Form, IUIEnvironment, IWorkspaceManager, IVerificator {
		/// <summary>
		/// Callback that DockPanel.LoadFromXml uses to turn each persisted content string back into
		/// one of the live window instances; it is created anew for every workspace.
		/// </summary>
		DeserializeDockContent	  m_deserializeDockContent;
		/// <summary>
		/// Active dock document recorded by LoadLayout, so MainForm_Shown can activate it again.
		/// </summary>
		IDockContent              activeContent;
		
		GridView                  gridView;
		DormeMex.views.TreeView   treeView;

        private readonly PortfolioManagerAdapter.PortfolioManagerSite portfolio_site = new PortfolioManagerAdapter.PortfolioManagerSite();
		
		PortfolioCommon.Environment	environment;
		MainController            mainController;
		Workspace				  wsp;
		
		TreeWindow				  treeWindow;
		GridWindow				  gridWindow;
		DataRangeWindow			  dataRangeWindow;
        PortfolioSettingsWindow   portfolioSettingsWindow;
		
		/// <summary>
		/// Guards the recovery path in CreateWorkspaceImpl: the first failure retries once with a
		/// new workspace, and a failure during that retry is rethrown instead of recursing again.
		/// </summary>
		bool					  isRestoring = false;
 
 		private ToolStripMenuItem testMenuItem;
		private ToolStripMenuItem testMenuItemSub;

		/// <summary>
		/// Each MenuUpdatable ties menu items to command IDs; all four are disposed and set to null
		/// by UnbindCommandsToMenus whenever the workspace is reset.
		/// </summary>
		MenuUpdatable             fileMenu;
		MenuUpdatable             viewMenu;
		MenuUpdatable             portfolioMenu;
		MenuUpdatable             helpMenu;
		DormeMex.menus.ToolBarUpdatable toolbar;
		
		/// <summary>
		/// Holds the persisted GUI layout as a Base64 string; SaveLayout writes it and LoadLayout
		/// reads it back.
		/// </summary>
		private readonly PortfolioGUISettings portfolioGUISettings = new PortfolioGUISettings();

		#region Constructuion/Dispose
		public MainForm() {
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture;
			InitializeComponent();
		}
		
		/// <summary>
		/// GetCommandLineArgs puts the executable path at index 0. A length of 1 therefore means no
		/// arguments and a new workspace, and a length of 2 means one workspace path to load. With
		/// more arguments no workspace is created here.
		/// </summary>
		void FinalConstruct() {
            string[] args = System.Environment.GetCommandLineArgs();
			if( args.Length == 1 ) {
				CreateWorkspaceImpl( WspCreateType.New, null );
			} else if( args.Length == 2 ) {
				CreateWorkspaceImpl( WspCreateType.Load, args[1] );
			}
			
			if( gridWindow != null ) {
				gridWindow.Focus();
			}
		}
		
		public void DefaultSymbolInfoChangeHandler( object data ) {
			UpdateStatusLine();
		}
		
		public void WorkspaceNameChangeHandler( object data ) {
			this.Text = ProductPathInfo.ProductName + " Portfolio Backtester - " + Wsp.Name;
		}
		
		/// <summary>
		/// Needs a workspace: the text is the resource prefix followed by the data feed of the
		/// portfolio manager's default symbol info.
		/// </summary>
		void UpdateStatusLine() {
			toolStripStatusLabel1.Text = Properties.Resources.activeDataSource+this.Wsp.PortfolioManager.DefaultSymbolInfo.Defaults.DataFeed_;
		}
		
		/// <summary>
		/// Decodes the stored settings, rebuilds the dock layout through the deserialize callback,
		/// then restores size, location and window state; a saved Minimized state is replaced by
		/// Normal. Any exception during this, including a layout that names unknown content, falls
		/// back to LoadDefaultLayout, and so does a missing settings string.
		/// </summary>
		void LoadLayout() {
			string layoutSettings = portfolioGUISettings.GUISettings;
			if( layoutSettings != null ) {
				try {
                    PortfolioGUISettingsData guiSettings = (PortfolioGUISettingsData)PortfolioGUISettings.FromBase64String( portfolioGUISettings.GUISettings );
					
					MemoryStream stream = new MemoryStream( guiSettings.dockLayout );
					panel1.LoadFromXml( stream, this.m_deserializeDockContent );
					activeContent = panel1.ActiveDocument;

					this.Size = guiSettings.mainFormRect.Size;
					this.DesktopLocation = guiSettings.mainFormRect.Location;
					
					this.WindowState = guiSettings.windowState;
					if( this.WindowState == FormWindowState.Minimized ) {
						this.WindowState = FormWindowState.Normal;
					}
					SetGridWidth( guiSettings.gridControlWidth );
				} catch ( Exception ) {
					LoadDefaultLayout();
				}
			} else {
				LoadDefaultLayout();
			}
		}
		
		/// <summary>
		/// Docks the tree on the left and puts data range and portfolio settings as documents in
		/// one pane, then splits the grid below it. topPortion reserves enough of the pane for the
		/// settings window's panel2 plus the pane's own overhead (pane height minus window height).
		/// Example: pane 600, window 560, panel2 bottom 200 gives (200 + 40) / 600 = 0.4, so the
		/// grid gets 0.6.
		/// </summary>
		void LoadDefaultLayout() {
			CenterToScreen();
			treeWindow.Show( this.panel1, DockState.DockLeft );
			dataRangeWindow.Show( this.panel1, DockState.Document );
			portfolioSettingsWindow.Show( this.panel1, DockState.Document );
			dataRangeWindow.Activate();
			int topPaneSize = portfolioSettingsWindow.Pane.Height;
			
			Rectangle rect = portfolioSettingsWindow.Controls["panel2"].Bounds;
			double topPortion = 1.0 - ( (double)rect.Bottom + ( portfolioSettingsWindow.Pane.Height - portfolioSettingsWindow.Height ) ) / (double)topPaneSize;
			gridWindow.Show(dataRangeWindow.Pane, DockAlignment.Bottom, topPortion );
			
			SetGridWidth( gridWindow.Grid.DisplayRectangle.Width );
		}
		
		/// <summary>
		/// Splits the width evenly with integer division and gives the remainder to the last
		/// column. Example: 500 over 3 columns gives 166, 166 and 500 - 2 * 166 = 168. The grid
		/// must have at least one column.
		/// </summary>
		void SetGridWidth( int overallWidth ) {
			int defaultColumnWidth = overallWidth / gridWindow.Grid.Columns.Count;
			for( int i = 0; i < gridWindow.Grid.Columns.Count - 1; i++ ) {
				SourceGrid.ColumnInfo item = gridWindow.Grid.Columns[i];
				item.Width = overallWidth / gridWindow.Grid.Columns.Count;
			}
			
			int lastItemIndex =  gridWindow.Grid.Columns.Count-1;
			SourceGrid.ColumnInfo colInfo = gridWindow.Grid.Columns[lastItemIndex];
			colInfo.Width = overallWidth - lastItemIndex * defaultColumnWidth;
		}
		
		/// <summary>
		/// Sum of all column widths; SaveLayout stores it, and SetGridWidth later spreads the same
		/// total evenly again, so the individual column widths are not kept.
		/// </summary>
		int GetGridWidth() {
			int width = 0;
			foreach( SourceGrid.ColumnInfo col in gridWindow.Grid.Columns ) {
				width += col.Width;
			}
			return width;
		}
		
		/// <summary>
		/// When the form is maximized or minimized, RestoreBounds supplies the normal-state
		/// rectangle, so a later restore to Normal gets sensible bounds. The dock layout is written
		/// as Unicode XML into memory, wrapped with the window data, Base64-encoded and saved.
		/// </summary>
		void SaveLayout() {
			PortfolioGUISettingsData guiSettings = new PortfolioGUISettingsData();
			FormWindowState state = this.WindowState;
			guiSettings.windowState = state;
			if( state == FormWindowState.Normal ) {
				guiSettings.mainFormRect.Size = this.Size;
				guiSettings.mainFormRect.Location = this.Location;
			} else {
				guiSettings.mainFormRect.Size = this.RestoreBounds.Size;
				guiSettings.mainFormRect.Location = this.RestoreBounds.Location;
			}
			
			guiSettings.gridControlWidth = GetGridWidth();
			MemoryStream stream = new MemoryStream();
			panel1.SaveAsXml( stream, Encoding.Unicode );
			guiSettings.dockLayout = stream.GetBuffer();
			portfolioGUISettings.GUISettings = PortfolioGUISettings.ToBase64String( guiSettings );
			
			portfolioGUISettings.Save();
		}
		
		/// <summary>
		/// A false result from SaveOnClose (Cancel, or a failed save) cancels the close. Otherwise
		/// the form is hidden, and then the workspace, which saves the layout, and the portfolio
		/// site are disposed.
		/// </summary>
		void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
			if( !SaveOnClose() ) {
				e.Cancel = true;
				return;
			}
			Hide();
			CloseWorkspace();
			portfolio_site.Dispose();
		}
		
		#endregion
		
		#region Public properties
		public PMAdapterInterface.environment.IEnvironment Environment {
			get { return environment; }
		}
		
		public MainController MainController {
			get { return mainController; }
		}
		
		public PMAdapterInterface.portfolio.IPortfolioManager PortfolioManager {
			get { return Wsp.PortfolioManager; }
		}

		public PortfolioManagerAdapter.PortfolioManagerSite PortfolioManagerSite {
            get { return portfolio_site; }
		}

		#endregion
		
		#region WorkspaceManagement
		/// <summary>
		/// Matches the full type name written by the dock panel and returns the current instance,
		/// so the windows must exist before LoadFromXml runs; an unrecognised string yields null.
		/// </summary>
		IDockContent GetContentFromPersistString(string persistString) {
			if ( persistString == typeof( DataRangeWindow ).ToString() ) {
				return dataRangeWindow;
			} else if ( persistString == typeof( TreeWindow ).ToString() ) {
				return treeWindow;
			} else if ( persistString == typeof( GridWindow ).ToString() ) {
				return gridWindow;
			} else if ( persistString == typeof( PortfolioSettingsWindow ).ToString() ) {
				return portfolioSettingsWindow;
			}
			return null;
		}
		
		/// <summary>
		/// A NotImplementedException closes the form. Any other exception disposes whatever was
		/// built, then retries once with a new workspace; isRestoring stops a second failure from
		/// looping.
		/// </summary>
		public void CreateWorkspaceImpl( WspCreateType _createType, string path ) {
			try {
				m_deserializeDockContent = new DeserializeDockContent(GetContentFromPersistString);
				environment = new DormeMex.Environment( this );
				wsp= ( _createType == WspCreateType.New ) ? new Workspace( environment, this ) : new Workspace( environment , this, path );
				this.WorkspaceNameChangeHandler( null );
				// The environment gets the portfolio manager only now, because the workspace that
				// owns it is built from that environment.
				environment.PortfolioManager = this.Wsp.PortfolioManager;
				
				mainController = new MainController( this );
				
				dataRangeWindow = new DataRangeWindow( this );
				gridWindow = new GridWindow( this );
				treeWindow = new TreeWindow( this );
				portfolioSettingsWindow = new PortfolioSettingsWindow( this );
				
				// The views attach to the grid and tree controls owned by the windows, so the
				// windows must be created first.
				gridView = new GridView( this, Wsp.PortfolioManager, gridWindow.Grid );
				treeView = new DormeMex.views.TreeView( this, Wsp.PortfolioManager, treeWindow.Tree );
				
				// Binding needs mainController.Commands, which is why the controller is
				// constructed before this point.
				BindCommandsToMenus();
				BindCommandsToToolbar();
				
				environment.ChangesNotifier.Subscribe( ChangesCategory.DefaultSymbolInfoChange, DefaultSymbolInfoChangeHandler );
				environment.ChangesNotifier.Subscribe( ChangesCategory.WorkspaceNameChange, WorkspaceNameChangeHandler );
				
				// The layout is loaded last because the deserialize callback hands back the
				// windows created above.
				LoadLayout();
				UpdateStatusLine();
				this.PortfolioManagerSite.Serialize(Wsp.PortfolioManager);
			} catch( NotImplementedException ) {
				Close();
			} catch ( Exception ) {
				ResetWorkspace();
				if( isRestoring == false ) {
					isRestoring = true;
					ProductPathInfo.MessageBox( "Some errors occurred. I will try to load default program state now..." );
					CreateWorkspaceImpl( WspCreateType.New, null );
					isRestoring = false;
				} else {
					throw;
				}
			}
		}
		
		/// <summary>
		/// An enabled SavePortfolio command is taken as unsaved work. The prompt offers only
		/// Yes/No, so the caller goes on whatever is chosen.
		/// </summary>
		void SaveOnCreate( ) {
			if( mainController.Commands.GetCommand( UICommandID.SavePortfolio ).Enabled
			   && DialogResult.Yes == ProductPathInfo.MessageBox( Properties.Resources.saveRequest, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation ) ) {
				mainController.Commands.GetCommand( UICommandID.SavePortfolio ).Do();
			}
		}
		
		/// <summary>
		/// Returns true when closing may proceed: no controller, nothing to save, the user answered
		/// No, or the save succeeded.
		/// </summary>
		bool SaveOnClose( ) {
			if( mainController != null
					&& mainController.Commands.GetCommand( UICommandID.SavePortfolio ).Enabled ) {
				DialogResult toSaveAnswer = ProductPathInfo.MessageBox( Properties.Resources.saveRequest, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation );
				if( DialogResult.Yes == toSaveAnswer ) {
					if( Wsp.Save() == false ){
						return false;
					}
				} else if ( DialogResult.Cancel == toSaveAnswer ){
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// The save prompt comes before the file dialog, so cancelling the dialog still leaves the
		/// current workspace open and untouched.
		/// </summary>
		public void CreateWorkspace( WspCreateType _createType ) {
			SaveOnCreate();

			if( _createType == WspCreateType.New ) {
				CloseWorkspace();
				CreateWorkspaceImpl( WspCreateType.New, null );
				return;
			}

			OpenFileDialog openDialog = new OpenFileDialog();
			openDialog.Filter = "Portfolio Workspace (*.pws) |*.pws| All files (*.*)|*.*";
			
			if( openDialog.ShowDialog() == DialogResult.OK ) {
				CloseWorkspace();
				CreateWorkspaceImpl( WspCreateType.Load, openDialog.FileName );
			}
		}
		
		/// <summary>
		/// Unbinds commands first, then disposes views, windows, workspace and environment last,
		/// each field ending up null. mainController is not reset here and is replaced by the next
		/// CreateWorkspaceImpl.
		/// </summary>
		void ResetWorkspace() {
			UnbindCommandsToToolbar();
			UnbindCommandsToMenus();
			
			ResetObject<GridView>( ref gridView );
            ResetObject<DormeMex.views.TreeView>(ref treeView);
			
			ResetObject<DataRangeWindow>( ref dataRangeWindow );
			ResetObject<GridWindow>( ref gridWindow );
			ResetObject<TreeWindow>( ref treeWindow );
			ResetObject<PortfolioSettingsWindow>( ref portfolioSettingsWindow );
			
			ResetObject<Workspace>( ref wsp );
			ResetObject<PortfolioCommon.Environment>( ref environment );
		}
		
		/// <summary>
		/// The layout is saved and the handlers unsubscribed only while a workspace exists; the
		/// reset runs in every case.
		/// </summary>
		public void CloseWorkspace() {
			if( wsp != null  ) {
				SaveLayout();

				environment.ChangesNotifier.UnSubscribe( ChangesCategory.WorkspaceNameChange, WorkspaceNameChangeHandler );
				environment.ChangesNotifier.UnSubscribe( ChangesCategory.DefaultSymbolInfoChange, DefaultSymbolInfoChangeHandler );
			}
			
			ResetWorkspace();
		}
		
		void CloseWindow<T>( ref T obj ) where T : System.Windows.Forms.Form {
			if( obj == null ) {
				return;
			}
			obj.Close();
			ResetObject<T>( ref obj );
		}
		
		/// <summary>
		/// Accepts a null reference and leaves it null, so the reset methods can run twice or after
		/// a partly failed construction.
		/// </summary>
		public static void ResetObject<T>( ref T obj ) where T : System.IDisposable {
			if( obj == null ) {
				return;
			}
			obj.Dispose();
			obj = default(T);
		}
		
		#endregion
		
		#region Commands

		public void ExitApp() {
			Close();
		}
		
		public bool SaveWorkspace() {
			return Wsp.Save();
		}
		
		public bool SaveWorkspaceAs() {
			return Wsp.SaveAs();
		}

		/// <summary>
		/// The deferred delegate runs from the message queue after this handler returns, so
		/// workspace creation starts once the form is already on screen.
		/// </summary>
		void MainForm_Shown(object sender, EventArgs e) {
			if( activeContent != null  ) {
				activeContent.DockHandler.Activate();
			}
			
			EventHandler CbDel = new EventHandler(
			    delegate( Object o, EventArgs a ) {
					// create main members delayed, after the form has been shown
					FinalConstruct();
				}
			);

			BeginInvoke(CbDel);
		}

        public event VerifyHandler Verifying;

		/// <summary>
		/// Raises Verifying so every subscriber performs its check.
		/// </summary>
		public void Verify( ) {
			this.Verifying();
		}

		#endregion
		
		#region Clipboard commands

		/// <summary>
		/// Acts only while the grid has keyboard focus; otherwise the click does nothing.
		/// </summary>
		void copyToolStripMenuItem_Click( object sender, EventArgs e ) {
			if( gridWindow.Grid.Focused == true ) {
				this.mainController.Commands.GetCommand( UICommandID.CopyGridSymbolsToClipboard ).Do();
            }
		}

		/// <summary>
		/// Like copy, the paste command runs only when the grid is focused.
		/// </summary>
		void pasteToolStripMenuItem_Click( object sender, EventArgs e ) {
			if( gridWindow.Grid.Focused == true ) {
				this.mainController.Commands.GetCommand( UICommandID.PasteGridSymbolsFromClipboard ).Do();
            }
		}
		
		#endregion
		
		#region Accessors

		public TreeWindow TreeWindow {
			get { return treeWindow; }
		}

		public GridWindow GridWindow {
			get { return gridWindow; }
		}

		public DataRangeWindow DataRangeWindow {
			get { return dataRangeWindow; }
		}

		public PortfolioSettingsWindow PortfolioSettingsWindow {
			get { return portfolioSettingsWindow; }
		}
		
		public IWorkspaceManager WorkspaceManager {
			get { return this; }
		}

		internal Workspace Wsp {
			get { return wsp; }
		}

		#endregion

        void aboutBraravexPortfolioBacktesterToolStripMenuItem_Click( object sender, EventArgs e ) {
			HelpForm helpForm = new HelpForm();
			helpForm.ShowDialog();
        }

		/// <summary>
		/// The serialized bytes come from the tree view alone.
		/// </summary>
		internal byte[] Serialize() {
			return treeView.Serialize();
		}
		
		/// <summary>
		/// Maps each menu item to a UICommandID so that the command decides its state and action.
		/// The report items and some portfolio items use the other registration methods shown, not
		/// plain RegisterItem.
		/// </summary>
		void BindCommandsToMenus() {
			fileMenu = new MenuUpdatable( this.Environment, this.mainController.Commands, this.menuStrip1 );
			fileMenu.RegisterItem( newToolStripMenuItem, UICommandID.NewPortfolio );
			fileMenu.RegisterItem( savePortfolioToolStripMenuItem, UICommandID.SavePortfolio );
			fileMenu.RegisterItem( savePortfolioAsToolStripMenuItem, UICommandID.SavePortfolioAs );
			fileMenu.RegisterItem( loadPorToolStripMenuItem, UICommandID.LoadPortfolio );
			fileMenu.RegisterItem( exitToolStripMenuItem, UICommandID.ExitApp );
			
			viewMenu = new MenuUpdatable( this.Environment, this.mainController.Commands, this.menuStrip1 );
			viewMenu.RegisterItem( dataRangeToolStripMenuItem, UICommandID.ViewDataRange );
			viewMenu.RegisterItem( strategyTreeToolStripMenuItem, UICommandID.ViewStrategyTree );
			viewMenu.RegisterItem( symbolListToolStripMenuItem, UICommandID.ViewSymbolList );
			viewMenu.RegisterItem( portfolioSettingsToolStripMenuItem, UICommandID.ViewPortfolioSettings );
			viewMenu.RegisterItemUpdateOnShow( viewPerformanceReportToolStripMenuItem1, UICommandID.ShowPerformanceReport );
			viewMenu.RegisterItemUpdateOnShow( viewOptimizationReportToolStripMenuItem1, UICommandID.ShowOptimizationReport );

			portfolioMenu = new MenuUpdatable( this.Environment, this.mainController.Commands, this.menuStrip1 );
			portfolioMenu.RegisterItem( addStrategyToolStripMenuItem1, UICommandID.AddStrategy );
			portfolioMenu.RegisterItem( runBackTestingToolStripMenuItem, UICommandID.BackTest );
			portfolioMenu.RegisterItem( runOptimizationToolStripMenuItem, UICommandID.Optimize );
			portfolioMenu.RegisterItem( copyToolStripMenuItem, UICommandID.CopyByHotkey );
			portfolioMenu.RegisterConditionalCommandItem( pasteToolStripMenuItem, UICommandID.PasteByHotkey );
			portfolioMenu.RegisterItem( removeSymbolToolStripMenuItem, UICommandID.DeleteByHotkey );
			portfolioMenu.RegisterConditionalCommandItem( selectAllStToolStripMenuItem, UICommandID.GridSelectAllStrategySymbols );
			portfolioMenu.RegisterConditionalCommandItem( goToFirstStrategyRowToolStripMenuItem, UICommandID.GoToFirstStrategyRow );
			portfolioMenu.RegisterConditionalCommandItem( goToLastStrategyRowToolStripMenuItem, UICommandID.GoToEndStrategyRow );

			helpMenu = new MenuUpdatable( this.Environment, this.mainController.Commands, this.menuStrip1 );
			helpMenu.RegisterItem( aboutBraravexPortfolioBacktesterToolStripMenuItem, UICommandID.HelpAbout );
		}
		
		void UnbindCommandsToMenus() {
			ResetObject<MenuUpdatable>( ref fileMenu );
			ResetObject<MenuUpdatable>( ref viewMenu );
			ResetObject<MenuUpdatable>( ref portfolioMenu );
			ResetObject<MenuUpdatable>( ref helpMenu );
		}
		
		/// <summary>
		/// The toolbar buttons reuse the command IDs of the matching menu items, so both act on the
		/// same command objects.
		/// </summary>
		void BindCommandsToToolbar() {
			toolbar = new DormeMex.menus.ToolBarUpdatable( this.Environment, mainController.Commands, this.menuStrip1 );
			toolbar.RegisterItem( toolStripNew, UICommandID.NewPortfolio );
			toolbar.RegisterItem( toolStripLoad, UICommandID.LoadPortfolio );
			toolbar.RegisterItem( toolStripSave, UICommandID.SavePortfolio );
			toolbar.RegisterItem( toolStripBackTest, UICommandID.BackTest );
			toolbar.RegisterItem( toolStripOptimize, UICommandID.Optimize );
			toolbar.RegisterItem( toolStripViewBackTest, UICommandID.ShowPerformanceReport );
			toolbar.RegisterItem( toolStripViewOptimize, UICommandID.ShowOptimizationReport );
		}
		
		/// <summary>
		/// Disposes the toolbar binding and sets it to null; ResetWorkspace calls it before
		/// unbinding the menus.
		/// </summary>
		void UnbindCommandsToToolbar() {
			ResetObject<DormeMex.menus.ToolBarUpdatable>( ref toolbar );
		}
	}
}
