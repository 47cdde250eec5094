/*
 * Runs at install time: reads a folder path and account name from the installer context, adds an
 * allow entry and a deny entry for that account to the folder's DACL, and writes only the DACL
 * back.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.ComponentModel;
using Microsoft.Win32.Security;

namespace FolderAction
{
    /// <summary>
    /// Marks the class so installer tools pick it up and call Install.
    /// </summary>
    [RunInstaller(true)]
    public class FolderAction: Installer
    {
        public FolderAction()
        {
        }

        public override void Install(System.Collections.IDictionary savedState)
        {
            base.Install(savedState);
            try
            {
                String dir = Context.Parameters["dir"];
                String user = Context.Parameters["user"];

                // Only the DACL is read, so only it is rewritten below.
                SecurityDescriptor sd = SecurityDescriptor.GetFileSecurity(dir, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
                Dacl dacl = sd.Dacl;

                Sid userSid = new Sid(user);

                // The inherit flags carry this grant down to subfolders and files.
                dacl.AddAce(new AceAccessAllowed(userSid, (AccessType)DirectoryAccessType.FILE_ALL_ACCESS_INHERIT, AceFlags.CONTAINER_INHERIT_ACE | AceFlags.OBJECT_INHERIT_ACE));

                DirectoryAccessType deniedRights = DirectoryAccessType.DELETE | DirectoryAccessType.WRITE_DAC | DirectoryAccessType.WRITE_OWNER | DirectoryAccessType.FILE_WRITE_ATTRIBUTES | DirectoryAccessType.FILE_WRITE_EA;
                dacl.AddAce(new AceAccessDenied(userSid, (AccessType)deniedRights));

                sd.SetDacl(dacl);
                sd.SetFileSecurity(dir, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
            }
            catch(Exception e)
            {
                // Errors are printed and rethrown, so the install fails when this step fails.
                Console.WriteLine(e.Message+e.StackTrace);
                throw;
            }
        }
    }
}
