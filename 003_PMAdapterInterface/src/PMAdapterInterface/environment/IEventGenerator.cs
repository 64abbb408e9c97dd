namespace PMAdapterInterface.environment
{
    /// <summary>
    /// This interface is used
    /// to send notification messages about changes in the 
    /// environment.
    /// </summary>
    public interface IEventGenerator
    {
        /// <summary>
        /// Raised when the generator produces a notification.
        /// </summary>
        event ChangesHandler Changes;

        /// <summary>
        /// Raises Changes.
        /// </summary>
        void Generate(object data);
        /// <summary>
        /// Raises Changes asynchronously.
        /// </summary>
        void GenerateAsync(object data);
    }
}
