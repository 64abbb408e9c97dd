/*
 * Runs the back-test business command only when instrument verification succeeds. A verification
 * failure is shown in a message box, and the back test is skipped.
 */
namespace DormeMex.commands
{
	using System;

	using PMAdapterInterface.environment;
	using DormeMex.Common;
	using PortfolioCommon;

    internal class BackTestCommand_UI : UIBaseWrapCommand
    {
		private IEnvironment env;

        public BackTestCommand_UI(UICommandContext _context)
            : base(UICommandID.BackTest, _context)
        {
			env = _context.Environment;
            m_enabled = true;
        }

        public override void Do()
        {
			// Хак, для проверки инструментов до выполнения операции бэктеста
			// Т.к. для бэктеста требуются инструменты
			try
			{
				// Both steps can throw VerifyingException, which returns before base.Do. Other
				// exception types are not caught here.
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
