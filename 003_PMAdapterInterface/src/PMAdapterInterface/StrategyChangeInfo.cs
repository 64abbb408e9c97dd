namespace PMAdapterInterface
{
    /// <summary>
    /// Since we combine indexes into general changes interface,
    /// we need some implementation of this interface in order
    /// to describe changes in the strategies coolection.
    /// </summary>
    public class StrategyChangeInfo: IChangeInfo<int>
    {
        private readonly ChangeType type;
        private readonly int index;
        /// <summary>
        /// Null unless the three-argument constructor was used, for example for a move.
        /// </summary>
        private readonly int? moveDestinitionIndex;

        public StrategyChangeInfo(int _index, ChangeType _type)
        {
            type = _type;
            index = _index;
        }

        public StrategyChangeInfo(int _index, ChangeType _type,
            int? _moveDestinitionIndex)
        {
            type = _type;
            index = _index;
            moveDestinitionIndex = _moveDestinitionIndex;
        }

        #region IChangeInfo<int> Members

        public ChangeType ChangeType
        {
            get { return type; }
        }

        /// <summary>
        /// For strategy changes the index of the changed element is also the strategy ID.
        /// </summary>
        public int StrategyId
        {
            get { return index; }
        }

        public int First
        {
            get { return index; }
        }

        /// <summary>
        /// Throws InvalidOperationException when no move destination was given.
        /// </summary>
        public int Second
        {
            get { return moveDestinitionIndex.Value; }
        }

        /// <summary>
        /// The smaller of source and destination, that is the first index affected by a move. A
        /// move from 5 to 2 gives 2.
        /// </summary>
        public int LowerMoveBound
        {
            get { return index > moveDestinitionIndex.Value ? moveDestinitionIndex.Value : index; }
        }
        #endregion
    }
}
