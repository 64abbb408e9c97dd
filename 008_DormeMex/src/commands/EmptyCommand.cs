/*
 * Registers a command under the Empty ID that is enabled on creation and whose Do has no effect.
 */
using System.Windows.Forms;

using DormeMex.Common;

namespace DormeMex.commands
{
	public class EmptyCommand : UIBaseCommand
    {
		public EmptyCommand(UICommandContext _context) : base(UICommandID.Empty, _context)
		{
			m_enabled = true;
		}

		public override void Do()
		{
		}
	}
}
