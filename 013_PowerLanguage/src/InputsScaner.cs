/*
 * Builds an input proxy for each public property that carries an InputAttribute, either from a
 * type alone or from a live object whose properties the proxies read and write.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PowerLanguage
{
	public partial class InputsScaner
	{
		public static InputProxy[] Scan(Type type)
		{
			return Scan(type, null);
		}

		public static InputProxy[] Scan(Object instance)
		{
			return Scan(instance.GetType(), instance);
		}

		static InputProxy[] Scan(Type type, Object instance)
		{
			List<InputProxy> res = new List<InputProxy>();

			PropertyInfo[] props = type.GetProperties();

			foreach (PropertyInfo prop in props)
			{
				Object[] attrs = prop.GetCustomAttributes(typeof (InputAttribute), false);

				if (0 < attrs.Length)
				{
					// Only the first attribute is used, and attributes are not looked up through
					// inheritance.
					res.Add(new InputProxyImpl(prop, instance, (InputAttribute)attrs[0]));
				}
			}

			return res.ToArray();
		}
	}
}
