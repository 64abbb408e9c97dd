// PowerLanguage API types that this project's files name and no file defined, written here from
// their callers: InputsScaner looks for InputAttribute and InputProxyImpl reads it and throws
// WrongInputFormatException.
using System;

namespace PowerLanguage
{
    /// <summary>
    /// Marks a public property as a script input that InputsScaner.Scan returns a proxy for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class InputAttribute : Attribute
    {
        /// <summary>
        /// The values offered by InputProxy.ValuesList for a property that is neither an enum nor a
        /// known color; null when none are given.
        /// </summary>
        internal readonly string[] m_enumeration;

        public InputAttribute()
        {
        }

        public InputAttribute(params string[] values)
        {
            m_enumeration = values;
        }
    }

    /// <summary>
    /// Thrown for an [Input] property whose type is not supported or that lacks a getter or a
    /// setter.
    /// </summary>
    public class WrongInputFormatException : Exception
    {
        public WrongInputFormatException(string _input_name)
            : base("Wrong format of input " + _input_name)
        {
        }
    }
}
