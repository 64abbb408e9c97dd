/*
 * Stores draw objects per data stream number and hands each add or remove on to subclass hooks,
 * which run only after the stored list has changed.
 */
using System.Collections.Generic;
using PowerLanguage;

namespace ChartingPlugin
{

public abstract class ChartPluginHostBase : IChartPluginHost
{
	// map symbol's data stream to it's drawings
	protected readonly Dictionary< int, List< IDrawObject > > m_drawings =
												new Dictionary< int, List< IDrawObject > >() ;

	#region IChartPluginHost
	public abstract IChartCustomDrawRegistrator GetRegistrator( Symbol instr ) ;
	public abstract void ShowPropertiesFor( Symbol instr ) ;

	#endregion

	protected abstract void on_drawing_added( Symbol instr, IDrawObject _obj ) ;
	protected abstract void on_drawing_removed( Symbol instr, IDrawObject _obj ) ;

	void IChartPluginHost.AddDrawObject( Symbol instr, IDrawObject _obj )
	{
		List< IDrawObject > _list ;
		// A stream's list is created on its first add and kept afterwards, even once it is empty.
		if( !m_drawings.TryGetValue( instr.DataStream, out _list ) )
		{
			_list = new List<IDrawObject>() ;
			m_drawings[ instr.DataStream ] = _list ;
		}

		_list.Add( _obj ) ;
		on_drawing_added( instr, _obj ) ;
	}

	void IChartPluginHost.RemoveDrawObject( Symbol instr, IDrawObject _obj )
	{
		// A stream must have had an add first, because indexing a stream with no list throws
		// KeyNotFoundException. The hook runs only if the object was in the list.
		if( m_drawings[ instr.DataStream ].Remove( _obj ) )
			on_drawing_removed( instr, _obj ) ;
	}

	public abstract IDrawObject Selected { get; }
}

}
