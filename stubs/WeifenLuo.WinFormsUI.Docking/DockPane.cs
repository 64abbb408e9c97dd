// Stands in for WeifenLuo.WinFormsUI.Docking.DockPane (docking library, not usable here): one place of a
// DockPanel holding contents as tabs. A strip at the top shows a tab per content and a close button; the
// shown content fills the rest. A tab dragged onto the panel moves its content (to a side near an edge, into
// the pane under the mouse, else to the documents); its right-click menu moves it too.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
	public class DockPane : Control
	{
		/// <summary>
		/// Contents, ActiveContent and DockState are internal here, while the library exposes them
		/// publicly on a pane, so code outside this assembly that reads them does not compile
		/// against this stub.
		/// </summary>
		internal readonly List<DockContent> Contents = new List<DockContent>();
		private DockContent activeContent;

		private DockContent dragContent;
		private Point dragStart;
		private bool dragging;
		private ContextMenuStrip menu;
		private DockContent menuContent;

		internal DockPane(DockPanel panel, DockState dockState)
		{
			Panel = panel;
			DockState = dockState;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw, true);
		}

		internal DockPanel Panel { get; private set; }

		/// <summary>The area the pane belongs to: a side or Document.</summary>
		internal DockState DockState { get; private set; }

		internal DockContent ActiveContent
		{
			get { return activeContent; }
			set
			{
				activeContent = value;
				Invalidate();
			}
		}

		internal bool HasVisibleContent
		{
			get
			{
				foreach (DockContent c in Contents)
					if (!c.DockHandler.IsHidden)
						return true;
				return false;
			}
		}

		internal DockContent FirstVisibleContent
		{
			get
			{
				foreach (DockContent c in Contents)
					if (!c.DockHandler.IsHidden)
						return c;
				return null;
			}
		}

		private int StripHeight
		{
			get { return Font.Height + 8; }
		}

		/// <summary>Places the active content below the strip and hides the others.</summary>
		internal void LayoutContents()
		{
			if (activeContent == null || activeContent.DockHandler.IsHidden)
				activeContent = FirstVisibleContent;
			Rectangle area = new Rectangle(0, StripHeight, Width, Math.Max(0, Height - StripHeight));
			foreach (DockContent c in Contents)
			{
				if (c == activeContent)
				{
					c.Bounds = area;
					c.Visible = true;
				}
				else
					c.Visible = false;
			}
			Invalidate();
		}

		private Rectangle CloseButtonBounds
		{
			get
			{
				int s = StripHeight - 10;
				return new Rectangle(Width - s - 6, 5, s, s);
			}
		}

		private List<KeyValuePair<DockContent, Rectangle>> TabBounds()
		{
			List<KeyValuePair<DockContent, Rectangle>> tabs = new List<KeyValuePair<DockContent, Rectangle>>();
			int x = 2;
			int h = StripHeight;
			foreach (DockContent c in Contents)
			{
				if (c.DockHandler.IsHidden)
					continue;
				int w = TextRenderer.MeasureText(TabText(c), Font).Width + 16;
				tabs.Add(new KeyValuePair<DockContent, Rectangle>(c, new Rectangle(x, 3, w, h - 3)));
				x += w + 1;
			}
			return tabs;
		}

		private static string TabText(DockContent c)
		{
			return string.IsNullOrEmpty(c.Text) ? c.GetType().Name : c.Text;
		}

		private DockContent TabAt(Point p)
		{
			foreach (KeyValuePair<DockContent, Rectangle> tab in TabBounds())
				if (tab.Value.Contains(p))
					return tab.Key;
			return null;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			int h = StripHeight;
			bool document = DockState == DockState.Document;
			g.FillRectangle(SystemBrushes.Control, ClientRectangle);
			using (SolidBrush strip = new SolidBrush(document ? SystemColors.ControlDark : SystemColors.InactiveCaption))
				g.FillRectangle(strip, 0, 0, Width, h);
			foreach (KeyValuePair<DockContent, Rectangle> tab in TabBounds())
			{
				bool active = tab.Key == activeContent;
				Rectangle r = tab.Value;
				g.FillRectangle(active ? SystemBrushes.Window : SystemBrushes.Control, r);
				g.DrawRectangle(SystemPens.ControlDarkDark, r.X, r.Y, r.Width - 1, r.Height);
				TextRenderer.DrawText(g, TabText(tab.Key), Font, r, SystemColors.ControlText,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine |
					TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
			}
			if (activeContent != null)
			{
				Rectangle b = CloseButtonBounds;
				using (Pen pen = new Pen(SystemColors.ControlText, 2))
				{
					g.DrawLine(pen, b.Left + 2, b.Top + 2, b.Right - 2, b.Bottom - 2);
					g.DrawLine(pen, b.Left + 2, b.Bottom - 2, b.Right - 2, b.Top + 2);
				}
			}
			base.OnPaint(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Y >= StripHeight)
				return;
			DockContent tab = TabAt(e.Location);
			if (e.Button == MouseButtons.Left)
			{
				if (activeContent != null && CloseButtonBounds.Contains(e.Location))
				{
					activeContent.DockHandler.Close();
					return;
				}
				if (tab == null)
					return;
				Panel.ActivateContent(tab, true);
				dragContent = tab;
				dragStart = e.Location;
				dragging = false;
			}
			else if (e.Button == MouseButtons.Right)
			{
				// This move-and-close menu belongs to the stub; in the library a tab's right-click
				// shows only the content's TabPageContextMenuStrip, and only when one is set.
				menuContent = tab ?? activeContent;
				if (menuContent != null)
					MoveMenu.Show(this, e.Location);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragContent == null || (e.Button & MouseButtons.Left) == 0)
				return;
			// Unlike the library, no dock indicators are drawn while a tab is dragged; only the
			// cursor changes, and the target comes from the point handed to DockPanel.DropContent
			// on release.
			Size drag = SystemInformation.DragSize;
			if (!dragging && (Math.Abs(e.X - dragStart.X) > drag.Width || Math.Abs(e.Y - dragStart.Y) > drag.Height))
			{
				dragging = true;
				Capture = true;
				Cursor = Cursors.SizeAll;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			DockContent moved = dragging ? dragContent : null;
			dragContent = null;
			dragging = false;
			Capture = false;
			Cursor = Cursors.Default;
			if (moved != null)
				Panel.DropContent(moved, Panel.PointToClient(PointToScreen(e.Location)));
		}

		private ContextMenuStrip MoveMenu
		{
			get
			{
				if (menu != null)
					return menu;
				menu = new ContextMenuStrip();
				AddMenuItem("Dock Left", DockState.DockLeft);
				AddMenuItem("Dock Right", DockState.DockRight);
				AddMenuItem("Dock Top", DockState.DockTop);
				AddMenuItem("Dock Bottom", DockState.DockBottom);
				AddMenuItem("Document", DockState.Document);
				menu.Items.Add(new ToolStripSeparator());
				menu.Items.Add("Close", null, delegate
				{
					if (menuContent != null)
						menuContent.DockHandler.Close();
				});
				return menu;
			}
		}

		private void AddMenuItem(string text, DockState state)
		{
			menu.Items.Add(text, null, delegate
			{
				if (menuContent != null)
					menuContent.Show(Panel, state);
			});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && menu != null)
				menu.Dispose();
			base.Dispose(disposing);
		}
	}
}
