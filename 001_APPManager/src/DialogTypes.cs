// The dialog numbers of DialogWindow that callers name: DialogWindow.DialogType, PopUpDialogType and
// PopUpDialog. Written for the build; each value is the DialogWindow type whose texts and buttons fit
// the caller (see the type branches in DialogWindow's constructor).
namespace APPManager
{
    public partial class DialogWindow
    {
        public enum DialogType
        {
            /// <summary>"You are closing system. All APPs will be closed!!" with OK and Cancel.</summary>
            CloseConfirm = 17,
            /// <summary>A message without buttons while an update waits for the trading module.</summary>
            UpdateProcessing = 48,
            /// <summary>A confirmation with OK and Cancel.</summary>
            ChangeHot = 49,
        }
    }

    /// <summary>The trade-alert and order-security pop-ups; their texts carry [ACCOUNT] and [VALUE].</summary>
    public enum PopUpDialogType
    {
        Trade_Alert_Interval = 44,
        Trade_Alert_Frequency = 45,
        Trade_Alert_ByGross = 46,
        Trade_Alert_TradeBlock = 47,
        Order_Open_Limit = 50,
    }

    public static class PopUpDialog
    {
        /// <summary>A message (text3, set by the caller) with a close button.</summary>
        public const int DialogOk = 36;
    }
}
