// Stands in for the host's portfolio engine: PortfolioManagerAdapter.PortfolioManagerSite, the
// adapter 008 creates, loads and saves its portfolio through. The portfolio lives in memory here
// and is saved as the bytes of a BinaryFormatter.
using System;
using PMAdapterInterface.environment;
using PMAdapterInterface.portfolio;

namespace PortfolioManagerAdapter
{
	public class PortfolioManagerSite : IDisposable
	{
		/// <summary>
		/// One clipboard for every portfolio this site makes, so copies survive New and Load.
		/// </summary>
		readonly PortfolioClipboard clipboard = new PortfolioClipboard();

		/// <summary>
		/// A new portfolio: one empty strategy.
		/// </summary>
		public IPortfolioManager Create(IEnvironment _environment)
		{
			return new PortfolioManager(_environment, clipboard, null);
		}

		/// <summary>
		/// A portfolio read back from the bytes Serialize gave.
		/// </summary>
		public IPortfolioManager Create(IEnvironment _environment, byte[] _data)
		{
			return new PortfolioManager(_environment, clipboard, PortfolioManager.Deserialize(_data));
		}

		public byte[] Serialize(IPortfolioManager _portfolioManager)
		{
			return ((PortfolioManager)_portfolioManager).Serialize();
		}

		public void Dispose()
		{
			clipboard.Clear();
		}
	}
}
