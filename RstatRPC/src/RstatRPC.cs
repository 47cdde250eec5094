/*
 * Holds a native RstatProg pointer with interval and timeout settings, and defines a serializable
 * record with one float per host statistic.
 */
using System;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

public class RstatRPC {

  unsafe RstatProg *rp;
  int interval;
  int timeOut;

  // timeOut: seconds a call waits; interval: seconds between GetHostStats' two samples.
  public unsafe RstatRPC(String hname, int interval, int timeOut, String localaddr)
  {
    this.interval = interval;
    this.timeOut = timeOut;
    std.basic_string name, local;
    IntPtr namePtr = Marshal.StringToHGlobalAnsi(hname), localPtr = Marshal.StringToHGlobalAnsi(localaddr);
    Module.ConstructString(&name, (sbyte *)namePtr);
    Module.ConstructString(&local, (sbyte *)localPtr);
    rp = (RstatProg *)Module.Allocate((uint)sizeof(RstatProg));
    Module.ConstructRstatProg(rp, &name, interval, timeOut, &local);
    Module.DestroyString(&name);
    Module.DestroyString(&local);
    Marshal.FreeHGlobal(namePtr);
    Marshal.FreeHGlobal(localPtr);
  }

  unsafe ~RstatRPC()
  {
    Module.DestroyRstatProg(rp);
    Module.delete(rp);
  }

  // hostaddr is an IPv4 address as IPAddress.Address holds it.
  public unsafe HostStatsW GetHostStats(int hostaddr)
  {
    HostStats hs;
    if (Module.GetHostStats(rp, &hs, hostaddr) == null)
      throw new Exception("No host statistics from " + new IPAddress((uint)hostaddr));
    HostStatsW stats = new HostStatsW();
    foreach (FieldInfo field in typeof(HostStatsW).GetFields())
      field.SetValue(stats, typeof(HostStats).GetField(field.Name).GetValue(hs));
    return stats;
  }

  [MiscellaneousBits(1)]
  [Serializable]
  public class HostStatsW {
    public float usr;
    public float wio;
    public float sys;
    public float idl;
    public float load1;
    public float load5;
    public float load15;
    public float pgpgin;
    public float pgpgout;
    public float intr;
    public float ipackets;
    public float opackets;
    public float collisions;
    public float swtch;
  }
}
