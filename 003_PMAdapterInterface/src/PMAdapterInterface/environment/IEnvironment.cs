using System;

namespace PMAdapterInterface.environment
{
    /// <summary>
    /// Used as a central point of all settings and data in application.
    /// </summary>
    public interface IEnvironment
    {
        ICurrentSymbolsEx CurrentSymbols { get;}
        ICurrentSignalsEx CurrentSignals { get;}
        ICurrentStrategiesEx CurrentStrategies { get;}
        ICurrentSymbolListEx CurrentSymbolList { get;}
        ICurrentSignalListEx CurrentSignalList { get; }
        IEventsGeneratorsFactory EventsGenerators { get;}
        IChangesNotifier ChangesNotifier { get; }
        IntPtr MainHwnd { get;}
    }
}
