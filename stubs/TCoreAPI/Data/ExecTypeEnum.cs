// Stand-in for TCoreAPI.Data.ExecTypeEnum (the platform-core order-report execution types, member
// spelling as the callers use it). The numbers are this stand-in's: the order report's
// not-cancellable list {3,5,7,8,10,11,12,15,18,21,22} holds the cancelled, pending and suspended
// states and leaves New and Replace cancellable.
namespace TCoreAPI.Data
{
    public enum ExecTypeEnum
    {
        New = 1,
        Replace = 2,
        Cancle = 3,
        PendingCancel = 5,
        PendingReplace = 7,
        Suspended = 8,
    }
}
