// Stands in for WeifenLuo.WinFormsUI.Docking.DockContentHandler (docking library, not usable here): the
// docking state of one content: its panel, pane, dock state and whether it is hidden.
using System;

namespace WeifenLuo.WinFormsUI.Docking
{
	public class DockContentHandler
	{
		internal DockContentHandler(DockContent content)
		{
			Content = content;
			DockState = DockState.Unknown;
		}

		internal DockContent Content { get; private set; }
		internal DockPanel Panel { get; set; }
		internal DockPane Pane { get; set; }
		/// <summary>The state of the area holding the content (the content may still be hidden there).</summary>
		internal DockState DockState { get; set; }
		internal bool IsHidden { get; set; }

		/// <summary>Makes the content the shown one of its pane (the active document when it is a document)
		/// and gives it the focus.</summary>
		public void Activate()
		{
			if (Panel == null)
				Content.ActivateForm();
			else
				Panel.ActivateContent(Content, true);
		}

		internal void Show()
		{
			if (Panel == null)
				Content.ShowForm();
			else
				Panel.ActivateContent(Content, true);
		}

		internal void Show(DockPanel panel, DockState state)
		{
			if (panel == null)
				throw new ArgumentNullException("panel");
			if (state == DockState.Hidden)
			{
				if (Panel == panel)
					panel.HideContent(Content);
				return;
			}
			if (state == DockState.Unknown)
				throw new ArgumentException("A content is shown in a side area or as a document.", "state");
			panel.ShowContent(Content, state);
		}

		internal void Show(DockPane previousPane, DockAlignment alignment, double proportion)
		{
			if (previousPane == null)
				throw new ArgumentNullException("previousPane");
			previousPane.Panel.ShowContent(Content, previousPane, alignment, proportion);
		}

		/// <summary>The pane's close button: hides the content when HideOnClose, else closes it.</summary>
		internal void Close()
		{
			if (Content.HideOnClose)
			{
				if (Panel != null)
					Panel.HideContent(Content);
			}
			else
				Content.CloseContent();
		}
	}
}
