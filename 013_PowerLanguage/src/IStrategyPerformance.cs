namespace PowerLanguage
{
    /// <summary>
    /// Strategy position and profit figures, all read-only.
    /// </summary>
    public interface IStrategyPerformance
    {
        // average position entry price
        double AvgEntryPrice
        {
            get;
        }

        // open positions gain(loss)
        double OpenEquity
        {
            get;
        }

        // closed positions net profit
        double ClosedEquity
        {
            get;
        }

        // market position predefined
        // +1 - long
        // -1 - short
        // 0 - flat
        int MarketPosition
        {
            get;
        }

        /// <summary>
        /// The members from here on are separate broker-side counterparts of MarketPosition and
        /// AvgEntryPrice, so strategy and broker values can be read side by side.
        /// </summary>
        int MarketPositionAtBroker
        {
            get;
        }

        int MarketPositionAtBrokerForTheStrategy
        {
            get;
        }

        double AvgEntryPriceAtBroker
        {
            get;
        }

        double AvgEntryPriceAtBrokerForTheStrategy
        {
            get;
        }
    };
}
