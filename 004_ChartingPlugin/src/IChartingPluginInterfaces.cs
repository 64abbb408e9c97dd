using System;
using System.Windows.Forms ;
using System.Drawing ;

using PowerLanguage ;

namespace ChartingPlugin
{
	///<summary> representation of a single symbol </summary>
	public sealed class Symbol
	{
		///<summary> represents a data stream </summary>
		public int DataStream { get ; private set ; }

		///<summary> could not be Guid ! will cause hidden crashes </summary>
		public IntPtr ID { get ; private set ; }

		/// <summary> portfolio instrument settings </summary>
		public IInstrumentSettings Settings { get ; private set ; }

		///<summary> Session Object Settings of instrument </summary>
		public IROList< SessionObject > Sessions { get ; private set ; }

		#region Derived from Core Info
		/// <summary> data request. </summary>
		public InstrumentDataRequest Request { get { return new InstrumentDataRequest( Settings, Settings.Resolution, Settings.Request ) ;  } }

		/// <summary>
		/// Built on first read of Ctx and then reused, so later changes cannot reach it because
		/// Settings has a private setter.
		/// </summary>
		PriceCtx m_ctx ;
		/// <summary> price context. </summary>
		public PriceCtx Ctx { get { return m_ctx ?? (m_ctx = new PriceCtx( Settings )) ;  } }
		#endregion



		#region Constructor
		public Symbol( IntPtr id, IInstrumentSettings settings, IROList< SessionObject > sessions, int _data_stream )
		{
			ID = id ;
			DataStream = _data_stream ;
			Settings = settings ;
			Sessions = sessions ;
		}
		#endregion
	}

	/// <summary> Per-symbol plugin interface </summary>
	public interface IPerSymbolPlugin
	{
		IPropertiesWnd Properties { get ; }
		bool Visible { get ; set ; }
	}

	/// <summary>
	/// Charting tool plugin
	/// </summary>
	public interface IChartingPlugin : IDisposable
	{

		/// <summary> is plugin is activated </summary>
		void Initialize( IChartPluginHost _host ) ;

		/// <summary> is plugin is deactivated </summary>
		void UnInitialize() ;

		/// <summary> add symbol to data stream </summary>
		void AddInstrument( SymbolObject _val );

		/// <summary> remove symbol from data stream </summary>
		void RemoveInstrument( IntPtr _id ) ;

		/// <summary> create a snapshot for the data stream </summary>
		object CreateSnapshot( int data_number ) ;

		/// <summary> control interface for per-symbol plugin </summary>
		IPerSymbolPlugin this[ IntPtr _id ] { get ; }

		/// <summary> properties of symbol's control interface </summary>
		IPropertiesWnd InstrumentProperties( IntPtr _id ) ;

		/// <summary> serialize all visual objects </summary>
		String Save() ;

		/// <summary> deserialize visual objects </summary>
		void Load( string _from ) ;
	}

	/// <summary>
	/// Carries a Symbol and relays its live-data events to the plugin.
	/// </summary>
	public sealed class SymbolObject
	{
		public Symbol Symbol { get; set; }

		/// <summary>
		/// Throws NullReferenceException while Symbol is unset.
		/// </summary>
		public IntPtr ID { get { return Symbol.ID ; } }

		/// <summary>
		/// Gets the current Symbol instead of a sender.
		/// </summary>
		public delegate void TSymbolChanged( Symbol _new ) ;
		public event TSymbolChanged SymbolChanged ;
		public event EventHandler HistoryLoaded ;
		public event EventHandler NewRTBar ;
		public event EventHandler UpdateRTBar ;
		public event EventHandler PlayBackExist ;
		

		/// <summary>
		/// Assign Symbol before calling, since handlers receive the value Symbol holds at that
		/// moment.
		/// </summary>
		public void FireSymbolChanged()
		{
			if( SymbolChanged != null ) SymbolChanged( this.Symbol ) ;
		}
		/// <summary>
		/// Each Fire method is a no-op when no handler is subscribed.
		/// </summary>
		public void FireHistoryLoaded()
		{
			if( HistoryLoaded != null ) HistoryLoaded( this, EventArgs.Empty ) ;
		}
		public void FireNewRTBar()
		{
			if ( NewRTBar != null ) NewRTBar( this, EventArgs.Empty ) ;
		}

		public void FireUpdateRTBar()
		{
			if ( UpdateRTBar != null ) UpdateRTBar( this, EventArgs.Empty ) ;
		}

		public void FirePlayBackExist()
		{
			if ( PlayBackExist != null ) PlayBackExist( this, EventArgs.Empty ) ;
		}

	}

	/// <summary> Properties window interface </summary>
	public interface IPropertiesWnd : IDisposable
	{
		///<summary>Window handle</summary>
		IntPtr Hwnd { get ; }
		/// <summary>
		/// Size and Title sit with Hwnd as the data a host needs to place and label the window.
		/// </summary>
		Size Size { get ; }
		string Title { get ; }

		///<summary> activate when user selects the tab for particular instrument </summary>
		void Activate() ;
		///<summary> return false to prohibit deactivation </summary>
		bool Deactivate() ;

		///<summary> ok button </summary>
		void Apply() ;

		///<summary> cancel button </summary>
		void Cancel() ;
	}

	/// <summary>
	/// Contract a plugin uses to reach its chart; a drawing is added and removed with the Symbol of
	/// the data stream it belongs to.
	/// </summary>
	public interface IChartPluginHost
	{
		IChartCustomDrawRegistrator GetRegistrator( Symbol instr ) ;
		/// <summary>
		/// Pass the same Symbol data stream to RemoveDrawObject that was used here, because
		/// ChartPluginHostBase looks drawings up by it.
		/// </summary>
		void AddDrawObject( Symbol instr, IDrawObject _obj ) ;
		void RemoveDrawObject( Symbol instr, IDrawObject _obj ) ;

		void ShowPropertiesFor( Symbol instr ) ;
		IDrawObject Selected { get ; }
	}

	public interface IDrawObject
	{
		void OnButtonDown( MouseButtons _btn, IntPtr hWnd, int x, int y ) ;
		void OnButtonUp( MouseButtons _btn, IntPtr hWnd, int x, int y ) ;
		void OnClick( MouseButtons _btn, IntPtr hWnd, int x, int y ) ;
		void OnDblClick( MouseButtons _btn, IntPtr hWnd, int x, int y ) ;
		void OnMove( IntPtr hWnd, int x, int y ) ;
		void OnLeave( IntPtr hWnd ) ;

		String Name { get; }
		/// <summary>
		/// ChartPluginHostBase keeps no hit-testing of its own; this distance is what each drawing
		/// reports for a point.
		/// </summary>
		double GetDistance( int x, int y ) ;
		object Tag { get; set; }

		IDrawObjectCommand[] Commands { get ; }
	}

	public interface IDrawObjectCommand
	{
		String Name { get ; }
		String Description { get ; }
		/// <summary>
		/// Marks the command to run as the drawing's default action.
		/// </summary>
		bool IsDefault { get ; }
		void Execute() ;
	}


}
