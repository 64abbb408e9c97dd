/*
 * Pairs a GridRange with an integer strategy ID in a mutable class whose equality, hash and
 * comparison all rest on both values. The == operator holds the rule, and Equals, != and CompareTo
 * all go through it, so two separate instances with the same ID and range count as equal.
 */
using System;

namespace PMAdapterInterface
{
    /// <summary>
    /// Represents range in the grid, but with specified ID,
    /// icreasing performance when combined with IChangeInfo.
    /// </summary>
    public class GridRangeOwned :IComparable<GridRangeOwned>, IComparable
    {
        GridRange range;
        int StrategyID;

        public GridRangeOwned(int _StrategyID, GridRange _range)
        {
            range = _range;
            StrategyID = _StrategyID;
        }

        public GridRange Range
        {
            get { return range; }
            set { range = value; }
        }

        public int ID
        {
            get { return StrategyID; }
            set { StrategyID = value; }
        }

        public static bool operator !=(GridRangeOwned left, GridRangeOwned right)
        {
            return !(left==right);
        }

        /// <summary>
        /// Identical references, including two nulls, are equal, while a single null is not.
        /// Otherwise the IDs are compared first, then the ranges by their From and To cells.
        /// </summary>
        public static bool operator ==(GridRangeOwned left, GridRangeOwned right)
        {
            if(ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left,null) || ReferenceEquals(right,null)) return false;
            if (left.StrategyID != right.StrategyID) return false;
            if (left.range != right.range) return false;  
 
            return true;
        }

        public bool Equals(GridRangeOwned obj)
        {
            return this==obj;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof (GridRangeOwned)) return false;
            return Equals((GridRangeOwned) obj);
        }

        /// <summary>
        /// Combines the same two values that == compares, so equal instances hash alike. Changing
        /// Range or ID after an instance is stored in a hashed collection changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (range.GetHashCode()*397) ^ StrategyID;
            }
        }
        #region IComparable<GridRangeOwned> Members

        /// <summary>
        /// Returns 0 when the two are equal under == and 1 otherwise, including when other is null.
        /// ID and range values play no part in the non-zero result.
        /// </summary>
        public int CompareTo(GridRangeOwned other)
        {
            if (this == other) return 0;
            return 1;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// A null argument reaches the typed overload as null and yields 1. An argument of another
        /// type makes the cast throw InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((GridRangeOwned) obj);
        }
        #endregion
    }
}
