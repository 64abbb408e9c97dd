/*
 * Pair of flags recording whether a symbol is enabled and valid.
 */
namespace PMAdapterInterface.portfolio
{
	public struct SymbolAttributes
	{
		public bool Enabled;
		public bool Valid;

		public SymbolAttributes(bool enabled, bool valid)
		{
			Enabled = enabled;
			Valid = valid;
		}
	}
}
