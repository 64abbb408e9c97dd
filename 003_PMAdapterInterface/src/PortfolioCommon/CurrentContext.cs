/*
 * Represents the current selection, meaning strategies, symbols, signals, symbol lists or signal
 * lists, as an ordered list with count, indexed access and the list itself. The generic base can
 * wrap a given list, a single item, or a copy of another selection. The concrete classes only fix
 * the element type and the marker interface they expose.
 */
using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.environment;

namespace PortfolioCommon
{
	public abstract class CurrentContext<T> : ICurrentSelection<T>, ICurrentContext where T : System.IComparable
	{
		protected List<T> data;

		protected CurrentContext(List<T> _data)
		{
			// The given list is kept as is and not copied, so later changes by the caller show up
			// in the selection.
			data = _data;
		}

		public CurrentContext(T _data)
		{
			// Wraps the single item in a new one-element list.
			List<T> list = new List<T>();
			list.Add(_data);
			data = list;
		}

		protected CurrentContext(ICurrentSelection<T> _from)
		{
			// Copies item by item, so later changes to the source selection are not seen here.
			data = new List<T>(_from.Count);
			for (int i = 0; i < _from.Count; i++)
			{
				data.Add(_from[i]);
			}
		}

		#region ICurrentSelection<T> Members

		public int Count
		{
			get { return data.Count; }
		}

		public T this[int index]
		{
			get { return data[index]; }
		}

		public List<T> AsList()
		{
			// Returns the internal list itself, so changes made through it alter this selection.
			return data;
		}
		#endregion
	}

	public class CurrentStrategyContext : CurrentContext<int>, ICurrentStrategies
	{
		public CurrentStrategyContext(int _data)
			: base(_data)
		{
		}
	}

	public class CurrentSymbolsContext : CurrentContext<GridRangeOwned>, ICurrentSymbols
	{
		public CurrentSymbolsContext(GridRangeOwned _data)
			: base(_data)
		{
		}
		public CurrentSymbolsContext(List<GridRangeOwned> _data)
			: base(_data)
		{
		}
	}

	public class CurrentSignalsContext : CurrentContext<SignalIdOwned>, ICurrentSignals
	{
		public CurrentSignalsContext(SignalIdOwned _data)
			: base(_data)
		{
		}
		public CurrentSignalsContext(List<SignalIdOwned> _data)
			: base(_data)
		{
		}
	}

	public class CurrentSymbolListContext : CurrentContext<int>, ICurrentSymbolList
	{
		public CurrentSymbolListContext(int _data)
			: base(_data)
		{
		}
	}

	public class CurrentSignalListContext : CurrentContext<int>, ICurrentSignalList
	{
		public CurrentSignalListContext(int _data)
			: base(_data)
		{
		}
	}
}
