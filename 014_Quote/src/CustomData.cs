// Quote.CustomData: the view model of one quote tile (UserControl7 binds its DataContext to it).
// Written from UserControl7's bindings and assignments. A new tile is empty: its overlay
// (TempVisibility) shows, its alert icon is collapsed and its buy/sell buttons are off.
using System.Windows;
using System.Windows.Media;

namespace Quote
{
    public class CustomData : NotifyingData
    {
        private string _Name = "", _Id = "", _Time = "", _Price = "", _Percent = "", _Change = "", _Volume = "",
            _BidPrice1 = "", _BidPrice2 = "", _BidVolume = "", _AskPrice1 = "", _AskPrice2 = "", _AskVolume = "";
        public string Name { get { return _Name; } set { Set(ref _Name, value, "Name"); } }
        public string Id { get { return _Id; } set { Set(ref _Id, value, "Id"); } }
        public string Time { get { return _Time; } set { Set(ref _Time, value, "Time"); } }
        public string Price { get { return _Price; } set { Set(ref _Price, value, "Price"); } }
        public string Percent { get { return _Percent; } set { Set(ref _Percent, value, "Percent"); } }
        public string Change { get { return _Change; } set { Set(ref _Change, value, "Change"); } }
        public string Volume { get { return _Volume; } set { Set(ref _Volume, value, "Volume"); } }
        public string BidPrice1 { get { return _BidPrice1; } set { Set(ref _BidPrice1, value, "BidPrice1"); } }
        public string BidPrice2 { get { return _BidPrice2; } set { Set(ref _BidPrice2, value, "BidPrice2"); } }
        public string BidVolume { get { return _BidVolume; } set { Set(ref _BidVolume, value, "BidVolume"); } }
        public string AskPrice1 { get { return _AskPrice1; } set { Set(ref _AskPrice1, value, "AskPrice1"); } }
        public string AskPrice2 { get { return _AskPrice2; } set { Set(ref _AskPrice2, value, "AskPrice2"); } }
        public string AskVolume { get { return _AskVolume; } set { Set(ref _AskVolume, value, "AskVolume"); } }

        private Brush _BgColor = Brushes.Transparent;
        public Brush BgColor { get { return _BgColor; } set { Set(ref _BgColor, value, "BgColor"); } }

        private Visibility _TempVisibility = Visibility.Visible, _AlertVisibility = Visibility.Collapsed;
        public Visibility TempVisibility { get { return _TempVisibility; } set { Set(ref _TempVisibility, value, "TempVisibility"); } }
        public Visibility AlertVisibility { get { return _AlertVisibility; } set { Set(ref _AlertVisibility, value, "AlertVisibility"); } }

        private bool _BuySellEnable;
        public bool BuySellEnable { get { return _BuySellEnable; } set { Set(ref _BuySellEnable, value, "BuySellEnable"); } }
    }
}
