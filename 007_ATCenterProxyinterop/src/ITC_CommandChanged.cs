/*
 * Pairs an IUnknown-based event sink, whose OnChange takes no arguments, with a delegate of the
 * same shape for handlers.
 */
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;
[ComVisible(false)]
public delegate void ITC_CommandChanged_OnChangeEventHandler();

[ComImport()]
[TypeLibType(256)]
[Guid("2F9562F0-5B66-40F3-8197-D9428E24712D")]
[InterfaceType(1)]
public interface ITC_CommandChanged
{
    void OnChange();
}
