namespace PMAdapterInterface
{
    /// <summary>
    /// General interface for changes, combining:
    ///    type of change 
    ///    index of the changed element
    ///    index (relative to the element itself) of the move destinition
    ///    additional info about ID of the strategy where change has
    ///    taken place
    /// Used to describe changes in the signals grid, and changes in the
    /// strategies selection collection.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    interface IChangeInfo<T>
    {
        /// <summary>
        /// For Move, Second holds the destination; LowerMoveBound is meaningful only in
        /// implementations that support it.
        /// </summary>
        ChangeType ChangeType { get; }
        int StrategyId { get; }
        T First { get; }
        T Second { get; }
        T LowerMoveBound { get; }
    }

    /// <summary>
    /// Move is the only kind of change that uses Second and LowerMoveBound. Reset means the
    /// whole range changed and is redrawn.
    /// </summary>
    public enum ChangeType { Insert, Delete, Change, Move, Reset };
}
