/*
 * Binds a tree popup menu item to a command in the same way as the plain context menu item:
 * Enabled follows the command's Changed event, and also each popup when force update is set. A
 * click passes the menu's current Node to command.Do.
 */
using System.Windows.Forms;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;
using Aga.Controls.Tree;
using DormeMex.Common;

namespace DormeMex.menus
{
    class TreeContextMenuItemUpdatable
    {
        TreePopupMenuBase menu;
        IEnvironment environment;
        MenuItem item;
        ICommand command;

        public TreeContextMenuItemUpdatable(string _name, TreePopupMenuBase _menu, IEnvironment _environment, ICommand _command, TreeNodeAdv node, bool _force_update)            
        {
            menu = _menu;
            environment = _environment;
            item = new MenuItem(_name, ClickHandler);
            menu.MenuItems.Add(item);
            command = _command;
            command.Changed += CommandChangedHandler;
            UpdateState();
            if (_force_update)
            {
                menu.Popup += new System.EventHandler(OnPopUp);
            }
        }

        /// <summary>
        /// Adds a text-only item; the item and command fields stay null, so no handler is attached.
        /// </summary>
        public TreeContextMenuItemUpdatable(string _name, TreePopupMenuBase _menu)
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
            // menu.Node is read when the item is clicked, not when the item is built.
            command.Do(menu.Node);
        }
    }
}
