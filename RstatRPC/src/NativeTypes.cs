/*
 * The native types that Module.cs and RstatRPC.cs reach through pointers, as fixed-size value types.
 */
using System.Runtime.InteropServices;

namespace std {
  [StructLayout(LayoutKind.Sequential, Size = 28)]
  public struct basic_string { }

  [StructLayout(LayoutKind.Sequential, Size = 28)]
  public struct _String_base { }
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
public struct RstatProg { }

[StructLayout(LayoutKind.Sequential)]
public struct HostStats {
  public float usr, wio, sys, idl, load1, load5, load15;
  public float pgpgin, pgpgout, intr, ipackets, opackets, collisions, swtch;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct _s__ThrowInfo { }
