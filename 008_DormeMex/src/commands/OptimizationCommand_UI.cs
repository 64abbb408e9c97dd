/*
 * Runs the optimization business command only when instrument verification succeeds. Otherwise it
 * shows the failure message and skips the run.
 */
namespace DormeMex.commands
{
	using System;
	using PMAdapterInterface.environment;
	using DormeMex.Common;
	using PortfolioCommon;

	internal class OptimizationCommand_UI : UIBaseWrapCommand
	{
		private IEnvironment env;

		public OptimizationCommand_UI( UICommandContext _context )
			: base( UICommandID.Optimize, _context )
		{
			env = _context.Environment;
			m_enabled = true;
		}

		public override void Do()
		{
			// Хак, для проверки инструментов до выполнения операции оптимизации
			// Т.к. для оптимизации требуются инструменты
			try
			{
				// Both steps can throw VerifyingException, which returns before base.Do. Other
				// exception types propagate.
				env.EventsGenerators.GetGenerator( EventsID.VerifyRequest ).Generate( null );
				UIEnvironment.Verify();
			}
			catch( VerifyingException ex )
			{
				ProductPathInfo.MessageBox( ex.Message );
				return;
			}
			base.Do();
		}
	}
}
