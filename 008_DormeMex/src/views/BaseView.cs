/*
 * Shared base for views that keep selection in sync between a control and the portfolio data. UI
 * events, change notifications and explicit commits all pass through one flag. While one selection
 * update is running, any update it triggers in turn is dropped instead of looping back.
 */
namespace DormeMex.views
{
	using System;
	using System.Windows.Forms;
	using DormeMex.controllers;
	using PMAdapterInterface.environment;
	using DormeMex.Common;
	using DormeMex.windows;
	using PMAdapterInterface.portfolio;
	using PortfolioCommon;
	
	public abstract class BaseView
	{
		protected MainForm mainForm;
		protected PortfolioCommon.Environment enviroment;
		protected IPortfolioManager portfolioManager;
		protected MainController mainController;
		private bool m_selection_process;

		protected abstract void OnSelectionChangeUI( object sender, EventArgs e );
		protected abstract void OnSelectionChangeHandler( object data );
		protected abstract void CommitSelectionChangeImpl();

		public BaseView( MainForm _mainForm, IPortfolioManager _portfolioManager )
		{
		mainForm = _mainForm;
		portfolioManager = _portfolioManager;
			// The environment is cast to the concrete PortfolioCommon.Environment, so any other
			// implementation makes the constructor throw.
			enviroment = (PortfolioCommon.Environment)mainForm.Environment;
			mainController = mainForm.MainController;
		}

		/// <summary>
		/// It is generic over the event-args type so it can be subscribed to events carrying any
		/// EventArgs subtype.
		/// </summary>
		protected void OnSelectionChangeUIForSubscribe<TEventArgs>( Object sender, TEventArgs e ) where TEventArgs : EventArgs
		{
			if( !OnSelectionProcessBegin() )
				return;
			try
			{
				OnSelectionChangeUI( sender, e );
			}
			finally
			{
				// Clearing the flag in finally means a throwing handler cannot block all later
				// selection updates.
				OnSelectionProcessEnd();
			}
		}

		protected void CommitSelectionChange()
		{
			if( !OnSelectionProcessBegin() )
				return;
			try
			{
				CommitSelectionChangeImpl();
			}
			finally
			{
				OnSelectionProcessEnd();
			}
		}

		protected void OnSelectionChangeHandlerForSubscribe( object data )
		{
			if( !OnSelectionProcessBegin() )
				return;
			try
			{
				OnSelectionChangeHandler( data );
			}
			finally
			{
				OnSelectionProcessEnd();
			}
		}

		/// <summary>
		/// Returns false when an update is already in progress, which makes the caller skip its
		/// handler.
		/// </summary>
		private bool OnSelectionProcessBegin()
		{
			if( m_selection_process )
				return false;
			m_selection_process = true;
			return true;
		}

		private void OnSelectionProcessEnd()
		{
			m_selection_process = false;
		}
	}
}
