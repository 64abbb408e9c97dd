/*
 * Tests for the chart plugin base classes, using small subclasses that record what the bases call.
 * Host exposes the protected drawing map, keyed by each symbol's data stream. It logs every add or
 * remove notification together with whether the object is in that stream's list at that moment.
 * Drawing checks that mouse calls from the host become WinForms mouse events. SymbolObject checks
 * that its Fire methods do nothing without subscribers and otherwise raise the matching event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ChartingPlugin;
using PowerLanguage;
using Xunit;

namespace ChartingPlugin.Tests
{
    public class ChartingPluginTests
    {
        class Drawing : DrawObjectBase
        {
            public override string Name { get { return "d"; } }
            public override double GetDistance(int x, int y) { return 0; }
            public override IDrawObjectCommand[] Commands { get { return new IDrawObjectCommand[0]; } }
        }

        class Host : ChartPluginHostBase
        {
            public readonly List<string> Calls = new List<string>();
            public override IChartCustomDrawRegistrator GetRegistrator(Symbol instr) { return null; }
            public override void ShowPropertiesFor(Symbol instr) { }
            public override IDrawObject Selected { get { return null; } }
            /// <summary>
            /// Exposes the base class's per-stream drawing map so the test can read the lists.
            /// </summary>
            public Dictionary<int, List<IDrawObject>> Drawings { get { return m_drawings; } }

            protected override void on_drawing_added(Symbol instr, IDrawObject _obj)
            {
                // Logs whether the object is already in the stream's list when the notification
                // arrives.
                Calls.Add("added " + instr.DataStream + " " + m_drawings[instr.DataStream].Contains(_obj));
            }

            protected override void on_drawing_removed(Symbol instr, IDrawObject _obj)
            {
                // Logs membership at notification time; "False" in the expected log shows the
                // object was removed before this call.
                Calls.Add("removed " + instr.DataStream + " " + m_drawings[instr.DataStream].Contains(_obj));
            }
        }

        static Symbol Sym(int id, int stream)
        {
            // Only the data stream matters to the drawing map; the pointer just makes each symbol
            // distinct.
            return new Symbol(new IntPtr(id), null, null, stream);
        }

        [Fact]
        public void Host_keeps_drawings_per_data_stream_and_reports_changes()
        {
            var host = new Host();
            IChartPluginHost ihost = host;
            Drawing a = new Drawing(), b = new Drawing(), c = new Drawing();

            // a and b come from different symbols, but both go to stream 1's list.
            ihost.AddDrawObject(Sym(1, 1), a);
            ihost.AddDrawObject(Sym(2, 1), b);
            ihost.AddDrawObject(Sym(3, 2), c);
            Assert.Equal(new IDrawObject[] { a, b }, host.Drawings[1]);
            Assert.Equal(new IDrawObject[] { c }, host.Drawings[2]);

            ihost.RemoveDrawObject(Sym(1, 1), b);
            // c is in stream 2, not stream 1. The lists stay unchanged, and the call log below
            // shows no removal notification for it.
            ihost.RemoveDrawObject(Sym(1, 1), c);
            Assert.Equal(new IDrawObject[] { a }, host.Drawings[1]);
            Assert.Equal(new[] { "added 1 True", "added 1 True", "added 2 True", "removed 1 False" }, host.Calls);

            // Stream 9 has no entry in the map, so removal throws instead of being ignored.
            Assert.Throws<KeyNotFoundException>(() => ihost.RemoveDrawObject(Sym(4, 9), a));
        }

        [Fact]
        public void Drawing_turns_host_mouse_calls_into_mouse_events()
        {
            var d = new Drawing();
            IDrawObject id = d;
            // A call with no subscriber must not throw.
            id.OnClick(MouseButtons.Left, IntPtr.Zero, 1, 2);   // no subscriber: nothing happens

            var seen = new List<string>();
            // Each handler checks that the sender is the drawing itself and that Clicks is always
            // 0, then records kind, button and position.
            MouseEventHandler log(string kind) => (s, e) =>
            {
                Assert.Same(d, s);
                Assert.Equal(0, e.Clicks);
                seen.Add(kind + " " + e.Button + " " + e.X + "," + e.Y);
            };
            d.MouseDown += log("down");
            d.MouseUp += log("up");
            d.MouseClick += log("click");
            d.MouseDoubleClick += log("dbl");
            d.MouseMove += log("move");
            d.MouseLeave += log("leave");

            id.OnButtonDown(MouseButtons.Left, IntPtr.Zero, 1, 2);
            id.OnButtonUp(MouseButtons.Right, IntPtr.Zero, 3, 4);
            id.OnClick(MouseButtons.Middle, IntPtr.Zero, 5, 6);
            id.OnDblClick(MouseButtons.Left, IntPtr.Zero, 7, 8);
            id.OnMove(IntPtr.Zero, 9, 10);
            id.OnLeave(IntPtr.Zero);

            // Move carries no button, so it reports None; leave carries no position and reports
            // 0,0.
            Assert.Equal(new[] { "down Left 1,2", "up Right 3,4", "click Middle 5,6", "dbl Left 7,8", "move None 9,10", "leave None 0,0" }, seen);
        }

        [Fact]
        public void Symbol_object_relays_its_events_with_the_current_symbol()
        {
            var o = new SymbolObject();
            // Firing without subscribers must not throw.
            o.FireSymbolChanged();   // no subscriber: nothing happens
            o.FireHistoryLoaded();
            var seen = new List<string>();
            EventHandler log(string kind) => (s, e) => { Assert.Same(o, s); seen.Add(kind); };
            // SymbolChanged hands over the current Symbol instead of a sender and event arguments.
            o.SymbolChanged += sym => seen.Add("symbol " + sym.DataStream);
            o.HistoryLoaded += log("history");
            o.NewRTBar += log("new");
            o.UpdateRTBar += log("update");
            o.PlayBackExist += log("playback");

            o.Symbol = Sym(1, 3);
            o.FireSymbolChanged();
            o.FireHistoryLoaded();
            o.FireNewRTBar();
            o.FireUpdateRTBar();
            o.FirePlayBackExist();
            Assert.Equal(new[] { "symbol 3", "history", "new", "update", "playback" }, seen);
        }
    }
}
