namespace PMAdapterInterface.portfolio
{
    /// <summary>
    /// Basic portfolio interface represents a single strategy.
    /// </summary>
    public interface IPortfolioStrategy
    {
        /// <summary>
        /// Grid with traded symbols and settings.
        /// </summary>
        ISymbolsGrid Grid { get;}
        
        /// <summary>
        /// Collection of signals.
        /// </summary>
        ISignalsCollection Signals { get;}

        /// <summary>
        /// Access to the name.
        /// </summary>
        string Name { get; set;}

        /// <summary>
        /// Read-only here.
        /// </summary>
        int NameLength { get; }
    }

    public interface ISignalsCollection
    {
        int Count { get; }
        /// <summary>
        /// Signal indexes run from 0 to Count - 1, matching SignalIdOwned.Id.
        /// </summary>
        ISignal this[int index] { get;}
    }

    public interface ISignal
    {
        string Name { get; }
    }
}
