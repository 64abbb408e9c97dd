/*
 * Grid cell controller that opens context menus on a right click and tracks whether a cell is
 * being edited. A right mouse-down on a cell outside the current selection first makes that cell
 * the only selection, so the mouse-up that follows picks a menu for what is now selected. Both
 * handlers act only where gridView.SymbolCellType returns null for the clicked position. The
 * isEditingNow flag is true between OnEditStarted and OnEditEnded and is passed into
 * gridView.OnValueChanging.
 */
using System.Windows.Forms;
using DevAge.ComponentModel;
using DormeMex.commands;
using DormeMex.menus;
using PMAdapterInterface.environment;
using SourceGrid.Cells.Controllers;

namespace DormeMex.views {
	class CellsController: ControllerBase {
		private readonly IEnvironment environment;
		private readonly GridTrSymbolPopupMenu trSymbolMenu;
		private readonly GridInfSymbolPopupMenu infSymbolMenu;
		private readonly GridSymbolMultiSelectPopupMenu multiSelectPopupMenu;
		private readonly GridView gridView;

		private bool isEditingNow;

		public CellsController(IEnvironment _environment, ICommandsCollection _commands, GridView _gridView) {
			environment = _environment;
			trSymbolMenu = new GridTrSymbolPopupMenu(environment, _commands);
			infSymbolMenu = new GridInfSymbolPopupMenu(environment, _commands);
			multiSelectPopupMenu = new GridSymbolMultiSelectPopupMenu(environment, _commands);
			this.gridView = _gridView;
		}

		public override void OnMouseUp(SourceGrid.CellContext sender, MouseEventArgs e) {
			base.OnMouseUp(sender, e);
			if ((e.Button == MouseButtons.Right) && (gridView.SymbolCellType(sender.Position) == null)) {
				// Menu choice: a multi-cell selection wins over the column test, so column 0 gets
				// the tradeable-symbol menu only when a single cell is selected.
				if (IsMultiselection(sender, e))
					multiSelectPopupMenu.Show(sender.Grid, new System.Drawing.Point(e.X, e.Y));
				else if (sender.Position.Column == 0)
					trSymbolMenu.Show(sender.Grid, new System.Drawing.Point(e.X, e.Y));
				else
					infSymbolMenu.Show(sender.Grid, new System.Drawing.Point(e.X, e.Y));
			}
		}

		/// <summary>
		/// True when the selection has more than one range, or one range spanning more than one row
		/// or column; for example, a single 3-row by 1-column range counts, while a single cell or
		/// an empty region gives false.
		/// </summary>
		private bool IsMultiselection(SourceGrid.CellContext sender, MouseEventArgs e) {
			if (sender.Grid.Selection.GetSelectionRegion().Count > 1) 
				return true;
			if (sender.Grid.Selection.GetSelectionRegion().Count == 1) {
				var range = sender.Grid.Selection.GetSelectionRegion()[0];
				if (range.RowsCount > 1 || sender.Grid.Selection.GetSelectionRegion()[0].ColumnsCount > 1) 
					return true;
			}
			return false;
		}

		public override void OnMouseDown(SourceGrid.CellContext sender, MouseEventArgs e) {
			base.OnMouseDown(sender, e);
			if ((e.Button == MouseButtons.Right) && (gridView.SymbolCellType(sender.Position) == null)) {
				// Right-clicking inside an existing selection keeps it, so a menu can act on
				// several cells; right-clicking elsewhere replaces the selection with just the
				// clicked cell.
				if (!sender.Grid.Selection.IsSelectedCell(sender.CellRange.Start)) {
					sender.Grid.Selection.ResetSelection(false);
					sender.Grid.Selection.SelectCell(sender.CellRange.Start, true);
					sender.Grid.Selection.Focus(sender.CellRange.Start, false);
				}
			}
		}

		public override void OnEditStarted(SourceGrid.CellContext sender, System.EventArgs e) {
			isEditingNow = true;
			sender.Grid.Selection.ResetSelection(true);
		}

		public override void OnEditEnded(SourceGrid.CellContext sender, System.EventArgs e) {
			// The grid view is told about the finished edit before the flag is cleared, so
			// anything it triggers during this call still sees the edit as active.
			gridView.OnCellEditEnded(sender.Position);
			isEditingNow = false;
		}

		public override void OnValueChanging(SourceGrid.CellContext sender, ValueEventArgs e) {
			base.OnValueChanging(sender, e);
			gridView.OnValueChanging(sender, e, isEditingNow);
		}
	}
}
