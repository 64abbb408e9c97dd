// Stands in for WeifenLuo.WinFormsUI.Docking.DockContent (docking library, not usable here): a form shown
// inside a DockPanel, in a side area or as a document tab.
using System;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
	public class DockContent : Form, IDockContent
	{
		private readonly DockContentHandler handler;

		public DockContent()
		{
			handler = new DockContentHandler(this);
		}

		public DockContentHandler DockHandler
		{
			get { return handler; }
		}

		/// <summary>When set, closing the content from its pane only hides it, so Show brings it back in place;
		/// otherwise closing disposes it.</summary>
		public bool HideOnClose { get; set; }

		/// <summary>The pane showing this content, null when it is in no panel.</summary>
		public DockPane Pane
		{
			get { return handler.Pane; }
		}

		/// <summary>Shows the content again where it was and activates it (a content in no panel opens as a
		/// window of its own).</summary>
		public new void Show()
		{
			handler.Show();
		}

		public void Show(DockPanel dockPanel, DockState dockState)
		{
			handler.Show(dockPanel, dockState);
		}

		/// <summary>Shows the content in a new pane placed at one side of an existing pane; the new pane takes
		/// the given proportion of the existing pane's place.</summary>
		public void Show(DockPane previousPane, DockAlignment alignment, double proportion)
		{
			handler.Show(previousPane, alignment, proportion);
		}

		public new void Activate()
		{
			handler.Activate();
		}

		internal void ActivateForm()
		{
			base.Activate();
		}

		internal void ShowForm()
		{
			base.Show();
		}

		/// <summary>Closes the content as a user would (FormClosing may cancel), then disposes it.</summary>
		internal void CloseContent()
		{
			FormClosingEventArgs closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
			OnFormClosing(closing);
			if (closing.Cancel)
				return;
			OnFormClosed(new FormClosedEventArgs(CloseReason.UserClosing));
			Dispose();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (handler.Pane != null)
				handler.Pane.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && handler.Panel != null)
				handler.Panel.RemoveContent(this);
			base.Dispose(disposing);
		}
	}
}
