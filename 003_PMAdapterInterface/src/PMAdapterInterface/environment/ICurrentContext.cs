using System.Collections.Generic;

namespace PMAdapterInterface.environment
{
    /// <summary>
    /// Container for getting size information.
    /// </summary>
    public interface ICurrentContext
    {
        /// <summary>
        /// "Size" of the current context.
        /// </summary>
        int Count { get;}
    }

    /// <summary>
    /// Lets a selection be requested without waiting for it to be applied.
    /// </summary>
    public interface ICurrentSelectionEx<T>
    {
        void SelectAsync(T _selection);

        void SelectAsync(List<T> _selection);
    }
}
