using System.Windows.Forms;
namespace DormeMex
{
	partial class GridWindow 
	
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( GridWindow ) );
			this.grid = new DormeMex.Controls.GridPortfolio();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectAllStToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.goToFirstStrategyRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.goToLastStrategyRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.Commands = null;
			resources.ApplyResources(this.grid, "grid");
			this.grid.Name = "grid";
			this.grid.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
			this.grid.SelectionMode = SourceGrid.GridSelectionMode.Row;
			this.grid.TabStop = true;
			this.grid.ToolTipText = "";
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
			// 
			// selectAllStToolStripMenuItem
			// 
			this.selectAllStToolStripMenuItem.Name = "selectAllStToolStripMenuItem";
			resources.ApplyResources(this.selectAllStToolStripMenuItem, "selectAllStToolStripMenuItem");
			// 
			// goToFirstStrategyRowToolStripMenuItem
			// 
			this.goToFirstStrategyRowToolStripMenuItem.Name = "goToFirstStrategyRowToolStripMenuItem";
			resources.ApplyResources(this.goToFirstStrategyRowToolStripMenuItem, "goToFirstStrategyRowToolStripMenuItem");
			// 
			// goToLastStrategyRowToolStripMenuItem
			// 
			this.goToLastStrategyRowToolStripMenuItem.Name = "goToLastStrategyRowToolStripMenuItem";
			resources.ApplyResources(this.goToLastStrategyRowToolStripMenuItem, "goToLastStrategyRowToolStripMenuItem");
			// 
			// GridWindow
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grid);
			this.Name = "GridWindow";
			this.Controls.SetChildIndex(this.grid, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private DormeMex.Controls.GridPortfolio grid;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private ToolStripMenuItem selectAllStToolStripMenuItem;
		private ToolStripMenuItem goToFirstStrategyRowToolStripMenuItem;
		private ToolStripMenuItem goToLastStrategyRowToolStripMenuItem;
	}
}
