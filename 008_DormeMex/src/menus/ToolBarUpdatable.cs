using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DormeMex.commands;
using PMAdapterInterface.environment;

namespace DormeMex.menus {
	/// <summary>
	/// Owns the ToolbarItemUpdatable wrappers created through it, and disposing it detaches all of
	/// them.
	/// </summary>
	class ToolBarUpdatable: IDisposable {
		private readonly ICommandsCollection commands;
		private readonly MenuStrip owner;
		private readonly List<ToolbarItemUpdatable> items = new List<ToolbarItemUpdatable>();

		/// <summary>
		/// Constructors
		/// </summary>
		/// <param name="_environment"></param>
		/// <param name="_commands"></param>
		/// <param name="_owner"></param>
		public ToolBarUpdatable(IEnvironment _environment, ICommandsCollection _commands, MenuStrip _owner) {
			this.commands = _commands;
			owner = _owner;
		}

		/// <summary>
		/// Registers the specified menu item with the specified command identifier.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="_id">The _id.</param>
		public void RegisterItem(ToolStripButton item, UICommandID _id) {
			// Each call adds a new wrapper. Registering the same button twice attaches two click
			// handlers and runs the command twice per click.
			items.Add(new ToolbarItemUpdatable(item, commands.GetCommand(_id)));
		}

		/// <summary>
		/// Registers the item update on show.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="_id">The _id.</param>
		public void RegisterItemUpdateOnShow(ToolStripButton item, UICommandID _id) {
			// Same as RegisterItem, except that the wrapper also gets the owning strip.
			items.Add(new ToolbarItemUpdatable(item, commands.GetCommand(_id), owner));
		}

		#region IDisposable Members
		/// <summary>
		/// The list is not cleared, so a second Dispose detaches again, which is harmless for
		/// handlers already removed.
		/// </summary>
		public void Dispose() {
			foreach (var item in items) {
				item.Dispose();
			}
		}
		#endregion
	}
}
