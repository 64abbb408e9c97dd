namespace PMAdapterInterface.environment
{
    /// <summary>
    /// Current selection of symbol grid ranges, each owned by a strategy.
    /// </summary>
    public interface ICurrentSymbols : ICurrentSelection<GridRangeOwned> { }

    /// <summary>
    /// Current selection of strategies, by strategy index.
    /// </summary>
    public interface ICurrentStrategies : ICurrentSelection<int> { }

    /// <summary>
    /// Current selection of symbol lists, by the index of the strategy that owns each.
    /// </summary>
    public interface ICurrentSymbolList : ICurrentSelection<int> { }

    /// <summary>
    /// Current selection of signals, each identified by strategy ID and signal index.
    /// </summary>
    public interface ICurrentSignals : ICurrentSelection<SignalIdOwned> { }

    /// <summary>
    /// Current selection of signal lists, by the index of the strategy that owns each.
    /// </summary>
    public interface ICurrentSignalList : ICurrentSelection<int> { }

    /// <summary>
    /// The environment's current symbols: readable, and selectable without waiting.
    /// </summary>
    public interface ICurrentSymbolsEx : ICurrentSymbols, ICurrentSelectionEx<GridRangeOwned> { }

    public interface ICurrentStrategiesEx : ICurrentStrategies, ICurrentSelectionEx<int> { }

    public interface ICurrentSymbolListEx : ICurrentSymbolList, ICurrentSelectionEx<int> { }

    public interface ICurrentSignalsEx : ICurrentSignals, ICurrentSelectionEx<SignalIdOwned> { }

    public interface ICurrentSignalListEx : ICurrentSignalList, ICurrentSelectionEx<int> { }
}
