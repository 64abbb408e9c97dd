/*
 * Adapts the main form to the shared environment base class by reporting the form's window handle
 * as the main window handle.
 */
using DormeMex.views;


namespace DormeMex
{
	/// <summary>
	/// Defines standard environment behavior
	/// </summary>
	public class Environment : PortfolioCommon.Environment
	{
		private MainForm mainForm;

		public Environment(MainForm _mainForm)
		{
			mainForm =_mainForm;
		}

		public override System.IntPtr MainHwnd
		{
			get{ return mainForm.Handle; }
		}
	}

}
