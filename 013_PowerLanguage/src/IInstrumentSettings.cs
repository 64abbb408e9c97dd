namespace PowerLanguage
{
   using System;
   using ATCenterProxy.interop;

   /// <summary>
   /// Доступ к настройакам инструмента. Взято из MarketCenter.
   /// </summary>
   public interface IInstrumentSettings
   {
      /// <summary>
      /// Имя.
      /// </summary>
      String Name { get; }
      /// <summary>
      /// In Instrument, Description and Category are copied into ASymbolInfo2, while DataFeed is
      /// not.
      /// </summary>
      String DataFeed{ get; }
      String Description { get; }
      ESymbolCategory Category { get; }

      /// <summary>
      /// На какой бирже торгуется.
      /// </summary>
      String Exchange { get; }
      /// <summary>
      ///Размер цены. 1.0 - для долларов, 100.0 - для центов. Обычно значение этого свойства равно 1, но может отличаться от этого значения, например при торговле Зерном цена у которого целочисленная представляет доллары и центы. 
      /// </summary>
      Double PriceScale { get; }

      /// <summary>
      /// Цена одного пункта.
      /// </summary>
      Double PointValue { get; }

      /// <summary>
      /// Размер большего шага цены выраженного в целых числах.
      /// </summary>
      Double BigPointValue { get;}

      /// <summary>
      /// Размер меньшего шага цены выраженного в целых числах.
      /// </summary>
      Double MinMove { get; }

      /// <summary>
      /// Тип интервала графика.
      /// </summary>
      Resolution Resolution { get; }
   	
      /// <summary>
      /// В тиках размер изменения цены до конца сессии. Доп. инфо - что бы больше не знать.
      /// </summary>
      Double DailyLimit { get; }


      /// <summary>
      /// продолжение копии информации. MTML сделал две структуры практически одинаковыми, но с разными полями.
      /// </summary>
      MTPA_MCSymbolInfo2 ASymbolInfo2 { get; }

      /// <summary>
      /// Дата экспирации.
      /// </summary>
      DateTime Expiration { get; }
      /// <summary>
      /// Instrument sets these three only in its longer constructors. With the shortest constructor
      /// they keep their defaults, and SessionName is null.
      /// </summary>
      RequestTimeZone TimeZone { get; }
      RequestQuoteField QuoteField { get; }
      String SessionName { get; }

      /// <summary>
      /// Значения строк цены для опциона.
      /// </summary>
      Double StrikePrice { get; }
      /// <summary>
      /// Set by every Instrument constructor together with StrikePrice.
      /// </summary>
      OptionType OptionType { get; }

      /// <summary>
      /// Запрос на первый сэт данных.
      /// </summary>
      DataRequest Request { get; }

      /// <summary>
      /// Режим построения баров.
      /// </summary>
      BuildVolumeOn BVO { get; }

      /// <summary>
      /// Маржа для облигаций - NewBonds и InternationalBonds.
      /// </summary>
      Double Margin { get; }
   }
}
