// Stands in for the small types of the WeifenLuo.WinFormsUI.Docking docking library (not usable here:
// the served package needs a theme that is not served) that 008_DormeMex uses.

namespace WeifenLuo.WinFormsUI.Docking
{
	/// <summary>Where a content is shown: an area at a side of the panel, the document area in the middle,
	/// or hidden (kept in its pane, not shown). Unknown means not shown in any panel.</summary>
	public enum DockState
	{
		Unknown,
		Hidden,
		DockTop,
		DockLeft,
		DockBottom,
		DockRight,
		Document
	}

	/// <summary>The side of an existing pane where a new pane is placed.</summary>
	public enum DockAlignment
	{
		Left,
		Right,
		Top,
		Bottom
	}

	/// <summary>Gives the content saved under a persist string (its type's full name) when a layout is
	/// loaded; null leaves that content out.</summary>
	public delegate IDockContent DeserializeDockContent(string persistString);

	public interface IDockContent
	{
		DockContentHandler DockHandler { get; }
	}
}
