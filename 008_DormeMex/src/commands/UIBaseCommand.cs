/*
 * Base of the UI commands. It keeps the ID and the UI environment, and registers each instance
 * with the context's factory before the derived constructor body runs.
 */
using System;
using PortfolioCommon;
using DormeMex.Common;

namespace DormeMex.commands
{
    public abstract class UIBaseCommand : BaseCommand
    {
		protected readonly UICommandID id;
		protected readonly IUIEnvironment UIEnvironment;
		public UIBaseCommand( UICommandID _id, UICommandContext _context ) : base( _context.Environment )
		{
			id = _id;
			UIEnvironment = _context.UIEnvironment;
            _context.UICommandFactory.AddCommand(id, this);
		}
    }
}
