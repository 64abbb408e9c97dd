// Tests of 008_DormeMex (assembly AlviZo): one short test per job of the workspace, the windows, the strategy
// and run commands, driven through MainForm as the program joins it (the portfolio engine is the stand-in of
// stubs/PortfolioManagerAdapter), run under Xvfb.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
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

namespace DormeMex.Tests
{
	public class ProgramJobsTests : ProgramTestBase
	{
		/// <summary>
		/// Expand flags of the nodes that have children, depth first (the order the workspace keeps them in).
		/// </summary>
		static bool[] ExpandStates(TreeNodeAdv node)
		{
			return node.Children.Where(c => c.Children.Count != 0).SelectMany(c => new[] { c.IsExpanded }.Concat(ExpandStates(c))).ToArray();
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

		[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
		[DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
		[DllImport("libX11.so.6")] static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
		[DllImport("libX11.so.6")] static extern int XFree(IntPtr data);
		[DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

		/// <summary>The titles of the display's top-level windows, whichever process shows them.</summary>
		static List<string> WindowTitles()
		{
			var titles = new List<string>();
			IntPtr display = XOpenDisplay(IntPtr.Zero), root, parent, children, name;
			int count;
			XQueryTree(display, XDefaultRootWindow(display), out root, out parent, out children, out count);
			for (int i = 0; i < count; i++)
			{
				if (XFetchName(display, Marshal.ReadIntPtr(children, i * IntPtr.Size), out name) != 0)
				{
					titles.Add(Marshal.PtrToStringAnsi(name));
					XFree(name);
				}
			}
			XFree(children);
			XCloseDisplay(display);
			return titles;
		}

		/// <summary>
		/// The program started with a workspace path as its argument (read by the form Program.Main runs, once
		/// shown) opens that workspace: its window is titled with the file's name.
		/// </summary>
		[Fact]
		public void Program_StartedWithAWorkspacePath_OpensIt()
		{
			string path = NewWorkspaceFile();
			string title = "Portfolio Backtester - " + Path.GetFileNameWithoutExtension(path);
			var start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName,
				"\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlviZo.exe") + "\" \"" + path + "\"") { UseShellExecute = false };
			using (var program = Process.Start(start))
			{
				try
				{
					Assert.True(SpinWait.SpinUntil(() => WindowTitles().Any(t => t.EndsWith(title)), 30000));
				}
				finally
				{
					if (!program.HasExited)
						program.Kill();
				}
			}
		}

		/// <summary>
		/// A version-1 file (the engine's bytes alone) loads; saving writes version 2 with the tree's expand
		/// states (one per node with children, depth first), which a later load restores together with the
		/// edited portfolio settings.
		/// </summary>
		[Fact]
		public void Workspace_LoadsVersion1_SavesVersion2_AndLoadsItBack()
		{
			string path = TempFile(".pws");
			var first = Open();
			Enter(first, 0, 0, 0, "AAPL");
			Enter(first, 0, 0, 1, "SPY");
			AddSignals(first, 0, "Cross");
			Command(first, UICommandID.AddStrategy).Do();
			Enter(first, 1, 0, 0, "MSFT");
			Enter(first, 1, 0, 1, "QQQ");
			File.WriteAllBytes(path, first.PortfolioManagerSite.Serialize(first.PortfolioManager));

			var second = Open(path);
			Assert.EndsWith(" - " + Path.GetFileNameWithoutExtension(path), second.Text);
			Assert.Null(second.Wsp.TreeNodesStates);
			Find<TextBox>(second.PortfolioSettingsWindow, "textBoxInitialCapital").Text = "250000";
			var root = second.TreeWindow.Tree.Root;
			root.Children[0].Children[0].Expand();
			root.Children[0].Children[0].Children[0].Expand();
			root.Children[1].Expand();
			root.Children[1].Children[0].Children[0].Expand();
			var states = new[] { false, true, true, false, true, false, true };
			Assert.Equal(states, ExpandStates(root));
			Assert.True(second.SaveWorkspace());

			var third = Open(path);
			Assert.Equal(250000, third.PortfolioManager.PortfolioProperties.InitialCapital);
			Assert.NotNull(third.Wsp.TreeNodesStates);
			Assert.Equal(states, ExpandStates(third.TreeWindow.Tree.Root));
		}

		/// <summary>
		/// Save is offered only after an edit (a strategy added, the data range's time zone) and is done by Ctrl+S in a dock
		/// window; a saved workspace then gives way to New without a prompt.
		/// </summary>
		[Fact]
		public void SaveFollowsEdits_AndNewStartsAnUntitledPortfolio()
		{
			string path = NewWorkspaceFile();
			var form = Open(path);
			Command(form, UICommandID.AddStrategy).Do();
			var save = Item(form, "savePortfolioToolStripMenuItem");
			Assert.True(save.Enabled);
			HotkeyItem(form.DataRangeWindow, "savePortfolioToolStripMenuItem").PerformClick();
			Assert.False(save.Enabled);
			Assert.False(Item(form, "toolStripSave").Enabled);

			Find<ComboBox>(form.DataRangeWindow, "comboBoxTimeZone").SelectedIndex = 0;
			Assert.True(save.Enabled);
			save.PerformClick();
			Assert.False(save.Enabled);
			Assert.Equal(TimeZoneMode.Local, form.PortfolioManager.SymbolsCommonSettings.TimeZone);

			Item(form, "toolStripNew").PerformClick();
			Assert.EndsWith(" - Untitled", form.Text);
			Assert.Equal(1, form.PortfolioManager.Strategies.Count);
			Assert.Equal(1, Find<ComboBox>(form.DataRangeWindow, "comboBoxTimeZone").SelectedIndex);

			var saved = Open(path);
			Assert.Equal(2, saved.PortfolioManager.Strategies.Count);
			Assert.Equal(TimeZoneMode.Local, saved.PortfolioManager.SymbolsCommonSettings.TimeZone);
		}

		/// <summary>
		/// File > Exit tears the workspace down and keeps the window's size and the dock layout, which the next start
		/// restores.
		/// </summary>
		[Fact]
		public void Exit_KeepsTheLayoutForTheNextStart()
		{
			var form = Open(show: true);
			form.Size = new System.Drawing.Size(900, 640);
			form.TreeWindow.Show(Find<WeifenLuo.WinFormsUI.Docking.DockPanel>(form, "panel1"), WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
			Item(form, "exitToolStripMenuItem").PerformClick();
			Application.DoEvents();
			Assert.False(form.Visible);
			Assert.Null(form.Wsp);

			var next = Open(show: true);
			Assert.Equal(new System.Drawing.Size(900, 640), next.Size);
			Assert.False(next.TreeWindow.Visible);
			Assert.True(next.GridWindow.Visible);
		}

		/// <summary>
		/// The View menu brings each dock window forward: a document tab behind another, or a window closed (hidden).
		/// </summary>
		[Fact]
		public void ViewMenu_BringsEachWindowForward()
		{
			var form = Open(show: true);
			var panel = Find<WeifenLuo.WinFormsUI.Docking.DockPanel>(form, "panel1");
			Assert.True(form.DataRangeWindow.Visible);
			Assert.False(form.PortfolioSettingsWindow.Visible);

			Item(form, "portfolioSettingsToolStripMenuItem").PerformClick();
			Assert.True(form.PortfolioSettingsWindow.Visible);
			Assert.False(form.DataRangeWindow.Visible);
			Item(form, "dataRangeToolStripMenuItem").PerformClick();
			Assert.True(form.DataRangeWindow.Visible);

			form.TreeWindow.Show(panel, WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
			form.GridWindow.Show(panel, WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
			Assert.False(form.TreeWindow.Visible || form.GridWindow.Visible);
			Item(form, "strategyTreeToolStripMenuItem").PerformClick();
			Item(form, "symbolListToolStripMenuItem").PerformClick();
			Assert.True(form.TreeWindow.Visible && form.GridWindow.Visible);
		}

		/// <summary>
		/// Backtest (toolbar) and optimization (Portfolio menu) run once the portfolio has a complete row and a signal;
		/// each run makes its report available.
		/// </summary>
		[Fact]
		public void BacktestAndOptimization_MakeTheirReportsAvailable()
		{
			var form = Open();
			Enter(form, 0, 0, 0, "AAPL");
			Enter(form, 0, 0, 1, "SPY");
			AddSignals(form, 0, "Cross");
			var performance = Item(form, "toolStripViewBackTest");
			var optimization = Item(form, "viewOptimizationReportToolStripMenuItem1");
			Assert.False(performance.Enabled || optimization.Enabled);

			Item(form, "toolStripBackTest").PerformClick();
			Assert.True(performance.Enabled);
			Assert.False(optimization.Enabled);
			Item(form, "runOptimizationToolStripMenuItem").PerformClick();
			Assert.True(optimization.Enabled);
		}

		/// <summary>
		/// The loss mode picks the boxes that count: in the relative mode the money box is neither checked nor
		/// written, the percent and margin boxes are.
		/// </summary>
		[Fact]
		public void PortfolioSettings_LossModeChoosesTheBoxesThatCount()
		{
			var form = Open();
			var window = form.PortfolioSettingsWindow;
			Find<RadioButton>(window, "radioButtonRelative").Checked = true;
			var absolute = Find<TextBox>(window, "textBoxAbsoluteMaxPotentialLoss");
			Assert.False(absolute.Enabled);
			Assert.True(Find<TextBox>(window, "textBoxMaxPotentialLoss").Enabled && Find<TextBox>(window, "textBoxMarginValue").Enabled);

			absolute.Text = "";
			Find<TextBox>(window, "textBoxMaxPotentialLoss").Text = "40";
			Find<TextBox>(window, "textBoxMarginValue").Text = "25";
			form.Verify();
			var properties = form.PortfolioManager.PortfolioProperties;
			Assert.Equal(PotentialLossRules.EPotLossPerCntrctMode.Relative, properties.PotentialLossPerCtrct.Current);
			Assert.Equal(40, properties.PotentialLossPerCtrct.GetValue(PotentialLossRules.EPotLossPerCntrctMode.Relative));
			Assert.Equal(25, properties.MarginPerCtrct.GetValue(PotentialLossRules.EPotLossPerCntrctMode.Relative));
		}

		/// <summary>
		/// A second start signals the running program (its named event) and stops; with none running it goes on.
		/// </summary>
		[Fact]
		public void SingleInstanceGuard_SignalsTheRunningProgram()
		{
			Assert.True(tsServerShutdownGuard.tsServerShutdownGuard.CheckTsServerIsDown());
			string name = PortfolioCommon.ProductPathInfo.ProductName + "flash-E62E9977-50DD-4d88-A486-37B69FFDBE9F";
			using (var running = new EventWaitHandle(false, EventResetMode.ManualReset, name))
			{
				Assert.False(tsServerShutdownGuard.tsServerShutdownGuard.CheckTsServerIsDown());
				Assert.True(running.WaitOne(0));
			}
		}

		/// <summary>
		/// With Range chosen the Back count box is neither checked nor written: Ctrl+S saves the range though the box
		/// is empty.
		/// </summary>
		[Fact]
		public void Save_WithRangeChosen_LeavesAnEmptyBackCountOut()
		{
			string path = NewWorkspaceFile();
			var form = Open(path);
			Find<RadioButton>(form.DataRangeWindow, "radioButtonDateRange").Checked = true;
			Find<TextBox>(form.DataRangeWindow, "textBoxBackNumber").Text = "";
			HotkeyItem(form.DataRangeWindow, "savePortfolioToolStripMenuItem").PerformClick();
			Assert.Equal(IntervalType.Date, Open(path).PortfolioManager.SymbolsCommonSettings.IntervalType);
		}

		/// <summary>
		/// A save over a larger file (written meanwhile by another window) replaces it, leaving no old bytes behind.
		/// </summary>
		[Fact]
		public void Save_OverALargerFile_ReplacesIt()
		{
			string path = NewWorkspaceFile();
			var small = Open(path);
			var large = Open(path);
			for (int i = 0; i < 5; i++)
				Command(large, UICommandID.AddStrategy).Do();
			Assert.True(large.SaveWorkspace());
			long largeLength = new FileInfo(path).Length;

			Assert.True(small.SaveWorkspace());
			Assert.True(new FileInfo(path).Length < largeLength);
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
			form.Verify();
			Assert.Equal(250, window.Data.BackInterval.Count);
			Find<RadioButton>(window, "radioButtonDateRange").Checked = true;
			Find<DateTimePicker>(window, "dateTimePickerDateFrom").Value = new DateTime(2020, 5, 2);
			Find<DateTimePicker>(window, "dateTimePickerDateTo").Value = new DateTime(2020, 5, 1);
			Assert.Throws<VerifyingException>(() => form.Verify());

			Find<DateTimePicker>(window, "dateTimePickerDateTo").Value = new DateTime(2020, 5, 2);
			form.Verify();
			Assert.Equal(IntervalType.Date, window.Data.IntervalType);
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
