using System;
using System.Windows.Forms;


namespace PortfolioCommon {
	//модальное окно управляемое сторонним кодом(не req отнаследованть)
	//работает так кого создает класс то и показывает
	public class ModalDlgShower {
		/// <summary>
		/// ShowDialog blocks the calling thread until the wrapped dialog closes.
		/// </summary>
		public static void Show(IModalDlgActivator _activator) {
			UnmanagedModalDlgWrap dlg_wrap = new UnmanagedModalDlgWrap();
			dlg_wrap.Activator = _activator;
			dlg_wrap.ShowDialog();
		}
	} //class ModalDlgShower
} //namespace
