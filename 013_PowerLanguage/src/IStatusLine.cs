using System;

namespace PowerLanguage
{
    /// <summary>
    /// Read-only quote and volume values for a status line; every member has only a getter, so
    /// scripts can read them but cannot assign through this interface.
    /// </summary>
    public interface IStatusLine
    {
        // PowerLanguage StatusLine
        DateTime Time
        {
            get;
        }

        // high predefined
        double High
        {
            get;
        }

        // low predefined
        double Low
        {
            get;
        }

        // open predefined
        double Open
        {
            get;
        }

        // close predefined
        double Close
        {
            get;
        }

        // prevclose predefined
        double PrevClose
        {
            get;
        }

        // ask predefined
        double Ask
        {
            get;
        }

        // bid predefined
        double Bid
        {
            get;
        }

        // last predefined
        double Last
        {
            get;
        }

        // total volume predefined
        double TotalVolume
        {
            get;
        }

        // open interest predefined
        double OpenInt
        {
            get;
        }

        // for the day predefined
        double DailyVolume
        {
            get;
        }
    };
}
