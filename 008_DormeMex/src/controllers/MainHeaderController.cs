/*
 * Cell controller for grid header cells: it repaints a cell when the mouse leaves it, and a mouse
 * press on grid row 1 selects that column in the grid view.
 */
using System.Windows.Forms;
using System;
using SourceGrid;
using SourceGrid.Cells.Controllers;
using Resizable = SourceGrid.Cells.Controllers.Resizable;
using SourceGrid.Cells;
using DormeMex.views;

namespace DormeMex.controllers
{
    class MainHeaderController : ControllerBase
    {
        private GridView gridView;

        public MainHeaderController(GridView _gridView)
        {
            gridView = _gridView;
        }

        public override void OnMouseLeave(CellContext sender, System.EventArgs e)
        {
            base.OnMouseLeave(sender, e);
            // Invalidating the cell forces a repaint, so no hover look is left behind.
            sender.Grid.InvalidateCell(sender.Position);
        }

        public override void OnMouseDown(CellContext sender, System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(sender, e);
            if (sender.Position.Row == 1)
            {
                // A press that belongs to a column-width resize must not also select the column.
                if (Resizable.ResizeWidth.IsWidthResizing)
                    return;

                gridView.SelectColumn(sender.Position.Column);
            }
        }
    }
}
