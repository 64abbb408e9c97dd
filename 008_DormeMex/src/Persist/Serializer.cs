/*
 * Defines an attribute holding one integer from its constructor, and a helper that checks an
 * object's type for that attribute, not inherited, and reads its instances.
 */
using System;

namespace DormeMex.Persist
{
	class SerializerWithVersion
	{
		public static void Deserialize( object _obj )
		{
			if( _obj.GetType().IsDefined( typeof( SerializableWithVersionAttribute ), false ) )
			{
				object[] attributes = _obj.GetType().GetCustomAttributes( typeof( SerializableWithVersionAttribute ), false );
			}
		}
	}

	class SerializableWithVersionAttribute : Attribute
	{
		public int r = 9;
		public SerializableWithVersionAttribute( int _r )
		{
			r = _r;
		}
	}
}
