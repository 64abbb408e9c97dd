namespace PMAdapterInterface.environment
{
    /// <summary>
    /// Interface for creating event generatos
    /// for different events.
    /// </summary>
    public interface IEventsGeneratorsFactory
    {
        /// <summary>
        /// Returns the generator for one event kind. A category subscribes to several of these.
        /// </summary>
        IEventGenerator GetGenerator(EventsID ID);
    }
}
