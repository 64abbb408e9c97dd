// Tests of 008_DormeMex's symbol grid jobs, driven as the program joins them (keys, clicks and the menus bound
// to the commands), with the stand-in engine of stubs/PortfolioManagerAdapter, under Xvfb.
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree;
using DormeMex.commands;
using DormeMex.views;
using PMAdapterInterface;
using Xunit;

namespace DormeMex.Tests
{
	public class GridJobsTests : ProgramTestBase
	{
		/// <summary>Grid row of a strategy's header: two main header rows, then each strategy after a header row.</summary>
		static int HeaderRow(MainForm form, int strategy)
		{
			int row = 2;
			for (int s = 0; s < strategy; s++)
				row += form.PortfolioManager.Strategies[s].Grid.RowCount + 1;
			return row;
		}

		static string[] Texts(TreeNodeAdv node)
		{
			return node.Children.Select(c => ((Node)c.Tag).Text).ToArray();
		}

		/// <summary>
		/// The grid shows each strategy under a header row of its name, one row per instrument row; the tree shows
		/// each strategy with its instruments (informational under tradeable) and its signals.
		/// </summary>
		[Fact]
		public void GridAndTree_ShowEachStrategyWithItsInstrumentsAndSignals()
		{
			var form = Open();
			Enter(form, 0, 0, 0, "AAPL");
			Enter(form, 0, 0, 1, "SPY");
			Enter(form, 0, 1, 0, "IBM");
			AddSignals(form, 0, "Cross");
			Command(form, UICommandID.AddStrategy).Do();
			Enter(form, 1, 0, 0, "MSFT");

			var grid = form.GridWindow.Grid;
			Assert.Equal(GridView.ColumnsCount, grid.ColumnsCount);
			Assert.Equal("Tradeable Symbol", grid[0, 0].DisplayText);
			Assert.Equal("Data10", grid[1, 9].DisplayText);
			Assert.Equal("Strategy1", grid[2, 0].DisplayText);
			Assert.Equal(new[] { "AAPL", "SPY", "" }, new[] { grid[3, 0].DisplayText, grid[3, 1].DisplayText, grid[3, 2].DisplayText });
			Assert.Equal("IBM", grid[4, 0].DisplayText);
			int header = HeaderRow(form, 1);
			Assert.Equal("Strategy2", grid[header, 0].DisplayText);
			Assert.Equal("MSFT", grid[header + 1, 0].DisplayText);

			var root = form.TreeWindow.Tree.Root;
			Assert.Equal(new[] { "Strategy1", "Strategy2" }, Texts(root));
			Assert.Equal(new[] { "Instruments", "Signals" }, Texts(root.Children[0]));
			Assert.Equal(new[] { "AAPL", "IBM" }, Texts(root.Children[0].Children[0]));
			Assert.Equal(new[] { "SPY" }, Texts(root.Children[0].Children[0].Children[0]));
			Assert.Equal(new[] { "Cross" }, Texts(root.Children[0].Children[1]));
			Assert.Equal(new[] { "MSFT" }, Texts(root.Children[1].Children[0]));
		}

		/// <summary>
		/// A click on a cell opens its editor; the typed symbol, stored with Enter, goes to the strategy and shows in
		/// the grid and the tree.
		/// </summary>
		[Fact]
		public void CellEdit_StoresTheTypedSymbol()
		{
			var form = Open(show: true);
			var grid = form.GridWindow.Grid;
			Click(grid, 3, 0);
			var editor = grid.Controls.OfType<DevAge.Windows.Forms.DevAgeTextBoxButton>().Single(c => c.Visible);
			var box = editor.Controls.OfType<TextBox>().Single();
			Assert.True(box.Focused);
			box.Text = "IBM";
			PressCmdKey(box, Keys.Return);

			Assert.False(editor.Visible);
			Assert.Equal("IBM", Symbol(form, 0, 0, 0));
			Assert.Equal("IBM", grid[3, 0].DisplayText);
			Assert.Equal("IBM", ((Node)form.TreeWindow.Tree.Root.Children[0].Children[0].Children[0].Tag).Text);
		}

		/// <summary>
		/// A click on a strategy's header selects the strategy; a click on a column header (the second header row)
		/// selects that column in every strategy.
		/// </summary>
		[Fact]
		public void HeaderClicks_SelectTheStrategyOrTheColumn()
		{
			var form = Open(show: true);
			Command(form, UICommandID.AddStrategy).Do();
			Application.DoEvents();
			var grid = form.GridWindow.Grid;
			var env = Env(form);

			Click(grid, HeaderRow(form, 1), 0);
			Assert.Equal(1, env.CurrentStrategies.Count);
			Assert.Equal(1, env.CurrentStrategies[0]);

			Click(grid, 1, 3);
			Assert.Equal(0, env.CurrentStrategies.Count);
			Assert.Equal(new[] { 0, 1 }, Enumerable.Range(0, env.CurrentSymbols.Count).Select(i => env.CurrentSymbols[i].ID));
			Assert.All(Enumerable.Range(0, env.CurrentSymbols.Count), i =>
			{
				Assert.Equal(3, env.CurrentSymbols[i].Range.From.Column);
				Assert.Equal(3, env.CurrentSymbols[i].Range.To.Column);
			});
		}

		/// <summary>
		/// Copy and Paste act on the view that has the focus: cells of the grid (grid window's hidden Ctrl+C, the
		/// Portfolio menu's Paste), a row of the tree pasted on its instruments node; the grid's Delete key clears the
		/// selected cell.
		/// </summary>
		[Fact]
		public void CopyPasteAndDelete_ActOnTheFocusedView()
		{
			var form = Open(show: true);
			Enter(form, 0, 0, 0, "AAPL");
			Enter(form, 0, 0, 1, "SPY");
			var grid = form.GridWindow.Grid;
			Focus(grid);
			SelectCell(form, 0, 0, 1);
			HotkeyItem(form.GridWindow, "copyToolStripMenuItem").PerformClick();
			SelectCell(form, 0, 0, 2);
			Item(form, "pasteToolStripMenuItem").PerformClick();
			Assert.Equal("SPY", Symbol(form, 0, 0, 2));
			Assert.True(PressCmdKey(grid, Keys.Delete));
			Assert.Equal("", Symbol(form, 0, 0, 2));

			var tree = form.TreeWindow.Tree;
			Focus(tree);
			var instruments = tree.Root.Children[0].Children[0];
			tree.SelectedNode = instruments.Children[0];
			Item(form, "copyToolStripMenuItem").PerformClick();
			tree.SelectedNode = instruments;
			HotkeyItem(form.TreeWindow, "pasteToolStripMenuItem").PerformClick();
			Assert.Equal(new[] { "AAPL", "SPY" }, new[] { Symbol(form, 0, 1, 0), Symbol(form, 0, 1, 1) });
		}

		/// <summary>
		/// Go to first / last row move the grid's cursor within the current strategy; Select All selects every cell
		/// of that strategy.
		/// </summary>
		[Fact]
		public void GoToRowsAndSelectAll_StayWithinTheCurrentStrategy()
		{
			var form = Open(show: true);
			Enter(form, 0, 0, 0, "A");
			Enter(form, 0, 1, 0, "B");
			Enter(form, 0, 2, 0, "C");
			Command(form, UICommandID.AddStrategy).Do();
			Application.DoEvents();
			var grid = form.GridWindow.Grid;
			Focus(grid);
			SelectCell(form, 0, 1, 2);
			Assert.Equal(4, grid.Selection.ActivePosition.Row);
			int rows = form.PortfolioManager.Strategies[0].Grid.RowCount;

			Item(form, "goToLastStrategyRowToolStripMenuItem").PerformClick();
			Assert.Equal(new SourceGrid.Position(3 + rows - 1, 2), grid.Selection.ActivePosition);
			HotkeyItem(form.GridWindow, "goToFirstStrategyRowToolStripMenuItem").PerformClick();
			Assert.Equal(new SourceGrid.Position(3, 2), grid.Selection.ActivePosition);

			Item(form, "selectAllStToolStripMenuItem").PerformClick();
			var env = Env(form);
			Assert.Equal(1, env.CurrentSymbols.Count);
			Assert.Equal(0, env.CurrentSymbols[0].ID);
			Assert.Equal(new GridRange(new GridRC(0, 0), new GridRC(rows - 1, GridView.ColumnsCount - 1)), env.CurrentSymbols[0].Range);
		}
	}
}
