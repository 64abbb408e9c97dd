/*
 * Lists the command identifiers that ICommandsCollection uses to hand out commands and dynamic
 * commands. No member has an explicit value, so each takes its position counted from zero in
 * declaration order. Inserting or reordering members renumbers every member after it, and the
 * grouping comments have no effect on the values.
 */
namespace PMAdapterInterface.commands
{
    /// <summary>
    /// Unique ID for every command allowed by PMAdapterIntarface.environment.IEnvironment.
    /// </summary>
    public enum CommandID
    {
        //Trible
        FormatSymbolsWithoutAdding,
        FormatInstrumentsWithAdding,      
        ManualEditSymbol,

        //Symbol grid
        InsertTradeableSymbol,
        FormatTradeableInstrument,
        InsertInformationalSymbol,
        DeleteRow,

        //Strategies
        AddStrategy,
        RemoveStrategy,
        MoveStrategyDown,
        MoveStrategyUp,
        ShowStrategyProperties,
        ShowStrategySignals,
        CloneStrategy,

        
        /// <summary>
        /// Numbering continues straight on from CloneStrategy: FormatSymbolsWithoutAdding is 0,
        /// CloneStrategy is 13 and this member is 14.
        /// </summary>
        MoveTradeableSymbolDown,
        MoveTradeableSymbolUp,
        MoveInformationSymbolUp,
        MoveInformationSymbolDown,
        RemoveTradeableInstrument,
        ClearInstrument,
        BackTest,
        Optimize,
        CopyGridSymbolsToClipboard,
        PasteGridSymbolsFromClipboard,
        ShowPerformanceReport,
        ShowOptimizationReport,
        ImportInstrumentList,
        ExportInstrumentList,


        //Signals
        AddSignals,
        RemoveSignal,
        FormatSignal,
        MoveSignalUp,
        MoveSignalDown,
        CopySignal,
        PasteToSignalList,

        CopySignalList,
        CopySymbolList,

        PasteToStrategy,
        CopySymbolsRow,
        PasteToSymbolList,
        PasteToTradeableSymbol,


        DragDropStrategy,
        DragDropSignalList,
        DragDropSymbolList,
        DragDropSignal,
        DragDropTradeableSymbol,
        DragDropInformationSymbol



    }
}
