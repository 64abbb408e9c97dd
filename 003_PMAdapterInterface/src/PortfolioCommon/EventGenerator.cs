/*
 * Raises Changes either at once on the calling thread, or later via the shared queue, which calls
 * Generate on the control's UI thread.
 */
using PMAdapterInterface.environment;

namespace PortfolioCommon
{
	class EventGenerator : IEventGenerator
	{
		readonly EventWindowsQueue eventQueue;
		public EventGenerator(EventWindowsQueue _eventQueue) { eventQueue = _eventQueue; }

		#region IEventGenerator Members

		public event ChangesHandler Changes;

		public void Generate(object data)
		{
			if(null != Changes)
				Changes(data);
		}

		public void GenerateAsync(object data)
		{
			eventQueue.CallAsync(this, data);
		}

		#endregion
	}
}
