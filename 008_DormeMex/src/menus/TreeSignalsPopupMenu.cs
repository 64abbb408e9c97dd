/*
 * Defines three context menus for a signal tree, each built in its constructor by binding
 * resource-string labels to UI command IDs through the shared base class, in display order. The
 * list menu adds, copies, pastes and expands or collapses; the single-signal menu formats,
 * removes, copies and reorders; the multi-signal menu only removes and copies.
 */
using System.Windows.Forms;

using DormeMex.commands;
using DormeMex.Strings;

using PMAdapterInterface.environment;


namespace DormeMex.menus
{
	internal class TreeSignalsPopupMenu : TreePopupMenuBase
	{
		public TreeSignalsPopupMenu(IEnvironment _environment, ICommandsCollection _commands)
			: base(_environment, _commands)
		{
			AddMenuItem(ResourceStr.AddSignalsMenuItem, UICommandID.AddSignals);

            AddMenuItem(ResourceStr.CopyMenuItem, UICommandID.CopySignalList);
            // Paste is the only item in these menus registered through the force-update variant.
            AddMenuItemForceUpdate(ResourceStr.PasteMenuItem, UICommandID.PasteToSignalList);

			AddDelimiter();

			AddMenuItem(ResourceStr.ExpandMenuItem, UICommandID.TreeExpandAll);
			AddMenuItem(ResourceStr.CollapseMenuItem, UICommandID.TreeCollapseAll);
		}
	}

	internal class TreeSignalPopupMenu : TreePopupMenuBase
	{
		public TreeSignalPopupMenu(IEnvironment _environment, ICommandsCollection _commands,
			UICommandID _onDeleteCommand)
			: base(_environment, _commands, _onDeleteCommand)
		{
			AddMenuItem(ResourceStr.FormatSignalMenuItem, UICommandID.FormatSignal);
			AddMenuItem(ResourceStr.RemoveSignalMenuItem, UICommandID.RemoveSignal);
			AddMenuItem(ResourceStr.CopyMenuItem, UICommandID.CopySignal);

			AddDelimiter();

			// Reordering sits below a delimiter, apart from the editing items.
			AddMenuItem(ResourceStr.MoveUpMenuItem, UICommandID.MoveSignalUp);
			AddMenuItem(ResourceStr.MoveDownMenuItem, UICommandID.MoveSignalDown);
		}
	}

	internal class TreeMultiSignalPopupMenu : TreePopupMenuBase
	{
		public TreeMultiSignalPopupMenu(IEnvironment _environment, ICommandsCollection _commands,
			UICommandID _onDeleteCommand)
			: base(_environment, _commands, _onDeleteCommand)
		{
			AddMenuItem(ResourceStr.RemoveSignalMenuItem, UICommandID.RemoveSignal);
			AddMenuItem(ResourceStr.CopyMenuItem, UICommandID.CopySignal);
		}
	}
}
