// Stands in for the cells of the grid library SourceGrid (not served): ICell, CellVirtual, Cell and ColumnHeader
// as 008 creates and reads them.
using System.Drawing;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using SourceGrid.Cells.Views;

namespace SourceGrid.Cells
{
	/// <summary>How a cell looks and which controllers it has.</summary>
	public interface ICellVirtual
	{
		ControllerContainer Controller { get; }
		IView View { get; set; }
	}

	/// <summary>A cell that holds its own value.</summary>
	public interface ICell : ICellVirtual
	{
		/// <summary>How many columns the cell covers, from its own to the right (at least 1).</summary>
		int ColumnSpan { get; set; }
		string DisplayText { get; }
		Image Image { get; set; }
		object Tag { get; set; }
		object Value { get; set; }
	}

	/// <summary>A cell holding a value, shown by its view and edited by its editor (if any).</summary>
	public class Cell : Virtual.CellVirtual, ICell
	{
		object value;
		int columnSpan = 1;
		Image image;
		internal GridVirtual Grid;
		internal RowInfo Row;
		internal int Column;

		public Cell(object value) : this(value, null)
		{
		}

		public Cell(object value, EditorBase editor) : base(editor)
		{
			this.value = value;
		}

		/// <summary>Setting the value of a cell in a grid first lets its controllers change it (OnValueChanging).</summary>
		public object Value
		{
			get { return value; }
			set
			{
				if (Grid != null)
					Grid.ChangeCellValue(this, value);
				else
					this.value = value;
			}
		}

		internal void StoreValue(object newValue)
		{
			value = newValue;
		}

		public string DisplayText { get { return value == null ? "" : value.ToString(); } }

		public Image Image
		{
			get { return image; }
			set { image = value; Invalidate(); }
		}

		public object Tag { get; set; }

		public int ColumnSpan
		{
			get { return columnSpan; }
			set
			{
				columnSpan = value < 1 ? 1 : value;
				if (Grid != null)
					Grid.OnColumnSpanChanged(this);
			}
		}

		internal Position Position { get { return Row == null ? Position.Empty : new Position(Row.Index, Column); } }

		internal override void Invalidate()
		{
			if (Grid != null)
				Grid.InvalidateCell(Position);
		}
	}

	/// <summary>A header cell: shown with the column-header view unless given another; the user does not select it.</summary>
	public class ColumnHeader : Cell
	{
		public ColumnHeader(object value) : base(value)
		{
			View = Views.ColumnHeader.Default;
		}

		/// <summary>Whether a click on the header sorts the rows. This stand-in has no sorting; 008 turns it off.</summary>
		public bool AutomaticSortEnabled { get; set; }
	}
}

namespace SourceGrid.Cells.Virtual
{
	/// <summary>The look and behaviour part of a cell: its view, its controllers and its editor.</summary>
	public abstract class CellVirtual : ICellVirtual
	{
		readonly ControllerContainer controller = new ControllerContainer();
		IView view = Views.Cell.Default;
		internal readonly EditorBase Editor;

		protected CellVirtual(EditorBase editor)
		{
			Editor = editor;
		}

		public ControllerContainer Controller { get { return controller; } }

		public IView View
		{
			get { return view; }
			set { view = value ?? Views.Cell.Default; Invalidate(); }
		}

		public void AddController(ControllerBase controllerToAdd)
		{
			controller.AddController(controllerToAdd);
		}

		internal virtual void Invalidate()
		{
		}
	}
}
