// Stand-in for TCoreAPI.Data.OrderTypeEnum (the platform-core order-type codes the order report tests):
// fill-and-kill and fill-or-kill orders, which cannot be changed. The numbers are this stand-in's and
// stay clear of the ticket's codes (1-4, 10, 11, 20, 22).
namespace TCoreAPI.Data
{
    public enum OrderTypeEnum
    {
        FAK = 30,
        FOK = 31,
    }
}
