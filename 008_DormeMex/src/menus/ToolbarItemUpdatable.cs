/*
 * Binds one toolbar button to one command: a click on the button runs the command's Do, and each
 * Changed event from the command copies its Enabled flag onto the button. The constructor
 * subscribes both handlers and sets the starting state at once; Dispose removes the same two
 * handlers.
 */
using System;
using System.Windows.Forms;
using DormeMex.commands;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;

namespace DormeMex.menus {
	class ToolbarItemUpdatable: IDisposable {
		private readonly ToolStrip owner;
		protected readonly ToolStripButton item;
		protected readonly ICommand command;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="_item"></param>
		/// <param name="_command"></param>
		public ToolbarItemUpdatable(ToolStripButton _item, ICommand _command):this(_item, _command, null) { }

		/// <param name="_item"></param>
		/// <param name="_command"></param>
		/// <param name="_owner"></param>
		public ToolbarItemUpdatable(ToolStripButton _item, ICommand _command, ToolStrip _owner) {
			item = _item;
			command = _command;
			owner = _owner;
			// As long as these subscriptions stand, the command's Changed event holds a reference
			// to this wrapper and, through it, to the button; only Dispose releases that link.
			item.Click += ClickHandler;
			command.Changed += CommandChangedHandler;
			UpdateState();
		}

		private void UpdateState() { item.Enabled = command.Enabled; }

		private void CommandChangedHandler(object data) { UpdateState(); }

		private void ClickHandler(object sender, EventArgs e) { Do(); }

		/// <summary>
		/// Do
		/// </summary>
		protected virtual void Do() {
			command.Do();
		}

		#region IDisposable Members
		public void Dispose() {
			item.Click -= ClickHandler;
			command.Changed -= CommandChangedHandler;
		}
		#endregion
	}
}
