using System;
using ATCenterProxy.interop;

namespace PowerLanguage
{
    /// <summary>
    /// Every property has a private setter and is filled only by the constructors, so an instance
    /// does not change after construction.
    /// </summary>
    public sealed class Instrument : IInstrumentSettings
    {
        #region Properties

        public String Name { get; private set; }

        public String DataFeed { get; private set; }

        public ESymbolCategory Category { get; private set; }

        public String Exchange { get; private set; }

        public String Root { get; private set; }

        public String Description { get; private set; }

        public DateTime Expiration { get; private set; }

        public RequestTimeZone TimeZone { get; private set; }

        public RequestQuoteField QuoteField { get; private set; }

        public String SessionName { get; private set; }

        /// <summary>
        /// Цена опциона.
        /// </summary>
        public Double StrikePrice { get; private set; }

        /// <summary>
        /// Тип опциона - Put или Call.
        /// </summary>
        public OptionType OptionType { get; private set; }

        /// <summary>
        /// Запрос на первый сэт данных.
        /// </summary>
        public DataRequest Request { get; private set; }

        /// <summary>
        /// Режим построения баров.
        /// </summary>
        public BuildVolumeOn BVO { get; private set; }

        /// <summary>
        /// Маржа (для облигаций).
        /// </summary>
        public Double Margin { get; private set; }

        /// <summary>
        /// Размер цены. 1.0 - для долларов, 100.0 - для центов. Обычно значение этого свойства равно 1, но может отличаться от этого значения, например при торговле Зерном цена у которого целочисленная представляет доллары и центы. 
        /// </summary>
        public Double PriceScale { get; private set; }
        
        /// <summary>
        /// Велицина одного пункта поступающих на счет денег, опредляется величиной <see cref="PowerLanguage.IInstrument.Point"/>.
        /// </summary>
        public Double PointValue
        {
            get
            {
                // Derived on each read: BigPointValue 50 with PriceScale 100 gives 0.5. This is
                // double division, so a PriceScale of 0 yields infinity or NaN instead of
                // throwing.
                return BigPointValue/PriceScale;
            }
        }

        /// <summary>
        /// Минимальный шаг цены.
        /// </summary>
        public Double PriceStep
        {
            get
            {
                // Derived on each read: PriceScale 100 with MinMove 1 gives 0.01.
                return MinMove/PriceScale;
            }
        }

        /// <summary>
        /// размер бол. шага цены. выраженного в целых числах.
        /// </summary>
        public Double BigPointValue { get; private set; }

        /// <summary>
        /// Размер меньшего шага цены. выраженного в целых числах.
        /// </summary>
        public Double MinMove { get; private set; }

        /// <summary>
        /// Тип интервала графика.
        /// </summary>
        public Resolution Resolution { get; private set; }

        /// <summary>
        /// В тиках размер изменения цены до конца сессии. Доп. инфо - что бы больше не знать.
        /// </summary>
        public Double DailyLimit { get; private set; }

        /// <summary>
        /// Структура <see cref="MTPA_MCSymbolInfo2"/> для компиляции.
        /// </summary>
        public MTPA_MCSymbolInfo2 ASymbolInfo2
        {
            get
            {
                // Builds a new struct on every read, so changes to the result do not reach the
                // instrument. Convert.ToInt32 rounds MinMove to the nearest even integer on ties
                // (2.5 gives 2, 3.5 gives 4) and throws OverflowException outside the int range.
                var result = new MTPA_MCSymbolInfo2 
                    {
                        BigPointValue  =  BigPointValue,
                        MinMove        =  Convert.ToInt32(MinMove),
                        PriceScale     =  PriceScale,
                        SymbolCategory =  (MTPA_MCSymbolCategories)Category,
                        SymbolDescription =  Description,
                        SymbolExchange =  Exchange,
                        SymbolName     =  Name,
                        SymbolRoot     =  Root,
                        SymbolExpiry = Expiration 
                    };
                return result;
            }
        }

        #endregion

        #region Конструкторы

        /// <summary>
        /// This constructor leaves TimeZone, QuoteField, BVO and Margin at their defaults, and
        /// SessionName null. Request stays default(DataRequest), whose ToAlwaysIsNow is false.
        /// </summary>
        public Instrument(string name, string exchange, string root, string description, DateTime expirationDate, double priceScale, double bigPointValue, double minMove, Resolution resolution, double dailyLimit, string datafeed, ESymbolCategory category, double strikePrice, OptionType optionType)
        {
            OptionType = optionType;
            StrikePrice = strikePrice;

            Name = name;
            Exchange = exchange;
            Root = root;
            Description = description;
            Expiration = expirationDate;
            PriceScale = priceScale;
            BigPointValue = bigPointValue;
            MinMove = minMove;
            // Resolution is copied by value. If its dictionary already exists, the instrument
            // shares it with the caller.
            Resolution = resolution;
            DailyLimit = dailyLimit;
            DataFeed = datafeed;
            Category = category;
        }

        /// <summary>
        /// Chains to the base constructor first, then adds the time zone, quote field and session
        /// name.
        /// </summary>
        public Instrument(string name, string exchange, string root, string description, DateTime expirationDate, double priceScale, double bigPointValue, double minMove, Resolution resolution, double dailyLimit, string datafeed, ESymbolCategory category, RequestTimeZone _tz, RequestQuoteField _qf, string _sn, double strikePrice, OptionType optionType)
           : this(name, exchange, root, description, expirationDate, priceScale, bigPointValue, minMove, resolution, dailyLimit, datafeed, category, strikePrice, optionType) 
        {
           TimeZone = _tz;
           QuoteField = _qf;
           SessionName = _sn;
        }

        /// <summary>
        /// Chains through both shorter constructors, so every field is set. Request, BVO and Margin
        /// are assigned last.
        /// </summary>
        public Instrument(string name, string exchange, string root, string description, DateTime expirationDate, double priceScale, double bigPointValue, double minMove, Resolution resolution, double dailyLimit, string datafeed, ESymbolCategory category, RequestTimeZone _tz, RequestQuoteField _qf, string _sn, DataRequest _req, double strikePrice, OptionType optionType, BuildVolumeOn _BVO, double _margin)
         : this(name, exchange, root, description, expirationDate, priceScale, bigPointValue, minMove, resolution, dailyLimit, datafeed, category, _tz, _qf, _sn, strikePrice, optionType) 
        {
           Request = _req;
           BVO = _BVO;
           Margin = _margin;
        }
        #endregion
    }   
}
