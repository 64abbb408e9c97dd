/*
 * Handles mouse presses on grid header cells by selecting the strategy whose first row lies just
 * below the clicked header.
 */
using System.Windows.Forms;

using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid;

using DormeMex.views;
using DormeMex.commands;
using PMAdapterInterface.environment;

namespace DormeMex.controllers
{
	internal class HeaderController : ControllerBase
	{
		private IEnvironment environment;
		private GridView		gridView;
		
		public HeaderController( IEnvironment _environment, ICommandsCollection _commands, GridView _gridView )
		{
			environment = _environment;
			gridView = _gridView;
		}

		public override void OnMouseUp( CellContext sender, MouseEventArgs e )
		{
			base.OnMouseUp( sender, e );
		}

		public override void OnMouseDown( CellContext sender, MouseEventArgs e )
		{
			base.OnMouseDown( sender, e );
			// A press that starts a column-width drag is left to the resize logic, so resizing
			// does not change the selection.
			if( Resizable.ResizeWidth.IsWidthResizing )
				return;
			// For example, a header cell starting at row 4 selects the strategy whose first row is
			// 5.
			gridView.SelectStrategyByFirstRow( sender.CellRange.Start.Row + 1 );
		}
	}
}
