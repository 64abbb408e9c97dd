namespace PMAdapterInterface.portfolio
{
    /// <summary>
    /// Interface to access grid data
    /// </summary>
    public interface IGridData<T>
    {
        /// <summary>
        /// Both indexers address the same cells; GridRC and (row, column) refer to the same cell.
        /// </summary>
        T this[GridRC rc] { set; get; }
        T this[int row,int column] { set; get;}
    }

    /// <summary>
    /// Interface to access grid data readonly
    /// </summary>
    public interface IGridDataRead<T>
    {
        T this[GridRC rc] { get; }
        T this[int row, int column] { get;}
    }
}
