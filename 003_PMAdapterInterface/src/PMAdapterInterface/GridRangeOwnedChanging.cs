/*
 * Describes one change to a strategy's grid: a change kind, the affected range wrapped together
 * with its strategy ID, and, for moves, a destination range. The strategy ID is not stored
 * separately; StrategyId reads it back from the wrapped range.
 */
using System;

namespace PMAdapterInterface
{
    /// <summary>
    /// Implementation of IChangeInfo which is used to represent
    /// changes in the grid data.
    /// </summary>
    public class GridRangeOwnedChanging: IChangeInfo<GridRangeOwned>
    {
        ChangeType changeType;
        readonly GridRangeOwned range;
        /// <summary>
        /// Stays null unless the four-argument constructor is used. That constructor first runs the
        /// three-argument one and then sets this field, so Second is null for changes built with
        /// three arguments.
        /// </summary>
        readonly GridRangeOwned destinition;

        public GridRangeOwnedChanging(int _StrategyID, GridRange _range,
            ChangeType _changeType)
        {
            changeType = _changeType;
            range = new GridRangeOwned(_StrategyID, _range);
        }

        public GridRangeOwnedChanging(int _StrategyID, GridRange _range,
            ChangeType _changeType, GridRangeOwned _destinition) :
            this(_StrategyID, _range, _changeType)
        {
            destinition = _destinition;
        }
        #region IChangeInfo<GridRangeOwned> Members

        /// <summary>
        /// The change kind can be reset after construction, while both ranges are fixed once built.
        /// </summary>
        public ChangeType ChangeType
        {
            get { return changeType; }
            set { changeType = value; }
        }

        public int StrategyId
        {
            get {return range.ID; }
        }

        public GridRangeOwned First
        {
            get { return range; }
        }

        public GridRangeOwned Second
        {
            get { return destinition; }
        }

        public GridRangeOwned LowerMoveBound
        {
            get { throw new Exception("The method or operation is not implemented."); }           
        }


        #endregion
    }
}
