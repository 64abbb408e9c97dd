// Stands in for the cell controllers of the grid library SourceGrid (not served): the events a grid raises for a
// cell, and the column-resizing and unselectable behaviours 008 adds to its header cells.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevAge.ComponentModel;

namespace SourceGrid.Cells.Controllers
{
	/// <summary>
	/// Receives the events of the cells it is added to (or of every cell, when added to the grid's Controller):
	/// the cell's own controllers first, in the order added, then the grid's.
	/// </summary>
	public abstract class ControllerBase
	{
		public virtual void OnMouseDown(CellContext sender, MouseEventArgs e) { }
		public virtual void OnMouseUp(CellContext sender, MouseEventArgs e) { }
		public virtual void OnMouseLeave(CellContext sender, EventArgs e) { }
		public virtual void OnEditStarted(CellContext sender, EventArgs e) { }
		public virtual void OnEditEnded(CellContext sender, EventArgs e) { }
		/// <summary>Before a cell stores a new value; e.Value may be replaced.</summary>
		public virtual void OnValueChanging(CellContext sender, ValueEventArgs e) { }

		internal virtual void OnMouseMove(CellContext sender, MouseEventArgs e) { }
		internal virtual bool CanReceiveFocus { get { return true; } }
	}

	public class ControllerContainer
	{
		readonly List<ControllerBase> items = new List<ControllerBase>();

		public void AddController(ControllerBase controller)
		{
			if (!items.Contains(controller))
				items.Add(controller);
		}

		public void RemoveController(ControllerBase controller)
		{
			items.Remove(controller);
		}

		internal ControllerBase[] Items { get { return items.ToArray(); } }
	}

	/// <summary>Lets the user drag the right edge of a cell to change the width of its (last) column.</summary>
	public class Resizable : ControllerBase
	{
		public static readonly Resizable ResizeWidth = new Resizable();
		const int Grip = 4;
		int column = -1;
		int startX;
		int startWidth;

		Resizable()
		{
		}

		/// <summary>True from a mouse-down on a cell's right edge until the mouse button is released.</summary>
		public bool IsWidthResizing { get; private set; }

		static bool OnRightEdge(CellContext sender, int x)
		{
			Rectangle r = sender.Grid.PositionToRectangle(sender.Position);
			return x >= r.Right - Grip && x <= r.Right + 1;
		}

		public override void OnMouseDown(CellContext sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || !OnRightEdge(sender, e.X))
				return;
			column = sender.CellRange.End.Column;
			startX = e.X;
			startWidth = sender.Grid.ColumnsLayout.GetWidth(column);
			IsWidthResizing = true;
		}

		internal override void OnMouseMove(CellContext sender, MouseEventArgs e)
		{
			if (IsWidthResizing)
				sender.Grid.ResizeColumnByUser(column, startWidth + e.X - startX);
			else
				sender.Grid.Cursor = OnRightEdge(sender, e.X) ? Cursors.VSplit : Cursors.Default;
		}

		public override void OnMouseUp(CellContext sender, MouseEventArgs e)
		{
			IsWidthResizing = false;
			column = -1;
		}

		public override void OnMouseLeave(CellContext sender, EventArgs e)
		{
			if (!IsWidthResizing)
				sender.Grid.Cursor = Cursors.Default;
		}
	}

	/// <summary>Keeps a cell from being selected or made the active cell by the user.</summary>
	public class Unselectable : ControllerBase
	{
		public static readonly Unselectable Default = new Unselectable();

		internal override bool CanReceiveFocus { get { return false; } }
	}
}
