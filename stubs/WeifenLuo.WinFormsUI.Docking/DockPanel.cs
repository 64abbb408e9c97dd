// Stands in for WeifenLuo.WinFormsUI.Docking.DockPanel (docking library, not usable here), written from
// 008_DormeMex's callers on plain WinForms: lays its contents out by DockState: areas at the left and right
// (full height), then top and bottom, each sized by its portion (a share of the panel when <= 1, else
// pixels), and the documents in the middle. Each area is a tree of panes split by Show(pane, alignment,
// proportion). The gaps between areas and panes are splitters the user can drag.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
	public partial class DockPanel : Control
	{
		private const int SplitterSize = 4;
		private const int MinPaneSize = 24;

		private static readonly DockState[] AreaOrder =
			{ DockState.DockLeft, DockState.DockRight, DockState.DockTop, DockState.DockBottom, DockState.Document };

		private readonly Dictionary<DockState, LayoutNode> areas = new Dictionary<DockState, LayoutNode>();
		private readonly List<DockContent> contents = new List<DockContent>();
		private DockContent activeDocument;

		private double dockLeftPortion = 0.25;
		private double dockRightPortion = 0.25;
		private double dockTopPortion = 0.25;
		private double dockBottomPortion = 0.25;

		private readonly List<SplitterInfo> splitters = new List<SplitterInfo>();
		private SplitterInfo dragSplitter;
		private bool layingOut;

		private static bool filterAdded;

		public DockPanel()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
			BackColor = SystemColors.ControlDark;
			if (!filterAdded)
			{
				filterAdded = true;
				Application.AddMessageFilter(new ActivationFilter());
			}
		}

		/// <summary>A mouse press anywhere inside a content activates it (focus alone does not reach a child form
		/// on every platform).</summary>
		private sealed class ActivationFilter : IMessageFilter
		{
			private const int WM_LBUTTONDOWN = 0x0201;
			private const int WM_RBUTTONDOWN = 0x0204;
			private const int WM_MBUTTONDOWN = 0x0207;

			public bool PreFilterMessage(ref Message m)
			{
				if (m.Msg != WM_LBUTTONDOWN && m.Msg != WM_RBUTTONDOWN && m.Msg != WM_MBUTTONDOWN)
					return false;
				for (Control c = Control.FromHandle(m.HWnd); c != null; c = c.Parent)
				{
					DockContent content = c as DockContent;
					if (content != null && content.DockHandler.Panel != null)
					{
						content.DockHandler.Panel.ContentClicked(content);
						break;
					}
				}
				return false;
			}
		}

		public double DockRightPortion
		{
			get { return dockRightPortion; }
			// Unlike the library's DockPanel, which throws ArgumentOutOfRangeException for a
			// portion of zero or less, this stub stores any value unchecked and lays the panel out
			// again.
			set { dockRightPortion = value; PerformDockLayout(); }
		}

		public double DockTopPortion
		{
			get { return dockTopPortion; }
			// As with DockRightPortion, this stub has no check that the value is above zero, while
			// the library throws ArgumentOutOfRangeException for zero or less.
			set { dockTopPortion = value; PerformDockLayout(); }
		}

		/// <summary>This stand-in has no auto-hide areas, so no auto-hide content is ever shown: only null is
		/// accepted.</summary>
		public IDockContent ActiveAutoHideContent
		{
			// The library's getter gives the auto-hide content that is slid out at the moment;
			// this stub always gives null.
			get { return null; }
			set
			{
				if (value != null)
					throw new NotSupportedException("This docking panel has no auto-hide areas.");
			}
		}

		/// <summary>The document last activated that is still shown, or null.</summary>
		public IDockContent ActiveDocument
		{
			get { return activeDocument; }
		}

		#region Showing, hiding, removing

		internal void ShowContent(DockContent content, DockState state)
		{
			DockContentHandler h = content.DockHandler;
			if (h.Panel != null && h.Panel != this)
				h.Panel.RemoveContent(content);
			if (h.Panel == this && h.Pane != null && h.DockState == state)
			{
				ActivateContent(content, true);
				return;
			}
			if (h.Pane != null)
				DetachFromPane(content);
			DockPane target = FindPaneFor(state);
			if (target == null)
			{
				target = CreatePane(state);
				areas[state] = new PaneNode(target);
			}
			AttachToPane(content, target);
			ActivateContent(content, true);
		}

		internal void ShowContent(DockContent content, DockPane previousPane, DockAlignment alignment, double proportion)
		{
			DockContentHandler h = content.DockHandler;
			if (h.Pane == previousPane && previousPane.Contents.Count == 1)
			{
				ActivateContent(content, true);
				return;
			}
			if (h.Panel != null && h.Panel != this)
				h.Panel.RemoveContent(content);
			if (h.Pane != null)
				DetachFromPane(content);
			DockPane pane = CreatePane(previousPane.DockState);
			areas[previousPane.DockState] = SplitAt(areas[previousPane.DockState], previousPane, pane, alignment,
				Math.Max(0.05, Math.Min(0.95, proportion)));
			AttachToPane(content, pane);
			ActivateContent(content, true);
		}

		internal void HideContent(DockContent content)
		{
			DockContentHandler h = content.DockHandler;
			h.IsHidden = true;
			content.Visible = false;
			if (activeDocument == content)
				activeDocument = NextDocument();
			PerformDockLayout();
		}

		/// <summary>Takes a content out of the panel (it closes or is disposed, or goes to another panel).</summary>
		internal void RemoveContent(DockContent content)
		{
			DockContentHandler h = content.DockHandler;
			if (h.Pane != null)
				DetachFromPane(content);
			if (contents.Remove(content))
				content.Enter -= OnContentEnter;
			h.Panel = null;
			h.DockState = DockState.Unknown;
			h.IsHidden = false;
			if (activeDocument == content)
				activeDocument = NextDocument();
			PerformDockLayout();
		}

		/// <summary>Shows the content in its pane and makes it that pane's shown content and, for a document,
		/// the active document; with focus it also takes the keyboard focus.</summary>
		internal void ActivateContent(DockContent content, bool focus)
		{
			DockContentHandler h = content.DockHandler;
			if (h.Pane == null)
				return;
			h.IsHidden = false;
			h.Pane.ActiveContent = content;
			if (h.DockState == DockState.Document)
				activeDocument = content;
			PerformDockLayout();
			if (focus && !content.ContainsFocus && content.Visible)
			{
				if (!content.SelectNextControl(null, true, true, true, true))
					content.Focus();
			}
		}

		/// <summary>A tab dropped at a point of the panel: near an edge it docks at that side, over another pane it
		/// joins it, elsewhere it becomes a document.</summary>
		internal void DropContent(DockContent content, Point p)
		{
			if (!ClientRectangle.Contains(p))
				return;
			int edgeX = Math.Max(MinPaneSize, Width / 8);
			int edgeY = Math.Max(MinPaneSize, Height / 8);
			if (p.X < edgeX)
				ShowContent(content, DockState.DockLeft);
			else if (p.X >= Width - edgeX)
				ShowContent(content, DockState.DockRight);
			else if (p.Y < edgeY)
				ShowContent(content, DockState.DockTop);
			else if (p.Y >= Height - edgeY)
				ShowContent(content, DockState.DockBottom);
			else
			{
				DockPane pane = GetChildAtPoint(p) as DockPane;
				if (pane == null)
					ShowContent(content, DockState.Document);
				else if (pane != content.DockHandler.Pane)
				{
					DetachFromPane(content);
					AttachToPane(content, pane);
					ActivateContent(content, true);
				}
			}
		}

		private DockPane FindPaneFor(DockState state)
		{
			if (state == DockState.Document && activeDocument != null && activeDocument.DockHandler.Pane != null)
				return activeDocument.DockHandler.Pane;
			LayoutNode root;
			if (!areas.TryGetValue(state, out root) || root == null)
				return null;
			List<DockPane> panes = new List<DockPane>();
			CollectPanes(root, panes);
			return panes.Count > 0 ? panes[0] : null;
		}

		private DockPane CreatePane(DockState state)
		{
			DockPane pane = new DockPane(this, state);
			Controls.Add(pane);
			return pane;
		}

		private void AttachToPane(DockContent content, DockPane pane)
		{
			DockContentHandler h = content.DockHandler;
			if (!contents.Contains(content))
			{
				contents.Add(content);
				content.Enter += OnContentEnter;
			}
			h.Panel = this;
			h.Pane = pane;
			h.DockState = pane.DockState;
			h.IsHidden = false;
			pane.Contents.Add(content);
			content.TopLevel = false;
			content.FormBorderStyle = FormBorderStyle.None;
			content.ShowInTaskbar = false;
			pane.Controls.Add(content);
			pane.ActiveContent = content;
		}

		private void DetachFromPane(DockContent content)
		{
			DockContentHandler h = content.DockHandler;
			DockPane pane = h.Pane;
			h.Pane = null;
			pane.Contents.Remove(content);
			pane.Controls.Remove(content);
			if (pane.ActiveContent == content)
				pane.ActiveContent = pane.FirstVisibleContent;
			if (pane.Contents.Count == 0)
			{
				areas[pane.DockState] = RemoveFromTree(areas[pane.DockState], pane);
				Controls.Remove(pane);
				pane.Dispose();
			}
		}

		private void ContentClicked(DockContent content)
		{
			DockContentHandler h = content.DockHandler;
			bool active = h.Pane != null && h.Pane.ActiveContent == content &&
				(h.DockState != DockState.Document || activeDocument == content);
			if (!active)
				ActivateContent(content, false);
		}

		private void OnContentEnter(object sender, EventArgs e)
		{
			DockContent content = (DockContent)sender;
			if (content.DockHandler.Panel == this && content.DockHandler.Pane != null)
				ActivateContent(content, false);
		}

		private DockContent NextDocument()
		{
			LayoutNode root;
			if (!areas.TryGetValue(DockState.Document, out root) || root == null)
				return null;
			List<DockPane> panes = new List<DockPane>();
			CollectPanes(root, panes);
			foreach (DockPane pane in panes)
			{
				DockContent c = pane.ActiveContent != null && !pane.ActiveContent.DockHandler.IsHidden
					? pane.ActiveContent : pane.FirstVisibleContent;
				if (c != null)
					return c;
			}
			return null;
		}

		#endregion

		#region Layout tree

		internal abstract class LayoutNode
		{
		}

		internal sealed class PaneNode : LayoutNode
		{
			public PaneNode(DockPane pane)
			{
				Pane = pane;
			}

			public DockPane Pane;
			// Used while a saved layout is read, before the pane exists.
			public List<DockContent> SavedContents;
			public DockContent SavedActive;
		}

		internal sealed class SplitNode : LayoutNode
		{
			/// <summary>True when First is above Second, false when First is left of Second.</summary>
			public bool Vertical;
			/// <summary>First's share of the place, without the splitter.</summary>
			public double FirstShare;
			public LayoutNode First;
			public LayoutNode Second;
		}

		private sealed class SplitterInfo
		{
			public Rectangle Bounds;
			/// <summary>True for a bar between areas above and below (dragged up and down).</summary>
			public bool Horizontal;
			public DockState Side;
			public SplitNode Split;
			public Rectangle Area;
		}

		private static void CollectPanes(LayoutNode node, List<DockPane> panes)
		{
			PaneNode p = node as PaneNode;
			if (p != null)
			{
				if (p.Pane != null)
					panes.Add(p.Pane);
				return;
			}
			SplitNode s = node as SplitNode;
			if (s != null)
			{
				CollectPanes(s.First, panes);
				CollectPanes(s.Second, panes);
			}
		}

		private static LayoutNode RemoveFromTree(LayoutNode node, DockPane pane)
		{
			PaneNode p = node as PaneNode;
			if (p != null)
				return p.Pane == pane ? null : node;
			SplitNode s = node as SplitNode;
			if (s == null)
				return null;
			LayoutNode first = RemoveFromTree(s.First, pane);
			LayoutNode second = RemoveFromTree(s.Second, pane);
			if (first == null)
				return second;
			if (second == null)
				return first;
			s.First = first;
			s.Second = second;
			return s;
		}

		private static LayoutNode SplitAt(LayoutNode node, DockPane existing, DockPane added, DockAlignment alignment, double proportion)
		{
			PaneNode p = node as PaneNode;
			if (p != null)
			{
				if (p.Pane != existing)
					return node;
				SplitNode split = new SplitNode();
				PaneNode addedNode = new PaneNode(added);
				split.Vertical = alignment == DockAlignment.Top || alignment == DockAlignment.Bottom;
				bool addedFirst = alignment == DockAlignment.Top || alignment == DockAlignment.Left;
				split.First = addedFirst ? addedNode : node;
				split.Second = addedFirst ? node : addedNode;
				split.FirstShare = addedFirst ? proportion : 1.0 - proportion;
				return split;
			}
			SplitNode s = (SplitNode)node;
			s.First = SplitAt(s.First, existing, added, alignment, proportion);
			s.Second = SplitAt(s.Second, existing, added, alignment, proportion);
			return s;
		}

		private static bool IsShown(LayoutNode node)
		{
			PaneNode p = node as PaneNode;
			if (p != null)
				return p.Pane != null && p.Pane.HasVisibleContent;
			SplitNode s = node as SplitNode;
			return s != null && (IsShown(s.First) || IsShown(s.Second));
		}

		private static void HideTree(LayoutNode node)
		{
			List<DockPane> panes = new List<DockPane>();
			CollectPanes(node, panes);
			foreach (DockPane pane in panes)
				pane.Visible = false;
		}

		#endregion

		#region Layout

		private static int PortionToSize(double portion, int total)
		{
			return portion <= 1.0 ? (int)(portion * total) : (int)portion;
		}

		private static double SizeToPortion(double oldPortion, int size, int total)
		{
			return oldPortion <= 1.0 && total > 0 ? (double)size / total : size;
		}

		internal void PerformDockLayout()
		{
			if (layingOut || IsDisposed || Disposing)
				return;
			layingOut = true;
			try
			{
				splitters.Clear();
				Rectangle r = ClientRectangle;
				r = LayoutSide(DockState.DockLeft, r, dockLeftPortion);
				r = LayoutSide(DockState.DockRight, r, dockRightPortion);
				r = LayoutSide(DockState.DockTop, r, dockTopPortion);
				r = LayoutSide(DockState.DockBottom, r, dockBottomPortion);
				LayoutNode documents;
				if (areas.TryGetValue(DockState.Document, out documents) && documents != null)
				{
					if (IsShown(documents))
						LayoutTree(documents, r);
					else
						HideTree(documents);
				}
			}
			finally
			{
				layingOut = false;
			}
			Invalidate();
		}

		private Rectangle LayoutSide(DockState side, Rectangle r, double portion)
		{
			LayoutNode root;
			if (!areas.TryGetValue(side, out root) || root == null)
				return r;
			if (!IsShown(root))
			{
				HideTree(root);
				return r;
			}
			bool horizontal = side == DockState.DockLeft || side == DockState.DockRight;
			int total = horizontal ? ClientSize.Width : ClientSize.Height;
			int available = horizontal ? r.Width : r.Height;
			int size = Math.Max(MinPaneSize, Math.Min(PortionToSize(portion, total), available - SplitterSize - MinPaneSize));
			Rectangle area, bar, rest;
			switch (side)
			{
				case DockState.DockLeft:
					area = new Rectangle(r.X, r.Y, size, r.Height);
					bar = new Rectangle(area.Right, r.Y, SplitterSize, r.Height);
					rest = Rectangle.FromLTRB(bar.Right, r.Top, r.Right, r.Bottom);
					break;
				case DockState.DockRight:
					area = new Rectangle(r.Right - size, r.Y, size, r.Height);
					bar = new Rectangle(area.Left - SplitterSize, r.Y, SplitterSize, r.Height);
					rest = Rectangle.FromLTRB(r.Left, r.Top, bar.Left, r.Bottom);
					break;
				case DockState.DockTop:
					area = new Rectangle(r.X, r.Y, r.Width, size);
					bar = new Rectangle(r.X, area.Bottom, r.Width, SplitterSize);
					rest = Rectangle.FromLTRB(r.Left, bar.Bottom, r.Right, r.Bottom);
					break;
				default:
					area = new Rectangle(r.X, r.Bottom - size, r.Width, size);
					bar = new Rectangle(r.X, area.Top - SplitterSize, r.Width, SplitterSize);
					rest = Rectangle.FromLTRB(r.Left, r.Top, r.Right, bar.Top);
					break;
			}
			SplitterInfo info = new SplitterInfo();
			info.Bounds = bar;
			info.Horizontal = !horizontal;
			info.Side = side;
			info.Area = r;
			splitters.Add(info);
			LayoutTree(root, area);
			return rest;
		}

		private void LayoutTree(LayoutNode node, Rectangle r)
		{
			PaneNode p = node as PaneNode;
			if (p != null)
			{
				p.Pane.Bounds = r;
				p.Pane.Visible = true;
				p.Pane.LayoutContents();
				return;
			}
			SplitNode s = (SplitNode)node;
			bool firstShown = IsShown(s.First);
			bool secondShown = IsShown(s.Second);
			if (!firstShown || !secondShown)
			{
				if (firstShown)
					LayoutTree(s.First, r);
				else
					HideTree(s.First);
				if (secondShown)
					LayoutTree(s.Second, r);
				else
					HideTree(s.Second);
				return;
			}
			int length = (s.Vertical ? r.Height : r.Width) - SplitterSize;
			int firstSize = Math.Max(Math.Min(MinPaneSize, length / 2),
				Math.Min((int)(length * s.FirstShare), length - MinPaneSize));
			Rectangle first, bar, second;
			if (s.Vertical)
			{
				first = new Rectangle(r.X, r.Y, r.Width, firstSize);
				bar = new Rectangle(r.X, first.Bottom, r.Width, SplitterSize);
				second = Rectangle.FromLTRB(r.Left, bar.Bottom, r.Right, r.Bottom);
			}
			else
			{
				first = new Rectangle(r.X, r.Y, firstSize, r.Height);
				bar = new Rectangle(first.Right, r.Y, SplitterSize, r.Height);
				second = Rectangle.FromLTRB(bar.Right, r.Top, r.Right, r.Bottom);
			}
			SplitterInfo info = new SplitterInfo();
			info.Bounds = bar;
			info.Horizontal = s.Vertical;
			info.Split = s;
			info.Area = r;
			splitters.Add(info);
			LayoutTree(s.First, first);
			LayoutTree(s.Second, second);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			PerformDockLayout();
		}

		protected override void Dispose(bool disposing)
		{
			// The contents are child controls of the panes: disposed here first, each leaving its pane.
			if (disposing)
				foreach (DockContent c in contents.ToArray())
					c.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Splitter dragging

		private SplitterInfo SplitterAt(Point p)
		{
			foreach (SplitterInfo s in splitters)
				if (s.Bounds.Contains(p))
					return s;
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
				return;
			dragSplitter = SplitterAt(e.Location);
			if (dragSplitter != null)
				Capture = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragSplitter == null)
			{
				SplitterInfo over = SplitterAt(e.Location);
				Cursor = over == null ? Cursors.Default : over.Horizontal ? Cursors.HSplit : Cursors.VSplit;
				return;
			}
			MoveSplitter(dragSplitter, e.Location);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (dragSplitter == null)
				return;
			MoveSplitter(dragSplitter, e.Location);
			dragSplitter = null;
			Capture = false;
		}

		private void MoveSplitter(SplitterInfo s, Point p)
		{
			Rectangle a = s.Area;
			if (s.Split != null)
			{
				int length = (s.Split.Vertical ? a.Height : a.Width) - SplitterSize;
				int pos = (s.Split.Vertical ? p.Y - a.Y : p.X - a.X) - SplitterSize / 2;
				if (length > 0)
					s.Split.FirstShare = Math.Max(0.0, Math.Min(1.0, (double)pos / length));
			}
			else
			{
				switch (s.Side)
				{
					case DockState.DockLeft:
						dockLeftPortion = SizeToPortion(dockLeftPortion, p.X - a.Left, ClientSize.Width);
						break;
					case DockState.DockRight:
						dockRightPortion = SizeToPortion(dockRightPortion, a.Right - p.X, ClientSize.Width);
						break;
					case DockState.DockTop:
						dockTopPortion = SizeToPortion(dockTopPortion, p.Y - a.Top, ClientSize.Height);
						break;
					case DockState.DockBottom:
						dockBottomPortion = SizeToPortion(dockBottomPortion, a.Bottom - p.Y, ClientSize.Height);
						break;
				}
			}
			PerformDockLayout();
		}

		#endregion
	}
}
