/*
 * Declares the contracts the main UI exposes: an event source for verification, the UI environment
 * that reaches the tree, grid, data-range and portfolio-settings windows and a verify step, and
 * the workspace lifecycle of saving, creating, closing and exiting.
 */
using System.Windows.Forms;
using DormeMex.windows;

namespace DormeMex.Common
{
    public interface IVerificator
    {
        event VerifyHandler Verifying;
    }

    public delegate void VerifyHandler();

    public interface IUIEnvironment
    {
        void Verify();
        TreeWindow TreeWindow { get; }
        GridWindow GridWindow { get; }
        DataRangeWindow DataRangeWindow { get; }
        PortfolioSettingsWindow PortfolioSettingsWindow { get; }
        IWorkspaceManager WorkspaceManager { get; }
    }

    public interface IWorkspaceManager
    {
        bool SaveWorkspace();
        bool SaveWorkspaceAs();
        /// <summary>
        /// The create type picks between a new workspace and one loaded from a file.
        /// </summary>
        void CreateWorkspace(WspCreateType _createType);
        void CloseWorkspace();
        void ExitApp();
    }
}
