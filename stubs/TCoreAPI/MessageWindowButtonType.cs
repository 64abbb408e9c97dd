// Stand-in for TCoreAPI.MessageWindowButtonType (the platform-core message window's button sets):
// 1 is OK/Cancel, the confirmation ShowDialogMessage shows before a market order.
namespace TCoreAPI
{
    public enum MessageWindowButtonType
    {
        OKCancel = 1,
    }
}
