namespace PowerLanguage
{
    using System;

   /// <summary>
   /// Объект прорисовки для хранения на графикгах.
   /// </summary>
   public interface IDrawObject : IEquatable<IDrawObject>
   {
      /// <summary>
      /// Уникальный идентификатор в целом.
      /// </summary>
      int ID { get; }
	
      /// <summary>
      /// Метод удаления себя с конкретного графика.
      /// </summary>
      bool Delete();

      /// <summary>
      /// Признак существования этого объекта на конкретном графике.
      /// </summary>
      bool Exist { get; }

      /// <summary>
      /// Заблокированы ли изменения объекта.
      /// </summary>
      bool Locked { set; }
   }
}
