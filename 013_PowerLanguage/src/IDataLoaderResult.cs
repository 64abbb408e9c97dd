namespace PowerLanguage
{
    using System;

   /// <summary>
   /// Результат загрузки данных.
   /// </summary>
   public enum DataLoadedEvent
   {
      /// <summary>
      /// Данные не загружены.
      /// </summary>
      None = 0,
      /// <summary>
      /// Данные исторические.
      /// </summary>
      History,
      /// <summary>
      /// Данные обновлены.
      /// </summary>
      RTUpdateLastBar,
      /// <summary>
      /// Данные новые.
      /// </summary>
      RTNewBar,
   }

   /// <summary>
   /// Результат загрузки данных.
   /// </summary>
   public interface IDataLoaderResult
   {
      /// <summary>
      /// Загрузка данных завершилась?
      /// </summary>
      Boolean IsCompleted { get; }
	
      /// <summary>
      /// Загрузка завершилась неудачей?
      /// </summary>
      Object State { get; }

      /// <summary>
      /// Загруженные данные.
      /// </summary>
      Bar[] Data { get; }
      /// <summary>
      /// Same role as Data but with BarPriceLevels elements. As an array it can be null or empty,
      /// so readers should check both.
      /// </summary>
      BarPriceLevels[] Data2 { get; }
	
      /// <summary>
      /// Исходный запрос, которым были загружены данные.
      /// </summary>
      InstrumentDataRequest Request { get; }

      /// <summary>
      /// Новый или обновлённый бар данных (ticks) в реальном времени.
      /// </summary>
      Bar? RTData { get; set; }
      /// <summary>
      /// Nullable like RTData. Reading .Value while HasValue is false throws
      /// InvalidOperationException, so check HasValue first.
      /// </summary>
      BarPriceLevels? RTData2 { get; set; }
      
      /// <summary>
      /// С чем произошло событие.
      /// </summary>
      DataLoadedEvent Event { get; }
   }
}
