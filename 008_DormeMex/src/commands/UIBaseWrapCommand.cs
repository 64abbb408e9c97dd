/*
 * Mirrors a business-layer command in the UI, forwarding Do calls and reporting that command's
 * enabled state as its own.
 */
namespace DormeMex.commands
{
	using System;
	using System.Windows.Forms;
	using DormeMex.Common;
	using PMAdapterInterface.commands;
	using PMAdapterInterface.environment;
	using PMAdapterInterface.portfolio;

    internal class UIBaseWrapCommand : UIBaseCommand
	{
		protected readonly IUIEnvironment uIEnvironment;
		private ICommand blCommand;

		public UIBaseWrapCommand( UICommandID _id, UICommandContext _context ) : base( _id, _context )
		{
			uIEnvironment = _context.UIEnvironment;
			// The UI ID is cast to CommandID, so the two enums must share numeric values for the
			// matching command to be found.
			blCommand = _context.PortfolioManager.Commands.GetCommand( (CommandID)id );
			// Changed events from the business command reach this command's change handlers.
			// UpdateState then copies the current enabled flag.
			blCommand.Changed += new ChangesHandler( OnChangeEvent );
			UpdateState();
		}
		public override void Do()
		{
			try
			{
				blCommand.Do();
			}
			catch( Exception ex )
			{
				// Any exception from the wrapped command is shown in full in a message box instead
				// of propagating to the caller.
				MessageBox.Show( ex.ToString() );
			}
		}
		public override void Do( object _data )
		{
			try
			{
				blCommand.Do( _data );
			}
			catch( Exception ex )
			{
				MessageBox.Show( ex.ToString() );
			}
		}

		public override bool Enabled
		{
			get
			{
				return blCommand.Enabled;
			}
		}
		public override bool UpdateState()
		{
			bool oldEnabled = m_enabled;
			m_enabled = blCommand.Enabled;
			// Returns true only when the flag changed, for example from false to true.
			return ( !( m_enabled == oldEnabled ) );
		}
	}
}
