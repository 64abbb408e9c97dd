using System;


namespace PMAdapterInterface.environment
{
    /// <summary>
    /// Raw event sources. The values follow declaration order and do not match the ChangesCategory
    /// values.
    /// </summary>
    public enum EventsID
    {
        GridContentChange,
        StrategiesCollectionChange,
        CurrentSelectionChange,
        StrategyChange,
        StrategyNameChanged,        
        DefaultSymbolInfoChange,
        GridErroneousRows,
        CalculationResultsChange,
        WorkspaceChange,
        WorkspaceNameChange,
        ClipBoardContentChange,
        SignalsCollectionChange,
        WorkspacePortfolioManager,
        WorkspaceSettingsChanged,
        StringsRange,
        ExpandCollapseTree,
        Portfolio_editing,
        VerifyRequest
    }


    /// <summary>
    /// Delegate used to deliver change notifications.
    /// </summary>
    /// <param name="data"></param>
    public delegate void ChangesHandler(object data);

    /// <summary>
    /// Categories of changes produce the channels
    /// to which one is free to subscribe in order
    /// to be notified in case of specified changes.
    /// e.g. to subscribe to Calculation completed
    /// notifications, one have to put his delegate
    /// into the appropriate category.
    /// </summary>
    public enum ChangesCategory
    {
        GridContentChange,
        StrategiesCollectionChange,
        CurrentSelectionChange,
        StrategyNameChanged,
        CalculationExecutionChange,
        CalculationResultsChange,
        DefaultSymbolInfoChange,
        GridErroneousRows,
        WorkspaceChange,
        WorkspaceNameChange,
        ClipBoardContentChange,
        SignalsCollectionChange
    }

    /// <summary>
    /// This interface allows communication through the events
    /// subscription. It's implementer provides the concrete
    /// implementation for launching events and messaging.
    /// </summary>
    public interface IChangesNotifier
    {
        /// <summary>
        /// Subscribe to specified event, composed from cathegory and delegate.
        /// </summary>
        /// <param name="cat"></param>
        /// <param name="subscriber"></param>
        void Subscribe(ChangesCategory cat, ChangesHandler subscriber);


        /// <summary>
        /// Unsubscribe from the specified event.      
        /// </summary>
        /// <param name="cat"></param>
        /// <param name="subscriber"></param>
        void UnSubscribe(ChangesCategory cat, ChangesHandler subscriber);
    }

    /// <summary>
    /// This interface allows subscription to some kind of a 
    /// event within notification having the higher
    /// then usual priority (with posible thread switching)
    /// </summary>
    public interface IChangesNotifierHighPriority
    {
        /// <summary>
        /// Make a subscription to 
        /// the events generated in the specified category
        /// </summary>
        /// <param name="cat"></param>
        /// <param name="subscriber"></param>
        void SubscribeHighPriority(ChangesCategory cat, ChangesHandler subscriber);

        /// <summary>
        /// Unsubscribe from the specified event
        /// </summary>
        /// <param name="cat"></param>
        /// <param name="subscriber"></param>
        void UnSubscribeHighPriority(ChangesCategory cat, ChangesHandler subscriber);
    }
}
