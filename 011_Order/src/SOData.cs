// Order.SOData: the DataContext of the position panels, holding the state of the header's
// "analyse all" box: whether it may be used (EnableAnalysisAll, from OrderManager_EnableAnalysisAll)
// and whether every analysable row is already in the analysis (IsAnalysisAll).
using System.ComponentModel;

namespace Order
{
    public class SOData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _EnableAnalysisAll;
        public bool EnableAnalysisAll
        {
            get { return _EnableAnalysisAll; }
            set
            {
                if (_EnableAnalysisAll == value) return;
                _EnableAnalysisAll = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnableAnalysisAll"));
            }
        }

        private bool _IsAnalysisAll;
        public bool IsAnalysisAll
        {
            get { return _IsAnalysisAll; }
            set
            {
                if (_IsAnalysisAll == value) return;
                _IsAnalysisAll = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsAnalysisAll"));
            }
        }
    }
}
