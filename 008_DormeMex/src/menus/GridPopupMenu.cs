using System.Collections.Generic;
using System.Windows.Forms;
using DormeMex.commands;
using DormeMex.Strings;
using PMAdapterInterface.environment;

namespace DormeMex.menus
{
	/// <summary>
	/// Base for the grid's context menus, the counterpart of TreePopupMenuBase. The grid's commands
	/// act on the environment's current symbols, which the cells controller has set to the clicked
	/// cell or kept as the selection before it shows the menu, so an item runs its command with no
	/// argument.
	/// </summary>
	public class ContextMenuBase : ContextMenu
	{
		readonly IEnvironment environment;
		readonly ICommandsCollection commands;
		readonly List<ContextMenuItemUpdatable> items = new List<ContextMenuItemUpdatable>();

		public ContextMenuBase(IEnvironment _environment, ICommandsCollection _commands)
		{
			environment = _environment;
			commands = _commands;
		}

		protected void AddMenuItem(string _name, UICommandID _id)
		{
			AddMenuItem(_name, _id, Shortcut.None);
		}

		/// <summary>
		/// The shortcut is only shown beside the caption: the menu is not attached to a control, so
		/// the key itself is handled by the grid and its window's hidden menu.
		/// </summary>
		protected void AddMenuItem(string _name, UICommandID _id, Shortcut _shortcut)
		{
			items.Add(new ContextMenuItemUpdatable(_name, this, environment, commands.GetCommand(_id), false, _shortcut));
		}

		/// <summary>
		/// Re-reads the command's state each time the menu opens (used for Paste, whose state
		/// follows the clipboard).
		/// </summary>
		protected void AddMenuItemForceUpdate(string _name, UICommandID _id, Shortcut _shortcut)
		{
			items.Add(new ContextMenuItemUpdatable(_name, this, environment, commands.GetCommand(_id), true, _shortcut));
		}

		protected void AddDelimiter()
		{
			items.Add(new ContextMenuItemUpdatable("-", this));
		}
	}

	/// <summary>
	/// Menu of a tradeable symbol cell (column 0).
	/// </summary>
	class GridTrSymbolPopupMenu : ContextMenuBase
	{
		public GridTrSymbolPopupMenu(IEnvironment _environment, ICommandsCollection _commands)
			: base(_environment, _commands)
		{
			AddMenuItem(ResourceStr.FormatInstrumentMenuItem, UICommandID.FormatInstrumentsWithAdding);
			AddMenuItem(ResourceStr.InsertInformationInstrumentMenuItem, UICommandID.InsertInformationalSymbol);
			AddMenuItem(ResourceStr.RemoveInstrumentMenuItem, UICommandID.ClearInstrument, Shortcut.Del);
			AddMenuItem(ResourceStr.DeleteRowMenuItem, UICommandID.DeleteRow);
			AddMenuItem(ResourceStr.CopyMenuItem, UICommandID.CopyGridSymbolsToClipboard, Shortcut.CtrlC);
			AddMenuItemForceUpdate(ResourceStr.PasteMenuItem, UICommandID.PasteGridSymbolsFromClipboard, Shortcut.CtrlV);
			AddDelimiter();
			AddMenuItem(ResourceStr.MoveUpMenuItem, UICommandID.MoveTradeableSymbolUp);
			AddMenuItem(ResourceStr.MoveDownMenuItem, UICommandID.MoveTradeableSymbolDown);
		}
	}

	/// <summary>
	/// Menu of an informational symbol cell (columns 1 and up).
	/// </summary>
	class GridInfSymbolPopupMenu : ContextMenuBase
	{
		public GridInfSymbolPopupMenu(IEnvironment _environment, ICommandsCollection _commands)
			: base(_environment, _commands)
		{
			AddMenuItem(ResourceStr.FormatInstrumentMenuItem, UICommandID.FormatInstrumentsWithAdding);
			AddMenuItem(ResourceStr.RemoveInstrumentMenuItem, UICommandID.ClearInstrument, Shortcut.Del);
			AddMenuItem(ResourceStr.CopyMenuItem, UICommandID.CopyGridSymbolsToClipboard, Shortcut.CtrlC);
			AddMenuItemForceUpdate(ResourceStr.PasteMenuItem, UICommandID.PasteGridSymbolsFromClipboard, Shortcut.CtrlV);
			AddDelimiter();
			AddMenuItem(ResourceStr.MoveUpMenuItem, UICommandID.MoveInformationSymbolUp);
			AddMenuItem(ResourceStr.MoveDownMenuItem, UICommandID.MoveInformationSymbolDown);
		}
	}

	/// <summary>
	/// Menu of a selection of several cells: only what acts on many cells at once.
	/// </summary>
	class GridSymbolMultiSelectPopupMenu : ContextMenuBase
	{
		public GridSymbolMultiSelectPopupMenu(IEnvironment _environment, ICommandsCollection _commands)
			: base(_environment, _commands)
		{
			AddMenuItem(ResourceStr.RemoveInstrumentMenuItem, UICommandID.ClearInstrument, Shortcut.Del);
			AddMenuItem(ResourceStr.DeleteRowMenuItem, UICommandID.DeleteRow);
			AddMenuItem(ResourceStr.CopyMenuItem, UICommandID.CopyGridSymbolsToClipboard, Shortcut.CtrlC);
			AddMenuItemForceUpdate(ResourceStr.PasteMenuItem, UICommandID.PasteGridSymbolsFromClipboard, Shortcut.CtrlV);
		}
	}
}
