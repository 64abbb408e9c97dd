// Stands in for enums of the grid library SourceGrid (not served) that 008 sets.
using System;

namespace SourceGrid
{
	/// <summary>How a grid keeps its cells. This stand-in keeps them in one array per row only.</summary>
	public enum CellOptimizeMode
	{
		ForRows,
	}

	/// <summary>
	/// What a selection made with the mouse or the keyboard covers when it is extended (Shift, dragging): the
	/// rectangle of cells, or whole rows. A plain click or arrow key always selects the one cell.
	/// </summary>
	public enum GridSelectionMode
	{
		Cell,
		Row,
	}

	/// <summary>The user actions that start editing a cell.</summary>
	[Flags]
	public enum EditableMode
	{
		/// <summary>A plain left click on the cell that makes it the active cell.</summary>
		Focus = 1,
		/// <summary>Typing a character while the cell is the active cell; the editor starts with that character.</summary>
		AnyKey = 2,
		DoubleClick = 4,
		F2Key = 8,
	}
}
