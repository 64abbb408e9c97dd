/*
 * Hosts the portfolio grid in a dockable window and hooks six designer-made menu items into a
 * hotkeys menu, so that keyboard shortcuts reach the UI commands. The constructor sets the
 * thread's UI culture, builds the controls, then binds the items. Copy and delete are registered
 * as plain items, and the other four as conditional command items. Dispose drops those
 * registrations first, then releases the grid and finally the base window.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using DormeMex.controllers;
using DormeMex.commands;
using DormeMex.views;
using DormeMex.Common;
using DormeMex.windows;
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Selection;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Views;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using PMAdapterInterface.environment;
using BugSlayerClientNET;

namespace DormeMex
{
	public partial class GridWindow : DockContentSpec , IDisposable
	{
        public GridWindow(MainForm _mainForm)
		{

			// The culture is set before InitializeComponent because the ComponentResourceManager
			// there reads localized texts for the current UI culture.
			Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentUICulture;
			InitializeComponent();
			// Binding has to follow InitializeComponent, since the menu items it adds are created
			// there and are null before that.
			BindCommandsToMenus( _mainForm );
		}
		public DormeMex.Controls.GridPortfolio Grid
		{
			get
			{
				return grid;
			}
		}
		private void grid_SizeChanged(object sender, EventArgs e)
		{
		}

		private void BindCommandsToMenus(MainForm _mainForm)
		{
			hotkeysMenu.DropDownItems.AddRange( new ToolStripItem[]
			{
				deleteToolStripMenuItem,
				copyToolStripMenuItem,
				pasteToolStripMenuItem,
				selectAllStToolStripMenuItem,
				goToFirstStrategyRowToolStripMenuItem,
				goToLastStrategyRowToolStripMenuItem
			} );

			InitGlobalHotKeys( _mainForm );
			// Copy and delete are registered as plain items. Paste, select-all and the two go-to rows are
			// registered as conditional command items.
			hotkeysMenuUpdatable.RegisterItem( copyToolStripMenuItem, UICommandID.CopyByHotkey );
			hotkeysMenuUpdatable.RegisterConditionalCommandItem( pasteToolStripMenuItem, UICommandID.PasteByHotkey );
			hotkeysMenuUpdatable.RegisterItem( deleteToolStripMenuItem, UICommandID.DeleteByHotkey );
			hotkeysMenuUpdatable.RegisterConditionalCommandItem( selectAllStToolStripMenuItem, UICommandID.GridSelectAllStrategySymbols );
			hotkeysMenuUpdatable.RegisterConditionalCommandItem( goToFirstStrategyRowToolStripMenuItem, UICommandID.GoToFirstStrategyRow );
			hotkeysMenuUpdatable.RegisterConditionalCommandItem( goToLastStrategyRowToolStripMenuItem, UICommandID.GoToEndStrategyRow );
		}

		private void UnbindCommandsToMenus()
		{
			// The field is passed by ref so MainForm can reset the field itself, which removes the
			// registrations made in BindCommandsToMenus.
			MainForm.ResetObject( ref hotkeysMenuUpdatable );
		}
		public new void Dispose()
		{
			// Order matters here: the menu bindings are released first, then the grid, then the
			// base window.
			UnbindCommandsToMenus();
			grid.Dispose();
			
			base.Dispose();
		}
	}
}
