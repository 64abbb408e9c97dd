using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;
using DormeMex.commands;
using DormeMex.Controls;
using DormeMex.views;
using PortfolioCommon;

namespace DormeMex {
	/// <summary>
	/// TreeWindow of AlviZo Application
	/// </summary>
	public class TreeWindow: windows.DockContentSpec, System.IDisposable {
		private System.ComponentModel.IContainer components = null;
		private TreeViewDragDrop treeView1;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private PortfolioNodeTextBox nodeTextBox1;
		private NodeIcon nodeIcon1;

		public TreeWindow(MainForm _mainForm){
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture;
			InitializeComponent();
			BindCommandsToMenus(_mainForm);
		}

		public TreeViewDragDrop Tree{
			get { return treeView1; }
		}

		public PortfolioNodeTextBox NodeTextBox {
			get { return nodeTextBox1; }
		}

		private void BindCommandsToMenus(MainForm _mainForm){
			hotkeysMenu.DropDownItems.AddRange(new ToolStripItem[] {copyToolStripMenuItem, pasteToolStripMenuItem});
			InitGlobalHotKeys(_mainForm);
			hotkeysMenuUpdatable.RegisterItem(copyToolStripMenuItem, UICommandID.CopyByHotkey);
			hotkeysMenuUpdatable.RegisterConditionalCommandItem(pasteToolStripMenuItem, UICommandID.PasteByHotkey);
		}

		private void UnbindCommandsToMenus() {
			MainForm.ResetObject(ref hotkeysMenuUpdatable);
		}

		public void Dispose() {
			UnbindCommandsToMenus();
			treeView1.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if( disposing && components != null ){
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent(){
		  System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeWindow));
		  this.treeView1 = new DormeMex.Controls.TreeViewDragDrop();
		  this.nodeTextBox1 = new DormeMex.Controls.PortfolioNodeTextBox(this.treeView1);
		  this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
		  this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
		  this.nodeIcon1 = new Aga.Controls.Tree.NodeControls.NodeIcon();
		  this.SuspendLayout();
		  // 
		  // treeView1
		  // 
		  this.treeView1.AllowDrop = true;
		  this.treeView1.BackColor = System.Drawing.SystemColors.Window;
		  this.treeView1.DefaultToolTipProvider = null;
		  resources.ApplyResources(this.treeView1, "treeView1");
		  this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
		  this.treeView1.DragDropMarkColor = System.Drawing.Color.Black;
		  this.treeView1.LineColor = System.Drawing.SystemColors.ControlDark;
		  this.treeView1.Model = null;
		  this.treeView1.Name = "treeView1";
		  this.treeView1.NodeControls.Add(this.nodeIcon1);
		  this.treeView1.NodeControls.Add(this.nodeTextBox1);
		  this.treeView1.SelectedNode = null;
		  this.treeView1.SelectionMode = Aga.Controls.Tree.TreeSelectionMode.Multi;
		  // 
		  // nodeIcon1
		  // 
		  this.nodeIcon1.DataPropertyName = "Icon";
		  this.nodeIcon1.LeftMargin = 1;
		  this.nodeIcon1.ParentColumn = null;
		  // 
		  // nodeTextBox1
		  // 
		  this.nodeTextBox1.DataPropertyName = "Text";
		  this.nodeTextBox1.IncrementalSearchEnabled = true;
		  this.nodeTextBox1.LeftMargin = 3;
		  this.nodeTextBox1.ParentColumn = null;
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
		  // TreeWindow
		  // 
		  resources.ApplyResources(this, "$this");
		  this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		  this.Controls.Add(this.treeView1);
		  this.Name = "TreeWindow";
		  this.Controls.SetChildIndex(this.treeView1, 0);
		  this.ResumeLayout(false);
		  this.PerformLayout();
		}
		#endregion
	}
}
