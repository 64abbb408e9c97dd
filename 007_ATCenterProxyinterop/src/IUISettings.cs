/*
 * Lets managed code hand a COM object an owner window handle, marshaled as a 32-bit int carrying a
 * LONG_PTR alias.
 */
namespace ATCenterProxy.interop
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("DFD55072-39E4-44A6-B94A-D84EF711B63A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation)]
    public interface IUISettings
    {
        void SetOwnerWnd([In, ComAliasName("ATCenterProxy.interop.LONG_PTR")] int lWndOwner);
    }
}
