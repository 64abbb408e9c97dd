/*
 * Identifies a market symbol by name, data feed, exchange and several numeric settings, including
 * a nested Resolution pair. Equality is by value over every field, and the hash combines the same
 * fields in the same order, so equal instances always hash alike. The constructors form a chain
 * that fills in defaults one step at a time.
 */
using System;

namespace PMAdapterInterface.portfolio
{
	[Serializable]
	public struct SymbolInfo : IEquatable<SymbolInfo>
	{
		public string Name_;
		public string DataFeed_;
		public string Exchange_;
		public int Category_;
		public Resolution Resolution_;
		public int FieldType_;
		public int SessionType_;
		public int VolumeType_;
		public string SessionName_;
		// CTOR's
		public SymbolInfo(string _Name) : this(_Name, "Interactive Brokers") { }
		/// <summary>
		/// Each shorter overload forwards to the next longer one and supplies fixed defaults. For
		/// example, SymbolInfo("X") ends with the fixed data feed name, an empty exchange, category
		/// 254, Resolution(4, 1), field type 201, session type 0, an empty session name and volume
		/// type 0.
		/// </summary>
		public SymbolInfo(string _Name, string _DataFeed) : this(_Name, _DataFeed, "") { }
		public SymbolInfo(string _Name, string _DataFeed, string _Exchange) : this(_Name, _DataFeed, _Exchange, 254) { }
		public SymbolInfo(string _Name, string _DataFeed, string _Exchange, int _Category) : this(_Name, _DataFeed, _Exchange, _Category, new Resolution(4, 1)) { }
		public SymbolInfo(string _Name, string _DataFeed, string _Exchange, int _Category, Resolution _Resolution) : this(_Name, _DataFeed, _Exchange, _Category, _Resolution, 201) { }
		public SymbolInfo(string _Name, string _DataFeed, string _Exchange, int _Category, Resolution _Resolution, int _FieldType) : this(_Name, _DataFeed, _Exchange, _Category, _Resolution, _FieldType, 0, "") { }
		public SymbolInfo(string _Name, string _DataFeed, string _Exchange, int _Category, Resolution _Resolution, int _FieldType, int _SessionType, string _SessionName) : this(_Name, _DataFeed, _Exchange, _Category, _Resolution, _FieldType, _SessionType, _SessionName, 0) { }
		public SymbolInfo(string _Name, string _DataFeed, string _Exchange, int _Category, Resolution _Resolution, int _FieldType, int _SessionType, string _SessionName, int _VolumeType)
		{
			Name_ = _Name;
			DataFeed_ = _DataFeed;
			Exchange_ = _Exchange;
			Category_ = _Category;
			Resolution_ = _Resolution;
			FieldType_ = _FieldType;
			SessionType_ = _SessionType;
			SessionName_ = _SessionName;
			VolumeType_ = _VolumeType;
		}

		/// <summary>
		/// True when the name or the data feed is null or "", whatever the other fields hold, so
		/// default(SymbolInfo) is Empty.
		/// </summary>
		public bool Empty
		{
			get { return string.IsNullOrEmpty(Name_) || string.IsNullOrEmpty(DataFeed_); }
		}

		/// <summary>
		/// Delegates to Equals. Because this is a struct, neither side can be null.
		/// </summary>
		public static bool operator ==(SymbolInfo first, SymbolInfo second) { return first.Equals(second); }
		public static bool operator !=(SymbolInfo first, SymbolInfo second) { return !(first == second); }

		#region SymbolInfo Members

		public bool Equals(SymbolInfo obj)
		{
			// Strings are compared with the static object.Equals, so two nulls match, but null and
			// "" differ here even though Empty treats them alike.
			return Equals(obj.Name_, Name_) && Equals(obj.DataFeed_, DataFeed_) && Equals(obj.Exchange_, Exchange_) && obj.Category_ == Category_ && obj.Resolution_.Equals(Resolution_) && obj.FieldType_ == FieldType_ && obj.SessionType_ == SessionType_ && Equals(obj.SessionName_, SessionName_) && obj.VolumeType_ == VolumeType_;
		}

		#endregion

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			// Exact type test: only a boxed SymbolInfo can compare equal, and a boxed Resolution
			// or any other type gives false.
			if (obj.GetType() != typeof(SymbolInfo)) return false;
			return Equals((SymbolInfo)obj);
		}


		public override int GetHashCode()
		{
			unchecked
			{
				// Each step multiplies the running value by 397 and XORs in the next field.
				// unchecked lets the multiplication wrap instead of throwing, and a null string
				// adds 0.
				int result = (Name_ != null ? Name_.GetHashCode() : 0);
				result = (result * 397) ^ (DataFeed_ != null ? DataFeed_.GetHashCode() : 0);
				result = (result * 397) ^ (Exchange_ != null ? Exchange_.GetHashCode() : 0);
				result = (result * 397) ^ Category_;
				result = (result * 397) ^ Resolution_.GetHashCode();
				result = (result * 397) ^ FieldType_;
				result = (result * 397) ^ SessionType_;
				result = (result * 397) ^ (SessionName_ != null ? SessionName_.GetHashCode() : 0);
				result = (result * 397) ^ VolumeType_;
				return result;
			}
		}

		/// <summary>
		/// Integer pair compared by value. SymbolInfo defaults it to (4, 1).
		/// </summary>
		[Serializable]
		public struct Resolution : IEquatable<Resolution>
		{
			public int Type_;
			public int Size_;

			public Resolution(int _Type, int _Size) { Type_ = _Type; Size_ = _Size; }
			public static bool operator ==(Resolution first, Resolution second) { return first.Equals(second); }
			public static bool operator !=(Resolution first, Resolution second) { return !(first == second); }
			#region Resolution Members
			public bool Equals(Resolution obj)
			{
				return obj.Type_ == Type_ && obj.Size_ == Size_;
			}

			#endregion

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(null, obj)) return false;
				if (obj.GetType() != typeof(Resolution)) return false;
				return Equals((Resolution)obj);
			}


			public override int GetHashCode()
			{
				unchecked
				{
					// Example: Type_ 4 and Size_ 1 give 1588 ^ 1 = 1589.
					return (Type_ * 397) ^ Size_;
				}
			}
		}
	}
}
