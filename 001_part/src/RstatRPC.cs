/*
 * Holds a native RstatProg pointer with interval and timeout settings, and defines a serializable
 * record with one float per host statistic.
 */
using System;
using Microsoft.VisualC;

public class RstatRPC {

  unsafe RstatProg *rp;
  int interval;
  int timeOut;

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
