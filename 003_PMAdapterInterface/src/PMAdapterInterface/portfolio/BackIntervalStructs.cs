/*
 * Two serializable value types describe a history window: SDateInterval is a fixed From/To date
 * span, and SBackInterval counts a number of bars or days back from a From date. Both have Assign
 * overloads that copy the other value's settings but leave one date unchanged unless the caller
 * asks to anchor it. SBackInterval also gives value equality over all three of its fields.
 */
using System;

namespace PMAdapterInterface.portfolio
{
	[Serializable]
	public struct SDateInterval
	{
		public DateTime From;
		public DateTime To;

		public SDateInterval(DateTime _from, DateTime _to)
		{
			From = _from;
			To = _to;
		}

		public void Assign(SDateInterval _other)
		{
			Assign(_other, false);
		}

		/// <summary>
		/// From is always copied, but To changes only when anchor_to_date is true, so the
		/// one-argument overload keeps this instance's own end date.
		/// </summary>
		public void Assign(SDateInterval _other, bool anchor_to_date)
		{
			From = _other.From;
			if (anchor_to_date)
			{
				To = _other.To;
			}
		}
	}

	[Serializable]
	public struct SBackInterval : IEquatable<SBackInterval>
	{
		public enum BackType
		{
			BarsBack = 2,
			DaysBack = 3,
		}

		public BackType BT;
		public DateTime From;
		public int Count; // Number of bars/days

		public SBackInterval(BackType _BT, DateTime _From, int _Count)
		{
			BT = _BT;
			From = _From;
			Count = _Count;
		}

		public void Assign(SBackInterval _other)
		{
			Assign(_other, false);
		}

		/// <summary>
		/// BT and Count are always copied, while From keeps its own value unless anchor_from_date
		/// is true, so the one-argument overload moves only the kind and length of the window.
		/// </summary>
		public void Assign(SBackInterval _other, bool anchor_from_date)
		{
			BT = _other.BT;
			Count = _other.Count;
			if (anchor_from_date)
			{
				From = _other.From;
			}
		}

		public static bool operator ==(SBackInterval _left, SBackInterval _right)
		{
			return _left.Equals(_right);
		}

		public static bool operator !=(SBackInterval _left, SBackInterval _right)
		{
			return !(_left == _right);
		}

		public bool Equals(SBackInterval obj)
		{
			return obj.BT == BT && obj.From.Equals(From) && obj.Count == Count;
		}

		public override bool Equals(object obj)
		{
			// The exact type check means only a boxed SBackInterval can compare equal; null and
			// every other type give false.
			if (obj == null || obj.GetType() != typeof(SBackInterval))
			{
				return false;
			}
			return Equals((SBackInterval)obj);
		}

		public override int GetHashCode()
		{
			// Mixes the same three fields that Equals compares, so equal values always hash alike;
			// e.g. DaysBack (3) starts result at 3, and 3*397=1191 is then XORed with the date's
			// hash.
			int result = (int)BT;
			result = (result * 397) ^ From.GetHashCode();
			result = (result * 397) ^ Count;
			return result;
		}
	}
}
