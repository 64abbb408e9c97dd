namespace PowerLanguage
{
   /// <summary>
   /// Ордер на рыночную цену.
   /// </summary>
   public interface IOrderMarket : IOrderObject
   {
      /// <summary>
      /// Отправить ордер.
      /// </summary>
      void Send();

      /// <summary>
      /// Отправить ордер.
      /// </summary>
      void Send(int numLots);
	
      /// <summary>
      /// Отправить ордер.
      /// </summary>
      void Send(string new_name);
	
      /// <summary>
      /// Отправить ордер.
      /// </summary>
      void Send(string new_name, int numLots);
   }
}
