/*
 * Holds a Ratio value and raises PropertyChanged for it only when an assignment changes it.
 */
using System.ComponentModel;

namespace APPManager.SystemManager
{
	public class MyData : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private double _Ratio;

		public MyData()
		{
			_Ratio = 0;
		}

		protected void Notify(string propName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}

		public double Ratio
		{
			get
			{
				return _Ratio;
			}
			set
			{
				// An equal value returns early, so bindings see no event.
				if (_Ratio == value)
					return;

				_Ratio = value;
				Notify("Ratio");
			}
		}
	}
}
