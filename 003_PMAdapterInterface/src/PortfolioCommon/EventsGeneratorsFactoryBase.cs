/*
 * Builds one generator for every EventsID value up front, all sharing one queue bound to the given
 * control, and returns them by ID.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PMAdapterInterface.environment;

namespace PortfolioCommon
{
	public class EventsGeneratorsFactoryBase : IEventsGeneratorsFactory
	{
		readonly EventWindowsQueue eventQueue;
		readonly Dictionary<EventsID, EventGenerator> eventGenerators = new Dictionary<EventsID, EventGenerator>();
		public EventsGeneratorsFactoryBase(Control _transport)
		{
			eventQueue = new EventWindowsQueue(_transport);
			Array events = Enum.GetValues(typeof(EventsID));
			foreach (EventsID e in events)
			{
				CreateGenerator(e);
			}
		}

		protected void CreateGenerator(EventsID id)
		{
			// Dictionary.Add throws if the ID already has a generator.
			eventGenerators.Add(id, new EventGenerator(eventQueue));
		}

		#region IEventsGeneratorsFactory Members

		public IEventGenerator GetGenerator(EventsID ID)
		{
			// The dictionary indexer throws KeyNotFoundException for an ID with no generator.
			return eventGenerators[ID];
		}

		#endregion
	}
}
