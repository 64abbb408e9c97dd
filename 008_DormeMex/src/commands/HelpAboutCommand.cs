/*
 * Registers the help-about command under its ID, enabled on creation, with a Do that has no
 * effect.
 */
using System.Windows.Forms;

namespace DormeMex.commands
{
	public class HelpAboutCommand : UIBaseCommand
    {
		public HelpAboutCommand(UICommandContext _context) : base(UICommandID.HelpAbout, _context)
		{
			m_enabled = true;
		}

		public override void Do()
		{
		}
	}
}
