/*
 * Does InstallUtil's part for FolderAction: gives it an InstallContext from the command line
 * (dir=PATH user=NAME) and runs its Install.
 */
using System.Collections;
using System.Configuration.Install;

static class Program {
  static void Main(string[] args)
  {
    FolderAction.FolderAction action = new FolderAction.FolderAction();
    action.Context = new InstallContext(null, args);
    action.Install(new Hashtable());
  }
}
