/*
 * Bindable pair of time strings, ServerTime and LocalTime, that both start empty. Each raises
 * PropertyChanged only when assigned different text, and the values are stored as given, with no
 * parsing or formatting here.
 */
using System.ComponentModel;
using System.Windows;

namespace APPManager
{
    public class ServerTimeData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }



        private string _ServerTime = "";
        public string ServerTime
        {
            get
            {
                return _ServerTime;
            }
            set
            {
                // Ordinal string equality: reassigning identical text raises nothing, while any
                // character difference notifies.
                if (_ServerTime == value)
                    return;
                _ServerTime = value;
                Notify("ServerTime");
            }
        }

        private string _LocalTime = "";
        public string LocalTime
        {
            get
            {
                return _LocalTime;
            }
            set
            {
                if (_LocalTime == value)
                    return;
                _LocalTime = value;
                Notify("LocalTime");
            }
        }

    }
}
