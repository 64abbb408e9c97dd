/*
 * Extends the base command context with the UI environment and the UI command factory. Every
 * UIBaseCommand reads both in its constructor and registers itself in that factory, and the hotkey
 * commands use the factory to look up grid commands by ID.
 */
namespace DormeMex.commands
{
	using DormeMex.Common;
	using DormeMex.windows;
	using PMAdapterInterface.portfolio;
	using PortfolioCommon;

	using PMAdapterInterface.environment;


	public class UICommandContext : CommandContext
	{
		private IUIEnvironment uIEnvironment;
		private UICommandsFactory uICommandsFactory;
		public UICommandContext(IEnvironment _environment , IPortfolioManager _portfolioManager, IUIEnvironment _UIEnvironment, UICommandsFactory _uICommandsFactory) : base(_environment,_portfolioManager)
		{
			uIEnvironment = _UIEnvironment;
			uICommandsFactory = _uICommandsFactory;
		}

		public IUIEnvironment UIEnvironment
		{
			get
			{
				return uIEnvironment;
			}
		}

		public UICommandsFactory UICommandFactory
		{
			get
			{
				return uICommandsFactory;
			}
		}
	}
}
