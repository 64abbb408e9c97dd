/*
 * Tests for PowerLanguage helper types: resolution factories, price formatting, reflection-based
 * input scanning, instrument data requests, trade manager snapshots, the custom toolbar and the
 * custom draw registrator. The test classes are independent of one another. Several use small
 * fakes of host interfaces or subclasses that log their overridden hooks into a Calls list, so the
 * order of callbacks can be asserted. Culture-sensitive formatting runs under the invariant
 * culture, and the thread's culture is restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ATCenterProxy.interop;
using PowerLanguage;
using PowerLanguage.TradeManager;
using Xunit;

namespace PowerLanguage.Tests
{
    public class ResolutionTests
    {
        [Fact]
        public void Factories_set_chart_type_and_typed_attributes()
        {
            // Arguments are size 3, box type Percentage, box size 2.5 and four flags (true, false,
            // true, false); flags are stored as int 1 or 0.
            var renko = Resolution.CreateRenko(default(EResolution), 3, RenkoBoxSizeType.Percentage, 2.5, true, false, true, false);
            Assert.Equal(ChartType.Renko, renko.ChartType);
            Assert.Equal(3u, renko.Size);
            // Six attributes: box size, box type and the four flags.
            Assert.Equal(6, renko.Attributes.Count);
            Assert.Equal(2.5, (double)renko.Attributes[(int)ResolutionAttribute.RenkoBoxSize]);
            Assert.Equal((int)RenkoBoxSizeType.Percentage, (int)renko.Attributes[(int)ResolutionAttribute.RenkoBoxSizeType]);
            Assert.Equal(1, (int)renko.Attributes[(int)ResolutionAttribute.BreakOnSession]);
            Assert.Equal(0, (int)renko.Attributes[(int)ResolutionAttribute.DisplayFantomBars]);
            Assert.Equal(1, (int)renko.Attributes[(int)ResolutionAttribute.DisplayWick]);

            // The false flag is stored as BreakOnSession 0.
            var pnf = Resolution.CreatePointAndFigure(default(EResolution), 1, 0.25, 3, default(PointAndFigureBasis), false);
            Assert.Equal(ChartType.PointAndFigure, pnf.ChartType);
            Assert.Equal(0.25, (double)pnf.Attributes[(int)ResolutionAttribute.BoxSize]);
            Assert.Equal(3, (int)pnf.Attributes[(int)ResolutionAttribute.Reversal]);
            Assert.Equal(0, (int)pnf.Attributes[(int)ResolutionAttribute.BreakOnSession]);

            var kagi = Resolution.CreateKagi(default(EResolution), 1, KagiReversalType.Percentage, 4, 0.5, true);
            Assert.Equal(ChartType.Kagi, kagi.ChartType);
            Assert.Equal((int)KagiReversalType.Percentage, (int)kagi.Attributes[(int)ResolutionAttribute.KagiReversalType]);
            Assert.Equal(0.5, (double)kagi.Attributes[(int)ResolutionAttribute.KagiReversalAsPercentage]);

            Assert.Equal(5, (int)Resolution.CreateLineBreak(default(EResolution), 1, 5, false).Attributes[(int)ResolutionAttribute.LineBreakCount]);
            Assert.Equal(ChartType.HeikinAshi, Resolution.CreateHeikinAshi(default(EResolution), 1, true).ChartType);
            var delta = Resolution.CreateCumulativeDelta(default(EResolution), 1, CumulativeDeltaChartType.CVD, true);
            Assert.Equal((int)CumulativeDeltaChartType.CVD, (int)delta.Attributes[(int)ResolutionAttribute.CumulativeDeltaChartType]);

            var foot = Resolution.CreateFootPrint(default(EResolution), 1, CumulativeDeltaChartType.Delta, default(FootPrintChartType), true);
            Assert.Equal(ChartType.FootPrint, foot.ChartType);
            // FootPrint stores no BreakOnSession attribute at all, so the key is missing rather
            // than 0.
            Assert.False(foot.Attributes.ContainsKey((int)ResolutionAttribute.BreakOnSession));
            Assert.Equal(1, (int)foot.Attributes[(int)ResolutionAttribute.FootPrintDisplayPercentage]);

            // The plain constructor gives a regular chart type.
            Assert.Equal(ChartType.Regular, new Resolution(default(EResolution), 1).ChartType);
        }
    }

    public class PriceCtxTests
    {
        [Fact]
        public void Decimal_scales_format_with_their_digits()
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            // The invariant culture makes the decimal separator a dot, whatever the machine's
            // settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Scale 100 gives two digits, so 12.375 rounds to 12.38.
                Assert.Equal("12.38", new PriceCtx(100, 1).ToString(12.375));
                // Scale 10 gives one digit: 12.4.
                Assert.Equal("12.4", new PriceCtx(10, 1).ToString(12.375));
                // Scale 1e6 gives six digits, enough to show 0.000123.
                Assert.Equal("0.000123", new PriceCtx(1e6, 1).ToString(0.000123));
                Assert.Equal("12.375", new PriceCtx(1, 1).ToString(12.375));
                // The nearest table entry is used: 1/97 lies nearest 0.01.
                Assert.Equal("1.50", new PriceCtx(97, 1).ToString(1.5));
            }
            finally { Thread.CurrentThread.CurrentCulture = saved; }
        }

        [Fact]
        public void Fractional_scales_format_whole_and_numerator_over_denominator()
        {
            // Scale 8 gives eighths: 12.375 is 12 and 0.375 × 8 = 3, shown as "12 3/8".
            var eighths = new PriceCtx(8, 1);
            Assert.Equal("12 3/8", eighths.ToString(12.375));
            // The sign goes before the whole part.
            Assert.Equal("-12 3/8", eighths.ToString(-12.375));
            // A zero whole part is omitted.
            Assert.Equal("3/8", eighths.ToString(0.375));
            // A zero numerator is still shown as "0/8".
            Assert.Equal("12 0/8", eighths.ToString(12));
            // With 32nds, 0.375 × 32 = 12, and "12/32" is not reduced.
            Assert.Equal("12 12/32", new PriceCtx(32, 1).ToString(12.375));
            Assert.Equal("1/4", new PriceCtx(4, 1).ToString(0.25));

            // Built from the eighths context with min move 4; it keeps a 0.125 scale and formats
            // 1.125 as "1 1/8".
            var derived = new PriceCtx(eighths, 4);
            Assert.Equal(0.125, derived.PriceScale);
            Assert.Equal(4, derived.MinMove);
            Assert.Equal("1 1/8", derived.ToString(1.125));
        }
    }

    public class InputsScanerTests
    {
        public enum Fruit { Apple, Pear }

        /// <summary>
        /// Only properties marked [Input] are scanned; Plain is left out.
        /// </summary>
        class Script
        {
            [Input] public int Length { get; set; }
            [Input] public double Factor { get; set; }
            [Input] public Color Line { get; set; }
            [Input] public Fruit Kind { get; set; }
            [Input] public DateTime Start { get; set; }
            /// <summary>
            /// Listed strings become the input's allowed values.
            /// </summary>
            [Input("Simple", "Exponential")] public string Method { get; set; }
            public int Plain { get; set; }
        }

        class BadScript
        {
            /// <summary>
            /// A list type is not accepted as an input.
            /// </summary>
            [Input] public List<int> Values { get; set; }
        }

        static InputProxy Input(object o, string name)
        {
            return InputsScaner.Scan(o).Single(p => p.Name == name);
        }

        [Fact]
        public void Scan_finds_input_properties_and_Apply_writes_the_converted_value()
        {
            var script = new Script { Length = 10, Line = Color.Red, Method = "Simple" };
            var inputs = InputsScaner.Scan(script);
            // Names are sorted because the assert does not depend on scan order.
            Assert.Equal(new[] { "Factor", "Kind", "Length", "Line", "Method", "Start" }, inputs.Select(p => p.Name).OrderBy(n => n));

            var length = inputs.Single(p => p.Name == "Length");
            Assert.Equal(typeof(int), length.Type);
            Assert.Equal("10", length.Value);
            // Setting Value only stores text; the script property changes on Apply.
            length.Value = "25";
            Assert.Equal(10, script.Length);
            Assert.Equal("25", length.Value);
            length.Apply();
            Assert.Equal(25, script.Length);

            // Enum inputs list their member names.
            Assert.Equal(new[] { "Apple", "Pear" }, Input(script, "Kind").ValuesList);
            Assert.Equal(new[] { "Simple", "Exponential" }, Input(script, "Method").ValuesList);
            Assert.Contains("Blue", Input(script, "Line").ValuesList);
            // A plain int input has no value list.
            Assert.Null(Input(script, "Length").ValuesList);

            // Scanning a script with an unsupported input type throws at scan time.
            Assert.Throws<WrongInputFormatException>(() => InputsScaner.Scan(new BadScript()));
        }

        [Fact]
        public void Value_converts_text_to_the_property_type()
        {
            var script = new Script();
            var factor = Input(script, "Factor");
            factor.Value = "1.5";
            factor.Apply();
            Assert.Equal(1.5, script.Factor);
            // After Apply, Value reads back as the text "1.5".
            Assert.Equal("1.5", factor.Value);

            var line = Input(script, "Line");
            line.Value = "Blue";
            line.Apply();
            Assert.Equal(Color.Blue, script.Line);

            var kind = Input(script, "Kind");
            // Lowercase "pear" still resolves to Fruit.Pear.
            kind.Value = "pear";
            kind.Apply();
            Assert.Equal(Fruit.Pear, script.Kind);

            // "1.5" is not a valid int, so Verify throws FormatException.
            Assert.Throws<FormatException>(() => Input(script, "Length").Verify("1.5"));
            // An unknown enum name is rejected.
            Assert.ThrowsAny<Exception>(() => Input(script, "Kind").Verify("plum"));
        }

        [Theory]
        [InlineData("153000", 15, 30, 0)]
        [InlineData("1530", 15, 30, 0)]
        [InlineData("20240101 15:30:00", 15, 30, 0)]
        public void Times_parse_on_the_24_hour_clock(string text, int hour, int minute, int second)
        {
            var script = new Script();
            var start = Input(script, "Start");
            start.Value = text;
            start.Apply();
            Assert.Equal(new TimeSpan(hour, minute, second), script.Start.TimeOfDay);
        }
    }

    public class InstrumentDataRequestTests
    {
        /// <summary>
        /// A request that passes Verify: symbol, feed and exchange set, Future category, 1 January
        /// to 1 February 2024.
        /// </summary>
        static InstrumentDataRequest Valid()
        {
            return new InstrumentDataRequest("ES", "Feed", "CME", ESymbolCategory.Future, new Resolution(default(EResolution), 1),
                new DateTime(2024, 1, 1), new DateTime(2024, 2, 1));
        }

        [Fact]
        public void Verify_rejects_missing_names_no_category_and_dates_out_of_range()
        {
            Valid().Verify();
            var r = Valid(); r.Symbol = ""; Assert.ThrowsAny<ArgumentException>(() => r.Verify());
            r = Valid(); r.DataFeed = null; Assert.ThrowsAny<ArgumentException>(() => r.Verify());
            r = Valid(); r.Exchange = ""; Assert.ThrowsAny<ArgumentException>(() => r.Verify());
            r = Valid(); r.Category = ESymbolCategory.None; Assert.ThrowsAny<ArgumentException>(() => r.Verify());
            // One day before 1900-01-01 is rejected as From.
            r = Valid(); r.Range.From = new DateTime(1899, 12, 31); Assert.ThrowsAny<ArgumentException>(() => r.Verify());
            // 09:30 on 2078-12-31 is past the allowed To, while midnight of that day with From
            // 1900-01-01 passes on the next line.
            r = Valid(); r.To = new DateTime(2078, 12, 31, 9, 30, 0); Assert.ThrowsAny<ArgumentException>(() => r.Verify());
            r = Valid(); r.To = new DateTime(2078, 12, 31); r.Range.From = new DateTime(1900, 1, 1); r.Verify();

            // Other request types check only To.
            r = Valid(); r.Range = DataRequest.CreateBarsBack(new DateTime(2024, 1, 1), 100);
            // A bars-back range leaves From at DateTime.MinValue, yet Verify passes because only
            // To is checked.
            Assert.Equal(DateTime.MinValue, r.Range.From);
            r.Verify();
        }

        [Fact]
        public void Setting_From_switches_the_range_to_FromTo()
        {
            var r = Valid();
            r.Range = DataRequest.CreateDaysBack(new DateTime(2024, 1, 1), 5);
            // Setting From turns the days-back range into FromTo but keeps its count of 5.
            r.From = new DateTime(1800, 1, 1);
            Assert.Equal(DataRequestType.FromTo, r.Range.RequestType);
            Assert.Equal(5, r.Range.Count);
            // 1800 is before the allowed range, so Verify fails until From is moved into range.
            Assert.ThrowsAny<ArgumentException>(() => r.Verify());
            r.From = new DateTime(2023, 12, 1);
            r.Verify();

            r.Range = DataRequest.CreateBarsBack(new DateTime(2024, 1, 1), 5);
            // Setting To keeps a bars-back range as BarsBack.
            r.To = new DateTime(2024, 3, 1);
            Assert.Equal(DataRequestType.BarsBack, r.Range.RequestType);
        }

        [Fact]
        public void Request_from_instrument_settings_takes_symbol_category_and_saved_range()
        {
            var saved = DataRequest.CreateBarsBack(new DateTime(2024, 1, 1), 300);
            var instrument = new Instrument("ESZ4", "CME", "ES", "E-mini", new DateTime(2024, 12, 20), 4, 50, 1,
                new Resolution(default(EResolution), 5), 0, "Feed", ESymbolCategory.Forex,
                RequestTimeZone.Local, RequestQuoteField.BidAsk, "RTH", saved, 0, OptionType.Put, BuildVolumeOn.TickCount, 0);
            // The Forex category maps to the interop layer's Forex symbol category.
            Assert.Equal(ATCenterProxy.interop.MTPA_MCSymbolCategories.eMTPA_MCSC_FOREX, instrument.ASymbolInfo2.SymbolCategory);
            Assert.Equal(0.25, instrument.PriceStep);

            // The request takes the first name ("ESZ4"), feed, exchange, category, quote field,
            // session, volume basis, saved range and resolution from the instrument.
            var r = new InstrumentDataRequest(instrument);
            Assert.Equal("ESZ4", r.Symbol);
            Assert.Equal("Feed", r.DataFeed);
            Assert.Equal("CME", r.Exchange);
            Assert.Equal(ESymbolCategory.Forex, r.Category);
            Assert.Equal(RequestQuoteField.BidAsk, r.QuoteField);
            Assert.Equal("RTH", r.SessionName);
            Assert.Equal(BuildVolumeOn.TickCount, r.BuildVolumeOn);
            Assert.Equal(saved, r.Range);
            Assert.Equal(5u, r.Resolution.Size);
            r.Verify();
        }
    }

    public class TradeManagerSnapshotTests
    {
        /// <summary>
        /// A fake host account where Equity and Margin are null, to test that absent amounts stay
        /// empty.
        /// </summary>
        class AccountItem : ITC_AccountItem
        {
            public string Profile => "Sim";
            public string AccountName => "A1";
            public object Balance => 1000.5;
            public object Equity => null;
            public object OpenPL => -2.0;
            public bool BalanceInPrcnt => false;
            public bool EquityInPrcnt => true;
            public object Margin => null;
            public object MarginAsPrcnt => 12.0;
            public object AvailableToTrade => 900.0;
            public object ExtAttributes => null;
            public string Currency => "USD";
        }

        class LogItem : ITC_LogItem
        {
            public object Time => new DateTime(2024, 5, 2, 9, 30, 0);
            public string Symbol => "ES";
            public string Broker => "Sim";
            public string Message => "Filled";
            public ETM_MessageCategory Category => (ETM_MessageCategory)2;
            public string Source => "Orders";
            public int ID => 42;
        }

        [Fact]
        public void Account_copies_the_host_item_and_leaves_absent_amounts_empty()
        {
            var a = new Account(new AccountItem());
            // The ID joins the account name and then the profile: "A1" + "Sim".
            Assert.Equal("A1Sim", a.ID);
            Assert.Equal(1000.5, a.Balance);
            // A null host amount stays null.
            Assert.Null(a.Equity);
            Assert.Equal(-2.0, a.OpenPL);
            Assert.True(a.EquityInPrcnt);
            Assert.Null(a.Margin);
            Assert.Equal(12.0, a.MarginAsPrcnt);
            Assert.Equal(900.0, a.AvailableToTrade);
        }

        [Fact]
        public void Log_copies_the_host_item_with_broker_as_profile()
        {
            // The int ID 42 becomes the string "42", Broker becomes Profile and Message becomes
            // Text.
            var log = new Log(new LogItem());
            Assert.Equal(new DateTime(2024, 5, 2, 9, 30, 0), log.Time);
            Assert.Equal("42", log.ID);
            Assert.Equal("ES", log.Symbol);
            Assert.Equal("Sim", log.Profile);
            Assert.Equal("Filled", log.Text);
            Assert.Equal((ETM_MessageCategory)2, log.Category);
            Assert.Equal("Orders", log.Source);
        }
    }

    public class CustomToolBarTests
    {
        class Bar : CustomToolBar
        {
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// start() runs in the constructor, so the creation hook fires as soon as the toolbar
            /// is built.
            /// </summary>
            public Bar(IntPtr chart) : base(chart) { start(); }
            /// <summary>
            /// The hook receives a control handle whose first child is the ToolStrip.
            /// </summary>
            protected override void on_create_control(IntPtr _handle) { Calls.Add("create " + (Control.FromHandle(_handle).Controls[0] is ToolStrip)); }
            protected override void on_destroy_control(IntPtr _handle) { Calls.Add("destroy " + (Control.FromHandle(_handle).Controls[0] is ToolStrip)); }
            protected override void hide_control() { Calls.Add("hide"); }
            protected override void show_control() { Calls.Add("show"); }
            /// <summary>
            /// Only the dock style is logged, not the before-or-after flag.
            /// </summary>
            protected override void on_dock_changed(DockStyle _style, bool _before_or_after) { Calls.Add("dock " + _style); }
        }

        [Fact]
        public void Toolbar_is_created_docked_hidden_shown_and_destroyed_on_the_chart_window()
        {
            using (var chart = new Form())
            {
                var bar = new Bar(chart.Handle);
                ((ICustomToolBar)bar).AccessToolBar(tb => tb.Dock = DockStyle.Bottom);
                // Hiding and then showing logs hide and show in that order.
                bar.Visible = false;
                bar.Visible = true;
                Assert.True(bar.Release());
                Assert.True(bar.Disposed);
                // Pending window messages are pumped before the call log is checked.
                Application.DoEvents();
                // The single change to Bottom shows up as a "dock Top" entry followed by a "dock
                // Bottom" entry.
                Assert.Equal(new[] { "create True", "dock Top", "dock Bottom", "hide", "show", "destroy True" }, bar.Calls);
            }
        }
    }

    public class ChartCustomDrawRegistratorTests
    {
        class Registrator : ChartCustomDrawRegistrator
        {
            public readonly List<string> Calls = new List<string>();
            protected override void activate() { Calls.Add("on"); }
            protected override void deactivate() { Calls.Add("off"); }
            public override void ReDraw() { }
            public override IDrawDataEnviroment Environment { get { return null; } }
            /// <summary>
            /// Exposes the protected OnInitialize so the test can choose when initialization
            /// happens.
            /// </summary>
            public void Initialize() { OnInitialize(); }
        }

        class Drawer : IChartCustomDrawer
        {
            public void Draw(DrawContext context, EDrawPhases phase) { }
        }

        [Fact]
        public void Drawing_is_active_while_initialized_with_a_drawer_and_the_last_unregister_deactivates()
        {
            var r = new Registrator();
            IChartCustomDrawRegistrator ir = r;
            IChartCustomDrawer a = new Drawer(), b = new Drawer();
            ir.Register(a);
            // Registering before initialization activates nothing.
            Assert.Empty(r.Calls);
            r.Initialize();
            ir.Register(b);
            ir.Unregister(a);
            Assert.Equal(new[] { "off", "on" }, r.Calls);
            // Removing the last drawer logs off, and registering again logs on, giving the
            // trailing pair below.
            ir.Unregister(b);
            ir.Register(a);
            Assert.Equal(new[] { "off", "on", "off", "on" }, r.Calls);
        }
    }
}
