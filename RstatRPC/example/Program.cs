/*
 * Example: RstatRPC's constructor values, then hosts' IPv4 addresses; prints each host's statistics.
 */
using System;
using System.Net;
using System.Reflection;

/// <summary>
/// Builds one RstatRPC from the first four arguments and queries it once for each remaining
/// address, printing one line per host.
/// </summary>
static class Program {
  static void Main(string[] args)
  {
    if (args.Length < 5) {
      Console.WriteLine("usage: RstatExample HOSTNAME INTERVAL TIMEOUT LOCALADDR HOSTADDR...");
      return;
    }
    try {
      RstatRPC rpc = new RstatRPC(args[0], int.Parse(args[1]), int.Parse(args[2]), args[3]);
      for (int i = 4; i < args.Length; i++) {
        RstatRPC.HostStatsW stats = rpc.GetHostStats((int)IPAddress.Parse(args[i]).Address);
        Console.Write(args[i] + ":");
        foreach (FieldInfo field in typeof(RstatRPC.HostStatsW).GetFields())
          Console.Write(" " + field.Name + "=" + field.GetValue(stats));
        Console.WriteLine();
      }
    } catch (Exception e) {
      Console.WriteLine(e.Message);
    }
  }
}
