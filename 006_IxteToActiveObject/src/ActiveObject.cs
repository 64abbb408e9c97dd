using System;
using System.Collections.Generic;
using System.Threading;


namespace IxteTo.ActiveObject
{
	/// <summary>
	/// Base class for implemantation Active Object pattern.
	/// </summary>
	/// <remarks>
	/// Real active objects should implement activtion and deactivation. See the class <see cref="IxteTo.ActiveObject.ActiveObjectOnThread"/> as example.
	/// </remarks>
	public abstract class ActiveObject : IDisposable
	{
		/// <summary>
		/// True, if ActiveObject is processing some tasks right now.
		/// </summary>
		/// <remarks>
		/// True, if ActiveObject execute some item from the queue of tasks.
		/// Can be set to False from started executing task.
		/// </remarks>
		protected volatile bool m_already_processing = false;
		#region Abstract methods.
		/// <summary>
		/// Start/activate the object.
		/// </summary>
		/// <remarks>
		/// Must be implamented in real active objects.
		/// </remarks>
		public abstract void Start( );
		/// <summary>
		/// Stop/deactivate the object.
		/// </summary>
		/// <remarks>
		/// Must be implamented in real active objects.
		/// </remarks>
		public abstract void Stop( bool _execute_all_funcs );
		/// <summary>
		/// Activated/deactivated state.
		/// </summary>
		/// <remarks>
		/// Must be implamented in real active objects.
		/// </remarks>
		public abstract bool IsActive { get; }
		/// <summary>
		/// Is called from DoAsync and DoSync after insert new task in queue.
		/// </summary>
		/// <remarks>
		/// Must be implamented in real active objects.
		/// </remarks>
		/// <param name="_func">Added task.</param>
		protected abstract void _on_new_task( ITask _func );
		/// <summary>
		/// Destructor/Dispose.
		/// </summary>
		public abstract void Dispose( );
		#endregion

		#region Public methods
		/// <summary>
		/// Stop/deactivate the object.
		/// </summary>
		/// <remarks>
		/// Public "final" method, all non-implemanted tasks will be destroyed without execution.
		/// </remarks>
		public void Stop( )
		{
			Stop( false );
		}
		/// <summary>
		/// Run task syncronously.
		/// </summary>
		/// <param name="_func">Executed function (TVoidFunc).</param>
		public void DoSync( TVoidFunc _func )
		{
			// A timeout of -1 passed down to WaitHandle.WaitOne means wait without limit, so this
			// overload never throws TimeoutException.
			DoSync( _func, -1 );
		}
		/// <summary>
		/// Run task syncronously.
		/// </summary>
		/// <param name="_func">Executed function (TVoidFunc).</param>
		/// <param name="ms">Timeout while execution can't be waited.</param>
		/// <exception cref="TimeoutException">Executed function (_func) isn't started or haven't finished during timeout.</exception>
		public void DoSync( TVoidFunc _func, Int32 ms )
		{
			// A SyncTaskVoid keeps a failure of _func, and CheckException rethrows it to this caller.
			SyncTaskVoid task = new SyncTaskVoid( _func );
			_DoSync( task, ms );
		}
		/// <summary>
		/// Run task syncronously.
		/// </summary>
		/// <param name="_func">Executed function (TFunc).</param>
		/// <returns>Returned by executed function (_func).</returns>
		public R DoSync<R>( TFunc<R> _func )
		{
			// A timeout of -1 means wait without limit; the result is read only after the task has
			// signalled completion.
			return DoSync<R>( _func, -1 );
		}
		/// <summary>
		/// Run task syncronously.
		/// </summary>
		/// <param name="_func">Executed function (TFunc).</param>
		/// <param name="ms">Timeout while execution can't be waited.</param> 
		/// <returns>Returned by executed function (_func).</returns>
		/// <exception cref="TimeoutException">Executed function (_func) isn't started or haven't finished during timeout.</exception>
		public R DoSync<R>( TFunc<R> _func, Int32 ms )
		{
			SyncTask<R> task = new SyncTask<R>( _func );
			_DoSync( task, ms );
			// If _func threw, CheckException in _DoSync has already rethrown it, so Result is read
			// only after a successful run.
			return task.Result;
		}
		/// <summary>
		/// Run task asyncronously.
		/// </summary>
		/// <param name="_func">Executed function (TFunc).</param>
		public void DoAsync<R>( TFunc<R> _func )
		{
			// An exception thrown by an async task is rethrown inside the worker; only an
			// ApplicationException is caught by process_task, and nothing reports it back to this
			// caller.
			_Do( new TaskResult<R>( _func ) );
		}
		/// <summary>
		/// Run task asyncronously.
		/// </summary>
		/// <param name="_func">Executed function (TVoidFunc).</param>
		public void DoAsync( TVoidFunc _func )
		{
			// An exception thrown by an async task is rethrown inside the worker; only an
			// ApplicationException is caught by process_task, and nothing reports it back to this
			// caller.
			_Do( new TaskVoid( _func ) );
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Do task syncronously.
		/// </summary>
		/// <param name="_func">Executed task.</param>
		/// <param name="ms">Timeout while execution can't be waited.</param>
		/// <exception cref="TimeoutException">Executed task isn't started or haven't finished during timeout.</exception>
		private void _DoSync( ITask _func, Int32 ms )
		{
			// On timeout the task stays queued and may still run later; the caller gets
			// TimeoutException but the work is not cancelled.
			_Do( _func );
			// The wait also returns true when Stop clears the queue, because Dispose sets the
			// event, so a discarded sync task ends here without a timeout and without a result.
			if( !_func.Wait( ms ) )
				throw new TimeoutException( String.Format( "Can't syncronously execute some action for {0} milliseconds", ms ) );

			// The exception was captured on the worker thread and is rethrown here on the calling
			// thread, with its stack trace replaced by this throw.
			_func.CheckException( );
		}
		/// <summary>
		/// Do task asyncronously.
		/// </summary>
		/// <param name="_func">Executed task.</param>
		/// <exception cref="InvalidOperationException">Object isn't active (wasn't started)</exception>
		private void _Do( ITask _func )
		{
			// IsActive is checked before the push without one lock around both, so a Stop running
			// at the same time can still clear or strand the new task.
			if( !IsActive )
				throw new InvalidOperationException( "Active Object isn't in active state!" );	//not started somehow
			m_funcs.push( _func );
			// The task is queued before the subclass is notified, so the handler always finds at
			// least this task waiting.
			_on_new_task( _func );
		}
		/// <summary>
		/// Processing one elamented task.
		/// </summary>
		/// <param name="_func">Element.</param>
		protected void process_task( ITask _func )
		{
			// The flag is set and reset around each task, not the whole batch, so it is false
			// between tasks of one drain.
			m_already_processing = true;
			try
			{
				_func.Do( );
			}
			catch( ApplicationException ae )
			{
				// Only ApplicationException is caught; any other exception from Do leaves this
				// method and ends the draining loop of the caller.
				System.Diagnostics.Trace.Fail( "Exception during execute the task", ae.ToString( ) );
			}
			finally
			{
				m_already_processing = false;
				// Dispose always runs, after success or failure; for sync tasks it sets the wait
				// event again, so a waiter is released even if Do never set it.
				_func.Dispose( );
			}
		}
		/// <summary>
		/// Processing queue of tasks.
		/// </summary>
		protected void process_tasks( )
		{
			ITask task;
			// The loop drains until the queue is empty, including tasks pushed while it runs, so
			// one signal can cover many tasks.
			while( m_funcs.pop( out task ) )
				process_task( task );
		}
		#endregion
		#region Fields
		/// <summary>
		/// Stop is declared second but is assigned as the initial value of m_signal below.
		/// </summary>
		protected enum Signals { Work, Stop	//default value
		};
		/// <summary>
		/// Common fild - work/stop
		/// </summary>
		protected volatile Signals m_signal = Signals.Stop;
		#endregion

		/// <summary>
		/// Unit of work - any function.
		/// </summary>
		/// <remarks>
		/// May be <c>TVoidFunc</c> or <c>TFunc</c>.
		/// If Sync-ed put in auto-reseted event-object 
		/// and wait putting event-object in signal state.
		/// </remarks>
		protected interface ITask : IDisposable
		{
			/// <summary>
			/// Execute function.
			/// </summary>
			void Do( );
			/// <summary>
			/// Wait while function executed.
			/// </summary>
			/// <param name="ms">Timeout (in muliseconds).</param> 
			bool Wait( Int32 ms );
			/// <summary>
			/// True for tasks whose caller blocks in Wait; subclasses use it to run the task inline
			/// when the caller is already the worker thread.
			/// </summary>
			bool IsSync { get; }
			/// <summary>
			/// If function has thrown any exception, rethrow it.
			/// </summary>
			void CheckException( );
		};

		/// <summary>
		/// Async task carrying return value by <c>TFunc</c>.
		/// </summary>
		class TaskResult<R> : ITask
		{
			/// <summary>
			/// Wraps the function.
			/// </summary>
			/// <param name="_func">To-execute (wrapped) function.</param>
			public TaskResult( TFunc<R> _func )
			{
				m_func = _func;
			}
			/// <summary>
			/// Holds default(R) until Do completes, and stays default(R) if the function threw.
			/// </summary>
			public R Result { get { return m_result; } }
			public virtual void Do( )
			{
				try
				{
					m_result = m_func( );
				}
				catch( Exception e )
				{
					m_exception = e;
					// An async failure is rethrown so process_task can see it; a sync failure is
					// kept for CheckException on the waiting thread.
					if( !IsSync )
						throw;
				}
			}
			public virtual bool Wait( Int32 ms )
			{
				// Async tasks have no one waiting, so Wait reports completion at once.
				return true;
			}
			public virtual bool IsSync { get { return false; } }
			public void CheckException( )
			{
				if( null != m_exception )
					throw m_exception;
			}
			public virtual void Dispose( )
			{}
			/// <summary>
			/// Wrapped function.
			/// </summary>		
			private readonly TFunc<R> m_func;
			/// <summary>
			/// Result, returned by wrapped function.
			/// </summary>		
			private R m_result = default(R);
			/// <summary>
			/// Last exception, captured in thread during execution of wrapped function.
			/// </summary>		
			private Exception m_exception = null;

		};

		/// <summary>
		/// Async task without retuen value by <c>TVoidFunc</c>.
		/// </summary>
		class TaskVoid : ITask
		{

			/// <summary>
			/// Wraps the function.
			/// </summary>
			/// <param name="_func">To-execute (wrapped) function.</param>
			public TaskVoid( TVoidFunc _func )
			{
				m_func = _func;
			}
			public virtual void Do( )
			{
				try
				{
					m_func( );
				}
				catch( Exception e )
				{
					m_exception = e;
					// As in TaskResult: an async failure is rethrown so process_task can see it; a
					// sync failure is only kept, and CheckException hands it to the caller.
					if( !IsSync )
						throw;
				}
			}
			public virtual bool Wait( Int32 ms )
			{
				return true;
			}
			public virtual bool IsSync { get { return false; } }
			public virtual void Dispose( )
			{}
			public void CheckException( )
			{
				if( null != m_exception )
					throw m_exception;
			}
			/// <summary>
			/// Wrapped function.
			/// </summary>		
			private readonly TVoidFunc m_func;
			/// <summary>
			/// Last exception, captured in thread during execution of wrapped function.
			/// </summary>		
			private Exception m_exception = null;
		};

		/// <summary>
		/// Sync task carrying return value by <c>TFunc</c>.
		/// Putting inside calling thread.
		/// Is blocked while function not finished.
		/// </summary>
		sealed class SyncTask<R> : ActiveObject.TaskResult<R>
		{
			/// <summary>
			/// Wraps the function.
			/// </summary>
			/// <param name="_func">To-execute (wrapped) function.</param>
			public SyncTask( TFunc<R> _func ) : base( _func ) { }

			public override bool Wait( Int32 ms )
			{
				// Passing true for exitContext leaves the synchronization context before the wait;
				// the event starts unset and is set by Do or Dispose.
				return m_executed.WaitOne( ms, true );
			}
			public override bool IsSync { get { return true; } }
			public override void Do( )
			{
				try
				{
					base.Do( );
				}
				finally
				{
					m_executed.Set( );
				}
			}
			public override void Dispose( )
			{
				// Setting the event in Dispose releases a waiter when the task is cleared from the
				// queue without being run.
				m_executed.Set( );
				base.Dispose( );
			}
			/// <summary>
			/// Event synchronization object.
			/// </summary>
			private readonly AutoResetEvent m_executed = new AutoResetEvent( false );
		};

		/// <summary>
		/// Sync task without return value by <c>TVoidFunc</c>.
		/// Putting inside calling thread.
		/// Is blocked while function not finished.
		/// </summary>
		sealed class SyncTaskVoid : ActiveObject.TaskVoid
		{
			/// <summary>
			/// Wraps the function.
			/// </summary>
			/// <param name="_func">To-execute (wrapped) function.</param>
			public SyncTaskVoid( TVoidFunc _func ) : base( _func ) { }

			public override bool Wait( Int32 ms )
			{
				// Passing true for exitContext leaves the synchronization context before the wait;
				// the event starts unset and is set by Do or Dispose.
				return m_executed.WaitOne( ms, true );
			}
			public override bool IsSync { get { return true; } }
			public override void Do( )
			{
				try
				{
					base.Do( );
				}
				finally
				{
					m_executed.Set( );
				}
			}
			public override void Dispose( )
			{
				// Setting the event in Dispose releases a waiter when the task is cleared from the
				// queue without being run.
				m_executed.Set( );
				base.Dispose( );
			}
			/// <summary>
			/// Event synchronization object.
			/// </summary>
			private readonly AutoResetEvent m_executed = new AutoResetEvent( false );
		};

		/// <summary>
		/// Lockable queue of tasks.
		/// </summary>
		protected class FuncsStorage
		{
			public void push( ITask _func )
			{
				lock( this )
					m_funcs.Enqueue( _func );
			}
			/// <summary>
			/// Returns false and sets _func to null when the queue is empty; the lock makes
			/// checking the count and dequeuing one atomic step.
			/// </summary>
			public bool pop( out ITask _func )
			{
				_func = null;
				lock( this )
					if( 0 < m_funcs.Count )
					{
						_func = m_funcs.Dequeue( );
						return true;
					}
				return false;
			}
			public void clear( )
			{
				lock( this )
				{
					// Each task is disposed before it is removed, so blocked DoSync callers are
					// woken rather than left waiting.
					foreach( ITask task in m_funcs )
						task.Dispose( );
					m_funcs.Clear( );
				}
			}
			// coomon next fields
			private readonly Queue<ITask> m_funcs = new Queue<ITask>( );
		};
		/// <summary>
		/// Accumulator with tasks.
		/// </summary>
		protected readonly FuncsStorage m_funcs = new FuncsStorage( );
	};
	#region Delegates
	/// <summary>
	/// Delegate, returning value.
	/// </summary>
	public delegate R TFunc<R>( );
	/// <summary>
	/// Delegate, without return-value.
	/// </summary>
	public delegate void TVoidFunc( );
	#endregion
}
