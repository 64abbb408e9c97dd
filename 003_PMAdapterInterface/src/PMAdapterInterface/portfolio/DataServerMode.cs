/*
 * Each mode has a fixed explicit value, so reordering the members keeps their numbers.
 */
namespace PMAdapterInterface.portfolio
{
    public enum DataServerMode
    {
        OnDemand=0x10000000,
        OnLine=0x20000000,
        OffLineDemand =0x30000000,
        Offline=0x40000000
    }
}
