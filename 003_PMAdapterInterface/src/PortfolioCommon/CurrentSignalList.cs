using System;
using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PortfolioCommon
{
    /// <summary>
    /// Selection of signal lists, held as strategy indexes; each signal list belongs to one
    /// strategy, so the index is also a strategy ID.
    /// </summary>
    public class CurrentSignalList : Current<int>, ICurrentSignalListEx
    {

        public CurrentSignalList(Environment _environment, DataMediator _host) :
            base(_environment, _host)
        {
        }

        public CurrentSignalList(Current<int> _from) : base(_from)
        {
        }

        /// <summary>
        /// Forwards a single new selection to the data mediator so the selection host stays in step
        /// with this object.
        /// </summary>
        protected sealed override void ChangeDMSelection(int _new)
        {
            selectionsHost.SelectSignalList(_new);
        }

        /// <summary>
        /// Replaces the list reference as given; the caller's list is kept, not copied.
        /// </summary>
        protected override void ChangeSelection(List<int> _new)
        {
            selection = _new;
        }

        /// <summary>
        /// this function will be called when signal list selection should be 
        /// updated due to lack of signal lists in the portfolio or something like this.
        /// </summary>
        public void Update()
        {
            // If the portfolio has no strategies, lastStrategiesID becomes -1 and any stale entry
            // is mapped to -1.
            int portfolioStrategiesCount = portfolioManager.Strategies.Count;
            int lastStrategiesID = portfolioStrategiesCount - 1;

            List<int> newSignalListSelection = new List<int>();

            // we should not delete stuff from the selection we are iterating through, 
            // so we have to iterate throuh range and create new selection
            foreach (int s in selection)
            {
                // Indexes past the end are clamped to the last strategy, added once only. With 3
                // strategies, selection {1, 4, 7} becomes {1, 2}.
                if (s >= portfolioStrategiesCount)
                {
                    if (!newSignalListSelection.Contains(lastStrategiesID ))
                        newSignalListSelection.Add(lastStrategiesID);
                }
                else
                    newSignalListSelection.Add(s);
            }
            // Signals depend on the signal list, so the signal selection is revalidated after this
            // one changes.
            selection = newSignalListSelection;

            // then we call update of data mediator 
            environment.DataMediator.currentSignalsObj.Update();
        }

        /// <summary>
        /// A multi-item selection is deliberately not pushed to the data mediator for signal lists.
        /// </summary>
        protected sealed override void ChangeDMSelection(List<int> _new)
        {
        }
    }
}
