using PMAdapterInterface.commands;

namespace PMAdapterInterface.environment
{
    /// <summary>
    /// Interface for current selection
    /// It allows to get current selection, and
    /// for some implementations, to change it.
    /// 
    /// In general, this interfance is used
    /// in command arguments, but it seems to
    /// be useful for other purposes, like 
    /// statistics, analysis, new ways of
    /// selection and so on.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface ICurrentSelection<T>:ICurrentContext
    {
        /// <summary>
        /// Index runs from 0 to Count - 1 of the context.
        /// </summary>
        T this[int index] { get; }
    }
}
