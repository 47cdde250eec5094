/*
 * Tests RstatRPC against the rstatd on loopback, checks that it fails on a local address this
 * machine lacks, and checks the byte layout that Module's native string helpers produce.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using Xunit;

// These ask the rstatd that .ci/run starts on this machine.
public class RstatRPCTests {
  static readonly int Loopback = (int)IPAddress.Loopback.Address;

  [Fact]
  public void GetsThisHostsStatisticsFromItsRstatd()
  {
    RstatRPC.HostStatsW stats = new RstatRPC("a-host-name-longer-than-15", 1, 5, "127.0.0.1").GetHostStats(Loopback);
    double load1 = double.Parse(File.ReadAllText("/proc/loadavg").Split(' ')[0]);

    Assert.InRange(stats.usr + stats.wio + stats.sys + stats.idl, 99, 101);
    Assert.InRange(stats.load1, load1 - 1, load1 + 1);
    Assert.True(stats.intr > 0 && stats.swtch > 0);
  }

  [Fact]
  public void ALocalAddressNotOnThisMachineFailsNamingTheHost()
  {
    Exception e = Assert.Throws<Exception>(() => new RstatRPC("host", 0, 2, "192.0.2.1").GetHostStats(Loopback));
    Assert.Contains("127.0.0.1", e.Message);
  }

  [Fact]
  public unsafe void NativeStringsKeepUpTo15CharsInlineAndMoreInABlock()
  {
    foreach (string text in new[] { "fifteen chars..", "sixteen chars..." }) {
      std.basic_string str, copy;
      IntPtr ptr = Marshal.StringToHGlobalAnsi(text);
      Module.ConstructString(&str, (sbyte *)ptr);
      Module.ConstructString(&copy, &str);
      Module.DestroyString(&str);
      byte *p = (byte *)&copy;
      // Offset 24 is the capacity, offset 20 the length, and offset 4 holds either the characters
      // themselves or, at a capacity of 16 or more, a pointer to them: 15 characters stay inline,
      // while 16 go to a block.
      Assert.Equal(text, Marshal.PtrToStringAnsi(16u <= *(uint *)(p + 24) ? *(IntPtr *)(p + 4) : (IntPtr)(p + 4)));
      Assert.Equal(text.Length, *(int *)(p + 20));
      Module.DestroyString(&copy);
      Marshal.FreeHGlobal(ptr);
    }
  }
}
