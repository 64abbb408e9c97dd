// Stands in for the host's portfolio engine: the work on strategies (add, remove, clone, move,
// properties) and on their signals (add, format, remove, move, the signal view). The property and
// signal views of the host are a plain text dialog here.
using System;
using System.Collections.Generic;
using PMAdapterInterface;
using PMAdapterInterface.environment;

namespace PortfolioManagerAdapter
{
	public partial class PortfolioManager
	{
		internal string UniqueName(string _base, bool _numberFirst)
		{
			if (_base.Length > PortfolioStrategy.MaxNameLength - 4)
				_base = _base.Substring(0, PortfolioStrategy.MaxNameLength - 4);
			for (int n = 1; ; n++)
			{
				string name = _numberFirst || n > 1 ? _base + n : _base;
				if (!strategies.Exists(s => s.Name == name))
					return name;
			}
		}

		/// <summary>
		/// Appends a strategy named as asked (a free "StrategyN" when no name comes) and selects it.
		/// </summary>
		internal void AddStrategy(string _name)
		{
			if (string.IsNullOrEmpty(_name))
				_name = UniqueName("Strategy", true);
			BeforeChange();
			strategies.Add(new PortfolioStrategy(this, _name));
			int index = strategies.Count - 1;
			Raise(EventsID.StrategiesCollectionChange, new StrategyChangeInfo(index, ChangeType.Insert));
			env.CurrentStrategies.SelectAsync(index);
		}

		internal List<int> SelectedStrategies()
		{
			List<int> result = new List<int>();
			for (int i = 0; i < env.CurrentStrategies.Count; i++)
				if (ValidStrategy(env.CurrentStrategies[i]) && !result.Contains(env.CurrentStrategies[i]))
					result.Add(env.CurrentStrategies[i]);
			result.Sort();
			return result;
		}

		/// <summary>
		/// Removes the selected strategies; the last one left is never removed, since the views
		/// need one.
		/// </summary>
		internal void RemoveStrategies()
		{
			List<int> indexes = SelectedStrategies();
			BeforeChange();
			for (int i = indexes.Count - 1; i >= 0; i--)
			{
				strategies.RemoveAt(indexes[i]);
				Raise(EventsID.StrategiesCollectionChange, new StrategyChangeInfo(indexes[i], ChangeType.Delete, indexes[i]));
			}
		}

		/// <summary>
		/// Moves a strategy to index _to (counted after taking it out). The tree and the data
		/// mediator follow the Move; the grid redraws from the lower index on the Change.
		/// </summary>
		internal void MoveStrategy(int _from, int _to)
		{
			if (_from == _to)
				return;
			BeforeChange();
			PortfolioStrategy s = strategies[_from];
			strategies.RemoveAt(_from);
			strategies.Insert(_to, s);
			Raise(EventsID.StrategiesCollectionChange, new StrategyChangeInfo(_from, ChangeType.Move, _to));
			Raise(EventsID.StrategiesCollectionChange, new StrategyChangeInfo(Math.Min(_from, _to), ChangeType.Change));
		}

		internal void CloneStrategy(int _s)
		{
			BeforeChange();
			PortfolioStrategy copy = strategies[_s].Clone(UniqueName(strategies[_s].Name + " copy", false));
			strategies.Insert(_s + 1, copy);
			Raise(EventsID.StrategiesCollectionChange, new StrategyChangeInfo(_s + 1, ChangeType.Insert));
			env.CurrentStrategies.SelectAsync(_s + 1);
		}

		internal void ShowStrategyProperties(int _s)
		{
			PortfolioStrategy st = strategies[_s];
			string text = Dialogs.EditText(env, "Properties of " + st.Name,
				"The host's strategy properties view is not present. Notes kept with this strategy:", st.Properties);
			if (text == null || text == st.Properties)
				return;
			BeforeChange();
			st.Properties = text;
			Raise(EventsID.StrategyChange, new StrategyChangeInfo(_s, ChangeType.Change));
		}

		#region Signals

		/// <summary>
		/// The strategy whose signal list takes new signals: the selected signal list, else the
		/// selected strategy, or -1.
		/// </summary>
		internal int SignalTarget()
		{
			return SelectedSignalList >= 0 ? SelectedSignalList : SelectedStrategy;
		}

		internal List<SignalIdOwned> SortedSignals(ICurrentSignals _sel)
		{
			List<SignalIdOwned> result = new List<SignalIdOwned>();
			for (int i = 0; i < _sel.Count; i++)
			{
				SignalIdOwned id = _sel[i];
				if (ValidStrategy(id.StrategyID) && id.Id.HasValue && id.Id.Value >= 0
					&& id.Id.Value < strategies[id.StrategyID].SignalNames.Count && !result.Contains(id))
					result.Add(id);
			}
			result.Sort();
			return result;
		}

		internal SignalIdOwned? SingleSignal()
		{
			List<SignalIdOwned> sel = SortedSignals(env.CurrentSignals);
			if (sel.Count != 1 || env.CurrentSignals.Count != 1)
				return null;
			return sel[0];
		}

		internal void AddSignals(int _s, IEnumerable<string> _names)
		{
			List<string> names = new List<string>();
			foreach (string n in _names)
				if (n.Trim().Length != 0)
					names.Add(n.Trim());
			if (names.Count == 0)
				return;
			BeforeChange();
			int first = strategies[_s].SignalNames.Count;
			strategies[_s].SignalNames.AddRange(names);
			Raise(EventsID.SignalsCollectionChange, new SignalChangeInfo(_s, first, ChangeType.Insert));
		}

		internal void AddSignalsByPrompt()
		{
			int s = SignalTarget();
			string names = Dialogs.AskName(env, "Signal (several: separate with commas)", "");
			if (names != null)
				AddSignals(s, names.Split(','));
		}

		internal void FormatSignal()
		{
			SignalIdOwned id = SingleSignal().Value;
			List<string> list = strategies[id.StrategyID].SignalNames;
			string name = Dialogs.AskName(env, "Signal", list[id.Id.Value]);
			if (string.IsNullOrEmpty(name) || name.Trim() == list[id.Id.Value])
				return;
			BeforeChange();
			list[id.Id.Value] = name.Trim();
			Raise(EventsID.SignalsCollectionChange, new SignalChangeInfo(id.StrategyID, id.Id, ChangeType.Change));
		}

		internal void RemoveSignals()
		{
			List<SignalIdOwned> sel = SortedSignals(env.CurrentSignals);
			BeforeChange();
			for (int i = sel.Count - 1; i >= 0; i--)
			{
				strategies[sel[i].StrategyID].SignalNames.RemoveAt(sel[i].Id.Value);
				if (i == 0 || sel[i - 1].StrategyID != sel[i].StrategyID)
					Raise(EventsID.SignalsCollectionChange, new SignalChangeInfo(sel[i].StrategyID, sel[i].Id, ChangeType.Delete));
			}
		}

		internal bool CanMoveSignal(int _step)
		{
			SignalIdOwned? id = SingleSignal();
			if (id == null)
				return false;
			int to = id.Value.Id.Value + _step;
			return to >= 0 && to < strategies[id.Value.StrategyID].SignalNames.Count;
		}

		internal void MoveSignal(int _step)
		{
			SignalIdOwned id = SingleSignal().Value;
			List<string> list = strategies[id.StrategyID].SignalNames;
			int from = id.Id.Value, to = from + _step;
			BeforeChange();
			string t = list[from];
			list[from] = list[to];
			list[to] = t;
			SignalIdOwned dest = new SignalIdOwned(id.StrategyID, to);
			Raise(EventsID.SignalsCollectionChange, new SignalChangeInfo(id, ChangeType.Move, dest));
			env.CurrentSignals.SelectAsync(dest);
		}

		/// <summary>
		/// The host's signal view: here the strategy's signal names, one per line, to edit.
		/// </summary>
		internal void ShowStrategySignals(int _s)
		{
			PortfolioStrategy st = strategies[_s];
			string old = string.Join(System.Environment.NewLine, st.SignalNames.ToArray());
			string text = Dialogs.EditText(env, "Signals of " + st.Name,
				"The host's signal view is not present. Signal names, one per line:", old);
			if (text == null || text == old)
				return;
			BeforeChange();
			st.SignalNames.Clear();
			foreach (string line in text.Split('\n'))
				if (line.Trim().Length != 0)
					st.SignalNames.Add(line.Trim());
			Raise(EventsID.SignalsCollectionChange, new SignalChangeInfo(_s, ChangeType.Reset));
		}

		#endregion
	}
}
