using System;
using PMAdapterInterface.commands;

namespace PMAdapterInterface.portfolio
{
    /// <summary>
    /// Main interface to the library. Provides all the funtionality needed.
    /// </summary>
    public interface IPortfolioManager: IDisposable
    {
        /// <summary>
        /// Provides commands.
        /// </summary>
        ICommandsCollection Commands { get; }
        
        
        /// <summary>
        /// Provides access to the strategies collection.
        /// </summary>
        IPortfolioStrategies Strategies { get;}
        ISymbolsProperties SymbolsCommonSettings { get;}
        /// <summary>
        /// Read-only here; the settings themselves are changed through the returned object.
        /// </summary>
        IPortfolioProperties PortfolioProperties { get; }
        IDefaultSymbolsInfo DefaultSymbolInfo { get; }
    }
}
