/*
 * Exposes the three numeric portfolio settings for reading and writing, and the two
 * PotentialLossRules objects for reading only.
 */
namespace PMAdapterInterface.portfolio
{
    /// <summary>
    /// Portfolio settings interface
    /// </summary>
    public interface IPortfolioProperties
    {
        double TotalPositionSize { get; set;}
        double PositionSize { get; set;}
        double InitialCapital { get; set; }
        PotentialLossRules PotentialLossPerCtrct { get;}
        PotentialLossRules MarginPerCtrct { get;}
    }
}
