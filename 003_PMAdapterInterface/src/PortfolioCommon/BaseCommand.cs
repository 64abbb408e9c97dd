/*
 * Base for commands that recompute their state when the environment reports changes, then pass the
 * notification on to their own Changed listeners. A subclass calls AddChangeCategory for each
 * category it follows. Every such notification, or a call to Refresh, runs UpdateState and then
 * raises Changed. Dispose unsubscribes each recorded category and drops the environment reference.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PMAdapterInterface;
using PMAdapterInterface.commands;
using PMAdapterInterface.environment;

namespace PortfolioCommon
{
	public abstract class BaseCommand : ICommand, IDisposable
	{
		protected IEnvironment m_environment;
		public event ChangesHandler Changed;

		protected bool m_enabled;
		protected readonly List<ChangesCategory> m_subscribed_events = new List<ChangesCategory>();

		protected BaseCommand(IEnvironment _environment)
		{
			m_environment = _environment;
		}

		public void Refresh()
		{
			OnChangeEvent(null);
		}

		#region ICommand Members

		public virtual bool Enabled
		{
			get { return m_enabled; }
		}

		public virtual void Do()
		{
			// Throws unless overridden. Do(object) discards its argument and calls this, so a
			// subclass must override at least one of the two.
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual void Do(object _data)
		{
			Do();
		}
		#endregion

		protected virtual void AddChangeCategory(ChangesCategory category)
		{
			m_environment.ChangesNotifier.Subscribe(category, OnChangeEvent);
			// The category is recorded so that Dispose can later remove the same handler.
			m_subscribed_events.Add(category);
		}

		protected void OnChangeEvent(object data)
		{
			try
			{
				// UpdateState runs first so that listeners reading Enabled see the refreshed
				// value.
				UpdateState();
				FireChanges(data);
			}
			catch (Exception e)
			{
				// Any exception from UpdateState or from a listener is shown to the user and is
				// not passed back to the notifier.
				MessageBox.Show(e.ToString());
			}
		}

		protected void FireChanges(object data)
		{
			if (null != Changed)
			{
				Changed(data);
			}
		}

		public virtual bool UpdateState()
		{
			return false;
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Any failure while unsubscribing is swallowed, so Dispose itself never throws.
			try
			{
				IChangesNotifier changesNotifier = m_environment.ChangesNotifier;
				foreach (ChangesCategory category in m_subscribed_events)
				{
					changesNotifier.UnSubscribe(category, OnChangeEvent);
				}
				m_subscribed_events.Clear();
				m_environment = null;
			}
			catch (Exception)
			{
			}
		}

		#endregion

	}
}
