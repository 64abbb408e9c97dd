/*
 * Owns the five current-selection objects (symbols, strategies, symbol lists, signal lists,
 * signals) and keeps one kind selected at a time. Each Select method first clears the other kinds
 * quietly with ResetInner, then sets its own through ChangeOuter, which raises the selection event
 * only on a real change. Portfolio change events reach private handlers through EventTranslator
 * objects kept per category. Those handlers first fit the stored selections to the new data, then
 * run the category's subscribers under a lock counter so selection calls made meanwhile are
 * ignored. After unlocking, NotifyUpdate sends one selection-change event with null data if that
 * refit ran.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PMAdapterInterface;
using PMAdapterInterface.portfolio;
using PMAdapterInterface.environment;

namespace PortfolioCommon
{
	/// <summary>
	/// Contains necessary information about current grid selection
	/// </summary>
	public class DataMediator : PMAdapterInterface.environment.IChangesNotifier, IDisposable
	{
		
		#region Selection classes

		private readonly Environment env = null;
		public readonly CurrentSymbols currentSymbolsObj = null;
		public readonly CurrentStrategies currentStrategiesObj = null;
		public readonly CurrentSymbolList currentSymbolListObj = null;
		public readonly CurrentSignalList currentSignalListObj = null;
		public readonly CurrentSignals currentSignalsObj = null;

		#endregion

		
		#region Updating With Lock
		/// <summary>
		/// A counter rather than a flag, so nested CallViewsUpdate calls keep selections locked
		/// until the outermost one finishes.
		/// </summary>
		private int selectinLockCount = 0;

		#endregion

		#region Standard Events
		
		/// <summary>
		/// Passed to each EventTranslator in the constructor. Subscribe, UnSubscribe and
		/// CallViewsUpdate look a category up here by key, so a category with no entry makes the
		/// dictionary indexer throw.
		/// </summary>
		private readonly Dictionary<ChangesCategory, EventTranslator> categories
			= new Dictionary<ChangesCategory, EventTranslator>();

		public DataMediator(Environment _env)
		{
			env = _env;

			currentSymbolsObj = new CurrentSymbols(env, this);
			currentStrategiesObj = new CurrentStrategies(env, this);
			currentSymbolListObj = new CurrentSymbolList(env, this);
			currentSignalListObj = new CurrentSignalList(env, this);
			currentSignalsObj = new CurrentSignals(env, this);

			new EventTranslator(env,categories, ChangesCategory.CurrentSelectionChange,
				new ChangesHandler(OnSelectionChangeHandler));
			new EventTranslator(env,categories, ChangesCategory.GridContentChange,
				new ChangesHandler(GridContentChangeHandler));
			new EventTranslator(env,categories, ChangesCategory.StrategiesCollectionChange,
				new ChangesHandler(StrategiesCollectionChangeHandler));
            new EventTranslator(env,categories, ChangesCategory.GridErroneousRows,
                new ChangesHandler(GridErroneousRowsHandler));
			new EventTranslator(env,categories, ChangesCategory.StrategyNameChanged,
				new ChangesHandler(StrategyNameChangedHandler));
			new EventTranslator(env,categories, ChangesCategory.SignalsCollectionChange,
				new ChangesHandler(SignalsCollectionChangeHandler));

			// Fetched with the same event ID, CurrentSelectionChange, that the selection objects
			// use for ChangeOuter.
			curCellChange = env.EventsGenerators.GetGenerator(EventsID.CurrentSelectionChange);
		}

		/// <summary>
		/// Subscribe for notification on standard events
		/// </summary>
		/// <param name="cat">Category of events</param>
		/// <param name="subscriber">Notification processor</param>
		public void Subscribe(ChangesCategory cat,ChangesHandler subscriber)
		{
			categories[cat].subsc += subscriber;
		}

		public void UnSubscribe(ChangesCategory cat,ChangesHandler subscriber)
		{
			categories[cat].subsc -= subscriber;
		}

		#endregion

		#region Lockable

		private void LockSelections()
		{
			selectinLockCount++;
		}

		private void UnlockSelections()
		{
			selectinLockCount--;
		}

		/// <summary>
		/// While true, every Select method returns at once without changing anything, and the
		/// SelectNext methods return false.
		/// </summary>
		public bool AreSelectionsLocked { get { return selectinLockCount!=0; }}
		#endregion

		#region Event handlers

		#region Event handlers chaining

		/// <summary>
		/// Stores whether an update event was sent
		/// </summary>
		private bool wasUpdate = false;
		protected readonly IEventGenerator curCellChange;

		/// <summary>
		/// Fires at most once per handled change, with null data instead of a context, and only if
		/// Update or a strategy move ran; the flag is cleared either way.
		/// </summary>
		protected void NotifyUpdate()
		{
			if (wasUpdate) curCellChange.Generate(null);
			wasUpdate = false;
		}
		#endregion

		/// <summary>
		/// Starting from strategies lets the cascade in CurrentStrategies.Update also refresh
		/// symbol lists, symbols and signal lists.
		/// </summary>
		protected void Update()
		{
			currentStrategiesObj.Update();
			wasUpdate = true;
		}

		
		/// <summary>
		/// Subscribers run while selections are locked, so a view reacting to the change cannot
		/// alter the selection. The finally block unlocks even when a subscriber throws, and only
		/// then sends the deferred notification.
		/// </summary>
		protected void CallViewsUpdate(ChangesCategory _cat, object data)
		{
			LockSelections();
			try
			{
				categories[_cat].Invoke(data);
			}
			finally
			{
				UnlockSelections();
				NotifyUpdate();	
			}
		}

		/// <summary>
		/// Forwards straight to subscribers, without the lock or NotifyUpdate, unlike the other
		/// handlers.
		/// </summary>
		protected void OnSelectionChangeHandler(object data)
		{
			categories[ChangesCategory.CurrentSelectionChange].Invoke(data);
		}

		private void GridContentChangeHandler(object data)
		{
			// Every grid content change fits the stored selections to the grid again before the
			// views are told.
			GridRangeOwnedChanging changes = (GridRangeOwnedChanging)data;
			// updating hierarchical structure
			
			if (data!=null && changes.ChangeType == ChangeType.Change)
				Update();
			else
				Update();
			CallViewsUpdate(ChangesCategory.GridContentChange, data);
		}

		/// <summary>
		/// Null data or any change type other than Change and Move fits the selections again. A
		/// move selects the strategy at its new position and sets wasUpdate so NotifyUpdate fires,
		/// while a plain Change leaves the selection alone. These steps run before the lock is
		/// taken, so the selection change is not ignored.
		/// </summary>
		private void StrategiesCollectionChangeHandler(object data)
		{
			StrategyChangeInfo changes = (StrategyChangeInfo)data;
			if (data == null)
				Update();
			else if (changes.ChangeType == ChangeType.Move)
			{
				SelectStrategy(changes.Second);
				wasUpdate = true;
			}
			else if (changes.ChangeType != ChangeType.Change)
				Update();
			CallViewsUpdate(ChangesCategory.StrategiesCollectionChange,data);
		}

		/// <summary>
		/// Follows the strategy handler's pattern, except that a move selects the signal list of
		/// the destination strategy. None of these paths sets wasUpdate, so no extra null
		/// notification follows.
		/// </summary>
		private void SignalsCollectionChangeHandler(object data)
		{
			SignalChangeInfo changes = (SignalChangeInfo)data;
			if (data == null)
				currentStrategiesObj.Update();
			else if (changes.ChangeType == ChangeType.Move)
			{
				SelectSignalList(changes.Second.StrategyID);
			}
			else if (changes.ChangeType != ChangeType.Change)
                currentStrategiesObj.Update();
			CallViewsUpdate(ChangesCategory.SignalsCollectionChange,data);
		}

        private void GridErroneousRowsHandler(object data)
        {
            CallViewsUpdate(ChangesCategory.GridErroneousRows, data);
        }

		private void StrategyNameChangedHandler(object data)
		{
			CallViewsUpdate(ChangesCategory.StrategyNameChanged, data);
		}
		#endregion

		/// <summary>
		/// Hands the manager to every selection object, because their Update methods read its
		/// strategy count and grids.
		/// </summary>
		public PMAdapterInterface.portfolio.IPortfolioManager PortfolioManager
		{
			set
			{
				portfolioManager = value;
				// update hierarchical structure
				currentSymbolsObj.PortfolioManager = value;
				currentStrategiesObj.PortfolioManager = value;
				currentSymbolListObj.PortfolioManager = value;
				currentSignalListObj.PortfolioManager = value;
				currentSignalsObj.PortfolioManager = value;
			}
		}

		#region Selections
		
		private IPortfolioManager portfolioManager = null;

		#region Symbol List
		
		public void SelectSymbolList(int index)
		{
			// The other kinds are cleared first without events, so the only event raised is the
			// one for the new symbol list.
			if (AreSelectionsLocked) return;
			currentStrategiesObj.ResetInner();
			currentSymbolsObj.ResetInner();
			currentSignalListObj.ResetInner();
			currentSignalsObj.ResetInner();
			
			currentSymbolListObj.ChangeOuter(new CurrentSymbolListContext(index));
		}

		/// <summary>
		/// Clears every other kind and selects the list. It then also selects the top-left cell of
		/// the grid whose strategy ID equals the list index, leaving both kinds set.
		/// </summary>
		public void SelectSymbolListWithSymbols(int index)
		{
			if (AreSelectionsLocked) return;
			currentStrategiesObj.ResetInner();
			currentSignalListObj.ResetInner();
			currentSignalsObj.ResetInner();
			currentSymbolsObj.ResetInner();
			
			currentSymbolListObj.ChangeOuter(new CurrentSymbolListContext(index));
			SelectionRangeFirstStrategySymbool(index);
		}

		/// <summary>
		/// Calls ChangeOuter directly instead of going through SelectSymbols, so the list or
		/// strategy chosen just before is not cleared.
		/// </summary>
		private void SelectionRangeFirstStrategySymbool(int index)
		{
			GridRange range = new GridRange(GridRC.Start,GridRC.Start);
			List<GridRangeOwned> newSel =new List<GridRangeOwned>();
			newSel.Add(new GridRangeOwned(index,range));

			currentSymbolsObj.ChangeOuter(new CurrentSymbolsContext(newSel));
		}
        
		#endregion

		#region Strategies
		
		public void SelectStrategy(int index)
		{
			if (AreSelectionsLocked) return;
			currentSymbolsObj.ResetInner();
			currentSymbolListObj.ResetInner();
			currentSignalListObj.ResetInner();
			currentSignalsObj.ResetInner();
			
			currentStrategiesObj.ChangeOuter(
				new CurrentStrategyContext(index));
		}

		/// <summary>
		/// Unlike SelectStrategy, symbols are not cleared here, because the next step replaces them
		/// with the first cell of that strategy's grid.
		/// </summary>
		public void SelectStrategyWithSymbols(int index)
		{
			if (AreSelectionsLocked) return;
			currentSymbolListObj.ResetInner();
			currentSignalListObj.ResetInner();
			currentSignalsObj.ResetInner();
			
			currentStrategiesObj.ChangeOuter(
				new CurrentStrategyContext(index));
			SelectionRangeFirstStrategySymbool(index);
		}
		#endregion

		#region Symbols

		/// <summary>
		/// Select a column by columnID for all strategies (one range
		/// per strategy)
		/// </summary>
		/// <param name="columnID">0-based Column index</param>
		public void SelectColumn(int columnID)
		{
			List<GridRangeOwned> cells =new List<GridRangeOwned>();
			for (int i=0; i < portfolioManager.Strategies.Count; i++)
			{
				GridRange range = new GridRange(
					new GridRC(0,columnID),
					new GridRC(portfolioManager.Strategies[i].Grid.RowCount-1,
										columnID));
				cells.Add(new GridRangeOwned(i,range));
			}
			SelectSymbols(cells);
		}

		/// <summary>
		/// Selects all of row index in one strategy's grid, from column 0 through ColumnCount-1.
		/// </summary>
		public void SelectTrSymbol(int strategy, int index)
		{
			if (AreSelectionsLocked) return;
			GridRange line = new GridRange(
				new GridRC(index,0),
				new GridRC(index,portfolioManager.Strategies[strategy].Grid.ColumnCount-1));
			List<GridRangeOwned> newSel =new List<GridRangeOwned>();
			newSel.Add(new GridRangeOwned(strategy,line));
			SelectSymbols(newSel);
		}

		/// <summary>
		/// Widens each range to whole rows, keeping its row span and owner while covering every
		/// column of that strategy's grid.
		/// </summary>
		public void SelectTrSymbols(List<GridRangeOwned> _list)
		{
			if (AreSelectionsLocked) return;
			List<GridRangeOwned> newSel=new List<GridRangeOwned>();
			foreach(GridRangeOwned range in _list)
			{
				int CurCol=portfolioManager.Strategies[range.ID].Grid.ColumnCount-1;
				GridRange line= new GridRange(new GridRC(range.Range.From.Row,0),
				                               new GridRC(range.Range.To.Row,
				                                          CurCol));
				newSel.Add(new GridRangeOwned(range.ID, line));
			}
			SelectSymbols(newSel);
		}

		/// <summary>
		/// Scans column 0 downward from row index and selects the first cell with non-empty text.
		/// It returns false when no such cell remains or selections are locked. E.g. index 3, with
		/// rows 3 and 4 empty and row 5 filled, selects cell (5,0).
		/// </summary>
		public bool SelectNextNonEmptyTrSymbol(int strategy, int index)
		{
			if (AreSelectionsLocked) return false;
			for (int i = index; portfolioManager.Strategies[strategy].Grid.RowCount > i; i++)
			{
				if(portfolioManager.Strategies[strategy].Grid.Strings[i, 0].Length != 0)
				{
					GridRange line = new GridRange(
						new GridRC(i, 0),
						new GridRC(i, 0));
					List<GridRangeOwned> newSel = new List<GridRangeOwned>();
					newSel.Add(new GridRangeOwned(strategy, line));
					SelectSymbols(newSel);
					return true;
				}
			}
			return false;
		}

		public void SelectInfSymbol(int strategy,int r, int c)
		{
			if (AreSelectionsLocked) return;
			GridRange line = new GridRange(
				new GridRC(r,c),
				new GridRC(r,c));
			List<GridRangeOwned> newSel = new List<GridRangeOwned>();
			newSel.Add(new GridRangeOwned(strategy,line));
			SelectSymbols(newSel);
		}

		/// <summary>
		/// Runs the same scan along row r, moving right from column c.
		/// </summary>
		public bool SelectNextNonEmptyInfSymbol(int strategy, int r, int c)
		{
			if (AreSelectionsLocked) return false;
			for (int i = c; portfolioManager.Strategies[strategy].Grid.ColumnCount > i;i++)
			{
				if(portfolioManager.Strategies[strategy].Grid.Strings[r, i].Length != 0)
				{
					GridRange line = new GridRange(
						new GridRC(r, i),
						new GridRC(r,  i));
					List<GridRangeOwned> newSel = new List<GridRangeOwned>();
					newSel.Add(new GridRangeOwned(strategy, line));
					SelectSymbols(newSel);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Selects one strategy's whole grid, from GridRC.Start to the last row and column.
		/// </summary>
		public void SelectStrategySymbols(int strategy)
		{
			if (AreSelectionsLocked) return;
			GridRange cells = new GridRange(
				GridRC.Start,
				new GridRC(portfolioManager.Strategies[strategy].Grid.RowCount-1,
									portfolioManager.Strategies[strategy].Grid.ColumnCount-1));
			
			List<GridRangeOwned> newSel =new List<GridRangeOwned>();
			newSel.Add(new GridRangeOwned(strategy,cells));
			SelectSymbols(newSel);
		}

		public void SelectSymbol(GridRangeOwned _item)
		{
			List<GridRangeOwned> list = new List<GridRangeOwned>(1);
			list.Add(_item);
			SelectSymbols(list);
		}

		/// <summary>
		/// Most symbol-selecting methods end here, so this is where the other kinds are cleared and
		/// the event is raised.
		/// </summary>
		public void SelectSymbols(List<GridRangeOwned> _list)
		{
			if (AreSelectionsLocked) return;
			currentStrategiesObj.ResetInner();
			currentSymbolListObj.ResetInner();
			currentSignalListObj.ResetInner();
			currentSignalsObj.ResetInner();
			currentSymbolsObj.ChangeOuter(new CurrentSymbolsContext(_list));
		}

		#endregion

		#region Signal List

		public void SelectSignalList(int index)
		{
			if (AreSelectionsLocked) return;
			currentStrategiesObj.ResetInner();
			currentSymbolListObj.ResetInner();
			currentSymbolsObj.ResetInner();
			currentSignalsObj.ResetInner();

			currentSignalListObj.ChangeOuter(new CurrentSignalListContext(index));
		}
        
		#endregion

		#region Signals
		
		/// <summary>
		/// Wraps one signal in a list so it gets the same clearing and lock handling as
		/// SelectSignals.
		/// </summary>
		public void SelectSignal(SignalIdOwned _signal)
		{
			List<SignalIdOwned> list = new List<SignalIdOwned>();
			list.Add(_signal);
			SelectSignals(list);
		}

		public void SelectSignals(List<SignalIdOwned> _signals)
		{
			if (AreSelectionsLocked) return;
			currentStrategiesObj.ResetInner();
			currentSymbolListObj.ResetInner();
			currentSymbolsObj.ResetInner();
			currentSignalListObj.ResetInner();
			currentSignalsObj.ChangeOuter(new CurrentSignalsContext(_signals));
		}
        
		#endregion

		#endregion
		
		#region IDisposable Members
		
		/// <summary>
		/// Disposes every translator and empties the dictionary; after that, Subscribe and the
		/// handlers' category lookups would throw.
		/// </summary>
		public void Dispose()
		{
			foreach (EventTranslator translator in categories.Values)
			{
				translator.Dispose();
			}
			categories.Clear();
		}

		#endregion

		
	}
}
