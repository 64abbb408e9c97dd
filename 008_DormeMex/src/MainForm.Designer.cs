namespace DormeMex {
	partial class MainForm {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing ) {
			if( disposing && ( components != null ) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Forms Designer generated code

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MainForm ) );
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.loadPorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePortfolioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePortfolioAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dataRangeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.strategyTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.symbolListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.portfolioSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.viewPerformanceReportToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.viewOptimizationReportToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.portfolioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addStrategyToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.runBackTestingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.runOptimizationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeSymbolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectAllStToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.goToFirstStrategyRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.goToLastStrategyRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutBraravexPortfolioBacktesterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panel1 = new WeifenLuo.WinFormsUI.Docking.DockPanel();
			this.toolBar = new System.Windows.Forms.ToolStrip();
			this.toolStripNew = new System.Windows.Forms.ToolStripButton();
			this.toolStripLoad = new System.Windows.Forms.ToolStripButton();
			this.toolStripSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripBackTest = new System.Windows.Forms.ToolStripButton();
			this.toolStripOptimize = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripViewBackTest = new System.Windows.Forms.ToolStripButton();
			this.toolStripViewOptimize = new System.Windows.Forms.ToolStripButton();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.menuStrip1.SuspendLayout();
			this.toolBar.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.fileToolStripMenuItem,
				this.viewToolStripMenuItem,
				this.portfolioToolStripMenuItem,
				this.helpToolStripMenuItem} );
			resources.ApplyResources( this.menuStrip1, "menuStrip1" );
			this.menuStrip1.Name = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.newToolStripMenuItem,
				this.loadPorToolStripMenuItem,
				this.savePortfolioToolStripMenuItem,
				this.savePortfolioAsToolStripMenuItem,
				this.toolStripMenuItem1,
				this.exitToolStripMenuItem} );
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			resources.ApplyResources( this.fileToolStripMenuItem, "fileToolStripMenuItem" );
			// 
			// newToolStripMenuItem
			// 
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			resources.ApplyResources( this.newToolStripMenuItem, "newToolStripMenuItem" );
			// 
			// loadPorToolStripMenuItem
			// 
			this.loadPorToolStripMenuItem.Name = "loadPorToolStripMenuItem";
			resources.ApplyResources( this.loadPorToolStripMenuItem, "loadPorToolStripMenuItem" );
			// 
			// savePortfolioToolStripMenuItem
			// 
			this.savePortfolioToolStripMenuItem.Name = "savePortfolioToolStripMenuItem";
			resources.ApplyResources( this.savePortfolioToolStripMenuItem, "savePortfolioToolStripMenuItem" );
			// 
			// savePortfolioAsToolStripMenuItem
			// 
			this.savePortfolioAsToolStripMenuItem.Name = "savePortfolioAsToolStripMenuItem";
			resources.ApplyResources( this.savePortfolioAsToolStripMenuItem, "savePortfolioAsToolStripMenuItem" );
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources( this.toolStripMenuItem1, "toolStripMenuItem1" );
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			resources.ApplyResources( this.exitToolStripMenuItem, "exitToolStripMenuItem" );
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.dataRangeToolStripMenuItem,
				this.strategyTreeToolStripMenuItem,
				this.symbolListToolStripMenuItem,
				this.portfolioSettingsToolStripMenuItem,
				this.toolStripMenuItem4,
				this.viewPerformanceReportToolStripMenuItem1,
				this.viewOptimizationReportToolStripMenuItem1} );
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			resources.ApplyResources( this.viewToolStripMenuItem, "viewToolStripMenuItem" );
			// 
			// dataRangeToolStripMenuItem
			// 
			this.dataRangeToolStripMenuItem.Name = "dataRangeToolStripMenuItem";
			resources.ApplyResources( this.dataRangeToolStripMenuItem, "dataRangeToolStripMenuItem" );
			// 
			// strategyTreeToolStripMenuItem
			// 
			this.strategyTreeToolStripMenuItem.Name = "strategyTreeToolStripMenuItem";
			resources.ApplyResources( this.strategyTreeToolStripMenuItem, "strategyTreeToolStripMenuItem" );
			// 
			// symbolListToolStripMenuItem
			// 
			this.symbolListToolStripMenuItem.Name = "symbolListToolStripMenuItem";
			resources.ApplyResources( this.symbolListToolStripMenuItem, "symbolListToolStripMenuItem" );
			// 
			// portfolioSettingsToolStripMenuItem
			// 
			this.portfolioSettingsToolStripMenuItem.Name = "portfolioSettingsToolStripMenuItem";
			resources.ApplyResources( this.portfolioSettingsToolStripMenuItem, "portfolioSettingsToolStripMenuItem" );
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			resources.ApplyResources( this.toolStripMenuItem4, "toolStripMenuItem4" );
			// 
			// viewPerformanceReportToolStripMenuItem1
			// 
			this.viewPerformanceReportToolStripMenuItem1.Name = "viewPerformanceReportToolStripMenuItem1";
			resources.ApplyResources( this.viewPerformanceReportToolStripMenuItem1, "viewPerformanceReportToolStripMenuItem1" );
			// 
			// viewOptimizationReportToolStripMenuItem1
			// 
			this.viewOptimizationReportToolStripMenuItem1.Name = "viewOptimizationReportToolStripMenuItem1";
			resources.ApplyResources( this.viewOptimizationReportToolStripMenuItem1, "viewOptimizationReportToolStripMenuItem1" );
			// 
			// portfolioToolStripMenuItem
			// 
			this.portfolioToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.addStrategyToolStripMenuItem1,
				this.runBackTestingToolStripMenuItem,
				this.runOptimizationToolStripMenuItem,
				this.copyToolStripMenuItem,
				this.pasteToolStripMenuItem,
				this.removeSymbolToolStripMenuItem,
				this.selectAllStToolStripMenuItem,
				this.goToFirstStrategyRowToolStripMenuItem,
				this.goToLastStrategyRowToolStripMenuItem} );
			this.portfolioToolStripMenuItem.Name = "portfolioToolStripMenuItem";
			resources.ApplyResources( this.portfolioToolStripMenuItem, "portfolioToolStripMenuItem" );
			// 
			// addStrategyToolStripMenuItem1
			// 
			this.addStrategyToolStripMenuItem1.Name = "addStrategyToolStripMenuItem1";
			resources.ApplyResources( this.addStrategyToolStripMenuItem1, "addStrategyToolStripMenuItem1" );
			// 
			// runBackTestingToolStripMenuItem
			// 
			this.runBackTestingToolStripMenuItem.Name = "runBackTestingToolStripMenuItem";
			resources.ApplyResources( this.runBackTestingToolStripMenuItem, "runBackTestingToolStripMenuItem" );
			// 
			// runOptimizationToolStripMenuItem
			// 
			this.runOptimizationToolStripMenuItem.Name = "runOptimizationToolStripMenuItem";
			resources.ApplyResources( this.runOptimizationToolStripMenuItem, "runOptimizationToolStripMenuItem" );
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources( this.copyToolStripMenuItem, "copyToolStripMenuItem" );
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			resources.ApplyResources( this.pasteToolStripMenuItem, "pasteToolStripMenuItem" );
			// 
			// removeSymbolToolStripMenuItem
			// 
			this.removeSymbolToolStripMenuItem.Name = "removeSymbolToolStripMenuItem";
			resources.ApplyResources( this.removeSymbolToolStripMenuItem, "removeSymbolToolStripMenuItem" );
			// 
			// selectAllStToolStripMenuItem
			// 
			this.selectAllStToolStripMenuItem.Name = "selectAllStToolStripMenuItem";
			resources.ApplyResources( this.selectAllStToolStripMenuItem, "selectAllStToolStripMenuItem" );
			// 
			// goToFirstStrategyRowToolStripMenuItem
			// 
			this.goToFirstStrategyRowToolStripMenuItem.Name = "goToFirstStrategyRowToolStripMenuItem";
			resources.ApplyResources( this.goToFirstStrategyRowToolStripMenuItem, "goToFirstStrategyRowToolStripMenuItem" );
			// 
			// goToLastStrategyRowToolStripMenuItem
			// 
			this.goToLastStrategyRowToolStripMenuItem.Name = "goToLastStrategyRowToolStripMenuItem";
			resources.ApplyResources( this.goToLastStrategyRowToolStripMenuItem, "goToLastStrategyRowToolStripMenuItem" );
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.aboutBraravexPortfolioBacktesterToolStripMenuItem} );
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			resources.ApplyResources( this.helpToolStripMenuItem, "helpToolStripMenuItem" );
			// 
			// aboutBraravexPortfolioBacktesterToolStripMenuItem
			// 
			this.aboutBraravexPortfolioBacktesterToolStripMenuItem.Name = "aboutBraravexPortfolioBacktesterToolStripMenuItem";
			resources.ApplyResources( this.aboutBraravexPortfolioBacktesterToolStripMenuItem, "aboutBraravexPortfolioBacktesterToolStripMenuItem" );
			this.aboutBraravexPortfolioBacktesterToolStripMenuItem.Click += new System.EventHandler( this.aboutBraravexPortfolioBacktesterToolStripMenuItem_Click );
			// 
			// panel1
			// 
			this.panel1.ActiveAutoHideContent = null;
			this.panel1.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources( this.panel1, "panel1" );
			this.panel1.DockRightPortion = 0.75;
			this.panel1.DockTopPortion = 0.15;
			this.panel1.Name = "panel1";
			// 
			// toolBar
			// 
			this.toolBar.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.toolStripNew,
				this.toolStripLoad,
				this.toolStripSave,
				this.toolStripSeparator1,
				this.toolStripBackTest,
				this.toolStripOptimize,
				this.toolStripSeparator2,
				this.toolStripViewBackTest,
				this.toolStripViewOptimize} );
			resources.ApplyResources( this.toolBar, "toolBar" );
			this.toolBar.Name = "toolBar";
			// 
			// toolStripNew
			// 
			this.toolStripNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripNew.Image = global::DormeMex.Properties.Resources.New;
			resources.ApplyResources( this.toolStripNew, "toolStripNew" );
			this.toolStripNew.Name = "toolStripNew";
			// 
			// toolStripLoad
			// 
			this.toolStripLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripLoad.Image = global::DormeMex.Properties.Resources.Load;
			resources.ApplyResources( this.toolStripLoad, "toolStripLoad" );
			this.toolStripLoad.Name = "toolStripLoad";
			// 
			// toolStripSave
			// 
			this.toolStripSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripSave.Image = global::DormeMex.Properties.Resources.Save;
			resources.ApplyResources( this.toolStripSave, "toolStripSave" );
			this.toolStripSave.Name = "toolStripSave";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources( this.toolStripSeparator1, "toolStripSeparator1" );
			// 
			// toolStripBackTest
			// 
			this.toolStripBackTest.Image = global::DormeMex.Properties.Resources.BackTest;
			resources.ApplyResources( this.toolStripBackTest, "toolStripBackTest" );
			this.toolStripBackTest.Name = "toolStripBackTest";
			// 
			// toolStripOptimize
			// 
			this.toolStripOptimize.Image = global::DormeMex.Properties.Resources.Optimize;
			resources.ApplyResources( this.toolStripOptimize, "toolStripOptimize" );
			this.toolStripOptimize.Name = "toolStripOptimize";
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources( this.toolStripSeparator2, "toolStripSeparator2" );
			// 
			// toolStripViewBackTest
			// 
			this.toolStripViewBackTest.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripViewBackTest.Image = global::DormeMex.Properties.Resources.ViewBackTest;
			resources.ApplyResources( this.toolStripViewBackTest, "toolStripViewBackTest" );
			this.toolStripViewBackTest.Name = "toolStripViewBackTest";
			// 
			// toolStripViewOptimize
			// 
			this.toolStripViewOptimize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripViewOptimize.Image = global::DormeMex.Properties.Resources.ViewOptimize;
			resources.ApplyResources( this.toolStripViewOptimize, "toolStripViewOptimize" );
			this.toolStripViewOptimize.Name = "toolStripViewOptimize";
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
				this.toolStripStatusLabel1} );
			resources.ApplyResources( this.statusStrip1, "statusStrip1" );
			this.statusStrip1.Name = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			resources.ApplyResources( this.toolStripStatusLabel1, "toolStripStatusLabel1" );
			this.toolStripStatusLabel1.Spring = true;
			// 
			// MainForm
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.panel1 );
			this.Controls.Add( this.toolBar );
			this.Controls.Add( this.menuStrip1 );
			this.Controls.Add( this.statusStrip1 );
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.IsMdiContainer = true;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.Shown += new System.EventHandler( this.MainForm_Shown );
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.MainForm_FormClosing );
			this.menuStrip1.ResumeLayout( false );
			this.menuStrip1.PerformLayout();
			this.toolBar.ResumeLayout( false );
			this.toolBar.PerformLayout();
			this.statusStrip1.ResumeLayout( false );
			this.statusStrip1.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem portfolioToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loadPorToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePortfolioToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem savePortfolioAsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem runBackTestingToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem runOptimizationToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutBraravexPortfolioBacktesterToolStripMenuItem;
		private WeifenLuo.WinFormsUI.Docking.DockPanel panel1;
		private System.Windows.Forms.ToolStripMenuItem addStrategyToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem dataRangeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem strategyTreeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem symbolListToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem portfolioSettingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem viewPerformanceReportToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem viewOptimizationReportToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStrip toolBar;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.ToolStripButton toolStripNew;
		private System.Windows.Forms.ToolStripButton toolStripLoad;
		private System.Windows.Forms.ToolStripButton toolStripSave;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton toolStripBackTest;
		private System.Windows.Forms.ToolStripButton toolStripOptimize;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton toolStripViewBackTest;
		private System.Windows.Forms.ToolStripButton toolStripViewOptimize;
		private System.Windows.Forms.ToolStripMenuItem removeSymbolToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selectAllStToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem goToFirstStrategyRowToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem goToLastStrategyRowToolStripMenuItem;
	}
}
