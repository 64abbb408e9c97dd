namespace PowerLanguage
{
   /// <summary>
   /// Ордер на сделку типа stop limit.
   /// </summary>
   public interface IOrderStopLimit : IOrderObject
   {
      /// <summary>
      /// The stop price always comes before the limit price. Both are double, so swapping them
      /// still compiles.
      /// </summary>
      void Send(double stopPrice, double limitPrice);
      void Send(double stopPrice, double limitPrice, int numLots);
      void Send(string new_name, double stopPrice, double limitPrice);
      void Send(string new_name, double stopPrice, double limitPrice, int numLots);
   }
}
