// Stands in for SourceGrid.RangeRegion and RangeRegionChangedEventArgs of the grid library (not served): the
// ranges a selection holds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SourceGrid
{
	/// <summary>A snapshot of the ranges of a selection, in the order they were selected.</summary>
	public class RangeRegion : IEnumerable<Range>
	{
		readonly List<Range> ranges;

		internal RangeRegion(IEnumerable<Range> ranges)
		{
			this.ranges = new List<Range>(ranges);
		}

		public int Count { get { return ranges.Count; } }
		public Range this[int index] { get { return ranges[index]; } }

		public IEnumerator<Range> GetEnumerator() { return ranges.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>Raised by the selection after the ranges it holds changed.</summary>
	public class RangeRegionChangedEventArgs : EventArgs
	{
	}
}
