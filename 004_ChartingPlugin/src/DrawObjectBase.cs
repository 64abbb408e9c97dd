/*
 * Turns the host's mouse callbacks on a draw object into Windows Forms mouse events that other
 * code can subscribe to. Each callback builds a MouseEventArgs with zero clicks and zero wheel
 * delta, ignores the window handle, and does nothing when there are no subscribers. Subclasses
 * supply only the name, the commands and the hit distance.
 */
using System;
using System.Windows.Forms ;

namespace ChartingPlugin
{

public abstract class DrawObjectBase : IDrawObject
{
	#region IDrawObject
	void IDrawObject.OnButtonDown( MouseButtons _btn, IntPtr hWnd, int x, int y )
	{
		if( MouseDown != null ) MouseDown( this, new MouseEventArgs( _btn, 0, x, y, 0 ) ) ;
	}

	void IDrawObject.OnButtonUp( MouseButtons _btn, IntPtr hWnd, int x, int y )
	{
		if( MouseUp != null ) MouseUp( this, new MouseEventArgs( _btn, 0, x, y, 0 ) ) ;
	}

	void IDrawObject.OnClick( MouseButtons _btn, IntPtr hWnd, int x, int y )
	{
		if( MouseClick != null ) MouseClick( this, new MouseEventArgs( _btn, 0, x, y, 0 ) ) ;
	}

	void IDrawObject.OnDblClick( MouseButtons _btn, IntPtr hWnd, int x, int y )
	{
		if( MouseDoubleClick != null ) MouseDoubleClick( this, new MouseEventArgs( _btn, 0, x, y, 0 ) ) ;
	}

	void IDrawObject.OnMove( IntPtr hWnd, int x, int y )
	{
		// A move carries no button state, so it reports MouseButtons.None.
		if( MouseMove != null ) MouseMove( this, new MouseEventArgs( MouseButtons.None, 0, x, y, 0 ) ) ;
	}

	/// <summary>
	/// Unlike the other callbacks, this one is public. A leave has no position, so x and y are
	/// reported as 0.
	/// </summary>
	public void OnLeave( IntPtr hWnd )
	{
		if( MouseLeave != null ) MouseLeave( this, new MouseEventArgs( MouseButtons.None, 0, 0, 0, 0 ) ) ;
	}

	/// <summary>
	/// Explicit implementation, so Tag is reachable only through an IDrawObject reference.
	/// </summary>
	object IDrawObject.Tag { get; set; }
	public abstract string Name { get ; }
	public abstract double GetDistance( int x, int y ) ;
	public abstract IDrawObjectCommand[] Commands { get ; }
	#endregion

	public event MouseEventHandler MouseClick ;
	public event MouseEventHandler MouseDoubleClick ;
	public event MouseEventHandler MouseDown ;
	public event MouseEventHandler MouseMove ;
	public event MouseEventHandler MouseLeave ;
	public event MouseEventHandler MouseUp ;
}

}
