/*
 * Describes one change to signals, keyed by a SignalIdOwned that carries both the strategy ID and
 * an optional signal index. The constructors that take raw integers build that key and hand over
 * to the key-based constructor, and StrategyId is read back from the key.
 */
using System;

namespace PMAdapterInterface
{
    public class SignalChangeInfo : IChangeInfo<SignalIdOwned>
    {
        SignalIdOwned signalId;
        ChangeType changeType;
        /// <summary>
        /// SignalIdOwned is a struct, so when no destination is given this field holds its default
        /// value, strategy 0 with a null Id, rather than null.
        /// </summary>
        SignalIdOwned destinition;


        public SignalChangeInfo(int _StrategyID, int? _id, ChangeType _changeType) : this(
            new SignalIdOwned(_StrategyID, _id), _changeType)
        {

        }

        /// <summary>
        /// Builds the key with a null signal Id, in the same way as SignalIdOwned(int).
        /// </summary>
        public SignalChangeInfo(int _StrategyID, ChangeType _changeType)
            : this(new SignalIdOwned(_StrategyID), _changeType)
        {
        }


        public SignalChangeInfo(SignalIdOwned _id, ChangeType _changeType)
        {
            signalId = _id;
            changeType = _changeType;
        }

        /// <summary>
        /// Sets all three fields directly instead of chaining, and it is the only constructor that
        /// supplies a move destination.
        /// </summary>
        public SignalChangeInfo(SignalIdOwned _id, ChangeType _changeType,
            SignalIdOwned _destinition)
        {
            signalId = _id;
            changeType = _changeType;
            destinition = _destinition;
        }
        #region IChangeInfo<SignalIdOwned> Members

        public ChangeType ChangeType
        {
            get { return changeType; }
        }

        public SignalIdOwned First
        {
            get { return signalId; }
        }

        public int StrategyId
        {
            get { return signalId.StrategyID; }
        }

        public SignalIdOwned Second
        {
            get { return destinition; }
        }

        public SignalIdOwned LowerMoveBound
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        #endregion
    }
}
