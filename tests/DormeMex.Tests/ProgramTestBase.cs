// Shared ground of the job tests of 008_DormeMex: opens MainForm as Program.Main joins it (with the stand-in
// engine of stubs/PortfolioManagerAdapter), presses its menus and keys, and keeps the user's saved layout out of
// the tests' way (set aside before each test, put back after it).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DormeMex.commands;
using Microsoft.Win32;
using PMAdapterInterface;
using PMAdapterInterface.commands;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DormeMex.Tests
{
	public abstract class ProgramTestBase : IDisposable
	{
		const string LayoutKey = @"Software\AlviZo\DormeMex.Persist.PortfolioGUISettings";
		const string LayoutValue = "GUISettings";
		readonly object userLayout;
		readonly List<MainForm> forms = new List<MainForm>();
		readonly List<string> files = new List<string>();

		protected ProgramTestBase()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LayoutKey, true))
			{
				if (key != null)
				{
					userLayout = key.GetValue(LayoutValue);
					key.DeleteValue(LayoutValue, false);
				}
			}
		}

		public virtual void Dispose()
		{
			foreach (var f in forms)
				f.Dispose();
			foreach (var f in files)
				File.Delete(f);
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LayoutKey))
			{
				if (userLayout != null)
					key.SetValue(LayoutValue, userLayout);
				else
					key.DeleteValue(LayoutValue, false);
			}
		}

		/// <summary>
		/// A new workspace, or the workspace file at path, as FinalConstruct makes it; shown, when asked, as
		/// Application.Run shows the form.
		/// </summary>
		protected MainForm Open(string path = null, bool show = false)
		{
			var form = new MainForm();
			forms.Add(form);
			form.CreateWorkspaceImpl(path == null ? WspCreateType.New : WspCreateType.Load, path);
			if (show)
			{
				form.Show();
				Application.DoEvents();
			}
			return form;
		}

		/// <summary>A temporary file's path, deleted after the test.</summary>
		protected string TempFile(string extension)
		{
			string path = Path.Combine(Path.GetTempPath(), "dormemex-test-" + Guid.NewGuid().ToString("N") + extension);
			files.Add(path);
			return path;
		}

		/// <summary>A temporary workspace file holding a new portfolio.</summary>
		protected string NewWorkspaceFile()
		{
			string path = TempFile(".pws");
			var seed = Open();
			File.WriteAllBytes(path, seed.PortfolioManagerSite.Serialize(seed.PortfolioManager));
			return path;
		}

		protected static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		/// <summary>A main-menu item or toolbar button of the form, by its designer name.</summary>
		protected static ToolStripItem Item(Form form, string name)
		{
			return form.Controls.OfType<ToolStrip>().SelectMany(s => All(s.Items)).Single(i => i.Name == name);
		}

		static IEnumerable<ToolStripItem> All(ToolStripItemCollection items)
		{
			foreach (ToolStripItem item in items)
			{
				yield return item;
				var menu = item as ToolStripMenuItem;
				if (menu != null)
					foreach (ToolStripItem inner in All(menu.DropDownItems))
						yield return inner;
			}
		}

		/// <summary>A hidden hotkey item of a dock window (Ctrl+N, Ctrl+S, the grid's and tree's keys).</summary>
		protected static ToolStripItem HotkeyItem(Form window, string name)
		{
			return All(Find<MenuStrip>(window, "menuStrip").Items).Single(i => i.Name == name);
		}

		protected static ICommand Command(MainForm form, UICommandID id)
		{
			return form.MainController.Commands.GetCommand(id);
		}

		protected static PortfolioCommon.Environment Env(MainForm form)
		{
			return (PortfolioCommon.Environment)form.Environment;
		}

		protected static void SelectCell(MainForm form, int strategy, int row, int column)
		{
			var ranges = new List<GridRangeOwned> { new GridRangeOwned(strategy, new GridRange(new GridRC(row, column), new GridRC(row, column))) };
			Env(form).DataMediator.SelectSymbols(ranges);
		}

		/// <summary>Types a symbol into a cell through the manual-edit command (setup for other jobs).</summary>
		protected static void Enter(MainForm form, int strategy, int row, int column, string symbol)
		{
			SelectCell(form, strategy, row, column);
			Command(form, UICommandID.ManualEditSymbol).Do(symbol);
		}

		protected static string Symbol(MainForm form, int strategy, int row, int column)
		{
			return form.PortfolioManager.Strategies[strategy].Grid.Strings[row, column];
		}

		/// <summary>
		/// Adds signals the way the stand-in engine does once its signal prompt (a modal dialog) is answered.
		/// </summary>
		protected static void AddSignals(MainForm form, int strategy, params string[] names)
		{
			object engine = form.PortfolioManager;
			engine.GetType().GetMethod("AddSignals", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(engine, new object[] { strategy, names });
		}

		/// <summary>Raises a control's protected On… handler, as the window's message would.</summary>
		protected static void Raise(Control control, string handler, EventArgs e)
		{
			control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
			Application.DoEvents();
		}

		/// <summary>A command key as the form's key routing hands it to the focused control.</summary>
		protected static bool PressCmdKey(Control control, Keys keys)
		{
			var method = typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic);
			return (bool)method.Invoke(control, new object[] { new Message(), keys });
		}

		protected static void Click(SourceGrid.GridVirtual grid, int row, int column)
		{
			Rectangle r = grid.PositionToRectangle(new SourceGrid.Position(row, column));
			var e = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
			Raise(grid, "OnMouseDown", e);
			Raise(grid, "OnMouseUp", e);
		}

		protected static void Focus(Control control)
		{
			control.Focus();
			Application.DoEvents();
			Assert.True(control.Focused);
		}
	}
}
