namespace PMAdapterInterface.portfolio
{
    /// <summary>
    /// Interface to get and set current default instrument.
    /// </summary>
    public interface IDefaultSymbolsInfo
    {
        SymbolInfo Defaults { get; set; }
        /// <summary>
        /// Resets only the session type of the default instrument.
        /// </summary>
        void ResetSessionType();
    }
}
