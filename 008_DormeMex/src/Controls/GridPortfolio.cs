/*
 * Routes command keys for a SourceGrid grid. When OverrideCommonCmdKey is set, Tab, Shift+Tab,
 * Return and Escape go to KeyDown handlers first. Delete on the focused grid runs the
 * ClearInstrument command from Commands.
 */
using System.Windows.Forms;
using DormeMex.commands;
using PMAdapterInterface.commands;
using ICommandsCollection = DormeMex.commands.ICommandsCollection;

namespace DormeMex.Controls
{
    public class GridPortfolio : SourceGrid.Grid
    {
        #region Members
        /// <summary>
        /// Must be assigned before Delete is pressed on the focused grid, because Delete looks up
        /// ClearInstrument through it.
        /// </summary>
        ICommandsCollection commands;
        public ICommandsCollection Commands { get { return commands; } set { commands = value; } }

        #endregion

        #region Command management
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            switch(keyData) {
                case Keys.Tab:
                case Keys.Return:
                case (Keys.Shift | Keys.Tab):
                case Keys.Escape:
                    if(OverrideCommonCmdKey) {
                        KeyEventArgs e = new KeyEventArgs(keyData);
                        OnKeyDown(e);
                        // A handler that sets Handled consumes the key, so the base key handling
                        // does not run.
                        if (e.Handled) return true;

                        return base.ProcessCmdKey(ref msg, keyData);
                    }
                    break;
            }

            if(keyData==Keys.Delete && Focused) {
                ICommand command = commands.GetCommand(UICommandID.ClearInstrument);
                if(command.Enabled) command.Do();
                // Delete is consumed even when the command is disabled, so the base handling never
                // receives it.
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion
    }
}
