namespace PMAdapterInterface.portfolio
{
    /// <summary>
    /// Collection of strategies interface.
    /// According to proper MVC principals, this interface prtovides only
    /// access to the strategies.
    /// </summary>
    public interface IPortfolioStrategies
    {
        int Count { get;}
        /// <summary>
        /// Indexes run from 0 to Count - 1. The strategy index is also the StrategyID used in the
        /// owned IDs.
        /// </summary>
        IPortfolioStrategy this[int index] { get; }
    }
}
