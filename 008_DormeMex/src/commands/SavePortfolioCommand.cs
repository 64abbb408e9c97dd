/*
 * Saves the workspace and tracks whether saving is needed. The command starts disabled, any
 * workspace change enables it, and a successful save or DisableSave turns it off again.
 */
using System;
using System.Windows.Forms;

using DormeMex.windows;
using DormeMex.views;
using DormeMex.Common;
using PMAdapterInterface.environment;
namespace DormeMex.commands
{
	public class SavePortfolioCommand : UIBaseCommand
	{
		private UICommandContext context;
		public SavePortfolioCommand( UICommandContext _context ) : base( UICommandID.SavePortfolio, _context )
		{
			context = _context;
			m_enabled = false;
			AddChangeCategory( ChangesCategory.WorkspaceChange );
		}

		public override void Do()
		{
			// If SaveWorkspace returns true, the command stays disabled; if it returns false, it
			// stays enabled so the save can be retried. The base change event then lets listeners
			// refresh.
			m_enabled = !context.UIEnvironment.WorkspaceManager.SaveWorkspace();		
			base.OnChangeEvent( null );
		}

		/// <summary>
		/// Subscribed for workspace changes, so any change enables saving.
		/// </summary>
		protected void OnChangeEvent( object data )
		{
			m_enabled = true;
			
			base.OnChangeEvent( data );
		}

		public void DisableSave()
		{
			m_enabled = false;
			base.OnChangeEvent( null );
		}

		protected override void AddChangeCategory( ChangesCategory category )
		{
			// The subscription uses this class's OnChangeEvent, which enables the command, and the
			// category is recorded in m_subscribed_events.
			m_environment.ChangesNotifier.Subscribe( category, new ChangesHandler( OnChangeEvent ) );
			m_subscribed_events.Add( category );
		}
	}
}
