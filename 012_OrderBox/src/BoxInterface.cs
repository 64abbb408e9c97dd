/*
 * Contract through which order panels read the trade side and ask their host to place an order.
 */
using System.Windows;
using System.Windows.Controls;

namespace OrderBox
{
    public interface BoxInterface
    {
        bool IsBuy
        {
            get;
        }
        void NewOrder();
    }
}
