// Declares structs of the host's ATCenter COM server, whose type library can't be had here.
// No caller reads a field, and the native layout is unknown, so they carry no fields: they let
// the ATM strategy interfaces compile, but cannot marshal real values from the server.
using System;
using System.Runtime.InteropServices;
namespace ATCenterProxy.interop;

/// <summary>
/// Offset of an ATM level, read and written through ITC_ATM_Level.Offset.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct ATM_Offset
{
}

/// <summary>
/// Stop order parameters of the stop-loss, break-even and trailing-stop strategies.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
public struct ATM_SLOrderParams
{
}
