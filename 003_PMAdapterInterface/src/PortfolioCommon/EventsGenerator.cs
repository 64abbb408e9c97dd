/*
 * Routes change notifications from per-event generators to category subscribers. EventsMediator,
 * itself the generator factory, builds one ConcreteCategory per ChangesCategory in its
 * constructor, and each category hooks its handler onto the generators for one or more EventsID
 * values. When a generator raises Changes, every category listening to that ID forwards the data,
 * first to its high-priority subscribers and then to its normal ones. Subscribe and UnSubscribe
 * only add or remove delegates on a category's events, which relies on the constructor having
 * already created that category.
 */
namespace PortfolioCommon
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using PMAdapterInterface;
    using PMAdapterInterface.environment;

    /// <summary>
    /// Fan-in point for one category: several generators can feed it, and both of its subscriber
    /// lists receive every notification from any of them.
    /// </summary>
    internal class ConcreteCategory
    {
        public event ChangesHandler subsc_high_priority;
        public event ChangesHandler subsc;

        /// <summary>
        /// _sources is used here only to look up generators; the category keeps no reference to it.
        /// </summary>
        public ConcreteCategory(IEventsGeneratorsFactory _sources,
                                params EventsID[] arg)
        {
            foreach (EventsID id in arg)
                _sources.GetGenerator(id).Changes += new ChangesHandler(on_event);
        }

        /// <summary>
        /// Both events are null while they have no subscribers, hence the null checks.
        /// High-priority handlers always run before normal ones for the same notification. An
        /// exception from a handler stops the handlers after it, and if it comes from a
        /// high-priority handler, none of the normal ones run.
        /// </summary>
        private void on_event(object data)
        {
            if (subsc_high_priority != null) subsc_high_priority(data);

            if (subsc != null) subsc(data);
        }
    }


    /// <summary>
    /// This implements multiple interfaces bringing it 
    /// all down to the concrete factory with dynamic creation.
    /// </summary>
    internal class EventsMediator : EventsGeneratorsFactoryBase,
                                IChangesNotifier,                                
                                IChangesNotifierHighPriority
    {
        /// <summary>
        /// Holds one entry per category built in the constructor. Add throws on a repeated key, so
        /// each category may be created only once.
        /// </summary>
        private readonly Dictionary<ChangesCategory, ConcreteCategory>
            categories = new Dictionary<ChangesCategory, ConcreteCategory>();

        #region IChangesNotifier Members

        public EventsMediator(Control _transport) : base(_transport)
        {

            CreateCategory(ChangesCategory.GridContentChange,
                           new[] {EventsID.GridContentChange});

            // One event can reach several categories. A StrategyChange notification, for example,
            // is delivered to CalculationExecutionChange, CalculationResultsChange and
            // WorkspaceChange subscribers, although StrategyChange has no category of its own.
            CreateCategory(ChangesCategory.CalculationExecutionChange,
                           new[]
                               {
                                   EventsID.StrategyChange,
                                   EventsID.GridContentChange,
                                   EventsID.StrategiesCollectionChange,
                                   EventsID.SignalsCollectionChange
                               });

            CreateCategory(ChangesCategory.CalculationResultsChange,
                           new[]
                               {
                                   EventsID.CalculationResultsChange,
                                   EventsID.StrategyChange,
                                   EventsID.StrategiesCollectionChange,
                                   EventsID.SignalsCollectionChange
                               });

            CreateCategory(ChangesCategory.CurrentSelectionChange,
                           new[] {EventsID.CurrentSelectionChange});

            CreateCategory(ChangesCategory.StrategiesCollectionChange,
                           new[] {EventsID.StrategiesCollectionChange});

            CreateCategory(ChangesCategory.GridErroneousRows,
                           new[] {EventsID.GridErroneousRows});

            CreateCategory(ChangesCategory.StrategyNameChanged, new[] {EventsID.StrategyNameChanged});

            CreateCategory(ChangesCategory.DefaultSymbolInfoChange,
                           new[] {EventsID.DefaultSymbolInfoChange});

            CreateCategory(ChangesCategory.WorkspaceChange,
                           new[]
                               {
                                   EventsID.WorkspaceChange,
                                   EventsID.GridContentChange,
                                   EventsID.StrategiesCollectionChange,
                                   EventsID.StrategyChange,
                                   EventsID.StrategyNameChanged,
                                   EventsID.SignalsCollectionChange
                               });

            CreateCategory(ChangesCategory.WorkspaceNameChange,
                           new[] {EventsID.WorkspaceNameChange});

            CreateCategory(ChangesCategory.ClipBoardContentChange,
                           new[] {EventsID.ClipBoardContentChange});

            CreateCategory(ChangesCategory.SignalsCollectionChange,
                           new[] {EventsID.SignalsCollectionChange});
        }

        /// <summary>
        /// Passes this mediator as the factory, so the new category attaches to generators that
        /// this object supplies.
        /// </summary>
        private void CreateCategory(ChangesCategory _cat,
                                    params EventsID[] arg)
        {
            categories.Add(_cat, new ConcreteCategory(this, arg));
        }


        #endregion

        #region IChangesNotifier Members

        #region IChangesNotifier Members

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a category with no entry; the
        /// constructor creates an entry for each ChangesCategory member.
        /// </summary>
        public void Subscribe(ChangesCategory cat,
                              ChangesHandler subscriber)
        {
            _verify(subscriber);

            categories[cat].subsc += subscriber;
        }

        public void SubscribeHighPriority(ChangesCategory cat,
                              ChangesHandler subscriber)
        {
            _verify(subscriber);

            categories[cat].subsc_high_priority += subscriber;
        }

        private static void _verify(ChangesHandler subscriber)
        {
        }

        /// <summary>
        /// Removing a delegate that was never added leaves the category unchanged, as with any
        /// event.
        /// </summary>
        public void UnSubscribeHighPriority(ChangesCategory cat,
                              ChangesHandler subscriber)
        {
            categories[cat].subsc_high_priority -= subscriber;
        }

        public void UnSubscribe(ChangesCategory cat,
                                ChangesHandler subscriber)
        {
            categories[cat].subsc -= subscriber;
        }

        #endregion

        #endregion
    }
}
