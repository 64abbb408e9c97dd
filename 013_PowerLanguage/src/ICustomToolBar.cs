// PowerLanguage API types that this project's files name and no file defined, written here from
// their caller CustomToolBar, which implements ICustomToolBar and calls ToolBarAction with its
// ToolStrip.
using System.Windows.Forms;

namespace PowerLanguage
{
    /// <summary>
    /// Work run on a chart toolbar's own thread, given the toolbar's strip.
    /// </summary>
    public delegate void ToolBarAction(ToolStrip _toolbar);

    public interface ICustomToolBar
    {
        /// <summary>
        /// Runs the action on the toolbar and waits for it.
        /// </summary>
        void AccessToolBar(ToolBarAction action);
        /// <summary>
        /// Queues the action on the toolbar without waiting.
        /// </summary>
        void AccessToolBarAsync(ToolBarAction action);
    }
}
