using ATCenterProxy.interop;
using System;
using System.Linq;

namespace PowerLanguage
{
  public struct InstrumentDataRequest
  {
    private static readonly DateTime MinDate = new DateTime(1900, 1, 1);
    private static readonly DateTime MaxDate = new DateTime(2078, 12, 31);
    public string Symbol;
    public string DataFeed;
    public string Exchange;
    public ESymbolCategory Category;
    public Resolution Resolution;
    /// <summary>
    /// What time zone to use for data
    /// </summary>
    public RequestTimeZone TimeZone;
    /// <summary>
    /// What quote to return - Trade or BidAsk
    /// </summary>
    public RequestQuoteField QuoteField;
    /// <summary>
    /// Don't use it, except when you know what you doing.
    /// </summary>
    public string SessionName;
    /// <summary>
    /// Specifies whether to filter out range request bars or not
    /// </summary>
    public bool FilterOutOfRangeData;
    /// <summary>
    /// Specifies whether to subscribe on Real Time or not
    /// </summary>
    public bool Subscribe2RT;
    /// <summary>
    /// Specifies BVO option (defines volume must be Volume or Tick count)
    /// </summary>
    public BuildVolumeOn BuildVolumeOn;
    /// <summary>
    /// Specifies data request time range
    /// </summary>
    public DataRequest Range;
    #region Verification

    private static void verify_string(string field, string fld_name)
    {
      // A whitespace-only value passes this check.
      if (string.IsNullOrEmpty(field))
        throw new ArgumentNullException(fld_name + " can't be null or empty");
    }

    private static void verify_dt(DateTime field, string fld_name)
    {
      // Both bounds are inclusive. MaxDate is midnight, so 2078-12-31 00:00 passes but 2078-12-31
      // 09:30 fails.
      if (MinDate > field || field > MaxDate)
      {
        var msg = string.Format("{2} must be specified and must be less then {0} and greater then {1}", MaxDate, MinDate, fld_name);
        throw new ArgumentNullException(msg);
      }
    }

    /// <summary>
    /// Throws on the first failing check, in the order symbol, feed, exchange, category, then
    /// dates.
    /// </summary>
    public void Verify()
    {
      verify_string(Symbol, "Symbol name");
      verify_string(DataFeed, "DataFeed");
      verify_string(Exchange, "Exchange");
      if (Category == ESymbolCategory.None)
        throw new ArgumentNullException("Category can't be None");
      var type = Range.RequestType;
      if (type == DataRequestType.FromTo)
      {
        verify_dt(Range.From, "Range.From");
        verify_dt(Range.To, "Range.To");
      }
      else
      {
        // For request types other than from/to, only To is checked and From is not validated.
        verify_dt(Range.To, "Range.To");
      }
    }

    #endregion

    public DateTime From
    {
      get { return Range.From; }
      set
      {
        // Setting From also switches the request to a from/to range, so Verify then checks both
        // ends. Setting To leaves the request type unchanged.
        Range.RequestType = DataRequestType.FromTo;
        Range.From = value;
      }
    }
    public DateTime To
    {
      get { return Range.To; }
      set { Range.To = value; }
    }

    /// <summary>
    /// Defaults to local time, trade quotes, no session name, out-of-range filtering on, volume
    /// basis and no real-time subscription.
    /// </summary>
    public InstrumentDataRequest(string symbol, string dataFeed, string exchange, ESymbolCategory category, Resolution resolution, DateTime from, DateTime to)
    {
      TimeZone = RequestTimeZone.Local;
      QuoteField = RequestQuoteField.Trade;
      SessionName = "";
      Symbol = symbol;
      DataFeed = dataFeed;
      Exchange = exchange;
      Category = category;
      Resolution = resolution;
      FilterOutOfRangeData = true;
      BuildVolumeOn = BuildVolumeOn.Volume;
      Subscribe2RT = false;
      Range = DataRequest.CreateFromTo(from, to);
    }
    /// <summary>
    /// Convinience constructor for Model Settings based requests
    /// </summary>
    /// <param name="Settings"></param>
    /// <param name="resolution"></param>
    /// <param name="to"></param>
    /// <param name="from"></param>
    public InstrumentDataRequest(IInstrumentSettings Settings, Resolution resolution, DateTime from, DateTime to)
      : this(Settings.DataFeed,
              Settings.ASymbolInfo2,
              resolution, from, to)
    {
      TimeZone = Settings.TimeZone;
      QuoteField = Settings.QuoteField;
      SessionName = Settings.SessionName;
    }

    /// <summary>
    /// Convinience constructor for Model Settings based requests
    /// </summary>
    /// <param name="Settings"></param>
    public InstrumentDataRequest(IInstrumentSettings Settings)
      : this(Settings, Settings.Resolution, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(+1))
    {
      // The range and volume basis saved in the settings replace the one-day-either-side range
      // built by the chained constructor.
      Range = Settings.Request;
      BuildVolumeOn = Settings.BVO;
    }

    public InstrumentDataRequest(string dataFeed, MTPA_MCSymbolInfo2 symbol, Resolution resolution, DateTime from, DateTime to)
      : this(symbol.SymbolName, dataFeed, symbol.SymbolExchange, (ESymbolCategory)symbol.SymbolCategory, resolution, from, to) { }
    /// <summary>
    /// Time zone, quote field, session and volume basis come from the settings, while resolution
    /// and range come from the arguments.
    /// </summary>
    public InstrumentDataRequest(IInstrumentSettings settings, Resolution res, DataRequest request) : this(settings)
    {
      Resolution = res;
      Range = request;
    }
  }
}
