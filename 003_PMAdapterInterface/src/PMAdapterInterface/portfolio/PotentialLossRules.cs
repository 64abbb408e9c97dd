/*
 * Keeps one potential-loss-per-contract value for each mode, absolute and relative, and records
 * which mode is current; Assign copies both values and that choice from another instance.
 */
using System;

namespace PMAdapterInterface.portfolio
{
	[Serializable]
	public class PotentialLossRules
	{
		public enum EPotLossPerCntrctMode
		{
			Absolute,
			Relative,
		}

		/// <summary>
		/// Sized from the enum's member count (two), and each mode's int value is its slot, so
		/// GetValue and SetValue index the array directly.
		/// </summary>
		readonly double[] Values =
			new double[Enum.GetValues(typeof (EPotLossPerCntrctMode)).Length];

		public PotentialLossRules()
		{
		}

		public EPotLossPerCntrctMode Current;

		public double GetValue(EPotLossPerCntrctMode _mode)
		{
			return Values[(int)_mode];
		}

		public void SetValue(EPotLossPerCntrctMode _mode, double _value)
		{
			Values[(int)_mode] = _value;
		}

		public void Assign(PotentialLossRules _other)
		{
			for (int i = 0; i < Values.Length; i++)
			{
				Values[i] = _other.Values[i];
			}
			Current = _other.Current;
		}
	}
}
