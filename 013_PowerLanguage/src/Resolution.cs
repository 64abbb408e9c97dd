namespace PowerLanguage
{
    using System.Collections.Generic;

   /// <summary>
   /// Value type holding a reference to a dictionary. Copying a Resolution after Attributes has
   /// been created shares one dictionary between the copies.
   /// </summary>
   public struct Resolution
   {
      /// <summary>
      /// The assignment to this zeroes every field first, m_attr included. The auto-property
      /// setters below can be called only after that, because struct fields must be assigned before
      /// the setters run.
      /// </summary>
      public Resolution(EResolution type, uint size)
      {
         /* Clear all struct members. */
         this = new Resolution();

         this.Type = type;
         this.Size = size;
         // Regular is only the starting value. The Create methods overwrite it in their object
         // initializers, which run after this constructor.
         this.ChartType = ChartType.Regular;
      }

      #region Properties

      /// <summary>
      /// Тип интервала.
      /// </summary>
      public EResolution Type {get; set;}

      /// <summary>
      /// Размер интервала.
      /// </summary>
      public uint Size {get; set; }
      
      /// <summary>
      /// Тип графика.
      /// </summary>
      public ChartType ChartType {get; set; }

      /// <summary>
      /// Дополнительные аттрибуты графика.
      /// </summary>
      Dictionary<int,object> m_attr;
      public Dictionary<int,object> Attributes
      {
         // The getter never returns null. If m_attr is null, the getter creates a dictionary and
         // stores it only in the copy being read, so a copy read by value does not pass that
         // dictionary back.
         get { return m_attr ?? (m_attr = new Dictionary<int,object>()); }
         // Accepts null. The next get then replaces it with a new empty dictionary.
         set { m_attr = value; }
      }     

      #endregion

      #region CreateINFORMERS_DATA_TYPE

      /// <summary>
      /// Создаёт <see cref="ChartType.PointAndFigure"/> таймфрейм.
      /// </summary>
      /// <param name="based_res_type">Исходный таймфрейм.</param>
      /// <param name="based_res_size">Размер исходного таймфрейма.</param>
      /// <param name="box_size">Размер ячейки. Множитель к цене, value на котором увеличивается box_size.</param>
      /// <param name="reversal">Reversal - точки разворота. Множитель к той же цене, с которыми сравнивается value для обращения trend.</param>
      /// <param name="_basis">Метод trend.</param>
      /// <param name="break_on_session">Будет ли обрывать цену торговой сессии?</param>
      /// <returns>Сформированный таймфрейм.</returns>
      public static Resolution CreatePointAndFigure(EResolution based_res_type, uint based_res_size, double box_size, int reversal, PointAndFigureBasis _basis, bool break_on_session)
      {
         // Keys are ResolutionAttribute values cast to int. box_size is boxed as double, reversal
         // as int, the basis enum as int, and the flag as 1 or 0. Readers must unbox to exactly
         // these types, because unboxing a boxed int as double throws InvalidCastException.
         return new Resolution(based_res_type, based_res_size)
         {
            ChartType = ChartType.PointAndFigure,
            Attributes = new Dictionary<int, object>
            {
               {(int)ResolutionAttribute.BoxSize, box_size},
               {(int)ResolutionAttribute.Reversal, reversal },
               {(int)ResolutionAttribute.Basis, (int)_basis },
               {(int)ResolutionAttribute.BreakOnSession, (break_on_session ? 1 : 0) }
            }
         };
      }
      
      /// <summary>
      /// Создаёт <see cref="ChartType.Kagi"/> таймфрейм.
      /// </summary>
      /// <param name="Type">Тип reversal: Absolutes, Percentage.</param>
      /// <param name="based_res_type">Исходный таймфрейм.</param>
      /// <param name="based_res_size">Размер исходного таймфрейма.</param>
      /// <param name="Reversal">Absolutes: Number of ticks, in units of pointsize. Percentage: Value can not exceed 100 and precise to 0.0001%.</param>
      /// <param name="ReversalAsPercent">Absolutes: can not be negative or 0. Percentage: UQ Loss measurement in floating number. Value how much can be lost between two peaks, before new reversal occurs.</param>
      /// <param name="break_on_session">Будет ли обрывать цену торговой сессии?</param>
      /// <returns>Сформированный таймфрейм.</returns>
      public static Resolution CreateKagi(EResolution based_res_type, uint based_res_size, KagiReversalType Type, double Reversal, double ReversalAsPercent, bool break_on_session)
      {
         // Both reversal values are stored as double whichever KagiReversalType is given. The
         // reversal type is stored as int.
         return new Resolution(based_res_type, based_res_size)
         {
            ChartType = ChartType.Kagi,
            Attributes = new Dictionary<int, object>
            {
               {(int)ResolutionAttribute.KagiReversalType, (int)Type},
               {(int)ResolutionAttribute.KagiReversal, Reversal },
               {(int)ResolutionAttribute.KagiReversalAsPercentage, ReversalAsPercent },
               {(int)ResolutionAttribute.BreakOnSession, (break_on_session ? 1 : 0) }
            }
         };
      }
      
      /// <summary>
      /// Создаёт <see cref="ChartType.Renko"/> таймфрейм.
      /// </summary>
      /// <param name="Type">Тип: ticks или percentage.</param>
      /// <param name="based_res_type">Исходный таймфрейм.</param>
      /// <param name="based_res_size">Размер исходного таймфрейма.</param>
      /// <param name="BoxSize">Размер ячейки.</param>
      /// <param name="break_on_session">Будет ли обрывать цену торговой сессии?</param>
      /// <param name="show_fantom_bars">Показать фантомные бары на графике, по новым данным которых сформировалась граница текущего бара? Нужно для видимости пробоя.</param>
      /// <param name="show_wick">Показать усы на боксах.</param>
      /// <param name="show_real_open">Показать настоящее открытие бара.</param>
      /// <returns>Сформированный таймфрейм.</returns>
      public static Resolution CreateRenko(EResolution based_res_type, uint based_res_size, RenkoBoxSizeType Type, double BoxSize, bool break_on_session, bool show_fantom_bars, bool show_wick, bool show_real_open)
      {
         // BoxSize is boxed as double. The box type and the four bool flags are boxed as int, with
         // 1 for true and 0 for false.
         return new Resolution(based_res_type, based_res_size)
         {
            ChartType = ChartType.Renko,
            Attributes = new Dictionary<int, object>
            {
               {(int)ResolutionAttribute.RenkoBoxSize, BoxSize},
               {(int)ResolutionAttribute.RenkoBoxSizeType, (int)Type },
               {(int)ResolutionAttribute.DisplayFantomBars, (show_fantom_bars ? 1 : 0) },
               {(int)ResolutionAttribute.DisplayWick, (show_wick ? 1 : 0)},
               {(int)ResolutionAttribute.DisplayRealOpen, ( show_real_open ? 1 : 0) },
               {(int)ResolutionAttribute.BreakOnSession, (break_on_session ? 1 : 0) }
            }
         };
      }
      
      /// <summary>
      /// Создаёт <see cref="ChartType.LineBreak"/> таймфрейм.
      /// </summary>
      /// <param name="based_res_type">Исходный таймфрейм.</param>
      /// <param name="based_res_size">Размер исходного таймфрейма.</param>
      /// <param name="line_break_count">Колличество баров на их формирование на новом графике.</param>
      /// <param name="break_on_session">Будет ли обрывать цену торговой сессии?</param>
      /// <returns>Сформированный таймфрейм.</returns>
      public static Resolution CreateLineBreak(EResolution based_res_type, uint based_res_size, int line_break_count, bool break_on_session)
      {
         // line_break_count is stored as int without any range check, so zero or negative values
         // pass through.
         return new Resolution(based_res_type, based_res_size)
         {
            ChartType = ChartType.LineBreak,
            Attributes = new Dictionary<int, object>
            {
               {(int)ResolutionAttribute.LineBreakCount, line_break_count },
               {(int)ResolutionAttribute.BreakOnSession, (break_on_session ? 1 : 0) }
            }
         };
      }
      
      /// <summary>
      /// Создаёт <see cref="ChartType.HeikinAshi"/> таймфрейм.
      /// </summary>
      /// <param name="based_res_type">Исходный таймфрейм.</param>
      /// <param name="based_res_size">Размер исходного таймфрейма.</param>
      /// <param name="break_on_session">Будет ли обрывать цену торговой сессии?</param>
      /// <returns>Сформированный таймфрейм.</returns>
      public static Resolution CreateHeikinAshi(EResolution based_res_type, uint based_res_size, bool break_on_session)
      {
         // Only the session-break flag is stored. A Heikin-Ashi resolution carries no other
         // attributes.
         return new Resolution(based_res_type, based_res_size)
         {
            ChartType = ChartType.HeikinAshi,
            Attributes = new Dictionary<int, object>
            {
               {(int)ResolutionAttribute.BreakOnSession, (break_on_session ? 1 : 0)}               
            }
         };
      }
      
      /// <summary>
      /// Создаёт <see cref="ChartType.FootPrint"/> таймфрейм.
      /// </summary>
      /// <param name="based_res_type">Исходный таймфрейм.</param>
      /// <param name="based_res_size">Размер исходного таймфрейма.</param>
      /// <param name="disp_as_percentage">Отображать ли значения volume ивалюме по боксам как проценты.</param>
      /// <returns>Сформированный таймфрейм.</returns>
      public static Resolution CreateFootPrint(EResolution based_res_type, uint based_res_size, CumulativeDeltaChartType cum_delta_chart_type, FootPrintChartType foot_print_chart_type, bool disp_as_percentage)
      {
         // Unlike the other builders, this one stores no BreakOnSession key. The Dictionary
         // indexer throws KeyNotFoundException for that key here, so readers should use
         // TryGetValue.
         return new Resolution(based_res_type, based_res_size)
         {
            ChartType = ChartType.FootPrint,
            Attributes = new Dictionary<int, object>
            {
               {(int)ResolutionAttribute.CumulativeDeltaChartType, (int)cum_delta_chart_type},
               {(int)ResolutionAttribute.FootPrintChartType, (int)foot_print_chart_type },
               {(int)ResolutionAttribute.FootPrintDisplayPercentage, (disp_as_percentage ? 1 : 0) }
            }
         };
      }
      
      /// <summary>
      /// Создаёт <see cref="ChartType.CumulativeDelta"/> таймфрейм.
      /// </summary>
      /// <param name="based_res_type">Исходный таймфрейм.</param>
      /// <param name="based_res_size">Размер исходного таймфрейма.</param>
      /// <param name="cum_delta_chart_type">Тип данных которые отображаются - Delta, CVD и тд.</param>
      /// <param name="break_on_session">Будет ли обрывать цену торговой сессии?</param>
      /// <returns>Сформированный таймфрейм.</returns>
      public static Resolution CreateCumulativeDelta(EResolution based_res_type, uint based_res_size, CumulativeDeltaChartType cum_delta_chart_type, bool break_on_session)
      {
         // Holds the same CumulativeDeltaChartType key as the footprint builder, plus the
         // session-break flag.
         return new Resolution(based_res_type, based_res_size)
         {
            ChartType = ChartType.CumulativeDelta,
            Attributes = new Dictionary<int, object>
            {
               {(int)ResolutionAttribute.CumulativeDeltaChartType, (int)cum_delta_chart_type},
               {(int)ResolutionAttribute.BreakOnSession, (break_on_session ? 1 : 0)}
            }
         };
      }
      #endregion CreateINFORMERS_DATA_TYPE
   }
}
