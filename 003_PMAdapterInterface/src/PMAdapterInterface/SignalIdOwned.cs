using System;

namespace PMAdapterInterface
{
    /// <summary>
    /// Unique signal identifier, which stores strategy ID as well.
    /// </summary>
   public struct SignalIdOwned:IComparable<SignalIdOwned>, IComparable
    {
        /// <summary>
        /// A null Id refers to the strategy as a whole rather than to one signal in it.
        /// </summary>
        readonly int? m_id;
        readonly int m_StrategyID;

        public SignalIdOwned(int _StrategyID):this(_StrategyID,null)
        {
            
        }

        public SignalIdOwned(int _StrategyID, int? _id)
        {
            m_id = _id;
            m_StrategyID = _StrategyID;
        }

        public int? Id
        {
            get { return m_id; }
        }

        public int StrategyID
        {
            get { return m_StrategyID; }
        }

        /// <summary>
        /// Orders by strategy first. Within a strategy, entries with no Id sort after every
        /// numbered signal. For example, (1,5) &lt; (1,null) and (0,null) &lt; (1,0).
        /// </summary>
        public static bool operator <(SignalIdOwned left, SignalIdOwned right)
        {
            //if the ID of strategy differs, lesser StrategyID is the less valued
            if (left.StrategyID != right.m_StrategyID)
            {
                return left.StrategyID < right.m_StrategyID;
            }

            //else, strategy IDs are the same, so:
            // if signal IDs are equal, left is not less then right, return false
            // if left.Id is not set, left is not less then right, return false
            // if right.Id is not set, left is less then right, return true
            //else, both are set, and what is less depends on what Id is less...
            if (left.Id == right.Id) return false;
            if (left.Id == null) return false;
            if (right.Id == null) return true;
            return left.Id.Value < right.Id.Value;
            
        }

        public static bool operator >(SignalIdOwned left, SignalIdOwned right)
        {
            // Defined as "neither less nor equal", so > and < stay consistent with ==.
            return !(left < right) && left!=right;               
        }

        public static bool operator !=(SignalIdOwned left, SignalIdOwned right)
        {
            return !(left== right);
        }

        public static bool operator ==(SignalIdOwned left, SignalIdOwned right)
        {
            return left.Equals(right);
        }

        #region IComparable<SignalIdOwned> Members

        /// <summary>
        /// Returns -1, 0 or 1 in the order of the &lt; operator, so sorting groups signals by
        /// strategy.
        /// </summary>
        public int CompareTo(SignalIdOwned other)
        {
            if (this == other) return 0;
            if (this < other) return -1;
            return 1;
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            return CompareTo((SignalIdOwned)obj);
        }
        #endregion

        public bool Equals(SignalIdOwned obj)
        {
            // Nullable Equals treats two nulls as equal, so (2,null) == (2,null).
            return obj.m_id.Equals(m_id) && obj.m_StrategyID == m_StrategyID;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (obj.GetType() != typeof(SignalIdOwned)) return false;
            return Equals((SignalIdOwned)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Id hashes the same as Id 0. (3,null) and (3,0) collide but are not equal.
                return ((m_id == null ? 0 : m_id.Value) * 397) ^ m_StrategyID;

            }
        }
    }
}
