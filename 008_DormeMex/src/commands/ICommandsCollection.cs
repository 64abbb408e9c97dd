/*
 * Lets UI code obtain commands by id: GetCommand returns a command for an id, and
 * CreateDynamicCommand builds one bound to a supplied current context. UICommandID lists every
 * command id the UI can ask for. Its values are explicit, so each id keeps its number no matter
 * where the member sits in the list.
 */
using PMAdapterInterface.portfolio;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;

namespace DormeMex.commands
{
    public interface ICommandsCollection
    {
        ICommand GetCommand(UICommandID id);
        /// <summary>
        /// Unlike GetCommand, this takes a context, so each call can yield a command tied to the
        /// context passed.
        /// </summary>
        IDynamicCommand CreateDynamicCommand(UICommandID id, ICurrentContext _context);
    }

    /// <summary>
    /// The values run without gaps from 0 to 67. A few are declared out of numeric order:
    /// FormatSymbolsWithoutAdding is 0, listed after 1, and MoveTradeableSymbolDown is 14, listed
    /// after 15. Code should go by the number, not the listing order, and changing a number changes
    /// which command that value denotes.
    /// </summary>
    public enum UICommandID
    {
        FormatInstrumentsWithAdding = 1,
        FormatSymbolsWithoutAdding = 0,
        ManualEditSymbol = 2,

        InsertTradeableSymbol = 3,
        FormatTradeableInstrument = 4,
        InsertInformationalSymbol = 5,
        DeleteRow = 6,

        AddStrategy = 7,
        RemoveStrategy = 8,
        MoveStrategyDown = 9,
        MoveStrategyUp = 10,
        ShowStrategyProperties = 11,
        ShowStrategySignals = 12,
        CloneStrategy = 13,

        MoveTradeableSymbolUp = 15,
        MoveTradeableSymbolDown = 14,
        MoveInformationSymbolUp = 16,
        MoveInformationSymbolDown = 17,
        RemoveTradeableInstrument = 18,
        ClearInstrument = 19,

        BackTest = 20,
        Optimize = 21,

        CopyGridSymbolsToClipboard = 22,
        PasteGridSymbolsFromClipboard = 23,

        ShowPerformanceReport = 24,
        ShowOptimizationReport = 25,

        ImportInstrumentList = 26,
        ExportInstrumentList = 27,

        AddSignals = 28,
        RemoveSignal = 29,
        FormatSignal = 30,

        MoveSignalUp = 31,
        MoveSignalDown = 32,
        CopySignal = 33,

        PasteToSignalList = 34,
        CopySignalList = 35,
        CopySymbolList = 36,
        PasteToStrategy = 37,

        CopySymbolsRow = 38,

        PasteToSymbolList = 39,
        PasteToTradeableSymbol = 40,

        DragDropStrategy = 41,
        DragDropSignalList = 42,
        DragDropSymbolList = 43,
        DragDropSignal = 44,
        DragDropTradeableSymbol = 45,
        DragDropInformationSymbol = 46,

        NewPortfolio = 47,
        SavePortfolio = 48,
        SavePortfolioAs = 49,
        LoadPortfolio = 50,
        ExitApp = 51,

        ViewDataRange = 52,
        ViewStrategyTree = 53,
        ViewSymbolList = 54,
        ViewPortfolioSettings = 55,
        BeginRenameStrategy = 56,
        EndRenameStrategy = 57,
        TreeExpandAll = 58,
        TreeCollapseAll = 59,
        HelpAbout = 60,
        Empty = 61,
        GridSelectAllStrategySymbols = 62,

        GoToFirstStrategyRow = 63,
        GoToEndStrategyRow = 64,

        /// <summary>
        /// The hotkey copy, paste and delete commands have ids separate from the menu copy and
        /// paste commands.
        /// </summary>
        CopyByHotkey = 65,
        PasteByHotkey = 66,
        DeleteByHotkey = 67
    }
}
