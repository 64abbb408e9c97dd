/*
 * Holds one strike row's price, font size and background and foreground brushes, and raises
 * PropertyChanged only when a property's value actually changes, so bound views redraw just that
 * cell.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace TQuote
{
    /// <summary>
    /// One strike row of the middle column. SetATM repaints it: the at-the-money strike orange,
    /// the strikes around the price in the call/put colours, the rest gray.
    /// </summary>
    public class PriceData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name passed must match the property name exactly, or bindings on that property will
        /// not refresh.
        /// </summary>
        protected void Notify(string propName) { if (this.PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propName)); } }

        private decimal _Price;
        private int _FontSize;
        /// <summary>
        /// New rows start gray with black text until a caller assigns other brushes.
        /// </summary>
        private Brush _PriceBG = Brushes.LightGray;
        private Brush _PriceFG = Brushes.Black;

        public PriceData(decimal price, int fontsize)
        {
            _Price = price;
            _FontSize = fontsize;
        }

        public decimal Price
        {
            get { return _Price; }
            // Decimal equality is numeric, so setting 1.00 over 1.0 raises no notification.
            set { if (_Price == value) return; _Price = value; Notify("Price"); }
        }

        public int FontSize
        {
            get { return _FontSize; }
            set { if (_FontSize == value) return; _FontSize = value; Notify("FontSize"); }
        }

        public Brush PriceBG
        {
            get { return _PriceBG; }
            // Brushes compare by reference: a new brush of the same colour still notifies.
            set { if (_PriceBG == value) return; _PriceBG = value; Notify("PriceBG"); }
        }

        public Brush PriceFG
        {
            get { return _PriceFG; }
            set { if (_PriceFG == value) return; _PriceFG = value; Notify("PriceFG"); }
        }
    }
}
