/*
 * Provides the environment object from which callers read their current symbols, strategies,
 * symbol list, signals and signal list, and through which they subscribe to change notifications.
 * The constructor makes a hidden Control as an events transport and gives it to an EventsMediator,
 * then creates a DataMediator bound to this environment. The current-state properties all read
 * from the data mediator, while EventsGenerators, ChangesNotifier and ChangesNotifierEx all return
 * the one events mediator. EventTranslator ties one change category to a high-priority handler for
 * its lifetime and passes data on to its own subscribers when Invoke is called.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PortfolioCommon {
  using CH = PMAdapterInterface.environment.ChangesHandler;

  /// <summary>
  /// The constructor registers the instance under its category in the supplied dictionary and
  /// subscribes the handler at high priority. Dispose undoes that subscription, so each instance
  /// must be disposed to release it.
  /// </summary>
  class EventTranslator: IDisposable {
    private CH subscribers;
    private readonly Environment m_env;
    private readonly CH m_handler;
    private readonly ChangesCategory m_cat;
    public event CH subsc {
      add {
        // Add and remove lock on the instance so that concurrent subscription changes do not lose
        // delegates.
        lock (this) {
          subscribers += value;
        }
      }
      remove {
        lock (this) {
          subscribers -= value;
        }
      }
    }
    public EventTranslator(Environment env, Dictionary<ChangesCategory, EventTranslator> categories, ChangesCategory _cat, CH _handler) {
      // Dictionary.Add throws if the category is already present, and this happens before the
      // handler is subscribed.
      categories.Add(_cat, this);
      m_handler = _handler;
      m_cat = _cat;
      m_env = env;
      m_env.ChangesNotifierEx.SubscribeHighPriority(m_cat, m_handler);
    }
    public void Invoke(object data) {
      if (subscribers != null) {
        subscribers(data);
      }
    }
    public void Dispose() {
      m_env.ChangesNotifierEx.UnSubscribeHighPriority(m_cat, m_handler);
    }
  } //EventTranslator	

  //класс - медиатор событий об изменениях среды и (опрашиваемый) медиатор-генератор событий
  public class Environment: IEnvironment, IDisposable {
    private readonly Control m_async_events_transport;
    private readonly EventsMediator eventsMediator;
    private IPortfolioManager portfolioManager;
    private readonly DataMediator dataMediator;
    public Environment() {
      m_async_events_transport = new Control();
      m_async_events_transport.CreateControl();
      eventsMediator = new EventsMediator(m_async_events_transport);
      dataMediator = new DataMediator(this);
    }
    public IPortfolioManager PortfolioManager {
      set {
        portfolioManager = value;
        dataMediator.PortfolioManager = portfolioManager;
      }
    }
    public DataMediator DataMediator {
      get { return dataMediator; }
    }
    public ICurrentSymbolsEx CurrentSymbols {
      get { return dataMediator.currentSymbolsObj; }
    }
    public CurrentSymbols CurrentSymbolsObj {
      get { return dataMediator.currentSymbolsObj; }
    }
    public ICurrentStrategiesEx CurrentStrategies {
      get { return dataMediator.currentStrategiesObj; }
    }
    public CurrentStrategies CurrentStrategiesObj {
      get { return dataMediator.currentStrategiesObj; }
    }
    public ICurrentSymbolListEx CurrentSymbolList {
      get { return dataMediator.currentSymbolListObj; }
    }
    public CurrentSymbolList CurrentSymbolListObj {
      get { return dataMediator.currentSymbolListObj; }
    }
    public IEventsGeneratorsFactory EventsGenerators {
      get { return eventsMediator; }
    }
    public IChangesNotifier ChangesNotifier {
      get { return eventsMediator; }
    }
    public virtual IntPtr MainHwnd {
      get { throw new Exception("The method or operation is not implemented."); }
    }
    public ICurrentSignalsEx CurrentSignals {
      get { return dataMediator.currentSignalsObj; }
    }
    public ICurrentSignalListEx CurrentSignalList {
      get { return dataMediator.currentSignalListObj; }
    } //CurrentSignalList	

    public IChangesNotifierHighPriority ChangesNotifierEx {
      get { return eventsMediator; }
    }
    public Control AsyncEventsTransport {
      get { return m_async_events_transport; }
    }
    public void Dispose() {
      dataMediator.Dispose();
    }
  } //Environment
} //namespace PortfolioCommon
