/*
 * Adds a strategy through the wrapped business command and passes it a default name that no
 * existing strategy already has.
 */
namespace DormeMex.commands
{
	using PMAdapterInterface.portfolio;
	using DormeMex.Strings;

	internal class AddStrategyCommand_UI : UIBaseWrapCommand
	{
		private IPortfolioManager portfolioManager;

		public AddStrategyCommand_UI( UICommandContext _context ) : base( UICommandID.AddStrategy, _context )
		{
			m_enabled = true;
			portfolioManager = _context.PortfolioManager;
		}
		public override void Do()
		{
			int number = 1;
			string name = ResourceStr.Strategy + number;
			for( int i = 0; i < portfolioManager.Strategies.Count; i++ )
			{
				if( portfolioManager.Strategies[ i ].Name == name )
				{
					name = ResourceStr.Strategy + ( ++number );
					// Setting i to -1 rescans the whole list after each clash. With names ending
					// in 1 and 2 already taken, the number goes 1, 2, 3 and the name ending in 3
					// is passed.
					i = -1;
				}
			}
			base.Do( name );
		}
	}
}
