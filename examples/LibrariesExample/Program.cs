// Example program: uses the libraries that no program here uses (013 PowerLanguage with 006 and 007,
// 004 ChartingPlugin, 009 ProductPathInfo) the way their caller would, and prints what they compute.
// Usage: LibrariesExample.exe [symbol] [price] [input value for Length]
// ActiveObjectOnThread's worker calls Application.DoEvents, which under Mono needs a display.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ChartingPlugin;
using IxteTo.ActiveObject;
using PowerLanguage;

namespace LibrariesExample
{
    /// <summary>
    /// Script settings whose [Input] properties InputsScaner exposes.
    /// </summary>
    class AverageSettings
    {
        [Input] public int Length { get; set; }
        [Input] public Color LineColor { get; set; }
        [Input] public DateTime SessionStart { get; set; }
        [Input("Simple", "Exponential")] public string Method { get; set; }
        public int NotAnInput { get; set; }
    }

    /// <summary>
    /// A horizontal line drawing: its distance to a point is the vertical gap.
    /// </summary>
    class HorizontalLine : DrawObjectBase
    {
        /// <summary>
        /// The row the line sits on; GetDistance measures every point against it.
        /// </summary>
        readonly int m_y;
        public HorizontalLine(int y) { m_y = y; }
        public override string Name { get { return "Horizontal line at y=" + m_y; } }
        /// <summary>
        /// Only the vertical gap counts and x is ignored: for the line at y 120, the point (40,112)
        /// gives |112 - 120| = 8.
        /// </summary>
        public override double GetDistance(int x, int y) { return Math.Abs(y - m_y); }
        /// <summary>
        /// Offers no commands; every read returns a new empty array.
        /// </summary>
        public override IDrawObjectCommand[] Commands { get { return new IDrawObjectCommand[0]; } }
    }

    /// <summary>
    /// The host's part: keeps the drawings (through ChartPluginHostBase) and reports the changes.
    /// </summary>
    class ExampleHost : ChartPluginHostBase
    {
        /// <summary>
        /// The example draws through no registrator, shows no property dialog and has no selection,
        /// so these overrides return null or do nothing.
        /// </summary>
        public override IChartCustomDrawRegistrator GetRegistrator(Symbol instr) { return null; }
        public override void ShowPropertiesFor(Symbol instr) { }
        public override ChartingPlugin.IDrawObject Selected { get { return null; } }

        /// <summary>
        /// Reads the base class's m_drawings, keyed by the symbol's DataStream; a stream with no
        /// entry counts as zero drawings.
        /// </summary>
        public int Count(Symbol instr)
        {
            return m_drawings.TryGetValue(instr.DataStream, out var list) ? list.Count : 0;
        }

        protected override void on_drawing_added(Symbol instr, ChartingPlugin.IDrawObject _obj)
        {
            Console.WriteLine("  host: added '{0}' to data stream {1} ({2} drawing(s))", _obj.Name, instr.DataStream, Count(instr));
        }

        protected override void on_drawing_removed(Symbol instr, ChartingPlugin.IDrawObject _obj)
        {
            Console.WriteLine("  host: removed '{0}' from data stream {1} ({2} drawing(s))", _obj.Name, instr.DataStream, Count(instr));
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            // Arguments are positional: a price needs a symbol before it, and a Length value needs
            // both; any missing argument falls back to the default here.
            string symbol = args.Length > 0 ? args[0] : "ESZ4";
            // Parsed with the invariant culture, so the decimal separator is '.' under any locale;
            // text that is not a number throws and ends the program.
            double price = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 4512.375;
            string length = args.Length > 2 ? args[2] : "20";

            Console.WriteLine("== Resolutions");
            var renko = Resolution.CreateRenko(default(EResolution), 1, RenkoBoxSizeType.Ticks, 4.0, true, false, true, false);
            var kagi = Resolution.CreateKagi(default(EResolution), 5, KagiReversalType.Percentage, 2.5, 0.5, false);
            foreach (var res in new[] { new Resolution(default(EResolution), 15), renko, kagi })
                Console.WriteLine("  {0} size {1}: {2} attribute(s)", res.ChartType, res.Size, res.Attributes.Count);

            Console.WriteLine("== Data requests");
            var to = new DateTime(2024, 3, 15, 16, 0, 0);
            var barsBack = DataRequest.CreateBarsBack(to, 300);
            var fromTo = DataRequest.CreateFromTo(to.AddDays(-10), to);
            Console.WriteLine("  {0} {1} to {2:yyyy-MM-dd}", barsBack.RequestType, barsBack.Count, barsBack.To);
            Console.WriteLine("  {0} {1:yyyy-MM-dd} to {2:yyyy-MM-dd}", fromTo.RequestType, fromTo.From, fromTo.To);

            // The third argument is the symbol's first two characters, or the whole symbol when it
            // is shorter: ESZ4 gives ES, and a one-letter symbol stays as it is.
            var instrument = new Instrument(symbol, "CME", symbol.Substring(0, Math.Min(2, symbol.Length)), symbol + " future",
                new DateTime(2024, 12, 20), 8, 50, 1, renko, 0, "Example feed", ESymbolCategory.Future,
                RequestTimeZone.Local, RequestQuoteField.Trade, "", barsBack, 0, OptionType.Call, BuildVolumeOn.Volume, 0);
            var request = new InstrumentDataRequest(instrument);
            // This first Verify is outside any try, so if it throws, the program stops before the
            // later sections run.
            request.Verify();
            Console.WriteLine("  {0} on {1}: {2} request verified, category {3} -> {4}",
                request.Symbol, request.DataFeed, request.Range.RequestType, instrument.Category, instrument.ASymbolInfo2.SymbolCategory);
            // Moves the start far back and verifies again; the catch prints an ArgumentException's
            // message on one line, and any other exception type escapes.
            request.From = new DateTime(1850, 1, 1);
            try { request.Verify(); }
            catch (ArgumentException e) { Console.WriteLine("  after From = 1850-01-01 ({0}): rejected, {1}", request.Range.RequestType, e.Message.Replace(Environment.NewLine, " ")); }

            Console.WriteLine("== Prices");
            Console.WriteLine("  {0} in eighths ({1}): {2}", price, instrument.PriceScale, new PriceCtx(instrument).ToString(price));
            Console.WriteLine("  {0} in cents: {1}", price, new PriceCtx(100, 1).ToString(price));
            Console.WriteLine("  {0} in 1/32: {1}", price, new PriceCtx(32, 1).ToString(price));

            Console.WriteLine("== Inputs");
            var settings = new AverageSettings { Length = 10, LineColor = Color.Blue, Method = "Simple" };
            // Each scanned input is configured, applied, printed and disposed in turn, so none is
            // used after its loop pass.
            foreach (var input in InputsScaner.Scan(settings))
            {
                if (input.Name == "Length")
                {
                    // A value the input refuses throws FormatException; it is caught and reported
                    // as kept, and the input is still applied below.
                    try { input.Value = length; }
                    catch (FormatException) { Console.WriteLine("  Length: '{0}' rejected, kept", length); }
                }
                if (input.Name == "SessionStart") input.Value = "153000";
                input.Apply();
                // ValuesList may be null; only lists of fewer than ten values are printed, joined
                // with '|'.
                var list = input.ValuesList;
                Console.WriteLine("  {0} ({1}) = {2}{3}", input.Name, input.Type.Name, input.Value,
                    list != null && list.Length < 10 ? " of " + string.Join("|", list) : "");
                input.Dispose();
            }
            // Reading settings itself, rather than the inputs, shows whether Apply carried the
            // values into the object.
            Console.WriteLine("  applied: Length {0}, SessionStart {1:HH:mm:ss}", settings.Length, settings.SessionStart);

            Console.WriteLine("== Chart plug-in host");
            var chartSymbol = new Symbol(new IntPtr(1), instrument, null, 1);
            Console.WriteLine("  symbol {0}, request {1}, price {2}", chartSymbol.Settings.Name, chartSymbol.Request.Range.RequestType, chartSymbol.Ctx.ToString(price));
            var host = new ExampleHost();
            IChartPluginHost ihost = host;
            var line = new HorizontalLine(120);
            line.MouseClick += (s, e) => Console.WriteLine("  drawing got {0} click at ({1},{2}), distance {3}",
                e.Button, e.X, e.Y, ((HorizontalLine)s).GetDistance(e.X, e.Y));
            // The drawing is added before the click and removed after it, so the host's added and
            // removed messages bracket the click output.
            ihost.AddDrawObject(chartSymbol, line);
            ((ChartingPlugin.IDrawObject)line).OnClick(MouseButtons.Left, IntPtr.Zero, 40, 112);
            ihost.RemoveDrawObject(chartSymbol, line);

            Console.WriteLine("== Active object");
            // The using block disposes the active object when this section ends, after both DoSync
            // calls have returned their values.
            using (var ao = new ActiveObjectOnThread())
            {
                int caller = System.Threading.Thread.CurrentThread.ManagedThreadId;
                // DoSync hands back the delegate's result, here the id of the thread that ran it,
                // which is printed beside the caller's id to show where the work ran.
                int worker = ao.DoSync(() => System.Threading.Thread.CurrentThread.ManagedThreadId);
                double total = ao.DoSync(() => price * 2);
                Console.WriteLine("  ran on thread {0} (caller {1}): 2 x {2} = {3}", worker, caller, price, total);
            }

            Console.WriteLine("== Product paths");
            // A null ProductName prints as (none) and a null ProductVersion as nothing.
            Console.WriteLine("  product: {0} {1}", ProductPathInfo.ProductPathInfo.ProductName ?? "(none)", ProductPathInfo.ProductPathInfo.ProductVersion ?? "");
            Console.WriteLine("  registry path: {0}", ProductPathInfo.ProductPathInfo.RegisterPath);
            Console.WriteLine("  application data: {0}", ProductPathInfo.ProductPathInfo.ApplicationData);
        }
    }
}
