// The text that DialogWindow's text3 binds to (DialogWindow.dialogData). Written for the build.
using System.ComponentModel;

namespace APPManager
{
    public class DialogData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        string _Text3 = "";
        public string Text3
        {
            get { return _Text3; }
            set
            {
                if (_Text3 == value)
                    return;
                _Text3 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text3"));
            }
        }
    }
}
