/*
 * Stand-in for Microsoft.Win32.Security, the Win32 security wrapper, with only what FolderAction
 * calls. A folder's DACL is kept in the text file .dacl inside it, one entry a line (allowed or
 * denied, SID, access mask, flags); an account's SID is S-1-22-1-<uid> from the passwd database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Unix;

namespace Microsoft.Win32.Security
{
    public enum SECURITY_INFORMATION : uint { DACL_SECURITY_INFORMATION = 0x4 }

    public enum AccessType : uint { }

    [Flags]
    public enum DirectoryAccessType : uint
    {
        FILE_WRITE_EA = 0x10, FILE_WRITE_ATTRIBUTES = 0x100, DELETE = 0x10000, WRITE_DAC = 0x40000,
        WRITE_OWNER = 0x80000, FILE_ALL_ACCESS_INHERIT = 0x1F01FF
    }

    [Flags]
    public enum AceFlags : byte { OBJECT_INHERIT_ACE = 0x1, CONTAINER_INHERIT_ACE = 0x2 }

    public class Sid
    {
        internal readonly string Value;

        public Sid(string account) { Value = "S-1-22-1-" + new UnixUserInfo(account).UserId; }
    }

    public abstract class Ace
    {
        internal readonly string Line;

        protected Ace(string type, Sid sid, AccessType accessType, AceFlags flags)
        {
            Line = string.Format("{0} {1} 0x{2:X8} 0x{3:X2}", type, sid.Value, (uint)accessType, (byte)flags);
        }
    }

    public class AceAccessAllowed : Ace
    {
        public AceAccessAllowed(Sid sid, AccessType accessType, AceFlags flags) : base("allowed", sid, accessType, flags) { }
    }

    public class AceAccessDenied : Ace
    {
        public AceAccessDenied(Sid sid, AccessType accessType) : base("denied", sid, accessType, 0) { }
    }

    public class Dacl
    {
        internal readonly List<string> Lines = new List<string>();

        public void AddAce(Ace ace) { Lines.Add(ace.Line); }
    }

    public class SecurityDescriptor
    {
        public Dacl Dacl = new Dacl();

        /// <summary>
        /// secInfo is ignored in this stub, here and in SetFileSecurity, and a path that is not a
        /// folder throws; the Win32 calls behind the library take secInfo to choose what to read or
        /// write, and they also accept files.
        /// </summary>
        public static SecurityDescriptor GetFileSecurity(string fileName, SECURITY_INFORMATION secInfo)
        {
            SecurityDescriptor sd = new SecurityDescriptor();
            if (!Directory.Exists(fileName))
                throw new DirectoryNotFoundException("No folder " + fileName);
            if (File.Exists(Path.Combine(fileName, ".dacl")))
                sd.Dacl.Lines.AddRange(File.ReadAllLines(Path.Combine(fileName, ".dacl")));
            return sd;
        }

        public void SetDacl(Dacl dacl) { Dacl = dacl; }

        public void SetFileSecurity(string fileName, SECURITY_INFORMATION secInfo)
        {
            File.WriteAllLines(Path.Combine(fileName, ".dacl"), Dacl.Lines);
        }
    }
}
