/*
 * Callback taking text and a binary-response flag, returning a bool.
 */
using System.Runtime.InteropServices;

[return: MarshalAs(UnmanagedType.U1)]
public delegate bool WriteCmdEvt([MarshalAs(UnmanagedType.U1)] bool bRespBin, string text);
