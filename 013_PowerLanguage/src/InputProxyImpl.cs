/*
 * Wraps one reflected property marked with an input attribute so its value can be read and edited
 * as text, then written back. The constructor accepts only primitive, enum, String, DateTime and
 * Color properties that have both a getter and a setter, including non-public ones. Text given to
 * Value is parsed by ToType and cached in m_value, and the target object changes only when Apply
 * calls the setter. The first read caches the property's current value, so later direct changes to
 * the object are not seen.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Linq;

namespace PowerLanguage
{
	public partial class InputsScaner
	{
		class InputProxyImpl : InputProxy, IDisposable
		{
			/// <summary>
			/// Cached typed value; null means it has not yet been read from the property or set
			/// from text.
			/// </summary>
			Object m_value;

			readonly Type m_type;
			readonly MethodInfo m_setter;
			readonly MethodInfo m_getter;

			object m_instance;
			readonly string[] m_list;

			/// <summary>
			/// Exact formats used with the invariant culture, tried only after a plain
			/// DateTime.TryParse fails.
			/// </summary>
			static string[] s_dtformats = new string[]
			{
				@"yyyyMMdd", 
				@"HH:mm:ss", 
				@"HHmmss", 
				@"HHmm", 
				@"yyyyMMdd HH:mm:ss",
				@"yyyy.MM.dd HH:mm:ss",
			};

			#region ctor. reflection
			static Type[] s_supported_types = new Type[]
			{
				typeof (String), 
				typeof (DateTime),
				typeof (Color),
			};

			static ColorConverter m_col_conv;

			public InputProxyImpl(PropertyInfo info, Object instance, InputAttribute _attr)
			{
				Name = info.Name;

				m_type = info.PropertyType;

				m_list = _attr.m_enumeration;

				if (!m_type.IsPrimitive && !m_type.IsEnum && !s_supported_types.Contains(m_type))
					throw new WrongInputFormatException(Name);

				m_setter = info.GetSetMethod(true);

				m_getter = info.GetGetMethod(true);

				if ((null == m_setter) || (null == m_getter))
					throw new WrongInputFormatException(Name);

				m_instance = instance;
			}

			public void Dispose()
			{
				m_instance = null;
			}
			#endregion

			#region InputProxy impl
			public string Name
			{
				get;
				private set;
			}

			public String Value
			{
				get
				{
					// A null property value, such as an unset string, shows as an empty string
					// instead of reaching ToString.
					return (null != inited_value) ? ToString : String.Empty;
				}
				set
				{
					m_value = ToType(Type, value);
				}
			}

			object inited_value
			{
				get
				{
					if (null == m_value)
					{
						m_value = m_getter.Invoke(m_instance, null);
					}
					return m_value;
				}
			}

			static ColorConverter ColorConverter
			{
				get { return m_col_conv ?? (m_col_conv = new System.Drawing.ColorConverter()); }
			}

			public System.Type Type
			{
				get
				{
					return m_type;
				}
			}

			public void Verify(String val)
			{
				// The parsed result is discarded, so only a parse exception signals invalid text.
				ToType(Type, val);
			}

			public void Apply()
			{
				// If Value was never set, this writes back the value just read from the getter.
				m_setter.Invoke(m_instance, new object[] {inited_value});
			}

			public String[] ValuesList
			{
				get
				{
					if (Type.IsEnum)
					{
						return Enum.GetNames(Type);
					}
					else
					{
						// For Color the list is the KnownColor names, but only when the current
						// value is itself a known color.
						if (IsKnownColor)
						{
							return Enum.GetNames(typeof (KnownColor));
						}
						else
						{
							return m_list;
						}
					}
				}
			}

			bool IsKnownColor
			{
				get
				{
					if (typeof (Color) == Type)
					{
						return ((Color)inited_value).IsKnownColor;
					}
					return false;
				}
			}

			string ToString
			{
				get
				{
					if (typeof (Color) == Type)
					{
						return ColorConverter.ConvertToInvariantString(m_value);
					}
					if (typeof (Double) == Type)
					{
						return ((Double)m_value).ToString(NumberFormatInfo.InvariantInfo);
					}
					return m_value.ToString();
				}
			}

			static object ToType(Type type, string val)
			{
				if (typeof (String) == type)
					return val;
				if (typeof (DateTime) == type)
				{
					DateTime res;
					if (DateTime.TryParse(val, out res))
						return res;
					// Throws FormatException when none of the listed formats match.
					return DateTime.ParseExact(val, s_dtformats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowWhiteSpaces);
				}

				if (typeof (Color) == type)
					return ColorConverter.ConvertFromInvariantString(val);

				if (type.IsEnum)
					return Enum.Parse(type, val, true);

				if (typeof (Int32) == type)
					return Int32.Parse(val);

				if (typeof (Double) == type)
				{
					try
					{
						// Tries the invariant culture first, so "1.5" parses in any locale;
						// otherwise the current culture is tried and its exceptions propagate.
						return Double.Parse(val, NumberFormatInfo.InvariantInfo);
					}
					catch (FormatException)
					{
					}
					catch (OverflowException)
					{
					}
					return Double.Parse(val);
				}
				// Other primitives, such as Boolean or Int64, go through their public static
				// Parse(string) via reflection.
				return type.InvokeMember("Parse", BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, null, new object[] {val});
			}
			#endregion
		}
	}
}
