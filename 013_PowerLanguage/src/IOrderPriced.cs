/*
 * Priced order contract: each Send overload takes a price, optionally with a new name or lot
 * count.
 */
namespace PowerLanguage
{
   /// <summary>
   /// Ордет с ценой.
   /// </summary>
   public interface IOrderPriced : IOrderObject
   {
      void Send(double price);
      void Send(double price, int numLots);
      void Send(string new_name, double price);
      void Send(string new_name, double price, int numLots);
   }
}
