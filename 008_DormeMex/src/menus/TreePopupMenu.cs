/*
 * Builds context menus for tree nodes from command IDs. TreePopupMenuBase looks up each
 * UICommandID in the commands collection and wraps the command in a TreeContextMenuItemUpdatable
 * kept in items; subclasses add their entries in their constructors, in menu order. Show stores
 * the clicked node before opening the menu, and OnDeleteKey runs the optional delete command when
 * it is enabled.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using DormeMex.commands;
using PMAdapterInterface.environment;
using DormeMex.Strings;

namespace DormeMex.menus
{
	public class TreePopupMenuBase : ContextMenu
	{
		IEnvironment environment;
		ICommandsCollection commands;
		TreeNodeAdv node;
		/// <summary>
		/// Stays null when the two-argument constructor is used, as TreeSymbolListPopupMenu does;
		/// OnDeleteKey then returns without doing anything.
		/// </summary>
		protected PMAdapterInterface.commands.ICommand onDeleteCommand;

		/// <summary>
		/// Chains to the two-argument constructor first, so commands is already set when the delete
		/// command is looked up.
		/// </summary>
		public TreePopupMenuBase(IEnvironment _environment, ICommandsCollection _commands, UICommandID _onDeleteCommand):
			this(_environment, _commands)
		{
			onDeleteCommand = _commands.GetCommand(_onDeleteCommand);
		}

		/// <summary>
		/// Being a field initializer, the list exists before any constructor body runs, including
		/// the subclass constructors that call AddMenuItem.
		/// </summary>
		readonly List<TreeContextMenuItemUpdatable> items = new List<TreeContextMenuItemUpdatable>();
		
		public TreePopupMenuBase(IEnvironment _environment, ICommandsCollection _commands)
		{
			this.environment = _environment;
			this.commands = _commands;
		}

		protected void AddMenuItem(string _name, UICommandID _id)
		{
			// node is still null while subclass constructors add items, so each item is created
			// with a null node; the node passed to Show is reachable later through Node, since
			// every item also receives this menu.
			items.Add(new TreeContextMenuItemUpdatable(_name, this, environment, commands.GetCommand(_id), node, false));
		}

		protected void AddMenuItemForceUpdate(string _name, UICommandID _id)
		{
			// Differs from AddMenuItem only by passing true for the last flag; every Paste entry
			// in the menus below is added this way.
			items.Add(new TreeContextMenuItemUpdatable(_name, this, environment, commands.GetCommand(_id), node, true));
		}

		protected void AddDelimiter()
		{
			// Adds an entry captioned "-" with no command, placed between groups of entries.
			items.Add(new TreeContextMenuItemUpdatable("-", this));
		}

		public TreeNodeAdv Node
		{
			get	{	return node;	}
		}

		public void Show(Control control, Point pos, TreeNodeAdv _node)
		{
			// Stored before the menu opens, so Node returns the clicked node while the menu is
			// shown.
			this.node = _node;
			base.Show(control, pos);
		}

		/// <summary>
		/// Enabled is checked before Do, so a delete-key press is ignored while the command is
		/// unavailable.
		/// </summary>
		public void OnDeleteKey()
		{
			if (onDeleteCommand == null) return;
			if (onDeleteCommand.Enabled)
			{
				onDeleteCommand.Do();
			}
		}
	}

	class TreeStrategyPopupMenu : TreePopupMenuBase
	{
		/// <summary>
		/// The delete-key command comes from the caller and is separate from the RemoveStrategy
		/// menu entry.
		/// </summary>
		public TreeStrategyPopupMenu(IEnvironment _environment, ICommandsCollection _commands, UICommandID _onDeleteCommand)
			: base(_environment, _commands, _onDeleteCommand)
		{
			AddMenuItem(ResourceStr.ShowPropertiesMenuItem, UICommandID.ShowStrategyProperties);
			AddMenuItem(ResourceStr.ShowSignalsMenuItem, UICommandID.ShowStrategySignals);
			AddMenuItem(ResourceStr.CloneStrategyMenuItem, UICommandID.CloneStrategy);
			AddMenuItem(ResourceStr.DeleteStrategyMenuItem, UICommandID.RemoveStrategy);
			AddMenuItem(ResourceStr.RenameStrategyMenuItem, UICommandID.BeginRenameStrategy);
			AddMenuItemForceUpdate(ResourceStr.PasteMenuItem, UICommandID.PasteToStrategy);
			AddDelimiter();
			AddMenuItem(ResourceStr.MoveUpMenuItem, UICommandID.MoveStrategyUp);
			AddMenuItem(ResourceStr.MoveDownMenuItem, UICommandID.MoveStrategyDown);
			AddDelimiter();
			AddMenuItem(ResourceStr.ExpandMenuItem, UICommandID.TreeExpandAll);
			AddMenuItem(ResourceStr.CollapseMenuItem, UICommandID.TreeCollapseAll);
		}
	}

	class TreeTrSymbolPopupMenu : TreePopupMenuBase
	{
		public TreeTrSymbolPopupMenu(IEnvironment _environment, ICommandsCollection _commands, UICommandID _onDeleteCommand)
			: base(_environment, _commands, _onDeleteCommand)
		{
			AddMenuItem(ResourceStr.FormatInstrumentMenuItem, UICommandID.FormatTradeableInstrument);
			AddMenuItem(ResourceStr.RemoveInstrumentMenuItem, UICommandID.RemoveTradeableInstrument);
			AddMenuItem(ResourceStr.InsertInformationInstrumentMenuItem, UICommandID.InsertInformationalSymbol);
			AddMenuItem(ResourceStr.CopyMenuItem, UICommandID.CopySymbolsRow);
			AddMenuItemForceUpdate(ResourceStr.PasteMenuItem, UICommandID.PasteToTradeableSymbol);
			AddDelimiter();
			AddMenuItem(ResourceStr.MoveUpMenuItem, UICommandID.MoveTradeableSymbolUp);
			AddMenuItem(ResourceStr.MoveDownMenuItem, UICommandID.MoveTradeableSymbolDown);
		}
	}

	class TreeMultiTrSymbolPopupMenu : TreePopupMenuBase
	{
		public TreeMultiTrSymbolPopupMenu(IEnvironment _environment, ICommandsCollection _commands, UICommandID _onDeleteCommand)
			: base(_environment, _commands, _onDeleteCommand)
		{
			AddMenuItem(ResourceStr.RemoveInstrumentMenuItem, UICommandID.RemoveTradeableInstrument);
			AddMenuItem(ResourceStr.CopyMenuItem, UICommandID.CopySymbolsRow);
		}
	}

	/// <summary>
	/// Here the remove entry is bound to ClearInstrument and formatting to
	/// FormatSymbolsWithoutAdding.
	/// </summary>
	class TreeInfSymbolPopupMenu : TreePopupMenuBase
	{
		public TreeInfSymbolPopupMenu(IEnvironment _environment, ICommandsCollection _commands, UICommandID _onDeleteCommand)
			: base(_environment, _commands, _onDeleteCommand)
		{
			AddMenuItem(ResourceStr.FormatInstrumentMenuItem, UICommandID.FormatSymbolsWithoutAdding);
			AddMenuItem(ResourceStr.RemoveInstrumentMenuItem, UICommandID.ClearInstrument);
			AddMenuItem(ResourceStr.CopyMenuItem, UICommandID.CopyGridSymbolsToClipboard);
			AddDelimiter();
			AddMenuItem(ResourceStr.MoveUpMenuItem, UICommandID.MoveInformationSymbolUp);
			AddMenuItem(ResourceStr.MoveDownMenuItem, UICommandID.MoveInformationSymbolDown);
		}
	}

	/// <summary>
	/// Built without a delete command, so OnDeleteKey does nothing for this menu.
	/// </summary>
	class TreeSymbolListPopupMenu : TreePopupMenuBase
	{
		public TreeSymbolListPopupMenu(IEnvironment _environment, ICommandsCollection _commands)
			: base(_environment, _commands)
		{
			AddMenuItem(ResourceStr.InsertInstrumentsMenuItem, UICommandID.InsertTradeableSymbol);
			AddMenuItem(ResourceStr.ImportInstrumentListMenuItem, UICommandID.ImportInstrumentList);
			AddMenuItem(ResourceStr.ExportSymbolListMenuItem, UICommandID.ExportInstrumentList);
			AddMenuItem(ResourceStr.CopyMenuItem, UICommandID.CopySymbolList);
			AddMenuItemForceUpdate(ResourceStr.PasteMenuItem, UICommandID.PasteToSymbolList);
			AddDelimiter();
			AddMenuItem(ResourceStr.ExpandMenuItem, UICommandID.TreeExpandAll);
			AddMenuItem(ResourceStr.CollapseMenuItem, UICommandID.TreeCollapseAll);
		}
	}
}
