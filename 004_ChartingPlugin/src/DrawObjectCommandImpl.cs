/*
 * Wraps a delegate with a display name, a description and a default flag as a draw object command,
 * and Execute runs that delegate.
 */
using System ;

namespace ChartingPlugin
{

public class DrawObjectCommandImpl : IDrawObjectCommand
{
	public string Name { get; private set ; }
	public string Description { get; private set ; }
	public bool IsDefault { get ; private set ; }

	public void Execute()
	{
		m_func() ;
	}

	public DrawObjectCommandImpl( Action mFunc, string name, string description, bool isDefault )
	{
		m_func = mFunc ;
		Name = name ;
		Description = description ;
		IsDefault = isDefault ;
	}

	private readonly Action m_func ;

}

}
