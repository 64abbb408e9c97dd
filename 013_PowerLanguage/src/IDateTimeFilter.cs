/*
 * Filter contract holding a settable date-time range, with change notification inherited from
 * IBaseFilterNotify.
 */
using System;

namespace PowerLanguage
{
    namespace TradeManager
    {
        public interface IDateTimeFilter : IBaseFilterNotify
        {
            DateTime From { get; set;}
            DateTime To { get; set;}
        }
    }
}
