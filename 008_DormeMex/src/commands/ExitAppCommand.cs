/*
 * Exits the application by calling the workspace manager of the UI environment held in the stored
 * command context.
 */
using System.Windows.Forms;
using DormeMex.Common;
namespace DormeMex.commands
{
	public class ExitAppCommand : UIBaseCommand
	{
		private UICommandContext context;
		public ExitAppCommand(UICommandContext _context) : base(UICommandID.ExitApp, _context)
		{
			context = _context;
			m_enabled = true;
		}

		public override void Do()
		{
			context.UIEnvironment.WorkspaceManager.ExitApp();
		}
	}
}
