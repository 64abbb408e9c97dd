/*
 * Marshals generator calls onto the transport control's UI thread with BeginInvoke, so CallAsync
 * returns without waiting for handlers.
 */
using System.Windows.Forms;
using PMAdapterInterface.environment;

namespace PortfolioCommon
{
	class EventWindowsQueue : Control
	{
		readonly Control m_transport;
		public EventWindowsQueue(Control _transport)
		{
			m_transport = _transport;
		}

		private delegate void AsyncCall();

		public void CallAsync(IEventGenerator _generator, object data)
		{
			AsyncCall c = delegate
							 {
								 _generator.Generate(data);
							 };
			m_transport.BeginInvoke(c);
		}
	}
}
