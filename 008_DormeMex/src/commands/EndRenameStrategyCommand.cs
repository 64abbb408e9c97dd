/*
 * Registers the end-rename command under its ID, enabled on creation. Its Do takes an argument,
 * ignores it and has no effect.
 */
using PMAdapterInterface.portfolio;
namespace DormeMex.commands
{
	public class EndRenameStrategyCommand : UIBaseCommand
	{
		private IPortfolioManager portfolioManager;

		public EndRenameStrategyCommand( UICommandContext _context ) : base( UICommandID.EndRenameStrategy, _context )
		{
			portfolioManager = _context.PortfolioManager;
			m_enabled = true;
		}

		public override void Do( object _e )
		{
		}
	}
}
