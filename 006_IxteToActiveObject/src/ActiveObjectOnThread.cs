using System;
using System.Threading;
using System.Windows.Forms;

namespace IxteTo.ActiveObject
{
	/// <summary>
	/// Class for implementation Active Object on own dedecated thread.
	/// </summary>
	public sealed class ActiveObjectOnThread : ActiveObject
	{
		/// <summary>
		/// Constructor, starts Active Object.
		/// </summary>
		public ActiveObjectOnThread( )
			: this( true )
		{}
		/// <summary>
		/// Constructor, optionally starts Active Object.
		/// </summary>
		/// <param name="_start">True, if object must be started.</param>
		public ActiveObjectOnThread( bool _start )
			: this( _start, ApartmentState.Unknown )
		{}
		/// <summary>
		/// Constructor, optionally starts Active Object with required ApartmentState for COM.
		/// </summary>
		/// <param name="_start">True, if object must be started.</param>
		/// <param name="_appartmen">Appartmen state.</param>
		public ActiveObjectOnThread( bool _start, ApartmentState _appartmen )
		{
			// Nothing is set up beyond the thread, so an object built with _start false rejects
			// tasks until Start is called.
			if( _start )
				Start( _appartmen );
		}
		/// <summary>
		/// Destructor/Dispose.
		/// </summary>
		public override void Dispose( )
		{
			Stop( );
		}
		/// <summary>
		/// Start/activate the object.
		/// </summary>
		public override void Start( )
		{
			Start( ApartmentState.Unknown );
		}
		/// <summary>
		/// Start/activate the object with specified ApartmentState.
		/// </summary>
		public void Start( ApartmentState _appartmen )
		{
			Stop( );

			lock( this )
			{
				lock( m_signal_lock )
					m_signal = Signals.Work;
				m_thread = new Thread( new ThreadStart( execution_flow ) );
				// SetApartmentState must run before Thread.Start; with Unknown the runtime picks
				// the default apartment.
				m_thread.SetApartmentState( _appartmen );
				m_thread.Start( );
			}
		}
		/// <summary>
		/// Stop/deactivate the object.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Stop mthod called from object's thread.</exception>
		public override void Stop( bool _execute_all_funcs )
		{
			lock( this )
			{
				if( null == m_thread )
					return;	// lready stopped
				// The check raises an error because Join on the worker's own thread would never
				// return.
				if( IsMyWorkThread )	// ні, пробачте, вам сюди замовкати не можна!
					throw new InvalidOperationException( "Can't stop active object from it's own thread" );
				if( !_execute_all_funcs )
					m_funcs.clear( );
				// stop processing
				set_signal( Signals.Stop );
				// The worker sets m_stop_evnt only after leaving its loop, so Join below does not
				// wait on a thread still taking tasks.
				m_stop_evnt.WaitOne( );
				// clear
				m_thread.Join( );
				m_thread = null;
				m_funcs.clear( );
				// and go to initial state
				m_evnt.Reset( );
				m_stop_evnt.Reset( );
			}
		}
		/// <summary>
		/// Activated/deactivated state.
		/// </summary>
		public override bool IsActive
		{
			get
			{
				bool res = false;
				lock( this )
					res = ( null != m_thread );
				return res;
			}
		}

		/// <summary>
		/// True, if called from the worker thread.
		/// </summary>
		private bool IsMyWorkThread { get { return ( Thread.CurrentThread == m_thread ); } }
		/// <summary>
		/// Reaction to added task - signailing about work and initialize worker-thread if it not started.
		/// </summary>
		protected override void _on_new_task( ITask _func )
		{
			if( this.IsMyWorkThread && _func.IsSync )
				process_task( _func );
			else
				set_signal( Signals.Work );
		}
		private void set_signal( Signals _val )
		{
			// The signal value is written before the event is set, so the woken worker reads the
			// new value.
			lock( m_signal_lock )
			{
				if( Signals.Stop == m_signal && Signals.Work == _val )
					return;
				m_signal = _val;
				m_evnt.Set( );
			}
		}

		/// <summary>
		/// Wrapper function for working thread.
		/// </summary>
		private void execution_flow( )
		{
			try
			{
				do	//сюди передбачувано надходять лише два сигнали - робота і пауза/зупинка
				{
					// The event is auto-reset, so several signals set before the wait are merged
					// into one wake-up; process_tasks then drains them all.
					m_evnt.WaitOne( );	//some signal arrived - may be stop/pause
					process_tasks( );
					Application.DoEvents( );	//потрібно, бо здебільшого я працюватиму у UI-пртлі
				}
				while( Signals.Stop != m_signal );
			}
			finally
			{
				// зазвичай тут гарантовано буде встановлений сигнал зупинки
				m_stop_evnt.Set( );
			}
		}
		/// <summary>
		/// Evento for Work&amp;Stop
		/// </summary>
		private readonly AutoResetEvent m_evnt = new AutoResetEvent( false );
		/// <summary>
		/// Guard for m_signal
		/// </summary>
		private readonly object m_signal_lock = new object( );
		/// <summary>
		/// Evento for ready-to-Stop
		/// </summary>
		private readonly ManualResetEvent m_stop_evnt = new ManualResetEvent( false );
		/// <summary>
		/// Simple baton-program thread variable
		/// </summary>
		private Thread m_thread = null;
	}
}
