// The tiles' bindable data (AppListItemSmall/Small2/Big2 .data): the download or unzip progress ratio.
// Written for the build.
using System.ComponentModel;

namespace APPManager
{
    public class AppListItemData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        double _Ratio;
        /// <summary>Progress in percent (0 to 100).</summary>
        public double Ratio
        {
            get { return _Ratio; }
            set
            {
                if (_Ratio == value)
                    return;
                _Ratio = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Ratio"));
            }
        }
    }
}
