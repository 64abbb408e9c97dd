using System;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Threading;

namespace IxteTo.ActiveObject
{
	/// <summary>
	/// Unblocking Active Object (via Window Message) for use it from UI thread CAN BLOCK UI ASYNX-ED.
	/// </summary>
	/// <remarks>
	/// Real active objects should implement activtion and deactivation. See the class <see cref="IxteTo.ActiveObject.ActiveObjectOnThread"/> as example.
	/// </remarks>
	public sealed class ActiveObjectOnWindowMessages : ActiveObject
	{
		/// <summary>
		/// Default constructor, creates unstarted object.
		/// </summary>
		public ActiveObjectOnWindowMessages( )
			: this( false )
		{
		}
		/// <summary>
		/// Constructor, optionally starting the object.
		/// </summary>
		/// <param name="_start">True, if object must be started.</param>
		public ActiveObjectOnWindowMessages( bool _start )
			: this( _start, IntPtr.Zero )
		{
		}
		/// <summary>
		/// Constructor, hook to outher window.
		/// </summary>
		/// <param name="_start">True, if object must be started.</param>
		/// <param name="_handle">Outher HWND, null for internal "message-only" hidden window.</param>
		public ActiveObjectOnWindowMessages( bool _start, IntPtr _handle )
		{
			// The transport is created before Start can be called, so Start always has one to use.
			m_transport = new WndTransport( this );
			m_outher_handle = _handle;
			if( _start )
				this.Start( );
		}
		/// <summary>
		/// Destructor/Dispose.
		/// </summary>
		public override void Dispose( )
		{
			// The flag makes a second call return at once; it is not taken under a lock.
			if( disposed )
				return;	//double call - only in destructor/finalization
			disposed = true;

			// Stop discards pending tasks; the transport is then disposed and dropped, so IsActive
			// becomes false for good.
			this.Stop( );	//now straight
			if( null != m_transport )
				m_transport.Dispose( );
			m_transport = null;
		}
		/// <summary>
		/// Start/activate the object.
		/// </summary>
		public override void Start( )
		{
			// Stopping first lets Start be called again on a running object; the old window is
			// disposed before a new one is made.
			Stop( );
			m_transport.start( this.m_outher_handle );
		}
		/// <summary>
		/// Stop/deactivate the object.
		/// </summary>
		public override void Stop( bool _execute_all_funcs )
		{
			lock( this )
			{
				if( m_transport == null )
					return;	// lready stopped
				if( !_execute_all_funcs )
					m_funcs.clear( );
				// Stopping the transport drains the queue once more on this thread, so tasks that
				// were kept run here.
				m_transport.stop( );
				// Anything queued while the transport was stopping is discarded.
				m_funcs.clear( );
				m_already_processing = false;	// no active processing!
			}
		}
		/// <summary>
		/// Activated/deactivated state: started and neither stopped nor disposed.
		/// </summary>
		public override bool IsActive { get { return ( m_transport != null && m_transport.IsStarted ); } }
		/// <summary>
		/// Reaction to added task - simply transfer message onto itself.
		/// </summary>
		protected override void _on_new_task( ITask _func )
		{
			// Only a sync task added on the window's own thread runs inline; posting instead and
			// then blocking in Wait would deadlock that thread.
			m_transport.signal( _func.IsSync );
		}

		/// <summary>
		/// Wrapper function for syncronous execute.
		/// </summary>
		/// <remarks>
		/// "Cross-thread window message sink" using (only useful for hosted object - used as internal window in UI thread)
		/// </remarks>
		private void execution_flow( )
		{
			try
			{
				process_tasks( );
			}
			finally
			{
				if( !disposed )
					m_transport.signal_processed( );
			}
		}
		/// <summary>
		/// Transpoport encapsulator.
		/// </summary>
		/// <remarks>
		/// Create internal or use outher WndProc...
		/// </remarks>
		sealed class WndTransport : IDisposable
		{
			/// <summary>
			/// Simple initialize class byowner.
			/// </summary>
			/// <param name="_master">Hoster of transport.</param>
			public WndTransport( ActiveObjectOnWindowMessages _master )
			{
				m_master = _master;
			}
			/// <summary>
			/// Signalize about new (or present) tasks.
			/// </summary>
			/// <remarks>
			/// Send internal or outher WndProc message.
			/// </remarks>
			public void signal( Boolean _is_sync )
			{
				bool inthread = false;
				lock( this )
					inthread = _is_sync && Thread.CurrentThread == m_cur_thread;
				if( inthread )
					this._invoke_sync( );
				else
					this._invoke_async( );
			}
			/// <summary>
			/// Starrt internal or attach and start outher message processor...
			/// </summary>
			/// <param name="_outher_handle">IntPtr of outher WndProc having message loop.</param>
			public void start( IntPtr _outher_handle )
			{
				// A running window is stopped first, which also drains the queue on this thread.
				stop( );	// even "stop" hold "lock"?

				lock( this )
				{
					if( IntPtr.Zero != _outher_handle )
					{
						Control wrapped = Control.FromHandle( _outher_handle );
						if( null == wrapped )
							new wnd_hook( delegate { m_wnd = new Control( ); m_wnd.CreateControl( ); m_cur_thread = Thread.CurrentThread; }, _outher_handle );
						else
							wrapped.Invoke( new TVoidFunc( delegate { m_wnd = new Control( ); m_wnd.CreateControl( ); m_cur_thread = Thread.CurrentThread; } ) );
					}
					else
					{
						m_wnd = new Control( );
						m_wnd.CreateControl( );
						m_cur_thread = Thread.CurrentThread;
					}
					// можна тут зачекати сигнал того, що контрол буде створений, але навіщо ?
				}
			}
			/// <summary>
			/// True while the window that executes the tasks exists (between start and stop).
			/// </summary>
			public bool IsStarted { get { lock( this ) return null != m_wnd; } }
			/// <summary>
			/// Stop/detach message loop.
			/// </summary>
			public void stop( )
			{
				lock( this )
				{
					if( null == m_wnd )
						return;	// stopped already
					// Pending tasks run here on the calling thread before the window is disposed.
					_invoke_sync( );
					m_cur_thread = null;
					m_wnd.Dispose( );
					m_wnd = null;
				}
			}

			/// <summary>
			/// Destructor/Dispose.
			/// </summary>
			public void Dispose( )
			{
				stop( );
			}
			/// <summary>
			/// Post message into async-loop.
			/// </summary>
			private void _invoke_async( )
			{
				// BeginInvoke needs m_wnd to have a handle; calling this after stop, with m_wnd
				// null, throws NullReferenceException.
				m_wnd.BeginInvoke( new TVoidFunc( m_master.execution_flow ) );
			}
			/// <summary>
			/// Post message into async-loop AND immediatelly execute.
			/// </summary>
			private void _invoke_sync( )
			{
				m_master.execution_flow( );
			}

			/// <summary>
			/// When message from other thread... start reposponse to all messages...
			/// </summary>
			public void signal_processed( )
			{
			}
			/// <summary>
			/// Hook for message processing loop.
			/// </summary>
			/// <remarks>
			/// First returning 'processed' and after that start processing.
			/// </remarks>
			[PermissionSet( SecurityAction.Demand, Name = "FullTrust" )]
			sealed class wnd_hook : NativeWindow
			{
				/// <summary>
				/// Message sent to the hooked window to run the initialization.
				/// </summary>
				private const int on_initialize = 1023;
				/// <summary>
				/// Function-Message info.
				/// </summary>
				/// <param name="_func">ProcessAsyncMessages wrapper.</param>
				/// <param name="_outher_handle">Outher HWND to hook.</param>
				public wnd_hook( TVoidFunc _func, IntPtr _outher_handle )
				{
					m_func = _func;
					// The hook takes over the window procedure only until the first message has
					// been handled.
					this.AssignHandle( _outher_handle );
					// windows send it synchonously, has 1sec timeout
					wnd_hook.SendMessage( new HandleRef( this, _outher_handle ), wnd_hook.on_initialize, IntPtr.Zero, IntPtr.Zero );
				}
				/// <summary>
				/// SendMessage blocks until the window's thread has processed the message, so the
				/// hooked window creates the control before the constructor returns.
				/// </summary>
				[DllImport( "user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true )]
				private static extern IntPtr SendMessage( System.Runtime.InteropServices.HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam );
				/// <summary>
				/// First call for initialize.
				/// </summary>
				[PermissionSet( SecurityAction.Demand, Name = "FullTrust" )]
				protected override void WndProc( ref Message m )
				{
					// only once!
					if( null != m_func )
					{
						// m_func is cleared before it is called, so a message sent re-entrantly
						// from f does not run it twice.
						TVoidFunc f = m_func;
						m_func = null;
						f( );
						// The handle is released after the first message, so this hook does not
						// stay in the window's chain.
						this.ReleaseHandle( );
					}
					// now standart processing
					base.WndProc( ref m );
				}

				/// <summary>
				/// Function to execute before Windows-message loop.
				/// </summary>
				private TVoidFunc m_func;
			};

			private readonly ActiveObjectOnWindowMessages m_master;
			/// <summary>
			/// Control whose thread executes the tasks.
			/// </summary>
			/// <remarks>
			/// If transport have NOT setted - scope is null.
			/// </remarks>
			private Control m_wnd = null;
			/// <summary>
			/// Cross-thread invoke can be SYNCHRONOUS only in same thread
			/// and AFTER initialize of control.
			/// </summary>
			private Thread m_cur_thread = null;
		};
		/// <summary>
		/// For warning if dispose several times...
		/// </summary>
		private volatile Boolean disposed = false;
		/// <summary>
		/// Hook to internal used window
		/// </summary>
		private readonly IntPtr m_outher_handle;
		/// <summary>
		/// Primary fasade and encapsulated exemplyar of <c>WndTransport</c> class.
		/// </summary>
		private WndTransport m_transport;
	};
};
