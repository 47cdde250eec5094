/*
 * Runs FolderAction's Install on a fresh temporary folder and reads back the .dacl file that the
 * Security stub writes.
 */
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Xunit;

public class FolderActionTests {
  /// <summary>
  /// xUnit builds a new instance for each test, so each test gets its own empty folder.
  /// </summary>
  readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

  string Install(string user)
  {
    FolderAction.FolderAction action = new FolderAction.FolderAction();
    action.Context = new InstallContext(null, new[] { "dir=" + Dir, "user=" + user });
    action.Install(new Hashtable());
    return File.ReadAllText(Dir + "/.dacl");
  }

  [Fact]
  public void InstallAddsAnAllowAndADenyEntryAfterTheFoldersOwn()
  {
    Install("root");
    // The deny mask 0x000D0110 is 0x80000|0x40000|0x10000|0x100|0x10, which covers owner, DACL,
    // delete and attribute writes; the flags 0x03 are object and container inherit.
    Assert.Equal("allowed S-1-22-1-0 0x001F01FF 0x03\ndenied S-1-22-1-0 0x000D0110 0x00\n"
        + "allowed S-1-22-1-65534 0x001F01FF 0x03\ndenied S-1-22-1-65534 0x000D0110 0x00\n", Install("nobody"));
  }

  [Fact]
  public void AnUnknownAccountFailsAndWritesNothing()
  {
    Assert.Throws<System.ArgumentException>(() => Install("no-such-account"));
    Assert.False(File.Exists(Dir + "/.dacl"));
  }
}
