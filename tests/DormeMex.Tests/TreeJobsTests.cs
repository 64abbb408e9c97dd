// Tests of 008_DormeMex's strategy tree jobs: the context menus of its six kinds of node (built as the tree's
// actors build them, clicked on the selected node), the Delete key, rename in place and drag and drop, with the
// stand-in engine of stubs/PortfolioManagerAdapter, under Xvfb. A menu is not shown (that is modal): its items are
// clicked with the node selected, as they would be once it opened.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aga.Controls.Tree;
using DormeMex.commands;
using DormeMex.menus;
using DormeMex.Strings;
using DormeMex.views.tree;
using Xunit;

namespace DormeMex.Tests
{
	public class TreeJobsTests : ProgramTestBase
	{
		static void Click(Menu menu, string caption)
		{
			MenuItem item = menu.MenuItems.Cast<MenuItem>().Single(i => i.Text == caption);
			Assert.True(item.Enabled, caption);
			item.PerformClick();
			Application.DoEvents();
		}

		static string[] Texts(TreeNodeAdv node)
		{
			return node.Children.Select(c => ((Node)c.Tag).Text).ToArray();
		}

		static string[] Names(MainForm form)
		{
			var strategies = form.PortfolioManager.Strategies;
			return Enumerable.Range(0, strategies.Count).Select(i => strategies[i].Name).ToArray();
		}

		static void PressDelete(Controls.TreeViewDragDrop tree)
		{
			Raise(tree, "OnKeyDown", new KeyEventArgs(Keys.Delete));
		}

		/// <summary>
		/// Strategy menu: clone, rename in place (a name longer than the strategy allows is dropped), move up,
		/// expand all / collapse; the Delete key removes the strategy.
		/// </summary>
		[Fact]
		public void StrategyMenu_ClonesRenamesMovesAndDeletes()
		{
			var form = Open(show: true);
			Enter(form, 0, 0, 0, "AAPL");
			Enter(form, 0, 0, 1, "SPY");
			var tree = form.TreeWindow.Tree;
			Focus(tree);
			var menu = new TreeStrategyPopupMenu(form.Environment, form.MainController.Commands, UICommandID.RemoveStrategy);
			tree.SelectedNode = tree.Root.Children[0];
			Click(menu, ResourceStr.CloneStrategyMenuItem);
			Assert.Equal(new[] { "Strategy1", "Strategy1 copy" }, Texts(tree.Root));

			tree.SelectedNode = tree.Root.Children[1];
			foreach (string name in new[] { new string('x', 65), "Trend" })
			{
				Click(menu, ResourceStr.RenameStrategyMenuItem);
				var editor = tree.Controls.OfType<TextBox>().Single();
				editor.Text = name;
				Raise(editor, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			}
			Assert.Equal(new[] { "Strategy1", "Trend" }, Names(form));
			Assert.Equal("Trend", form.GridWindow.Grid[3 + form.PortfolioManager.Strategies[0].Grid.RowCount, 0].DisplayText);

			tree.SelectedNode = tree.Root.Children[1];
			Click(menu, ResourceStr.MoveUpMenuItem);
			Assert.Equal(new[] { "Trend", "Strategy1" }, Texts(tree.Root));

			var node = tree.Root.Children[0];
			Command(form, UICommandID.TreeExpandAll).Do(node);
			Assert.True(node.IsExpanded && node.Children[0].IsExpanded && node.Children[0].Children[0].IsExpanded);
			Command(form, UICommandID.TreeCollapseAll).Do(node);
			Assert.False(node.IsExpanded);

			tree.SelectedNode = tree.Root.Children[0];
			PressDelete(tree);
			Assert.Equal(new[] { "Strategy1" }, Names(form));
			Assert.Equal(new[] { "Strategy1" }, Texts(tree.Root));
		}

		/// <summary>
		/// Instrument menus: a tradeable row moved up and copied, pasted on the instruments node; an informational
		/// symbol moved; the Delete key clears an informational symbol and removes a tradeable row.
		/// </summary>
		[Fact]
		public void InstrumentMenus_MoveCopyPasteAndRemove()
		{
			var form = Open(show: true);
			Enter(form, 0, 0, 0, "AAPL");
			Enter(form, 0, 0, 1, "SPY");
			Enter(form, 0, 0, 2, "DIA");
			Enter(form, 0, 1, 0, "IBM");
			var tree = form.TreeWindow.Tree;
			Focus(tree);
			var commands = form.MainController.Commands;
			var instruments = tree.Root.Children[0].Children[0];

			tree.SelectedNode = instruments.Children[1];
			Click(new TreeTrSymbolPopupMenu(form.Environment, commands, UICommandID.RemoveTradeableInstrument), ResourceStr.MoveUpMenuItem);
			Assert.Equal(new[] { "IBM", "AAPL" }, Texts(instruments));
			tree.SelectedNode = instruments.Children[1];
			Click(new TreeTrSymbolPopupMenu(form.Environment, commands, UICommandID.RemoveTradeableInstrument), ResourceStr.CopyMenuItem);
			tree.SelectedNode = instruments;
			Click(new TreeSymbolListPopupMenu(form.Environment, commands), ResourceStr.PasteMenuItem);
			Assert.Equal(new[] { "IBM", "AAPL", "AAPL" }, Texts(instruments));

			tree.SelectedNode = instruments.Children[1].Children[0];
			Click(new TreeInfSymbolPopupMenu(form.Environment, commands, UICommandID.ClearInstrument), ResourceStr.MoveDownMenuItem);
			Assert.Equal(new[] { "AAPL", "DIA", "SPY" }, new[] { Symbol(form, 0, 1, 0), Symbol(form, 0, 1, 1), Symbol(form, 0, 1, 2) });

			tree.SelectedNode = instruments.Children[1].Children[0];
			PressDelete(tree);
			Assert.Equal(new[] { "SPY" }, Texts(instruments.Children[1]));
			tree.SelectedNode = instruments.Children[2];
			PressDelete(tree);
			Assert.Equal(new[] { "IBM", "AAPL" }, Texts(instruments));
		}

		/// <summary>
		/// Runs an action that opens a file dialog and answers the dialog with path, typed as its file name and accepted.
		/// </summary>
		static void AnswerFileDialog(string path, Action open)
		{
			using (var timer = new Timer { Interval = 50 })
			{
				timer.Tick += delegate
				{
					Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
					if (dialog == null)
						return;
					timer.Stop();
					dialog.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
					dialog.AcceptButton.PerformClick();
				};
				timer.Start();
				open();
			}
		}

		/// <summary>
		/// The instruments node's Export writes the strategy's rows to the file chosen; Import adds a file's rows to
		/// another strategy's instruments.
		/// </summary>
		[Fact]
		public void InstrumentsMenu_ExportsAndImportsTheList()
		{
			string path = TempFile(".txt");
			var form = Open(show: true);
			Enter(form, 0, 0, 0, "AAPL");
			Enter(form, 0, 0, 1, "SPY");
			Enter(form, 0, 1, 0, "IBM");
			Command(form, UICommandID.AddStrategy).Do();
			var tree = form.TreeWindow.Tree;
			Focus(tree);
			var menu = new TreeSymbolListPopupMenu(form.Environment, form.MainController.Commands);
			tree.SelectedNode = tree.Root.Children[0].Children[0];
			AnswerFileDialog(path, () => Click(menu, ResourceStr.ExportSymbolListMenuItem));
			tree.SelectedNode = tree.Root.Children[1].Children[0];
			AnswerFileDialog(path, () => Click(menu, ResourceStr.ImportInstrumentListMenuItem));
			Assert.Equal(new[] { "AAPL", "IBM" }, Texts(tree.Root.Children[1].Children[0]));
			Assert.Equal(new[] { "SPY" }, Texts(tree.Root.Children[1].Children[0].Children[0]));
		}

		/// <summary>
		/// Signal menus: the signal list copied and pasted on the signals node, a signal moved down; the Delete key
		/// removes a signal, the multi-selection menu removes several.
		/// </summary>
		[Fact]
		public void SignalMenus_CopyPasteMoveAndRemove()
		{
			var form = Open(show: true);
			AddSignals(form, 0, "Fast", "Slow");
			var tree = form.TreeWindow.Tree;
			Focus(tree);
			var commands = form.MainController.Commands;
			var signals = tree.Root.Children[0].Children[1];

			tree.SelectedNode = signals;
			var listMenu = new TreeSignalsPopupMenu(form.Environment, commands);
			Click(listMenu, ResourceStr.CopyMenuItem);
			Click(listMenu, ResourceStr.PasteMenuItem);
			Assert.Equal(new[] { "Fast", "Slow", "Fast", "Slow" }, Texts(signals));

			tree.SelectedNode = signals.Children[0];
			Click(new TreeSignalPopupMenu(form.Environment, commands, UICommandID.RemoveSignal), ResourceStr.MoveDownMenuItem);
			Assert.Equal(new[] { "Slow", "Fast", "Fast", "Slow" }, Texts(signals));

			tree.SelectedNode = signals.Children[3];
			PressDelete(tree);
			Assert.Equal(new[] { "Slow", "Fast", "Fast" }, Texts(signals));

			tree.SelectedNode = signals.Children[0];
			signals.Children[1].IsSelected = true;
			Click(new TreeMultiSignalPopupMenu(form.Environment, commands, UICommandID.RemoveTradeableInstrument), ResourceStr.RemoveSignalMenuItem);
			Assert.Equal(new[] { "Fast" }, Texts(signals));
		}

		/// <summary>
		/// A strategy dragged from the tree and dropped after another moves below it.
		/// </summary>
		[Fact]
		public void DragAndDrop_MovesAStrategyWhereItIsDropped()
		{
			var form = Open(show: true);
			Command(form, UICommandID.AddStrategy).Do();
			Command(form, UICommandID.AddStrategy).Do();
			var tree = form.TreeWindow.Tree;
			tree.SelectedNode = tree.Root.Children[0];
			var dragged = (Node)tree.Root.Children[0].Tag;
			var actor = new TreeViewActorHolder(form).GetActorForNode(dragged);
			actor.TryBeginDragDrop(dragged);
			actor.EndDragDrop(tree.Root.Children[2], NodePosition.After);
			Assert.Equal(new[] { "Strategy2", "Strategy3", "Strategy1" }, Names(form));
			Assert.Equal(new[] { "Strategy2", "Strategy3", "Strategy1" }, Texts(tree.Root));

			// A later drop that no drag of this tree began changes nothing.
			actor.EndDragDrop(tree.Root.Children[0], NodePosition.After);
			Assert.Equal(new[] { "Strategy2", "Strategy3", "Strategy1" }, Names(form));
		}
	}
}
