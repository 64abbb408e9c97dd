/*
 * Adds one item to a WinForms context menu and binds it to a command: the item's Enabled follows
 * command.Enabled each time the command raises Changed, and also on each menu popup when force
 * update is set; a click runs command.Do(). The two-argument constructor only adds a plain text
 * item with no command.
 */
using System.Windows.Forms;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;

namespace DormeMex.menus
{
    class ContextMenuItemUpdatable
    {
        ContextMenu menu;
        IEnvironment environment;
        MenuItem item;
        ICommand command;

        public ContextMenuItemUpdatable(string _name, ContextMenu _menu, IEnvironment _environment, ICommand _command)
            : this(_name, _menu, _environment, _command, false, Shortcut.None)
        {
        }

        public ContextMenuItemUpdatable(string _name, ContextMenu _menu, IEnvironment _environment, ICommand _command, bool _force_update, Shortcut _shortcut)
        {
            menu = _menu;
            environment = _environment;
            item = new MenuItem(_name, ClickHandler);
            // The short constructor passes Shortcut.None, so such items have no shortcut.
            item.Shortcut = _shortcut;
            menu.MenuItems.Add(item);
            command = _command;
            command.Changed += CommandChangedHandler;
            // Sets the initial state, so the item is right before any Changed event arrives.
            UpdateState();
            if (_force_update)
            {
                // Re-reading Enabled on every popup also catches state changes that raise no
                // Changed event.
                menu.Popup += new System.EventHandler(OnPopUp);
            }
        }

        /// <summary>
        /// The item and command fields stay null here, so no handler is attached.
        /// </summary>
        public ContextMenuItemUpdatable(string _name, ContextMenu _menu)
        {
            menu = _menu;
            menu.MenuItems.Add(_name);
        }

        void UpdateState()
        {
            item.Enabled = command.Enabled;
        }

        void CommandChangedHandler(object data)
        {
            UpdateState();
        }

        void OnPopUp(object sender, System.EventArgs e)
        {
            UpdateState();
        }

        void ClickHandler(object sender, System.EventArgs e)
        {
            command.Do();
        }
    }
}
