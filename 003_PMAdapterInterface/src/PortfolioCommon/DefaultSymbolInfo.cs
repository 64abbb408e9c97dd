/*
 * Stores the default SymbolInfo and announces changes through the DefaultSymbolInfoChange
 * generator taken from the environment. Only the Defaults setter notifies. ResetSessionType and
 * Assign change the data silently.
 */
using System;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PortfolioCommon
{
	[Serializable]
	public class DefaultSymbolInfo : IDefaultSymbolsInfo, IDisposable
	{
		private SymbolInfo m_data;
		/// <summary>
		/// Not serialized, so after deserialization this is null and the setter skips the
		/// notification.
		/// </summary>
		[NonSerialized]
		private IEventGenerator m_change;

		public DefaultSymbolInfo(IEnvironment _environment)
			: this(_environment, "")
		{
		}

		public DefaultSymbolInfo(IEnvironment _environment, string _data_feed)
			: this(_environment, new SymbolInfo("", _data_feed))
		{
		}

		public DefaultSymbolInfo(IEnvironment _environment, SymbolInfo _data)
		{
			m_change = _environment.EventsGenerators.GetGenerator(EventsID.DefaultSymbolInfoChange);
			m_data = _data;
		}

		public void ResetSessionType()
		{
			m_data.SessionName_ = "";
			m_data.SessionType_ = 0;
		}

		#region IDefaultSymbolsInfo Members

		public SymbolInfo Defaults
		{
			get { return m_data; }
			set
			{
				SymbolInfo old_defaults = m_data;
				m_data = value;
				// The notification is queued only when the value actually differs. Setting an
				// equal value is silent.
				if (old_defaults != value && !ReferenceEquals(null, m_change))
				{
					m_change.GenerateAsync(null);
				}
			}
		}

		#endregion

		public void Assign(DefaultSymbolInfo _other)
		{
			m_data = _other.Defaults;
		}

		public void Dispose()
		{
			m_change = null;
		}
	}
}
