// Stands in for the host's portfolio engine: BackTest and Optimize. There is no calculation engine
// here; a run records what it was given (strategies, symbols, signals, data range, settings) and
// the reports show that record, with no results.
using System;
using System.Collections.Generic;
using System.Text;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PortfolioManagerAdapter
{
	public partial class PortfolioManager
	{
		/// <summary>
		/// A run needs a strategy with a tradeable symbol and a signal.
		/// </summary>
		internal bool CanRun()
		{
			return strategies.Exists(s => s.HasTradeableSymbols() && s.SignalNames.Count != 0);
		}

		internal RunRecord LastRun(bool _optimization)
		{
			return runs.FindLast(r => r.Optimization == _optimization);
		}

		internal void Run(bool _optimization)
		{
			if (!CheckBeforeRun())
				return;
			RunRecord run = new RunRecord();
			run.Optimization = _optimization;
			run.At = DateTime.Now;
			run.Report = Describe(run);
			runs.RemoveAll(r => r.Optimization == _optimization);
			runs.Add(run);
			Raise(EventsID.CalculationResultsChange, null);
		}

		internal void ShowReport(bool _optimization)
		{
			RunRecord run = LastRun(_optimization);
			Dialogs.ShowText(env, _optimization ? "Optimization report" : "Performance report", run.Report);
		}

		string Describe(RunRecord _run)
		{
			StringBuilder b = new StringBuilder();
			b.AppendLine((_run.Optimization ? "Optimization" : "Back-test") + " run recorded " + _run.At.ToString("G") + " by the stand-in portfolio engine.");
			b.AppendLine("No calculation engine is present: this is what the run was given, with no results.");
			b.AppendLine();
			if (settings.IntervalType == IntervalType.Back)
				b.AppendLine("Data range: " + settings.BackInterval.Count + " " + settings.BackInterval.BT + " from "
					+ settings.BackInterval.From.ToString("d") + (settings.AnchorBackInterval ? " (anchored)" : ""));
			else
				b.AppendLine("Data range: " + settings.DateInterval.From.ToString("d") + " to "
					+ settings.DateInterval.To.ToString("d") + (settings.AnchorDateInterval ? " (anchored)" : ""));
			b.AppendLine("Time zone: " + settings.TimeZone + "; data server mode: " + settings.ServerMode);
			b.AppendLine("Data feed: " + defaults.Defaults.DataFeed_);
			b.AppendLine("Initial capital: " + properties.InitialCapital + "; total position size %: " + properties.TotalPositionSize
				+ "; position size %: " + properties.PositionSize);
			b.AppendLine("Margin per contract: " + Rule(properties.MarginPerCtrct)
				+ "; potential loss per contract: " + Rule(properties.PotentialLossPerCtrct));
			foreach (PortfolioStrategy st in strategies)
			{
				b.AppendLine();
				b.AppendLine("Strategy " + st.Name);
				foreach (SymbolInfo[] row in st.FilledRows())
				{
					List<string> inf = new List<string>();
					for (int c = 1; c < row.Length; c++)
						if (!PortfolioStrategy.IsEmpty(row[c]))
							inf.Add("Data" + (c + 1) + " " + row[c].Name_);
					b.AppendLine("  Data1 " + (row[0].Name_ ?? "") + (inf.Count != 0 ? "; " + string.Join(", ", inf.ToArray()) : ""));
				}
				b.AppendLine("  Signals: " + string.Join(", ", st.SignalNames.ToArray()));
				if (st.Properties.Length != 0)
					b.AppendLine("  Properties: " + st.Properties.Replace(System.Environment.NewLine, "; "));
			}
			return b.ToString();
		}

		static string Rule(PotentialLossRules _rule)
		{
			return _rule.GetValue(_rule.Current) + " (" + _rule.Current + ")";
		}
	}
}
