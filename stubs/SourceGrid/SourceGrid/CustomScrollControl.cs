// Stands in for SourceGrid.CustomScrollControl of the grid library (not served): a control with a frame and its
// own vertical and horizontal scroll bars.
using System.Drawing;
using System.Windows.Forms;

namespace SourceGrid
{
	public abstract class CustomScrollControl : Control
	{
		readonly VScrollBar vScrollBar = new VScrollBar();
		readonly HScrollBar hScrollBar = new HScrollBar();
		DevAge.Drawing.BorderStyle borderStyle;
		int layoutSuspended;
		bool vScrollShown;
		bool hScrollShown;

		protected CustomScrollControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			vScrollBar.Visible = hScrollBar.Visible = false;
			vScrollBar.TabStop = hScrollBar.TabStop = false;
			vScrollBar.ValueChanged += delegate { OnScrollPositionChanged(); };
			hScrollBar.ValueChanged += delegate { OnScrollPositionChanged(); };
			Controls.Add(vScrollBar);
			Controls.Add(hScrollBar);
		}

		/// <summary>The vertical scroll bar; its value counts the scrolling rows above the first one shown.</summary>
		public VScrollBar VScrollBar { get { return vScrollBar; } }
		internal HScrollBar HScrollBar { get { return hScrollBar; } }

		/// <summary>Whether the bars are placed (Visible reads false for all children while the form is hidden).</summary>
		internal bool VScrollShown { get { return vScrollShown; } }
		internal bool HScrollShown { get { return hScrollShown; } }

		public DevAge.Drawing.BorderStyle BorderStyle
		{
			get { return borderStyle; }
			set { borderStyle = value; UpdateScrollBars(); Invalidate(); }
		}

		/// <summary>The client area inside the frame.</summary>
		internal Rectangle InnerRectangle
		{
			get
			{
				Rectangle r = ClientRectangle;
				int b = borderStyle == DevAge.Drawing.BorderStyle.FixedSingle ? 1 : 0;
				r.Inflate(-b, -b);
				return r;
			}
		}

		/// <summary>The area the content is shown in: inside the frame, less the visible scroll bars.</summary>
		public override Rectangle DisplayRectangle
		{
			get
			{
				Rectangle r = InnerRectangle;
				if (vScrollShown)
					r.Width -= vScrollBar.Width;
				if (hScrollShown)
					r.Height -= hScrollBar.Height;
				return r;
			}
		}

		/// <summary>Holds back scroll-bar updates and repaints until the matching ResumeLayout.</summary>
		public new void SuspendLayout()
		{
			layoutSuspended++;
			base.SuspendLayout();
		}

		public new void ResumeLayout()
		{
			base.ResumeLayout();
			if (layoutSuspended > 0 && --layoutSuspended == 0)
			{
				UpdateScrollBars();
				Invalidate();
			}
		}

		internal bool IsLayoutSuspended { get { return layoutSuspended > 0; } }

		internal void PlaceScrollBars(bool vertical, bool horizontal)
		{
			Rectangle inner = InnerRectangle;
			int vw = SystemInformation.VerticalScrollBarWidth, hh = SystemInformation.HorizontalScrollBarHeight;
			vScrollBar.Bounds = new Rectangle(inner.Right - vw, inner.Top, vw, inner.Height - (horizontal ? hh : 0));
			hScrollBar.Bounds = new Rectangle(inner.Left, inner.Bottom - hh, inner.Width - (vertical ? vw : 0), hh);
			vScrollBar.Visible = vScrollShown = vertical;
			hScrollBar.Visible = hScrollShown = horizontal;
		}

		internal abstract void UpdateScrollBars();
		internal abstract void OnScrollPositionChanged();

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBars();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle inner = InnerRectangle;
			if (vScrollShown && hScrollShown)
				e.Graphics.FillRectangle(SystemBrushes.Control, vScrollBar.Left, hScrollBar.Top, vScrollBar.Width, hScrollBar.Height);
			if (borderStyle == DevAge.Drawing.BorderStyle.FixedSingle)
				e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
		}
	}
}
