// Stands in for the host's portfolio engine: its command set. Every CommandID is enabled by the
// environment's current selections (and the clipboard or the recorded runs), tells Changed when
// those change, and does its work on the in-memory portfolio.
using System;
using System.Collections.Generic;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;
using PortfolioCommon;
using PortfolioCommon.grid;

namespace PortfolioManagerAdapter
{
	/// <summary>
	/// A command whose Enabled is asked of the portfolio each time, and re-announced on every
	/// change of selection, content, clipboard or results.
	/// </summary>
	class EngineCommand : BaseCommand
	{
		static readonly ChangesCategory[] watched =
		{
			ChangesCategory.CurrentSelectionChange, ChangesCategory.GridContentChange,
			ChangesCategory.StrategiesCollectionChange, ChangesCategory.SignalsCollectionChange,
			ChangesCategory.ClipBoardContentChange, ChangesCategory.CalculationResultsChange
		};

		readonly Func<bool> can;
		readonly Action<object> run;

		public EngineCommand(IEnvironment _environment, Func<bool> _can, Action<object> _run)
			: base(_environment)
		{
			can = _can;
			run = _run;
			foreach (ChangesCategory category in watched)
				AddChangeCategory(category);
		}

		/// <summary>
		/// A selection may point past a grid while a change is being told; such a command is
		/// simply not enabled.
		/// </summary>
		public override bool Enabled
		{
			get
			{
				try
				{
					return can();
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		public override bool UpdateState()
		{
			bool old = m_enabled;
			m_enabled = Enabled;
			return old != m_enabled;
		}

		public override void Do()
		{
			Do(null);
		}

		/// <summary>
		/// Menus pass their tree node here; only ManualEditSymbol and AddStrategy read the argument.
		/// </summary>
		public override void Do(object _data)
		{
			if (Enabled)
				run(_data);
		}
	}

	class CommandsCollection : ICommandsCollection, IDisposable
	{
		readonly PortfolioManager pm;
		readonly Dictionary<CommandID, EngineCommand> commands = new Dictionary<CommandID, EngineCommand>();

		void Add(CommandID _id, Func<bool> _can, Action _run)
		{
			commands.Add(_id, new EngineCommand(pm.Environment, _can, d => _run()));
		}

		public CommandsCollection(PortfolioManager _pm)
		{
			pm = _pm;
			PortfolioManager p = _pm;
			IEnvironment env = _pm.Environment;
			PortfolioClipboard clip = _pm.Clipboard;

			// Symbols
			Add(CommandID.FormatSymbolsWithoutAdding, () => p.SelectedFilledCells().Count != 0, () => p.FormatSymbols(false));
			Add(CommandID.FormatInstrumentsWithAdding, () => p.SelectedCells().Count != 0, () => p.FormatSymbols(true));
			commands.Add(CommandID.ManualEditSymbol, new EngineCommand(env, () => p.SelectedCells().Count != 0,
				d => { if (d is string) p.ManualEdit((string)d); }));
			Add(CommandID.InsertTradeableSymbol, () => p.InsertPosition() != null, p.InsertTradeable);
			Add(CommandID.FormatTradeableInstrument, () => p.SelectedTradeableCells().Count != 0, p.FormatTradeable);
			Add(CommandID.InsertInformationalSymbol, () => p.RowForInformational() != null, p.InsertInformational);
			Add(CommandID.DeleteRow, () => p.Rows(env.CurrentSymbols, false).Count != 0, () => p.RemoveRows(p.Rows(env.CurrentSymbols, false)));
			Add(CommandID.RemoveTradeableInstrument, () => p.Rows(env.CurrentSymbols, true).Count != 0, () => p.RemoveRows(p.Rows(env.CurrentSymbols, true)));
			Add(CommandID.ClearInstrument, () => p.SelectedFilledCells().Count != 0, p.ClearCells);
			Add(CommandID.MoveTradeableSymbolUp, () => p.SingleRow() is Cell r && p.TradeableNeighbour(r, -1) >= 0, () => p.MoveTradeable(-1));
			Add(CommandID.MoveTradeableSymbolDown, () => p.SingleRow() is Cell r && p.TradeableNeighbour(r, 1) >= 0, () => p.MoveTradeable(1));
			Add(CommandID.MoveInformationSymbolUp, () => p.SingleCell() is Cell c && p.InformationalNeighbour(c, -1) >= 0, () => p.MoveInformational(-1));
			Add(CommandID.MoveInformationSymbolDown, () => p.SingleCell() is Cell c && p.InformationalNeighbour(c, 1) >= 0, () => p.MoveInformational(1));
			Add(CommandID.ImportInstrumentList, () => ListOrStrategy() >= 0, () => p.ImportInstrumentList(ListOrStrategy()));
			Add(CommandID.ExportInstrumentList, () => ListOrStrategy() >= 0 && p.Strategy(ListOrStrategy()).FilledRows().Count != 0, () => p.ExportInstrumentList(ListOrStrategy()));

			// Strategies
			commands.Add(CommandID.AddStrategy, new EngineCommand(env, () => true, d => p.AddStrategy(d as string)));
			Add(CommandID.RemoveStrategy, () => p.SelectedStrategies().Count != 0 && p.Count > p.SelectedStrategies().Count, p.RemoveStrategies);
			Add(CommandID.MoveStrategyUp, () => p.SelectedStrategy > 0, () => p.MoveStrategy(p.SelectedStrategy, p.SelectedStrategy - 1));
			Add(CommandID.MoveStrategyDown, () => p.SelectedStrategy >= 0 && p.SelectedStrategy + 1 < p.Count, () => p.MoveStrategy(p.SelectedStrategy, p.SelectedStrategy + 1));
			Add(CommandID.ShowStrategyProperties, () => p.SelectedStrategy >= 0, () => p.ShowStrategyProperties(p.SelectedStrategy));
			Add(CommandID.ShowStrategySignals, () => p.SelectedStrategy >= 0, () => p.ShowStrategySignals(p.SelectedStrategy));
			Add(CommandID.CloneStrategy, () => p.SelectedStrategy >= 0, () => p.CloneStrategy(p.SelectedStrategy));

			// Runs and reports
			Add(CommandID.BackTest, p.CanRun, () => p.Run(false));
			Add(CommandID.Optimize, p.CanRun, () => p.Run(true));
			Add(CommandID.ShowPerformanceReport, () => p.LastRun(false) != null, () => p.ShowReport(false));
			Add(CommandID.ShowOptimizationReport, () => p.LastRun(true) != null, () => p.ShowReport(true));

			// Signals
			Add(CommandID.AddSignals, () => p.SignalTarget() >= 0, p.AddSignalsByPrompt);
			Add(CommandID.RemoveSignal, () => p.SortedSignals(env.CurrentSignals).Count != 0, p.RemoveSignals);
			Add(CommandID.FormatSignal, () => p.SingleSignal() != null, p.FormatSignal);
			Add(CommandID.MoveSignalUp, () => p.CanMoveSignal(-1), () => p.MoveSignal(-1));
			Add(CommandID.MoveSignalDown, () => p.CanMoveSignal(1), () => p.MoveSignal(1));

			// Clipboard
			Add(CommandID.CopyGridSymbolsToClipboard, () => p.SelectedCells().Count != 0 && !new GridModel(env.CurrentSymbols, p).Empty, p.CopyCells);
			Add(CommandID.PasteGridSymbolsFromClipboard, () => clip.HoldsSymbols && p.SelectedCells().Count != 0, p.PasteCells);
			Add(CommandID.CopySymbolsRow, () => p.Rows(env.CurrentSymbols, false).Count != 0, p.CopyRows);
			Add(CommandID.CopySymbolList, () => p.SelectedSymbolList >= 0 && p.Strategy(p.SelectedSymbolList).FilledRows().Count != 0, () => p.CopySymbolList(p.SelectedSymbolList));
			Add(CommandID.CopySignal, () => p.SortedSignals(env.CurrentSignals).Count != 0, () => p.CopySignals(env.CurrentSignals));
			Add(CommandID.CopySignalList, () => p.SelectedSignalList >= 0 && p.Strategy(p.SelectedSignalList).SignalNames.Count != 0, () => p.CopySignalList(p.SelectedSignalList));
			Add(CommandID.PasteToSymbolList, () => clip.HoldsRows && p.SelectedSymbolList >= 0, () => p.PasteRows(p.SelectedSymbolList, int.MaxValue));
			Add(CommandID.PasteToTradeableSymbol, () => clip.HoldsRows && p.SingleRow() != null, () => p.PasteRows(p.SingleRow().Value.S, p.SingleRow().Value.R));
			Add(CommandID.PasteToSignalList, () => clip.HoldsSignals && p.SelectedSignalList >= 0, () => p.PasteSignals(p.SelectedSignalList));
			Add(CommandID.PasteToStrategy, () => (clip.HoldsRows || clip.HoldsSignals) && p.SelectedStrategy >= 0, () => p.PasteToStrategy(p.SelectedStrategy));
		}

		int ListOrStrategy()
		{
			return pm.SelectedSymbolList >= 0 ? pm.SelectedSymbolList : pm.SelectedStrategy;
		}

		public ICommand GetCommand(CommandID _id)
		{
			EngineCommand command;
			if (!commands.TryGetValue(_id, out command))
				throw new ArgumentException(_id + " is a drag-and-drop command: use CreateDynamicCommand", "_id");
			return command;
		}

		public IDynamicCommand CreateDynamicCommand(CommandID _id, ICurrentContext _context)
		{
			return new DragDropCommand(pm, _id, _context);
		}

		public void Refresh()
		{
			foreach (EngineCommand command in commands.Values)
				command.Refresh();
		}

		public void Dispose()
		{
			foreach (EngineCommand command in commands.Values)
				command.Dispose();
		}
	}
}
