/*
 * Binds menu items to commands looked up by ID. Each MenuItemUpdatable keeps its item's Enabled
 * flag equal to the command's Enabled and runs the command on click. The flag is synced at
 * construction and on every Changed event from the command. Items registered with an owner strip
 * are also synced each time that strip is activated. ConditionalCommandItem checks Enabled again
 * before running. MenuUpdatable keeps every wrapper so its Dispose can unhook them all.
 * ContextMenuItemUpdatable applies the same scheme to a classic context menu item that it creates
 * and appends to the menu.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Aga.Controls.Tree;
using DevAge.Shell;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;


using DormeMex.menus;
using DormeMex.commands;
using ICommandsCollection = DormeMex.commands.ICommandsCollection;

namespace DormeMex.views
{
	public class MenuUpdatable : IDisposable
	{
		private readonly ICommandsCollection commands;
		private readonly List<MenuItemUpdatable> items = new List<MenuItemUpdatable>();
		private readonly MenuStrip owner;


		public MenuUpdatable( IEnvironment _environment, ICommandsCollection _commands, MenuStrip _owner )
		{
			commands = _commands;
			owner = _owner;
		}

		public void RegisterItem( ToolStripMenuItem item, UICommandID _id )
		{
			// The command is resolved once, at registration, and the wrapper keeps that instance
			// for its lifetime.
			items.Add( new MenuItemUpdatable( item, commands.GetCommand( _id ) ) );
		}

		public void RegisterItemUpdateOnShow( ToolStripMenuItem item, UICommandID _id )
		{
			// Passing the owner also refreshes Enabled whenever the menu strip is activated, not
			// only when the command raises Changed.
			items.Add( new MenuItemUpdatable( item, commands.GetCommand( _id ), owner ) );
		}


		public void RegisterConditionalCommandItem( ToolStripMenuItem item, UICommandID _id )
		{
			items.Add( new ConditionalCommandItem( item, commands.GetCommand( _id ) ) );
		}

		public void Dispose()
		{
			// Only event subscriptions are removed; the menu items stay in the strip and the list
			// keeps its wrappers.
			foreach( var item in items )
			{
				item.Dispose();
			}
		}
	}

	internal class MenuItemUpdatable : IDisposable
	{
		protected readonly ToolStripMenuItem item;
		protected readonly ICommand command;
		private readonly MenuStrip owner;

		public MenuItemUpdatable( ToolStripMenuItem _item, ICommand _command )
			: this( _item, _command, null )
		{
		}

		public MenuItemUpdatable( ToolStripMenuItem _item, ICommand _command, MenuStrip _owner )
		{
			item = _item;
			command = _command;
			
			owner = _owner;
			
			item.Click += ClickHandler;
			
			command.Changed += CommandChangedHandler;

			// Initial sync, so the item shows the command's current state before any Changed event
			// arrives.
			UpdateState();

			if( owner != null )
			{
				owner.MenuActivate += OnMenuActivate;
			}
		}

		private void UpdateState()
		{
			item.Enabled = command.Enabled;
		}

		private void CommandChangedHandler( object data )
		{
			UpdateState();
		}

		private void ClickHandler( object sender, EventArgs e )
		{
			Do();
		}

		protected virtual void Do()
		{
			command.Do();
		}

		private void OnMenuActivate( object sender, EventArgs e )
		{
			UpdateState();
		}

		/// <summary>
		/// Unhooks the handlers the constructor attached; the MenuActivate hook exists only when an
		/// owner was given.
		/// </summary>
		public void Dispose()
		{
			item.Click -= ClickHandler;
			command.Changed -= CommandChangedHandler;
			if( owner != null )
			{
				owner.MenuActivate -= OnMenuActivate;
			}
		}
	}

	internal class ConditionalCommandItem : MenuItemUpdatable
	{
		public ConditionalCommandItem( ToolStripMenuItem _item, ICommand _command )
			: base( _item, _command )
		{
		}

		/// <summary>
		/// Enabled is checked again at click time, so a click is ignored while the command is
		/// disabled, even if the item's flag has not caught up.
		/// </summary>
		protected override void Do()
		{
			if( command.Enabled )
			{
				command.Do();
			}
		}
	}

	internal class ContextMenuItemUpdatable< TMenu >
		where TMenu : ContextMenuBase, IMenuAction
	{
		protected readonly TMenu menu;
		private IEnvironment environment;

		private readonly System.Windows.Forms.MenuItem item;
		protected readonly ICommand command;

		public ContextMenuItemUpdatable( string _name, TMenu _menu, IEnvironment _environment , ICommand _command )
		{
			this.menu = _menu;
			this.environment = _environment;

			// The click handler is bound when the item is created, and the item is appended to the
			// given menu.
			item = new System.Windows.Forms.MenuItem( _name, this.ClickHandler );

			this.menu.MenuItems.Add( this.item );

			command = _command;

			command.Changed += this.CommandChangedHandler;
			UpdateState();
		}

		private void UpdateState()
		{
			this.item.Enabled = command.Enabled;
		}

		private void CommandChangedHandler( object data )
		{
			UpdateState();
		}

		/// <summary>
		/// This overload only appends a text item; command stays null and no click or Changed
		/// handler is wired.
		/// </summary>
		public ContextMenuItemUpdatable( string _name, TMenu _menu )
		{
			this.menu = _menu;

			this.menu.MenuItems.Add( _name );
		}

		private void ClickHandler( object sender, EventArgs e )
		{
			this.Do();
		}

		protected virtual void Do()
		{
			command.Do();
		}

	}
}
