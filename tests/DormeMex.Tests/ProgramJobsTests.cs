// Tests of 008_DormeMex (assembly AlviZo): one short test per job, driven through MainForm as the program
// joins it (the portfolio engine is the stand-in of stubs/PortfolioManagerAdapter), run under Xvfb.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DormeMex;
using DormeMex.Common;
using DormeMex.commands;
using DormeMex.menus;
using DormeMex.views;
using DormeMex.views.tree;
using Aga.Controls.Tree;
using PMAdapterInterface;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DormeMex.Tests
{
	public class ProgramJobsTests : IDisposable
	{
		readonly System.Collections.Generic.List<MainForm> forms = new System.Collections.Generic.List<MainForm>();

		public ProgramJobsTests()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		MainForm Open(string path = null)
		{
			var form = new MainForm();
			forms.Add(form);
			form.CreateWorkspaceImpl(path == null ? WspCreateType.New : WspCreateType.Load, path);
			return form;
		}

		public void Dispose()
		{
			foreach (var f in forms)
				f.Dispose();
		}

		static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		static ICommand Command(MainForm form, UICommandID id)
		{
			return form.MainController.Commands.GetCommand(id);
		}

		static void SelectCell(MainForm form, int strategy, int row, int column)
		{
			var ranges = new System.Collections.Generic.List<GridRangeOwned> { new GridRangeOwned(strategy, new GridRange(new GridRC(row, column), new GridRC(row, column))) };
			((PortfolioCommon.Environment)form.Environment).DataMediator.SelectSymbols(ranges);
		}

		[Fact]
		public void NewWorkspace_ShowsItsWindowsUntitledTitleAndDataSource()
		{
			var form = Open();
			Assert.EndsWith("Portfolio Backtester - Untitled", form.Text);
			Assert.NotNull(form.DataRangeWindow);
			Assert.NotNull(form.GridWindow);
			Assert.NotNull(form.TreeWindow);
			Assert.NotNull(form.PortfolioSettingsWindow);
			var status = (StatusStrip)form.Controls["statusStrip1"];
			Assert.StartsWith("Active data source: ", status.Items[0].Text);
			// Captions and shortcut keys come from MainForm.resx.
			var newItem = (ToolStripMenuItem)((ToolStripMenuItem)form.MainMenuStrip.Items[0]).DropDownItems[0];
			Assert.Equal(Keys.Control | Keys.N, newItem.ShortcutKeys);
		}

		/// <summary>
		/// A version-1 file (the engine's bytes alone) loads; saving writes version 2 with the tree's expand
		/// states, which a later load restores together with the edited portfolio settings.
		/// </summary>
		[Fact]
		public void Workspace_LoadsVersion1_SavesVersion2_AndLoadsItBack()
		{
			string path = Path.Combine(Path.GetTempPath(), "dormemex-test-" + Guid.NewGuid().ToString("N") + ".pws");
			try
			{
				var first = Open();
				File.WriteAllBytes(path, first.PortfolioManagerSite.Serialize(first.PortfolioManager));

				var second = Open(path);
				Assert.EndsWith(" - " + Path.GetFileNameWithoutExtension(path), second.Text);
				Assert.Null(second.Wsp.TreeNodesStates);
				Find<TextBox>(second.PortfolioSettingsWindow, "textBoxInitialCapital").Text = "250000";
				second.TreeWindow.Tree.Root.Children[0].Expand();
				Assert.True(second.SaveWorkspace());

				var third = Open(path);
				Assert.Equal(250000, third.PortfolioManager.PortfolioProperties.InitialCapital);
				Assert.NotNull(third.Wsp.TreeNodesStates);
				Assert.True(third.TreeWindow.Tree.Root.Children[0].IsExpanded);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void SaveIsRefusedWhileASettingsBoxFailsItsCheck()
		{
			var form = Open();
			Find<TextBox>(form.PortfolioSettingsWindow, "textBoxTotalPositionSize").Text = "0";
			Assert.Throws<VerifyingException>(() => form.Verify());

			Find<TextBox>(form.PortfolioSettingsWindow, "textBoxTotalPositionSize").Text = "50";
			Find<TextBox>(form.PortfolioSettingsWindow, "textBoxPositionSize").Text = "20";
			form.Verify();
			Assert.Equal(50, form.PortfolioManager.PortfolioProperties.TotalPositionSize);
			Assert.Equal(20, form.PortfolioManager.PortfolioProperties.PositionSize);
		}

		[Fact]
		public void DataRangeChecks_BackCountAndDateOrder()
		{
			var form = Open();
			var window = form.DataRangeWindow;
			Find<TextBox>(window, "textBoxBackNumber").Text = "0";
			var e = Assert.Throws<VerifyingException>(() => form.Verify());
			Assert.Contains("1 to 100000", e.Message);

			Find<TextBox>(window, "textBoxBackNumber").Text = "250";
			Find<RadioButton>(window, "radioButtonDateRange").Checked = true;
			Find<DateTimePicker>(window, "dateTimePickerDateFrom").Value = new DateTime(2020, 5, 2);
			Find<DateTimePicker>(window, "dateTimePickerDateTo").Value = new DateTime(2020, 5, 1);
			Assert.Throws<VerifyingException>(() => form.Verify());

			Find<DateTimePicker>(window, "dateTimePickerDateTo").Value = new DateTime(2020, 5, 2);
			form.Verify();
			Assert.Equal(IntervalType.Date, window.Data.IntervalType);
			Assert.Equal(250, window.Data.BackInterval.Count);
		}

		/// <summary>
		/// AddStrategy names the new strategy with the lowest free "StrategyN".
		/// </summary>
		[Fact]
		public void AddStrategy_TakesTheLowestFreeNumber()
		{
			var form = Open();
			var strategies = form.PortfolioManager.Strategies;
			Command(form, UICommandID.AddStrategy).Do();
			Command(form, UICommandID.AddStrategy).Do();
			Assert.Equal(new[] { "Strategy1", "Strategy2", "Strategy3" }, Enumerable.Range(0, strategies.Count).Select(i => strategies[i].Name));

			strategies[0].Name = "Trend";
			Command(form, UICommandID.AddStrategy).Do();
			Assert.Equal("Strategy1", strategies[3].Name);
		}

		[Fact]
		public void GridSymbolMenus_OfferTheCellCommands_AndRemoveClearsTheCell()
		{
			var form = Open();
			SelectCell(form, 0, 0, 0);
			Command(form, UICommandID.ManualEditSymbol).Do("AAPL");
			Assert.Equal("AAPL", form.PortfolioManager.Strategies[0].Grid.Strings[0, 0]);

			var menu = new GridTrSymbolPopupMenu(form.Environment, form.MainController.Commands);
			var captions = menu.MenuItems.Cast<MenuItem>().Select(i => i.Text).ToList();
			Assert.Equal(new[] { "Format Instrument...", "Insert Informational Instrument...", "Remove Instrument", "Delete Row", "Copy", "Paste", "-", "Move Up", "Move Down" }, captions);
			Assert.Equal(4, new GridSymbolMultiSelectPopupMenu(form.Environment, form.MainController.Commands).MenuItems.Count);

			MenuItem remove = menu.MenuItems[2];
			Assert.True(remove.Enabled);
			remove.PerformClick();
			Assert.Equal("", form.PortfolioManager.Strategies[0].Grid.Strings[0, 0]);
		}

		/// <summary>
		/// Portfolio > Remove Symbol runs DeleteByHotkey, which clears the selected instrument while the grid has
		/// the focus.
		/// </summary>
		[Fact]
		public void RemoveSymbolMenuItem_ClearsTheSelectedInstrumentOfTheFocusedGrid()
		{
			var form = Open();
			form.Show();
			Application.DoEvents();
			SelectCell(form, 0, 0, 0);
			Command(form, UICommandID.ManualEditSymbol).Do("MSFT");
			form.GridWindow.Grid.Focus();
			Application.DoEvents();
			Assert.True(form.GridWindow.Grid.Focused);

			var portfolio = (ToolStripMenuItem)form.MainMenuStrip.Items[2];
			portfolio.DropDownItems["removeSymbolToolStripMenuItem"].PerformClick();
			Assert.Equal("", form.PortfolioManager.Strategies[0].Grid.Strings[0, 0]);
			form.Hide();
		}

		/// <summary>
		/// A drop is done only in a direction the command allows and the drop position names.
		/// </summary>
		[Fact]
		public void DropDirection_FollowsPositionWithinAllowedDirections()
		{
			var form = Open();
			var holder = new TreeViewActorHolder(form);
			var actor = holder.GetActorForNode((Node)form.TreeWindow.Tree.Root.Children[0].Tag);
			var upDown = DropDirection.Up | DropDirection.Down;
			Assert.Equal(DropDirection.Up, actor.CalcDropDirection(NodePosition.Before, upDown));
			Assert.Equal(DropDirection.Down, actor.CalcDropDirection(NodePosition.After, upDown));
			Assert.Equal(DropDirection.None, actor.CalcDropDirection(NodePosition.Inside, upDown));
			Assert.Equal(DropDirection.Into, actor.CalcDropDirection(NodePosition.Inside, DropDirection.Into | DropDirection.Up));
			Assert.Equal(DropDirection.None, actor.CalcDropDirection(NodePosition.Before, DropDirection.None));
		}

		[Fact]
		public void HelpAbout_ShowsTheCopyrightWarning()
		{
			using (var about = new DormeMex.windows.HelpForm())
			{
				Assert.StartsWith("Warning:", about.Controls["labelWarningCopyright"].Text);
			}
		}
	}
}
