/*
 * Holds the environment and portfolio manager together for code that needs both. The references
 * are fixed at construction.
 */
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PortfolioCommon
{
	public class CommandContext
	{
		readonly IEnvironment environment;
		readonly IPortfolioManager portfolioManager;

		public CommandContext(IEnvironment _environment, IPortfolioManager _portfolioManager)
		{
			environment = _environment;
			portfolioManager = _portfolioManager;
		}

		public IEnvironment Environment
		{
			get { return environment; }
		}

		public IPortfolioManager PortfolioManager
		{
			get { return portfolioManager; }
		}
	}
}
