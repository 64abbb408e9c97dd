/*
 * Holds the current grid selection of one kind (symbol ranges, strategies or symbol lists) as an
 * ordered list that DataMediator replaces. ChangeInner swaps in a new list only when it differs
 * element by element, and ChangeOuter also raises the CurrentSelectionChange event with the
 * context that caused the change. SelectAsync posts a selection through the environment's async
 * transport control; on that control's thread, ChangeDMSelection hands it to the owning
 * DataMediator, which resets the other kinds. The Update methods trim stale entries after
 * strategies change: CurrentStrategies.Update cascades to symbol lists and signal lists, and
 * symbol lists cascade on to symbols.
 */
using System;
using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.portfolio;
using PMAdapterInterface.environment;
using System.Windows.Forms;
using System.Diagnostics;

namespace PortfolioCommon
{
	public abstract class Current<T> : ICurrentSelectionEx<T> where T : IComparable
	{
	    /// <summary>
	    /// Used by both SelectAsync overloads and built in the constructor from the environment's
	    /// AsyncEventsTransport.
	    /// </summary>
	    private readonly EventWindowsQueue m_async_call_helper;
	    protected List<T> selection;
		protected readonly Environment environment;
		protected readonly IEventGenerator curCellChange;
		protected IPortfolioManager portfolioManager;
		protected readonly DataMediator selectionsHost;

	    /// <summary>
	    /// Wraps the ChangeDMSelection call in a delegate and queues it with Control.BeginInvoke,
	    /// so SelectAsync returns at once and the selection is applied later on the thread that
	    /// owns the transport control.
	    /// </summary>
	    private class EventWindowsQueue
	    {
            #region Delegates

            delegate void AsyncCall();

            #endregion

            #region Private data

            readonly Control m_transport = null;

	        #endregion

            #region Public interface

            public EventWindowsQueue(Control _transport)
            {
                m_transport = _transport;
            }

            public void CallAsync(Current<T> _acceptor, T _selection)
            {
                AsyncCall handler = delegate
                {
                    _acceptor.ChangeDMSelection(_selection);
                };
                m_transport.BeginInvoke(handler);
            }

            public void CallAsync(Current<T> _acceptor, List<T> _selection)
            {
                AsyncCall handler = delegate
                {
                    _acceptor.ChangeDMSelection(_selection);
                };
                m_transport.BeginInvoke(handler);
            }

            #endregion
	    }
        
		protected Current(Environment _environment, DataMediator _host)
		{
			selection = new List<T>();
			environment = _environment;
			m_async_call_helper = new EventWindowsQueue(_environment.AsyncEventsTransport);
			selectionsHost = _host;
			curCellChange = environment.EventsGenerators.GetGenerator(EventsID.CurrentSelectionChange);
		}

		/// <summary>
		/// Copies the list into a new List, so later changes to either object's selection leave the
		/// other alone, while the environment and host are shared.
		/// </summary>
		protected Current(Current<T> _from) : this(_from.environment,_from.selectionsHost)
		{
			selection = new List<T>(_from.selection);
		}

		
		public IPortfolioManager PortfolioManager
		{
			set { portfolioManager = value;}
		}

		/// <summary>
		/// Returns true only when the selection really changed, meaning the counts differ or some
		/// position compares non-zero. E.g. current [2] and new [2] gives false with nothing
		/// changed, while [2] to [3] calls ChangeSelection and returns true. Any exception, such as
		/// one from CompareTo, is traced and reported as false.
		/// </summary>
		internal bool ChangeInner(List<T> _new)
		{
			try
			{
				bool needUpdate = selection.Count != _new.Count;
				for (int i = 0; !needUpdate && (i < _new.Count); i++)
				{
					needUpdate = selection[i].CompareTo(_new[i]) != 0;
				}

				if (needUpdate)
				{
					ChangeSelection(_new);
					return true;
				}
			}
			catch (Exception e)
			{
				Trace.TraceError(e.ToString());
			}
			return false;
		}

		/// <summary>
		/// The event fires only when ChangeInner reports a change, so selecting the same thing
		/// twice notifies subscribers once.
		/// </summary>
		internal void ChangeOuter(CurrentContext<T> _data)
		{
			if (ChangeInner(_data.AsList()))
				curCellChange.Generate(_data);
		}

        /// <summary>
        /// Clears the selection without raising an event; an already empty selection stays
        /// untouched.
        /// </summary>
        internal void ResetInner()
        {
            ChangeInner(new List<T>());
        }

        #region ! SelectAsync

        #region Cross thread call mechanism

        /// <summary>
        /// May be called from any thread; see EventWindowsQueue for how the call reaches the host.
        /// </summary>
        public void SelectAsync(T _selection)
        {
            m_async_call_helper.CallAsync(this, _selection);
        }

        public void SelectAsync(List<T> _selection)
        {
            m_async_call_helper.CallAsync(this, _selection);
        }

        protected abstract void ChangeDMSelection(T _new);
        protected abstract void ChangeDMSelection(List<T> _new);

        #endregion
        
        #endregion

        public int Count { get { return selection.Count; } }

		public T this[int index]
		{
			get
			{
				return selection[index];
			}
		}
        
		protected abstract void ChangeSelection(List<T> _new);
	}

	public class CurrentSymbols : Current<GridRangeOwned>, ICurrentSymbolsEx
	{
		public CurrentSymbols(Environment _environment, DataMediator _host) : base(_environment, _host) {}
		public CurrentSymbols(Current<GridRangeOwned> _from) : base(_from) {}
		/// <summary>
		/// Fits each symbol range to the current strategies: an owner ID past the end is moved to
		/// the last strategy, and the range is then clipped to that grid's rows by UpdateRange.
		/// With no strategies every range is dropped.
		/// </summary>
		public void Update()
		{
			int stCount = portfolioManager.Strategies.Count;
			List<GridRangeOwned> newSelect = new List<GridRangeOwned>();
			foreach(GridRangeOwned item in selection)
			{
				GridRangeOwned i;
				if (item.ID >= stCount)
					i = new GridRangeOwned(stCount - 1, item.Range);
				else
					i = item;
				if (stCount > 0 && UpdateRange(ref i))
				{
					newSelect.Add(i);
				}
			}
			selection = newSelect;
		}

		/// <summary>
		/// Returns false when the range starts at or beyond the row count, so the caller drops it;
		/// otherwise only its end row is clipped. E.g. with 10 rows, rows 4..12 become 4..9, and a
		/// range starting at row 10 is removed.
		/// </summary>
		private bool UpdateRange(ref GridRangeOwned i)
		{
		    int rc = portfolioManager.Strategies[i.ID].Grid.RowCount;
		    if(i.Range.From.Row >= rc) return false;
            if (i.Range.To.Row >= rc)
		        i = new GridRangeOwned(i.ID, new GridRange(i.Range.From,
		                                                   new GridRC(rc - 1, i.Range.To.Column)));
		    return true;
		}

	    #region Cross thread call mechanism

	    #region Interface ICurrentSelectionEx implementation

        protected sealed override void ChangeDMSelection(GridRangeOwned _new)
	    {
	        selectionsHost.SelectSymbol(_new);
	    }

        protected sealed override void ChangeDMSelection(List<GridRangeOwned> _new)
	    {
	        selectionsHost.SelectSymbols(_new);
	    }
        
        #endregion

        #endregion

        protected override void ChangeSelection(List<GridRangeOwned> _new)
		{
			selection = _new;
		}

		/// <summary>
		/// True when any range touches a column other than column 0.
		/// </summary>
		public bool HasInfSymbols()
		{
			foreach (GridRangeOwned range in selection)
				if (range.Range.From.Column > 0 || range.Range.To.Column > 0)
					return true;
			return false;
		}
    }

	public class CurrentStrategies : Current<int>, ICurrentStrategiesEx
	{
		public CurrentStrategies(Environment _environment, DataMediator _host) : base(_environment, _host) {}
		public CurrentStrategies(Current<int> _from) : base(_from) {}

        #region Cross thread call mechanism

        protected sealed override void ChangeDMSelection(int _new)
	    {
            this.selectionsHost.SelectStrategy(_new);
	    }

        protected sealed override void ChangeDMSelection(List<int> _new)
        {
        }
        
        #endregion

		protected override void ChangeSelection(List<int> _new)
		{
			selection = _new;
		}

		/// <summary>
		/// Any index past the last strategy is replaced by the last one, which is added at most
		/// once; e.g. with 3 strategies, [1,4,5] becomes [1,2]. The dependent symbol-list and
		/// signal-list selections are then updated.
		/// </summary>
		public void Update()
		{
			int stCount = portfolioManager.Strategies.Count;
			List<int> newSelect = new List<int>();
			foreach(int item in selection)
			{
				if (item >= stCount)
				{
					if (!newSelect.Contains(stCount - 1))
						newSelect.Add(stCount - 1);
				}
				else
					newSelect.Add(item);
			}
			selection = newSelect;
			environment.DataMediator.currentSymbolListObj.Update();
			environment.DataMediator.currentSignalListObj.Update();
		}
	}

	public class CurrentSymbolList : Current<int>, ICurrentSymbolListEx
	{
#region Constructors

		public CurrentSymbolList(Environment _environment, DataMediator _host) : base(_environment, _host) {}
		public CurrentSymbolList(Current<int> _from) : base(_from) {}
    
#endregion

		#region Cross thread call mechanism

        protected sealed override void ChangeDMSelection(int _new)
        {
            selectionsHost.SelectSymbolList(_new);
        }
		#endregion

		protected override void ChangeSelection(List<int> _new)
		{
			selection = _new;
		}

		/// <summary>
		/// Clamps indices the same way as CurrentStrategies.Update, then has the symbol selection
		/// fit its ranges again.
		/// </summary>
		public void Update()
		{
			int stCount = portfolioManager.Strategies.Count;
			List<int> newSelect = new List<int>();
			foreach(int item in selection)
			{
				if (item >= stCount)
				{
					if (!newSelect.Contains(stCount - 1))
						newSelect.Add(stCount - 1);
				}
				else
					newSelect.Add(item);
			}
			selection = newSelect;
			environment.DataMediator.currentSymbolsObj.Update();
		}

		#region Cross thread call mechanism

        protected sealed override void ChangeDMSelection(List<int> _new)
        {
        }

        #endregion
	}
}
