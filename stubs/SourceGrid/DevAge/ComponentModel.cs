// Stands in for DevAge.ComponentModel of the grid library (not served): the value a cell is about to take.
using System;

namespace DevAge.ComponentModel
{
	/// <summary>Carries a new value; a handler may replace it before it is stored.</summary>
	public class ValueEventArgs : EventArgs
	{
		public ValueEventArgs(object value)
		{
			Value = value;
		}

		public object Value { get; set; }
	}
}
