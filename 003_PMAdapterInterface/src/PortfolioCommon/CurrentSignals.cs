using System;
using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PortfolioCommon
{
    /// <summary>
    /// Selection of individual signals, each identified by strategy ID and signal index.
    /// </summary>
    public class CurrentSignals : Current<SignalIdOwned>, ICurrentSignalsEx
    {
        public CurrentSignals(Environment _environment, DataMediator _host) :
            base(_environment, _host)
        {
        }

        public CurrentSignals(Current<SignalIdOwned> _from)
            : base(_from)
        {
        }

        protected sealed override void ChangeDMSelection(SignalIdOwned _new)
        {
            selectionsHost.SelectSignal(_new);
        }

        protected sealed override void ChangeDMSelection(List<SignalIdOwned> _new)
        {
            selectionsHost.SelectSignals(_new);
        }

        /// <summary>
        /// Replaces the list reference as given; the caller's list is kept, not copied.
        /// </summary>
        protected override void ChangeSelection(List<SignalIdOwned> _new)
        {
            selection = _new;
        }

        /// <summary>
        /// this function will be called when signal selection should be updated
        /// due to lack of signals in the portfolio or something like this.
        /// </summary>
        public void Update()
        {
            int portfolioStrategiesCount = portfolioManager.Strategies.Count;

            List<SignalIdOwned> newSelection = new List<SignalIdOwned>();
            SignalIdOwned tmp;

            // we should not delete stuff from the selection we are iterating through, 
            // so we have to iterate throuh range and create new selection
            foreach (SignalIdOwned s in selection)
            {
                // A signal whose strategy no longer exists is moved onto the last strategy,
                // keeping its signal index. With no strategies the ID becomes -1 and the entry
                // is dropped without reaching UpdateRange.
                tmp = s.StrategyID >= portfolioStrategiesCount 
                    ? new SignalIdOwned(
                         portfolioStrategiesCount - 1, s.Id) 
                    : s;

                // Entries whose signal index is out of range, or that carry no signal index, are
                // dropped rather than clamped.
                if (portfolioStrategiesCount > 0 && UpdateRange(ref tmp))
                    newSelection.Add(tmp);
            }
            selection = newSelection;
        }

        private bool UpdateRange(ref SignalIdOwned i)
        {
            // A null Id makes the lifted comparison false, so the null check never decides the
            // result on its own.
            if (i.Id < portfolioManager.Strategies[i.StrategyID].Signals.Count && i.Id != null) 
                return true;

            return false;
        }

    }
}
