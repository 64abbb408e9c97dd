/*
 * Holds the shared data settings of a symbol set: a date interval, a back interval, time zone
 * mode, data server mode, interval type and two anchor flags. The constructor fills every field
 * through MakeDefault. Two copy paths share AssignImpl: Assign copies everything, while
 * AssignOnSerialize keeps this object's server mode.
 */
using PMAdapterInterface.portfolio;
using System;


namespace PortfolioCommon {
  //класс, который хранит в себе свойства набора тикеров
  //отнаследован от ISymbolsProperties
  [Serializable]
  public class SymbolsCommonSettings: ISymbolsProperties {
    private SDateInterval m_date_interval;
    private SBackInterval m_back_interval;
    private TimeZoneMode m_time_zone_mode;
    private DataServerMode m_data_server_mode;
    private IntervalType m_interval_type;

    /// <summary>
    /// Both ends are set to the current time, so the default date interval starts empty, and
    /// anchoring is off.
    /// </summary>
    private void DefaultDateInterval() {
      m_date_interval = new SDateInterval();
      m_date_interval.From = DateTime.Now;
      m_date_interval.To = DateTime.Now;
      AnchorDateInterval = false;
    } //DefaultDateInterval
    private void DefaultBackInterval() {
      m_back_interval = new SBackInterval();
      m_back_interval.From = DateTime.Now;
      // By default the back interval counts 500 bars back from now.
      m_back_interval.Count = 500;
      m_back_interval.BT = SBackInterval.BackType.BarsBack;
      AnchorBackInterval = false;
    }
    private void DefaultTimeZone() {
      m_time_zone_mode = TimeZoneMode.Exchange;
    }
    private void DefaultServerMode() {
      m_data_server_mode = DataServerMode.OnDemand;
    }
    private void DefaultIntervalType() {
      m_interval_type = IntervalType.Back;
    }
    public SymbolsCommonSettings() {
      MakeDefault();
    }
    public void MakeDefault() {
      DefaultDateInterval();
      DefaultBackInterval();
      DefaultTimeZone();
      DefaultServerMode();
      DefaultIntervalType();
    } //MakeDefault
    public void AssignOnSerialize(SymbolsCommonSettings _other) {
      AssignImpl(_other, true);
    }
    public void Assign(SymbolsCommonSettings _other) {
      AssignImpl(_other, false);
    }
    private void AssignImpl(SymbolsCommonSettings _other, bool _on_serialize) {
      // The anchor flags are copied first because the next two lines read this object's flags,
      // which now equal the source's. Example: with AnchorDateInterval false, the date interval
      // gets false as its second argument on the serialize path but true from Assign.
      AnchorBackInterval = _other.AnchorBackInterval;
      AnchorDateInterval = _other.AnchorDateInterval;
      m_date_interval.Assign(_other.DateInterval, !_on_serialize || AnchorDateInterval);
      m_back_interval.Assign(_other.BackInterval, !_on_serialize || AnchorBackInterval);
      m_time_zone_mode = _other.TimeZone;
      // The serialize path leaves the current server mode in place.
      if (!_on_serialize)
        m_data_server_mode = _other.ServerMode;
      m_interval_type = _other.IntervalType;
    } //Assign
    public SDateInterval DateInterval {
      get { return m_date_interval; }
      set { m_date_interval = value; }
    }
    public SBackInterval BackInterval {
      get { return m_back_interval; }
      set { m_back_interval = value; }
    }
    public TimeZoneMode TimeZone {
      get { return m_time_zone_mode; }
      set { m_time_zone_mode = value; }
    }
    public DataServerMode ServerMode {
      get { return m_data_server_mode; }
      set { m_data_server_mode = value; }
    }
    public IntervalType IntervalType {
      get { return m_interval_type; }
      set { m_interval_type = value; }
    }

    public bool AnchorBackInterval {
      get;
      set;
    }

    public bool AnchorDateInterval {
      get;
      set;
    }
  } //SymbolsCommonSettings
} //PortfolioCommon
