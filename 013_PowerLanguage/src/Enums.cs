// PowerLanguage API enums that this project's files name and no file defined, written here from
// their callers. Members are the ones the files use or their comments name; an enum that nothing
// names a member of has none.
namespace PowerLanguage
{
    /// <summary>
    /// Type of a resolution's interval (Resolution.Type). No file names a member.
    /// </summary>
    public enum EResolution
    {
    }

    /// <summary>
    /// Symbol category. The values are those of ATCenterProxy.interop.MTPA_MCSymbolCategories, so
    /// the two convert by explicit casts (Instrument.ASymbolInfo2 and InstrumentDataRequest).
    /// None lies outside them: it is 254, the category PMAdapterInterface's SymbolInfo gives a
    /// symbol when none is named.
    /// </summary>
    public enum ESymbolCategory
    {
        Future = 0,
        FutureOption = 1,
        Stock = 2,
        StockOption = 3,
        Index = 4,
        CurrencyOption = 5,
        MutualFund = 6,
        MoneyMarketFund = 7,
        IndexOption = 8,
        Cash = 9,
        Bond = 10,
        Spread = 11,
        Forex = 12,
        Composite = 14,
        CustomFutures = 18,
        Commodity = 19,
        None = 254,
    }

    /// <summary>
    /// Chart type of a resolution; the Resolution.Create* methods set all but Regular.
    /// </summary>
    public enum ChartType
    {
        Regular,
        PointAndFigure,
        Kagi,
        Renko,
        LineBreak,
        HeikinAshi,
        FootPrint,
        CumulativeDelta,
    }

    /// <summary>
    /// How DataRequest bounds its range: by two dates, by days back or by bars back from To.
    /// </summary>
    public enum DataRequestType
    {
        FromTo,
        DaysBack,
        BarsBack,
    }

    public enum RequestTimeZone
    {
        Local,
    }

    /// <summary>
    /// What quote to return - Trade or BidAsk.
    /// </summary>
    public enum RequestQuoteField
    {
        Trade,
        BidAsk,
    }

    /// <summary>
    /// Whether bar volume is the traded volume or the tick count.
    /// </summary>
    public enum BuildVolumeOn
    {
        Volume,
        TickCount,
    }

    public enum OptionType
    {
        Put,
        Call,
    }

    /// <summary>
    /// Data shown by a cumulative delta chart: Delta, CVD and others.
    /// </summary>
    public enum CumulativeDeltaChartType
    {
        Delta,
        CVD,
    }

    public enum FootPrintChartType
    {
    }

    public enum KagiReversalType
    {
        Absolutes,
        Percentage,
    }

    public enum PointAndFigureBasis
    {
    }

    public enum RenkoBoxSizeType
    {
        Ticks,
        Percentage,
    }

    /// <summary>
    /// Status of an instrument's last bar (IInstrument.Status).
    /// </summary>
    public enum EBarState
    {
    }

    /// <summary>
    /// Phase of a chart paint handed to IChartCustomDrawer.Draw.
    /// </summary>
    public enum EDrawPhases
    {
    }

    /// <summary>
    /// How ISymbolsStorage.AddSymbol stores a symbol's settings.
    /// </summary>
    public enum ESymbolSettingsType
    {
    }

    /// <summary>
    /// Keys of Resolution.Attributes (cast to int). Each must be distinct, since the Create*
    /// methods fill a dictionary with several of them.
    /// </summary>
    public enum ResolutionAttribute
    {
        BoxSize,
        Reversal,
        Basis,
        BreakOnSession,
        KagiReversalType,
        KagiReversal,
        KagiReversalAsPercentage,
        RenkoBoxSize,
        RenkoBoxSizeType,
        DisplayFantomBars,
        DisplayWick,
        DisplayRealOpen,
        LineBreakCount,
        CumulativeDeltaChartType,
        FootPrintChartType,
        FootPrintDisplayPercentage,
    }
}
