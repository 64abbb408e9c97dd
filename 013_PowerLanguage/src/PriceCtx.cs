/*
 * Holds an instrument's price scale and minimum move and formats prices for display. The
 * constructor inverts the given scale and picks the closest entry from a fixed table. That entry
 * decides whether prices print as decimals or as whole-plus-fraction text such as "3 3/4".
 */
using System;

namespace PowerLanguage
{
	/// <summary>
	/// Контекст для расчета цен
	/// </summary>
	public sealed class PriceCtx
	{
		readonly PriceScaleDetector.SPriceScaleItem m_ps_item;

		/// <summary>
		/// Цосздать контекст со специфическими именами атрибутов
		/// </summary>
		/// <param name="priceScale">Значение шкалы цен</param>
		public PriceCtx(double priceScale, int minMove)
		{
			// Stored inverted, so an input of 100 becomes 0.01, the value matched against the
			// table.
			PriceScale = 1.0 / priceScale;
			MinMove = minMove;

			m_ps_item = PriceScaleDetector.Find(PriceScale);
		}

		/// <summary>
		/// Создать контекст с константными атрибутами
		/// </summary>
		public PriceCtx(IInstrumentSettings _settings)
			: this(_settings.PriceScale,
			       (int)_settings.MinMove)
		{
		}

		/// <summary>
		/// Создать контект, основанный на другом контексте
		/// </summary>
		/// <param name="multiplier">Множитель</param>
		public PriceCtx(PriceCtx ctx, int multiplier) : this(1.0 / ctx.PriceScale, multiplier * ctx.MinMove)
		{
		}

		/// <summary>
		/// Значение шкалы цен. Модуль стоимости одного пункта цены из расчета стоимсоти одного контракта.
		/// </summary>
		public double PriceScale
		{
			get; private set;
		}

		/// <summary>
		/// Минимальное изменение цены. Количество польных цен в пункте цены.
		/// </summary>
		public int MinMove
		{
			get; private set;
		}

		/// <summary>
		/// Перевод аргумента в строку с учетом набора инструментов
		/// </summary>
		public string ToString(double _price)
		{
			return m_ps_item.PriceToString(_price);
		}

		#region PriceScaleDetector
		internal static class PriceScaleDetector
		{
			/// <summary>
			/// Entries with denominator 0 print as decimals; the others print fractions over that
			/// denominator.
			/// </summary>
			static readonly SPriceScaleItem[] m_PriceScaleTable = new[]
				{
					new SPriceScaleItem(1e+4, 0),
					new SPriceScaleItem(1e+3, 0),
					new SPriceScaleItem(1e+2, 0),
					new SPriceScaleItem(1e+1, 0),
					new SPriceScaleItem(1, 0),
					new SPriceScaleItem(0.5, 2),
					new SPriceScaleItem(0.25, 4),
					new SPriceScaleItem(0.125, 8),
					new SPriceScaleItem(0.1, 0),
					new SPriceScaleItem(0.0625, 16),
					new SPriceScaleItem(0.03125, 32),
					new SPriceScaleItem(0.015625, 64),
					new SPriceScaleItem(0.01, 0),
					new SPriceScaleItem(0.001, 0),
					new SPriceScaleItem(0.0001, 0),
					new SPriceScaleItem(0.00001, 0),
					new SPriceScaleItem(0.0078125, 128),
					new SPriceScaleItem(0.00390625, 256),
					new SPriceScaleItem(0.003125, 32),
					new SPriceScaleItem(0.025, 10),
					new SPriceScaleItem(0.0078125, 32),
					new SPriceScaleItem(0.00156250, 64),
					new SPriceScaleItem(0.000001, 0),
					new SPriceScaleItem(0.015625, 32),
					new SPriceScaleItem(0.0078125, 64),
					new SPriceScaleItem(0.001, 0),
				};
			#region SPriceScaleItem
			internal sealed class SPriceScaleItem
			{
				readonly String m_format;
				public readonly double PSvalue;
				public readonly int Denominator;

				public SPriceScaleItem(double pSvalue, int denominator)
				{
					PSvalue = pSvalue;
					Denominator = denominator;
					m_format = make_format();
				}

				String make_format()
				{
					if (0 != Denominator)
						return String.Empty;
					// Decimal places follow the scale: 0.1 gives log10 of 10 = 1, so format F1.
					// Scales of 1 or more give a zero or negative count and fall back to G.
					int count = (int)Math.Log10(1.0/PSvalue);
					if (0 < count)
						return "F" + count;
					return "G";
				}

				public String PriceToString(double d)
				{
					// A non-empty format marks a decimal entry; fractional entries have an empty
					// one.
					if (!String.IsNullOrEmpty(m_format))
					{
						return d.ToString(m_format);
					}

					// With denominator 4, -3.75 gives integer part 3 and fraction 0.75, which
					// times 4 is "3", so the result is "-3 3/4"; for 0.25 the integer part is 0
					// and the result is "1/4".
					Double abs = Math.Abs(d);
					Int64 i_abs = (Int64)Math.Floor(abs);
					double f_abs = (abs - i_abs);
					String f_val = (f_abs * Denominator).ToString("G");
					String sgn = (0 > d) ? "-" : String.Empty;

					if (0 != i_abs)
					{
						return String.Format("{0}{1} {2}/{3}", sgn, i_abs, f_val, Denominator);
					}
					else
					{
						return String.Format("{0}{1}/{2}", sgn, f_val, Denominator);
					}
				}
			}
			#endregion SPriceScaleItem

			/// <summary>
			/// Linear nearest-value search in which the strict comparison keeps the first of
			/// equally close entries. For 0.3 the nearest entry is 0.25, so prices print in
			/// quarters.
			/// </summary>
			public static SPriceScaleItem Find(double ps)
			{
				SPriceScaleItem ret = m_PriceScaleTable[0];
				double val = Double.MaxValue;

				foreach (var item in m_PriceScaleTable)
				{
					double loc = Math.Abs(item.PSvalue - ps);
					if (val > loc)
					{
						val = loc;
						ret = item;
					}
				}

				return ret;
			}
		}
		#endregion PriceScaleDetector
	}
}
