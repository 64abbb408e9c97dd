namespace PowerLanguage
{
    using System;

   /// <summary>
   /// Инструмент с конкретным интервалом.
   /// </summary>
   public interface IInstrument : ISeriesSymbolData
   {
      /// <summary>
      /// Текущий загрузкоторый получается в скрипте <see cref="ISeriesSymbolData.CurrentBar">ISeriesSymbolData.CurrentBar</see>.
      /// </summary>
      int CurrentBar { get; }

      /// <summary>
      /// Информация об инструменте.
      /// </summary>
      IInstrumentSettings Info { get; }
	
      /// <summary>
      /// Строка статуса.
      /// </summary>
      IStatusLine StatusLine { get; }

      /// <summary>
      /// Значение <see cref="HighValue">HighValue</see> с крайнего бара.
      /// </summary>
      Double HighValue { get; }
	
      /// <summary>
      /// Значение <see cref="LowValue">LowValue</see> с крайнего бара.
      /// </summary>
      Double LowValue { get; }
	
      /// <summary>
      /// Значение <see cref="OpenValue">OpenValue</see> с крайнего бара.
      /// </summary>
      Double OpenValue { get; }
	
      /// <summary>
      /// Значение <see cref="CloseValue">CloseValue</see> с крайнего бара.
      /// </summary>
      Double CloseValue { get; }
	
      /// <summary>
      /// Значение <see cref="VolumeValue">VolumeValue</see> с крайнего бара.
      /// </summary>
      Double VolumeValue { get; }
	
      /// <summary>
      /// Значение <see cref="TicksValue">TicksValue</see> с крайнего бара.
      /// </summary>
      Double TicksValue { get; }
	
      /// <summary>
      /// Значение <see cref="UpTicksValue">UpTicksValue</see> с крайнего бара.
      /// </summary>
      Double UpTicksValue { get; }
	
      /// <summary>
      /// Значение <see cref="DownTicksValue">DownTicksValue</see> с крайнего бара.
      /// </summary>
      Double DownTicksValue { get; }
	
      /// <summary>
      /// Значение <see cref="OpenIntValue">OpenIntValue</see> с крайнего бара.
      /// </summary>
      Double OpenIntValue { get; }
	
      /// <summary>
      /// Значение <see cref="TimeValue">TimeValue</see> с крайнего бара.
      /// </summary>
      DateTime TimeValue { get; }
	
      /// <summary>
      /// Время последнего бара, независимо от того, прогружался он или обновился.
      /// </summary>
      DateTime LastBarTime { get; }
	
      /// <summary>
      /// Признак того, что последний бар "на графике".
      /// </summary>
      Boolean LastBarOnChart { get; }
	
      /// <summary>
      /// Признак того, что последний бар "в сессии".
      /// </summary>
      Boolean LastBarInSession { get; }

      /// <summary>
      /// Размер пункта. Соединяет ценовые единицы измерения с долларами.
      /// </summary>
      Double Point { get; }
	
      /// <summary>
      /// Статус последнего бара.
      /// </summary>
      EBarState Status { get; }

      /// <summary>
      /// Информация о сессиях.
      /// </summary>
      IROList<SessionObject> Sessions { get; }
	
      /// <summary>
      /// Все данные инструмента.
      /// </summary>
      ISeriesSymbolDataRand FullSymbolData { get; }

      /// <summary>
      /// DOM данные.
      /// </summary>
      IDOMData DOM { get; }
	
      /// <summary>
      /// Запрос на загрузку данных.
      /// </summary>
      InstrumentDataRequest Request { get; }

      /// <summary>
      /// Время последнего обновления бара.
      /// </summary>
      DateTime BarUpdateTime { get; }
   }
}
