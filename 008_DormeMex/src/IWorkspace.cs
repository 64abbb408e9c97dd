/*
 * Contract for a workspace that saves, loads and exposes its portfolio manager.
 */
using PMAdapterInterface.portfolio;

namespace DormeMex
{
    public interface IWorkspace
    {
        bool Save();
        bool SaveAs();
        void Load(string path);
        IPortfolioManager PortfolioManager { get; }
    }
}
