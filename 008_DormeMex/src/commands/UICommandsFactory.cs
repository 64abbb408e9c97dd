using System.Collections.Generic;
using DormeMex.Common;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;
using PortfolioCommon;

namespace DormeMex.commands {
	/// <summary>
	/// Creates <see cref="UICommandID"/>s, <see cref="ICommand"/>s and <see cref="IDynamicCommand"/>s. 
	/// </summary>
	public class UICommandsFactory: ICommandsCollection {
		private readonly UICommandContext context;

		//Стандартная реализация UI-команд, с добавлением нужных элементов для UI
		private readonly Dictionary<UICommandID, BaseCommand> m_wrappedCommands = new Dictionary<UICommandID, BaseCommand>();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="_environment"></param>
		/// <param name="_portfolioManager"></param>
		/// <param name="_UIEnvironment"></param>
		public UICommandsFactory(IEnvironment _environment, IPortfolioManager _portfolioManager, IUIEnvironment _UIEnvironment){
			// The context carries this factory. The command instances created below are not kept
			// here, and AddCommand is the public way into the lookup that GetCommand reads.
			context = new UICommandContext(_environment, _portfolioManager, _UIEnvironment, this);

			//Dynamic
			new AddStrategyCommand_UI(context);
			new BackTestCommand_UI(context);
			new OptimizationCommand_UI(context);

			//Static
			new NewPortfolioCommand(context);
			new SavePortfolioCommand(context);
			new SavePortfolioAsCommand(context);
			new LoadPortfolioCommand(context);
			new ExitAppCommand(context);
			new ViewDataRangeCommand(context);
			new ViewStrategyTreeCommand(context);
			new ViewSymbolListCommand(context);
			new ViewPortfolioSettingsCommand(context);
			new HelpAboutCommand(context);
			new EmptyCommand(context);
			new BeginRenameStrategyCommand(context);
			new EndRenameStrategyCommand(context);
			new TreeExpandAllCommand(context);
			new TreeCollapseAllCommand(context);
			new GridSelectAllStrategySymbolsCommand(context);
			new GoToFirstStrategyRowCommand(context);
			new GoToEndStrategyRowCommand(context);
			new CopyByHotkeyCommand(context);
			new PasteByHotkeyCommand(context);
			new DeleteByHotkeyCommand(context);

			//Дополненные UI command
			FillRowDirectedCommands(
				UICommandID.FormatSymbolsWithoutAdding,
				UICommandID.FormatInstrumentsWithAdding,
				UICommandID.ManualEditSymbol,
				UICommandID.InsertTradeableSymbol,
				UICommandID.FormatTradeableInstrument,
				UICommandID.InsertInformationalSymbol,
				UICommandID.DeleteRow,
				UICommandID.RemoveStrategy,
				UICommandID.MoveStrategyDown,
				UICommandID.MoveStrategyUp,
				UICommandID.ShowStrategyProperties,
				UICommandID.ShowStrategySignals,
				UICommandID.CloneStrategy,
				UICommandID.MoveTradeableSymbolDown,
				UICommandID.MoveTradeableSymbolUp,
				UICommandID.MoveInformationSymbolUp,
				UICommandID.MoveInformationSymbolDown,
				UICommandID.RemoveTradeableInstrument,
				UICommandID.ClearInstrument,
				UICommandID.CopyGridSymbolsToClipboard,
				UICommandID.PasteGridSymbolsFromClipboard,
				UICommandID.ShowPerformanceReport,
				UICommandID.ShowOptimizationReport,
				UICommandID.ImportInstrumentList,
				UICommandID.ExportInstrumentList,
				UICommandID.AddSignals,
				UICommandID.RemoveSignal,
				UICommandID.FormatSignal,
				UICommandID.MoveSignalUp,
				UICommandID.MoveSignalDown,
				UICommandID.CopySignal,
				UICommandID.PasteToSignalList,
				UICommandID.CopySignalList,
				UICommandID.CopySymbolList,
				UICommandID.PasteToStrategy,
				UICommandID.CopySymbolsRow,
				UICommandID.PasteToSymbolList,
				UICommandID.PasteToTradeableSymbol
				);

			// Refresh runs only after every command is built, with the portfolio manager's
			// commands first and then the stored ones.
			_portfolioManager.Commands.Refresh();
			foreach (var command in m_wrappedCommands) 
				command.Value.Refresh();
		}
		/// <summary>
		/// Each id gets a new UIBaseWrapCommand, including FormatSymbolsWithoutAdding. The indexer
		/// overwrites, so this replaces any command added under the same id by the constructors
		/// above, and a repeated id keeps the last wrapper.
		/// </summary>
		private void FillRowDirectedCommands(params UICommandID[] ids) {
			foreach (var id in ids) 
				m_wrappedCommands[id] = new UIBaseWrapCommand(id, context);
		}

		/// <summary>
		/// Exposes <see cref="UICommandContext"/>
		/// </summary>
		public UICommandContext Context { get { return context; } }

		#region ICommandsCollection Members
		/// <summary>
		/// Returns <see cref="ICommand"/> which has corresponding <see cref="UICommandID"/>
		/// </summary>
		/// <param name="id"><see cref="UICommandID"/></param>
		/// <returns></returns>
		public ICommand GetCommand(UICommandID id){ 
			// The dictionary indexer throws KeyNotFoundException for an id that was never
			// registered.
			return m_wrappedCommands[id];
		}

		/// <summary>
		/// Creates new instance of the <see cref="IDynamicCommand"/> which has desired <see cref="UICommandID"/> and context
		/// </summary>
		/// <param name="id"></param>
		/// <param name="_context"></param>
		/// <returns></returns>
		public IDynamicCommand CreateDynamicCommand(UICommandID id, ICurrentContext _context) { 
			// Each call builds a new command that is not stored here. The caller owns it, and
			// TreeViewActorBase disposes it when a drag ends.
			return context.PortfolioManager.Commands.CreateDynamicCommand((CommandID)id, _context);}
		#endregion

		/// <summary>
		/// Adds <see cref="ICommand"/> with corresponding <see cref="UICommandID"/> to the storage
		/// </summary>
		/// <param name="_id"></param>
		/// <param name="_command"></param>
		public void AddCommand(UICommandID _id, BaseCommand _command) {
			// Replaces an existing entry with the same id rather than failing.
			m_wrappedCommands[_id] = _command;
		}
	}
}
