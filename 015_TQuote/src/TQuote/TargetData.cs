/*
 * Holds display state for bound views: market fields in three groups of properties (unsuffixed,
 * _Underlying and _Future), plus row height, position counts, symbols and integer color codes.
 * Every setter skips a value equal to the stored one, stores it, and raises PropertyChanged for
 * itself and for each composite text property built from it, so a bound view re-reads the combined
 * strings. Composite properties such as ChangeString or EndDateString are computed on every get,
 * and their setters discard whatever is assigned. Three trading-price setters also send the
 * OptionTrader_SetATM message through Func.SendMessage, chosen by Common.ATMPriceType. The
 * underlying volume texts read Common.target_symbol_underlying and divide by 100 when it starts
 * with "TC.S.".
 */
using System;
using System.ComponentModel;
using System.Windows;
using I4Framework;
using static I4Framework.Define;

namespace TQuote
{
    public partial class TargetData : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by Notify with the property name; listeners such as bindings re-read that
        /// property after the event fires.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every property setter in this class routes through here, so the name passed must match
        /// the property's name exactly or listeners will not pick up the change.
        /// </summary>
        protected void Notify(string propName)
        {
            // With no subscriber the event is null and the change is simply not announced; the
            // stored value is still updated by the caller.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }


        /// <summary>
        /// Stored as text and starts as "Auto"; nothing in this class parses or checks it.
        /// </summary>
        string _RowHight = "Auto";
        public string RowHight
        {
            get { return _RowHight; }
            set
            {
                // The equality guard in every setter means assigning the same value twice raises
                // no event and, for the price setters, sends no repeat message.
                if (_RowHight == value) return;
                _RowHight = value;
                Notify("RowHight");
            }
        }

        /// <summary>
        /// The string properties below start as null unless an initial value is given, so bound
        /// text shows empty until the first update.
        /// </summary>
        string _LookUpName = null;
        public string LookUpName
        {
            get { return _LookUpName; }
            set
            {
                if (_LookUpName == value) return;
                _LookUpName = value;
                Notify("LookUpName");
            }
        }

        string _Name = null;
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name == value) return;
                _Name = value;
                Notify("Name");
            }
        }

        /// <summary>
        /// Plain stored text; the setter raises only its own name.
        /// </summary>
        string _Security = null;
        public string Security
        {
            get { return _Security; }
            set
            {
                if (_Security == value) return;
                _Security = value;
                Notify("Security");
            }
        }

        /// <summary>
        /// Kept as a string here, unlike Position_Underlying, which is an int.
        /// </summary>
        string _Position = null;
        public string Position
        {
            get { return _Position; }
            set
            {
                if (_Position == value) return;
                _Position = value;
                Notify("Position");
            }
        }


        /// <summary>
        /// Plain stored text; the setter raises only its own name.
        /// </summary>
        string _MarketPosition = null;
        public string MarketPosition
        {
            get { return _MarketPosition; }
            set
            {
                if (_MarketPosition == value) return;
                _MarketPosition = value;
                Notify("MarketPosition");
            }
        }

        /// <summary>
        /// Besides notifying, this setter can trigger an ATM update, so every accepted change may
        /// cause a message to be sent.
        /// </summary>
        string _TradingPrice = null;
        public string TradingPrice
        {
            get { return _TradingPrice; }
            set
            {
                // A repeated identical price returns here, before the message below, so unchanged
                // ticks never trigger OptionTrader_SetATM.
                if (_TradingPrice == value) return;
                _TradingPrice = value;
                Notify("TradingPrice");
                // Only when Common.ATMPriceType is 1 does this price drive the message; with 0 the
                // underlying price setter does it instead, and TradingPrice_Future also sends it
                // under 1.
                if (Common.ATMPriceType == 1)
                {
                    // Sent after the new value is stored, so whatever handles the message can
                    // already read the updated price from this object.
                    Func.SendMessage(this, MessageType.Default, "", "OptionTrader_SetATM");
                }
            }
        }

        /// <summary>
        /// Also announces ChangeString, because that text is built from this field.
        /// </summary>
        string _Change = null;
        public string Change
        {
            get { return _Change; }
            set
            {
                if (_Change == value) return;
                _Change = value;
                Notify("Change");
                // Without this second notification a view bound to ChangeString would keep showing
                // the old change value.
                Notify("ChangeString");
            }
        }

        /// <summary>
        /// Also announces ChangeString, the other half of the combined text.
        /// </summary>
        string _ChangePercent = null;
        public string ChangePercent
        {
            get { return _ChangePercent; }
            set
            {
                if (_ChangePercent == value) return;
                _ChangePercent = value;
                Notify("ChangePercent");
                Notify("ChangeString");
            }
        }

        /// <summary>
        /// Built on each read. Change "1.5" and ChangePercent "2%" give "1.5(2%)"; with both null,
        /// string concatenation treats them as empty and yields "()".
        /// </summary>
        public string ChangeString
        {
            get { return _Change + "(" + ChangePercent + ")"; }
            // Assignments are discarded, so a two-way binding cannot alter this value; change
            // Change or ChangePercent instead.
            set { }
        }

        /// <summary>
        /// Also announces BestBuyPriceVolume, which pairs this price with BuyVolume.
        /// </summary>
        string _BestBuyPrice = null;
        public string BestBuyPrice
        {
            get { return _BestBuyPrice; }
            set
            {
                if (_BestBuyPrice == value) return;
                _BestBuyPrice = value;
                Notify("BestBuyPrice");
                // Keeps the combined price-and-volume text in step with the price.
                Notify("BestBuyPriceVolume");
            }
        }

        /// <summary>
        /// Also announces BestSellPriceVolume, which pairs this price with SellVolume.
        /// </summary>
        string _BestSellPrice = null;
        public string BestSellPrice
        {
            get { return _BestSellPrice; }
            set
            {
                if (_BestSellPrice == value) return;
                _BestSellPrice = value;
                Notify("BestSellPrice");
                Notify("BestSellPriceVolume");
            }
        }

        /// <summary>
        /// Feeds two composites, so three names are raised on a change: its own, BestBuyPriceVolume
        /// and VolumeString.
        /// </summary>
        int _BuyVolume = 0;
        public int BuyVolume
        {
            get { return _BuyVolume; }
            set
            {
                if (_BuyVolume == value) return;
                _BuyVolume = value;
                Notify("BuyVolume");
                Notify("BestBuyPriceVolume");
                // VolumeString reads both volumes, so it must be re-announced when either one
                // changes.
                Notify("VolumeString");
            }
        }

        /// <summary>
        /// Mirrors BuyVolume on the sell side and raises the same set of composite names.
        /// </summary>
        int _SellVolume = 0;
        public int SellVolume
        {
            get { return _SellVolume; }
            set
            {
                if (_SellVolume == value) return;
                _SellVolume = value;
                Notify("SellVolume");
                Notify("BestSellPriceVolume");
                Notify("VolumeString");
            }
        }

        /// <summary>
        /// The getter below never reads this field; the text is always rebuilt from the two volume
        /// properties.
        /// </summary>
        string _VolumeString = null;
        public string VolumeString
        {
            // BuyVolume 3 and SellVolume 5 give "3×5"; zero volumes give "0×0", since there is no
            // placeholder here, unlike VolumeString_Underlying.
            get { return BuyVolume + "×" + SellVolume; }
            set { }
        }

        /// <summary>
        /// BestBuyPrice "12.5" with BuyVolume 3 gives "12.5×3"; a null price gives "×3".
        /// </summary>
        public string BestBuyPriceVolume
        {
            get { return BestBuyPrice + "×" + BuyVolume; }
            set { }
        }

        /// <summary>
        /// Same pattern as BestBuyPriceVolume, using the sell price and sell volume.
        /// </summary>
        public string BestSellPriceVolume
        {
            get { return BestSellPrice + "×" + SellVolume; }
            set { }
        }

        /// <summary>
        /// Plain stored text; the setter raises only its own name.
        /// </summary>
        string _YClosedPrice = null;
        public string YClosedPrice
        {
            get { return _YClosedPrice; }
            set
            {
                if (_YClosedPrice == value) return;
                _YClosedPrice = value;
                Notify("YClosedPrice");
            }
        }

        string _OpeningPrice = null;
        public string OpeningPrice
        {
            get { return _OpeningPrice; }
            set
            {
                if (_OpeningPrice == value) return;
                _OpeningPrice = value;
                Notify("OpeningPrice");
            }
        }

        string _HighPrice = null;
        public string HighPrice
        {
            get { return _HighPrice; }
            set
            {
                if (_HighPrice == value) return;
                _HighPrice = value;
                Notify("HighPrice");
            }
        }

        string _LowPrice = null;
        public string LowPrice
        {
            get { return _LowPrice; }
            set
            {
                if (_LowPrice == value) return;
                _LowPrice = value;
                Notify("LowPrice");
            }
        }

        /// <summary>
        /// Int64.MinValue is treated as "no value" by TradingVolumeString; any other number is
        /// shown as it is.
        /// </summary>
        long _TradingVolume = 0;
        public long TradingVolume
        {
            get { return _TradingVolume; }
            set
            {
                if (_TradingVolume == value) return;
                _TradingVolume = value;
                Notify("TradingVolume");
                Notify("TradingVolumeString");
            }
        }

        /// <summary>
        /// Recomputed on read and announced by the TradingVolume setter.
        /// </summary>
        public string TradingVolumeString
        {
            // Int64.MinValue gives "-"; 1250 gives "1250". No scaling by 100 happens here, unlike
            // the underlying version.
            get { if (TradingVolume == Int64.MinValue) return "-";else return TradingVolume.ToString();  }
            set { }
        }

        /// <summary>
        /// Plain stored text; the setter raises only its own name.
        /// </summary>
        string _Delta = null;
        public string Delta
        {
            get { return _Delta; }
            set
            {
                if (_Delta == value) return;
                _Delta = value;
                Notify("Delta");
            }
        }

        /// <summary>
        /// Kept as text; this class does not parse or compare times.
        /// </summary>
        string _Time = null;
        public string Time
        {
            get { return _Time; }
            set
            {
                if (_Time == value) return;
                _Time = value;
                Notify("Time");
            }
        }

        /// <summary>
        /// Plain stored text; the setter raises only its own name.
        /// </summary>
        string _Month = null;
        public string Month
        {
            get { return _Month; }
            set
            {
                if (_Month == value) return;
                _Month = value;
                Notify("Month");
            }
        }

        /// <summary>
        /// The setter raises only EndDateString, so bindings to EndDate itself are not told of a
        /// change, while the combined text is.
        /// </summary>
        string _EndDate = null;
        public string EndDate
        {
            get { return _EndDate; }
            set
            {
                if (_EndDate == value) return;
                _EndDate = value;
                // EndDateString combines this value with LeftDay, which is why its name is raised
                // here.
                Notify("EndDateString");
            }
        }

        /// <summary>
        /// Like EndDate, the setter raises only EndDateString.
        /// </summary>
        string _LeftDay = null;
        public string LeftDay
        {
            get { return _LeftDay; }
            set
            {
                if (_LeftDay == value) return;
                _LeftDay = value;
                Notify("EndDateString");
            }
        }

        /// <summary>
        /// Starts as "-" rather than null, so a bound view shows a dash before the first update.
        /// </summary>
        string _IV = "-";
        public string IV
        {
            get { return _IV; }
            set
            {
                if (_IV == value) return;
                _IV = value;
                Notify("IV");
            }
        }

        /// <summary>
        /// Starts as "-" as well; plain stored text otherwise.
        /// </summary>
        string _HV20 = "-";
        public string HV20
        {
            get { return _HV20; }
            set
            {
                if (_HV20 == value) return;
                _HV20 = value;
                Notify("HV20");
            }
        }

        /// <summary>
        /// Recomputed on read; announced by the EndDate and LeftDay setters.
        /// </summary>
        public string EndDateString
        {
            // EndDate "1021" with LeftDay "12" gives "1021(12)". A null, empty or "-" EndDate
            // gives "-" whatever LeftDay holds; a null LeftDay with a real EndDate gives "1021()".
            get { return (_EndDate != null && _EndDate != "" && _EndDate != "-") ? _EndDate + "(" + _LeftDay + ")" : "-"; }
            set { }
        }

        /// <summary>
        /// The _Underlying group below follows the same store-then-notify pattern as the unsuffixed
        /// properties above.
        /// </summary>
        string _LookUpName_Underlying = null;
        public string LookUpName_Underlying
        {
            get { return _LookUpName_Underlying; }
            set
            {
                if (_LookUpName_Underlying == value) return;
                _LookUpName_Underlying = value;
                Notify("LookUpName_Underlying");
            }
        }

        string _Name_Underlying = null;
        public string Name_Underlying
        {
            get { return _Name_Underlying; }
            set
            {
                if (_Name_Underlying == value) return;
                _Name_Underlying = value;
                Notify("Name_Underlying");
            }
        }

        /// <summary>
        /// When Common.ATMPriceType is 0, this price, not TradingPrice, drives the ATM message.
        /// </summary>
        string _TradingPrice_Underlying = null;
        public string TradingPrice_Underlying
        {
            get { return _TradingPrice_Underlying; }
            set
            {
                if (_TradingPrice_Underlying == value) return;
                _TradingPrice_Underlying = value;
                Notify("TradingPrice_Underlying");
                // Exactly one of the two branches, this one or the one in TradingPrice, fires for
                // a given ATMPriceType value 0 or 1; any other value triggers neither.
                if (Common.ATMPriceType == 0)
                {
                    Func.SendMessage(this, MessageType.Default, "", "OptionTrader_SetATM");                    
                }
            }
        }

        /// <summary>
        /// Also announces ChangeString_Underlying, which is built from this value.
        /// </summary>
        string _Change_Underlying = null;
        public string Change_Underlying
        {
            get { return _Change_Underlying; }
            set
            {
                if (_Change_Underlying == value) return;
                _Change_Underlying = value;
                Notify("Change_Underlying");
                Notify("ChangeString_Underlying");
            }
        }

        string _ChangePercent_Underlying = null;
        public string ChangePercent_Underlying
        {
            get { return _ChangePercent_Underlying; }
            set
            {
                if (_ChangePercent_Underlying == value) return;
                _ChangePercent_Underlying = value;
                Notify("ChangePercent_Underlying");
                Notify("ChangeString_Underlying");
            }
        }

        /// <summary>
        /// Same format as ChangeString: "-0.3" and "-1%" give "-0.3(-1%)".
        /// </summary>
        public string ChangeString_Underlying
        {
            get { return _Change_Underlying + "(" + ChangePercent_Underlying + ")"; }
            set { }
        }

        /// <summary>
        /// Also announces BestBuyPriceVolume_Underlying.
        /// </summary>
        string _BestBuyPrice_Underlying = null;
        public string BestBuyPrice_Underlying
        {
            get { return _BestBuyPrice_Underlying; }
            set
            {
                if (_BestBuyPrice_Underlying == value) return;
                _BestBuyPrice_Underlying = value;
                Notify("BestBuyPrice_Underlying");
                Notify("BestBuyPriceVolume_Underlying");
            }
        }

        string _BestSellPrice_Underlying = null;
        public string BestSellPrice_Underlying
        {
            get { return _BestSellPrice_Underlying; }
            set
            {
                if (_BestSellPrice_Underlying == value) return;
                _BestSellPrice_Underlying = value;
                Notify("BestSellPrice_Underlying");
                Notify("BestSellPriceVolume_Underlying");
            }
        }

        /// <summary>
        /// Raises its own name, the buy-side composite and VolumeString_Underlying, because all
        /// three depend on it.
        /// </summary>
        int _BuyVolume_Underlying = 0;
        public int BuyVolume_Underlying
        {
            get { return _BuyVolume_Underlying; }
            set
            {
                if (_BuyVolume_Underlying == value) return;
                _BuyVolume_Underlying = value;
                Notify("BuyVolume_Underlying");
                Notify("BestBuyPriceVolume_Underlying");
                Notify("VolumeString_Underlying");
            }
        }

        /// <summary>
        /// Raises the sell-side composite and VolumeString_Underlying along with its own name.
        /// </summary>
        int _SellVolume_Underlying = 0;
        public int SellVolume_Underlying
        {
            get { return _SellVolume_Underlying; }
            set
            {
                if (_SellVolume_Underlying == value) return;
                _SellVolume_Underlying = value;
                Notify("SellVolume_Underlying");
                Notify("BestSellPriceVolume_Underlying");
                Notify("VolumeString_Underlying");
            }
        }

        /// <summary>
        /// The getter below never reads this field; the text is built from the two volumes on each
        /// read.
        /// </summary>
        string _VolumeString_Underlying = null;
        public string VolumeString_Underlying
        {
            get 
            {
                // Both volumes at 0 give "-" instead of "0×0".
                if (BuyVolume_Underlying == 0 && SellVolume_Underlying == 0)
                {
                    return "-";
                }
                else
                {
                    // Integer division truncates: with a "TC.S." symbol, 250 and 99 give "2×0".
                    // Other symbols show the raw numbers, e.g. "250×99".
                    // Common.target_symbol_underlying is read on each get, so changing it alters
                    // the text only on the next refresh of this property.
                    if (Common.target_symbol_underlying.StartsWith("TC.S."))
                        return (BuyVolume_Underlying / 100) + "×" + (SellVolume_Underlying / 100);
                    else
                        return BuyVolume_Underlying + "×" + SellVolume_Underlying;
                }
            }
            // Assignments are discarded; the text depends only on the volumes and the shared
            // symbol.
            set { }
        }

        /// <summary>
        /// Uses the raw volume, with no division by 100 and no "-" placeholder: price "12.5" and
        /// volume 0 give "12.5×0".
        /// </summary>
        public string BestBuyPriceVolume_Underlying
        {
            get { return BestBuyPrice_Underlying + "×" + BuyVolume_Underlying; }
            set { }
        }

        /// <summary>
        /// Same as the buy-side composite, for the sell price and volume.
        /// </summary>
        public string BestSellPriceVolume_Underlying
        {
            get { return BestSellPrice_Underlying + "×" + SellVolume_Underlying; }
            set { }
        }

        /// <summary>
        /// Plain stored text; the setter raises only its own name.
        /// </summary>
        string _YClosedPrice_Underlying = null;
        public string YClosedPrice_Underlying
        {
            get { return _YClosedPrice_Underlying; }
            set
            {
                if (_YClosedPrice_Underlying == value) return;
                _YClosedPrice_Underlying = value;
                Notify("YClosedPrice_Underlying");
            }
        }

        /// <summary>
        /// Plain stored text with no composite depending on it.
        /// </summary>
        string _ReferencePrice_Underlying = null;
        public string ReferencePrice_Underlying
        {
            get { return _ReferencePrice_Underlying; }
            set
            {
                if (_ReferencePrice_Underlying == value) return;
                _ReferencePrice_Underlying = value;
                Notify("ReferencePrice_Underlying");
            }
        }

        /// <summary>
        /// Plain stored text; the setter raises only its own name.
        /// </summary>
        string _HighPrice_Underlying = null;
        public string HighPrice_Underlying
        {
            get { return _HighPrice_Underlying; }
            set
            {
                if (_HighPrice_Underlying == value) return;
                _HighPrice_Underlying = value;
                Notify("HighPrice_Underlying");
            }
        }

        string _LowPrice_Underlying = null;
        public string LowPrice_Underlying
        {
            get { return _LowPrice_Underlying; }
            set
            {
                if (_LowPrice_Underlying == value) return;
                _LowPrice_Underlying = value;
                Notify("LowPrice_Underlying");
            }
        }

        /// <summary>
        /// Int64.MinValue marks "no value"; the setter also announces
        /// TradingVolumeString_Underlying.
        /// </summary>
        long _TradingVolume_Underlying = 0;
        public long TradingVolume_Underlying
        {
            get { return _TradingVolume_Underlying; }
            set
            {
                if (_TradingVolume_Underlying == value) return;
                _TradingVolume_Underlying = value;
                Notify("TradingVolume_Underlying");
                Notify("TradingVolumeString_Underlying");
            }
        }

        /// <summary>
        /// Shares the "TC.S." scaling with VolumeString_Underlying but uses a different empty
        /// marker.
        /// </summary>
        public string TradingVolumeString_Underlying
        {
            get 
            {
                // Only Int64.MinValue gives "-"; a volume of 0 is shown as "0".
                if (TradingVolume_Underlying == Int64.MinValue) return "-";
                else
                {
                    // With a "TC.S." symbol, 1250 gives "12"; with any other symbol it gives
                    // "1250".
                    if (Common.target_symbol_underlying.StartsWith("TC.S."))
                        return (TradingVolume_Underlying / 100).ToString();
                    else
                        return TradingVolume_Underlying.ToString();
                }
            }
            set { }
        }

        /// <summary>
        /// Plain stored text; the setter raises only its own name.
        /// </summary>
        string _Time_Underlying = null;
        public string Time_Underlying
        {
            get { return _Time_Underlying; }
            set
            {
                if (_Time_Underlying == value) return;
                _Time_Underlying = value;
                Notify("Time_Underlying");
            }
        }

        /// <summary>
        /// Like EndDate, the setter announces only the combined string.
        /// </summary>
        string _EndDate_Underlying = null;
        public string EndDate_Underlying
        {
            get { return _EndDate_Underlying; }
            set
            {
                if (_EndDate_Underlying == value) return;
                _EndDate_Underlying = value;
                Notify("EndDateString_Underlying");
            }
        }

        /// <summary>
        /// Announces only EndDateString_Underlying, since that is where this value appears.
        /// </summary>
        string _LeftDay_Underlying = null;
        public string LeftDay_Underlying
        {
            get { return _LeftDay_Underlying; }
            set
            {
                if (_LeftDay_Underlying == value) return;
                _LeftDay_Underlying = value;
                Notify("EndDateString_Underlying");
            }
        }

        /// <summary>
        /// Starts as "-" so the view shows a dash before data arrives.
        /// </summary>
        string _IV_Underlying = "-";
        public string IV_Underlying
        {
            get { return _IV_Underlying; }
            set
            {
                if (_IV_Underlying == value) return;
                _IV_Underlying = value;
                Notify("IV_Underlying");
            }
        }

        /// <summary>
        /// Starts as "-" as well; plain stored text otherwise.
        /// </summary>
        string _HV20_Underlying = "-";
        public string HV20_Underlying
        {
            get { return _HV20_Underlying; }
            set
            {
                if (_HV20_Underlying == value) return;
                _HV20_Underlying = value;
                Notify("HV20_Underlying");
            }
        }


        /// <summary>
        /// Same rule as EndDateString: a null, empty or "-" date gives "-"; otherwise the date is
        /// followed by the left days in parentheses.
        /// </summary>
        public string EndDateString_Underlying
        {
            get { return (_EndDate_Underlying != null && _EndDate_Underlying != "" && _EndDate_Underlying != "-") ? _EndDate_Underlying + "(" + _LeftDay_Underlying + ")" : "-"; }
            set { }
        }

        /// <summary>
        /// Starts collapsed, so anything bound to it takes no layout space until it is set to
        /// Visible.
        /// </summary>
        Visibility _BidAskVisibility_Underlying = Visibility.Collapsed;
        public Visibility BidAskVisibility_Underlying
        {
            get { return _BidAskVisibility_Underlying; }
            set
            {
                if (_BidAskVisibility_Underlying == value) return;
                _BidAskVisibility_Underlying = value;
                Notify("BidAskVisibility_Underlying");
            }
        }

        /// <summary>
        /// Starts as "-"; the BIV, SIV and PIV texts are each stored and notified independently.
        /// </summary>
        string _BIV_Underlying = "-";
        public string BIV_Underlying
        {
            get { return _BIV_Underlying; }
            set
            {
                if (_BIV_Underlying == value) return;
                _BIV_Underlying = value;
                Notify("BIV_Underlying");
            }
        }

        string _SIV_Underlying = "-";
        public string SIV_Underlying
        {
            get { return _SIV_Underlying; }
            set
            {
                if (_SIV_Underlying == value) return;
                _SIV_Underlying = value;
                Notify("SIV_Underlying");
            }
        }

        string _PIV_Underlying = "-";
        public string PIV_Underlying
        {
            get { return _PIV_Underlying; }
            set
            {
                if (_PIV_Underlying == value) return;
                _PIV_Underlying = value;
                Notify("PIV_Underlying");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        string _SecurityName_Underlying = "";
        public string SecurityName_Underlying
        {
            get { return _SecurityName_Underlying; }
            set
            {
                if (_SecurityName_Underlying == value) return;
                _SecurityName_Underlying = value;
                Notify("SecurityName_Underlying");
            }
        }

        /// <summary>
        /// Integer count; a change also refreshes PositionAvailable_Underlying.
        /// </summary>
        int _Position_Underlying = 0;
        public int Position_Underlying
        {
            get { return _Position_Underlying; }
            set
            {
                if (_Position_Underlying == value) return;
                _Position_Underlying = value;
                Notify("Position_Underlying");
                Notify("PositionAvailable_Underlying");
            }
        }

        /// <summary>
        /// A change also refreshes PositionAvailable_Underlying.
        /// </summary>
        int _Available_Underlying = 0;
        public int Available_Underlying
        {
            get { return _Available_Underlying; }
            set
            {
                if (_Available_Underlying == value) return;
                _Available_Underlying = value;
                Notify("Available_Underlying");
                Notify("PositionAvailable_Underlying");
            }
        }

        /// <summary>
        /// Position 5 and Available 3 give "5 / 3"; both default to 0, giving "0 / 0".
        /// </summary>
        public string PositionAvailable_Underlying
        {
            get { return Position_Underlying + " / " + Available_Underlying; }
            set { }
        }

        /// <summary>
        /// Starts empty; only the two symbol properties here begin as "" instead of null.
        /// </summary>
        string _Symbol = "";
        public string Symbol
        {
            get { return _Symbol; }
            set
            {
                if (_Symbol == value) return;
                _Symbol = value;
                Notify("Symbol");
            }
        }

        /// <summary>
        /// Held per object; the volume texts read Common.target_symbol_underlying instead of this
        /// property.
        /// </summary>
        string _Symbol_Underlying = "";
        public string Symbol_Underlying
        {
            get { return _Symbol_Underlying; }
            set
            {
                if (_Symbol_Underlying == value) return;
                _Symbol_Underlying = value;
                Notify("Symbol_Underlying");
            }
        }



        #region [Future]

        /// <summary>
        /// In the _Future group, each setter raises only its own property name; no composite
        /// properties are built from these values.
        /// </summary>
        string _LookUpName_Future;
        public string LookUpName_Future
        {
            get { return _LookUpName_Future; }
            set
            {
                if (_LookUpName_Future == value) return;
                _LookUpName_Future = value;
                Notify("LookUpName_Future");
            }
        }

        string _Name_Future;
        public string Name_Future
        {
            get { return _Name_Future; }
            set
            {
                if (_Name_Future == value) return;
                _Name_Future = value;
                Notify("Name_Future");
            }
        }

        /// <summary>
        /// Under ATMPriceType 1 both this setter and TradingPrice send OptionTrader_SetATM, so
        /// updates to either price trigger it.
        /// </summary>
        string _TradingPrice_Future = null;
        public string TradingPrice_Future
        {
            get { return _TradingPrice_Future; }
            set
            {
                if (_TradingPrice_Future == value) return;
                _TradingPrice_Future = value;
                Notify("TradingPrice_Future");
                // Same condition as in TradingPrice; with ATMPriceType 0 this price never sends
                // the message.
                if (Common.ATMPriceType == 1)
                {
                    Func.SendMessage(this, MessageType.Default, "", "OptionTrader_SetATM");
                }
            }
        }

        /// <summary>
        /// Unlike BestBuyPrice, no price-and-volume composite is announced here.
        /// </summary>
        string _BestBuyPrice_Future = null;
        public string BestBuyPrice_Future
        {
            get { return _BestBuyPrice_Future; }
            set
            {
                if (_BestBuyPrice_Future == value) return;
                _BestBuyPrice_Future = value;
                Notify("BestBuyPrice_Future");
            }
        }

        string _BestSellPrice_Future = null;
        public string BestSellPrice_Future
        {
            get { return _BestSellPrice_Future; }
            set
            {
                if (_BestSellPrice_Future == value) return;
                _BestSellPrice_Future = value;
                Notify("BestSellPrice_Future");
            }
        }


        /// <summary>
        /// Unlike EndDate, this setter raises its own name, since no combined date string exists
        /// for this group.
        /// </summary>
        string _EndDate_Future = null;
        public string EndDate_Future
        {
            get { return _EndDate_Future; }
            set
            {
                if (_EndDate_Future == value) return;
                _EndDate_Future = value;
                Notify("EndDate_Future");
            }
        }

        /// <summary>
        /// Plain stored text; the setter raises only its own name.
        /// </summary>
        string _ReferencePrice_Future = null;
        public string ReferencePrice_Future
        {
            get { return _ReferencePrice_Future; }
            set
            {
                if (_ReferencePrice_Future == value) return;
                _ReferencePrice_Future = value;
                Notify("ReferencePrice_Future");
            }
        }

        /// <summary>
        /// Color codes are plain ints starting at 0; this class never assigns them, and any meaning
        /// of the numbers lies with the code that sets or binds them.
        /// </summary>
        int _ColorAsk = 0;
        public int ColorAsk
        {
            get { return _ColorAsk; }
            set
            {
                if (_ColorAsk == value) return;
                _ColorAsk = value;
                Notify("ColorAsk");
            }
        }

        int _ColorBid = 0;
        public int ColorBid
        {
            get { return _ColorBid; }
            set
            {
                if (_ColorBid == value) return;
                _ColorBid = value;
                Notify("ColorBid");
            }
        }

        /// <summary>
        /// Each color setter uses the same equality guard, so re-assigning a code raises nothing.
        /// </summary>
        int _ColorIV = 0;
        public int ColorIV
        {
            get { return _ColorIV; }
            set
            {
                if (_ColorIV == value) return;
                _ColorIV = value;
                Notify("ColorIV");
            }
        }

        int _ColorIV_Underlying = 0;
        public int ColorIV_Underlying
        {
            get { return _ColorIV_Underlying; }
            set
            {
                if (_ColorIV_Underlying == value) return;
                _ColorIV_Underlying = value;
                Notify("ColorIV_Underlying");
            }
        }

        int _ColorAsk_Underlying = 0;
        public int ColorAsk_Underlying
        {
            get { return _ColorAsk_Underlying; }
            set
            {
                if (_ColorAsk_Underlying == value) return;
                _ColorAsk_Underlying = value;
                Notify("ColorAsk_Underlying");
            }
        }

        int _ColorBid_Underlying = 0;
        public int ColorBid_Underlying
        {
            get { return _ColorBid_Underlying; }
            set
            {
                if (_ColorBid_Underlying == value) return;
                _ColorBid_Underlying = value;
                Notify("ColorBid_Underlying");
            }
        }

        /// <summary>
        /// Color code for the trading price, stored and notified like the others.
        /// </summary>
        int _ColorTradingPrice = 0;
        public int ColorTradingPrice
        {
            get { return _ColorTradingPrice; }
            set
            {
                if (_ColorTradingPrice == value) return;
                _ColorTradingPrice = value;
                Notify("ColorTradingPrice");
            }
        }

        int _ColorBestBuy = 0;
        public int ColorBestBuy
        {
            get { return _ColorBestBuy; }
            set
            {
                if (_ColorBestBuy == value) return;
                _ColorBestBuy = value;
                Notify("ColorBestBuy");
            }
        }

        int _ColorBestSell = 0;
        public int ColorBestSell
        {
            get { return _ColorBestSell; }
            set
            {
                if (_ColorBestSell == value) return;
                _ColorBestSell = value;
                Notify("ColorBestSell");
            }
        }

        int _ColorHigh = 0;
        public int ColorHigh
        {
            get { return _ColorHigh; }
            set
            {
                if (_ColorHigh == value) return;
                _ColorHigh = value;
                Notify("ColorHigh");
            }
        }

        int _ColorLow = 0;
        public int ColorLow
        {
            get { return _ColorLow; }
            set
            {
                if (_ColorLow == value) return;
                _ColorLow = value;
                Notify("ColorLow");
            }
        }

        /// <summary>
        /// The _Underlying color codes mirror the unsuffixed ones and start at 0.
        /// </summary>
        int _ColorTradingPrice_Underlying = 0;
        public int ColorTradingPrice_Underlying
        {
            get { return _ColorTradingPrice_Underlying; }
            set
            {
                if (_ColorTradingPrice_Underlying == value) return;
                _ColorTradingPrice_Underlying = value;
                Notify("ColorTradingPrice_Underlying");
            }
        }

        int _ColorBestBuy_Underlying = 0;
        public int ColorBestBuy_Underlying
        {
            get { return _ColorBestBuy_Underlying; }
            set
            {
                if (_ColorBestBuy_Underlying == value) return;
                _ColorBestBuy_Underlying = value;
                Notify("ColorBestBuy_Underlying");
            }
        }

        int _ColorBestSell_Underlying = 0;
        public int ColorBestSell_Underlying
        {
            get { return _ColorBestSell_Underlying; }
            set
            {
                if (_ColorBestSell_Underlying == value) return;
                _ColorBestSell_Underlying = value;
                Notify("ColorBestSell_Underlying");
            }
        }

        int _ColorHigh_Underlying = 0;
        public int ColorHigh_Underlying
        {
            get { return _ColorHigh_Underlying; }
            set
            {
                if (_ColorHigh_Underlying == value) return;
                _ColorHigh_Underlying = value;
                Notify("ColorHigh_Underlying");
            }
        }

        /// <summary>
        /// Last of the color codes; the setter raises only its own name.
        /// </summary>
        int _ColorLow_Underlying = 0;
        public int ColorLow_Underlying
        {
            get { return _ColorLow_Underlying; }
            set
            {
                if (_ColorLow_Underlying == value) return;
                _ColorLow_Underlying = value;
                Notify("ColorLow_Underlying");
            }
        }

        #endregion

    }
}
