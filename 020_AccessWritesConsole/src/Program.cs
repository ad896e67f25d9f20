/*
 * Grants the Everyone group read and write access to the folder holding the running executable,
 * then exits. Main pauses, calls the Everyone routine on that folder, and reports the outcome to
 * the console and to LogWriter. Two further routines follow the same pattern of reading an access
 * control list, changing it and writing it back. One widens each existing rule on a file to full
 * control. The other grants a named account a broader set of rights than Everyone gets, adding
 * execute and delete.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

namespace AccessWritesConsole
{
    class Program
    {
        public static StreamWriter objWriter;
        /// <summary>
        /// Resolved once during static initialisation, before Main runs, to the folder containing
        /// the executing assembly. Both directory routines name this path in their messages.
        /// </summary>
        private static string dirpath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        public static string LogFilePath;

        static void Main(string[] args)
        {  
            Thread.Sleep(500);
            Console.WriteLine("Setting Directory Permissions......");
            LogWriter("Setting Directory Permissions.");
            Thread.Sleep(500);
            //Set Everyone Permissions
            SetAccessRightsDirectoryEveryone(dirpath);
            // The pause leaves the console output on screen for two seconds before the process
            // ends.
            Thread.Sleep(2000);
        }
        
        public static void LogWriter(string Message)
        {
            try
            {
            }
            catch (Exception exe)
            {
                MessageBox.Show("Error occured in DeletionService.cs insside LogWriter. " + exe.Message);
            }
        }
        
        //Set Permissions Methods
        private static void SetAccessRightsFile(string file)
        {
            FileSecurity fSecurity = File.GetAccessControl(file);
            // Collects explicit and inherited rules alike, with identities expressed as account
            // names, so each one can be passed back as a string when building the new rule.
            AuthorizationRuleCollection collection = fSecurity.GetAccessRules(true, true, typeof(NTAccount));
            foreach (FileSystemAccessRule rule in collection)
            {
                var identity = rule.IdentityReference.Value;
                // Only the rights mask is compared, not whether the rule allows or denies. A rule
                // holding exactly FullControl is skipped, while any other mask, such as
                // read-and-execute, adds an Allow FullControl rule for the same identity.
                if (rule.FileSystemRights != FileSystemRights.FullControl)
                {
                    // Re-reads the list on every pass, so each write starts from what the previous
                    // iteration saved rather than from the snapshot the loop is walking.
                    FileSecurity fSecurity2 = File.GetAccessControl(file);
                    FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(identity, FileSystemRights.FullControl, AccessControlType.Allow);
                    fSecurity2.AddAccessRule(fileSystemAccessRule);
                    File.SetAccessControl(file, fSecurity2);
                }
            }
        }

        private static void SetAccessRightsDirectoryEveryone(string Path)
        {
            try
            {
                System.Security.AccessControl.DirectorySecurity sec = System.IO.Directory.GetAccessControl(Path);
                // WorldSid is the well-known Everyone group. Building it from the SID rather than
                // a name keeps it independent of the system's display language.
                System.Security.Principal.SecurityIdentifier everyone
                  = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
                // The mask lets Everyone read and change data and attributes and read permissions,
                // but leaves out ExecuteFile, Delete and permission changes. ContainerInherit plus
                // ObjectInherit with no propagation flags applies the entry to the directory, its
                // subdirectories and its files.
                sec.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(everyone,
                    System.Security.AccessControl.FileSystemRights.ReadData |
                    System.Security.AccessControl.FileSystemRights.WriteData |
                    System.Security.AccessControl.FileSystemRights.AppendData |
                    System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes |
                    System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes |
                    System.Security.AccessControl.FileSystemRights.ReadAttributes |
                    System.Security.AccessControl.FileSystemRights.WriteAttributes |
                    System.Security.AccessControl.FileSystemRights.ReadPermissions |
                    System.Security.AccessControl.FileSystemRights.Synchronize,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                    System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None,
                    System.Security.AccessControl.AccessControlType.Allow));
                // Nothing changes on disk until this call writes the modified descriptor back. A
                // failure here, such as lacking the right to change the list, throws and lands in
                // the catch.
                System.IO.Directory.SetAccessControl(Path, sec);

                Console.WriteLine("Directory permissions are configured successfully for " + dirpath + ". ");
                LogWriter("Directory permissions are configured successfully for " + dirpath + ".");
            }
            catch (Exception exe)
            {
                // The exception is reported and swallowed, so Main carries on and exits normally.
                Console.WriteLine("Error setting directory permissions for " + dirpath + ". " + exe.Message);
                LogWriter("Error setting directory permissions for " + dirpath + ". " + exe.Message);
            }
        }

        private static void SetAccessRightsDirectoryUser(string Path, string User)
        {
            try
            {
                System.Security.AccessControl.DirectorySecurity sec = System.IO.Directory.GetAccessControl(Path);
                // A name that cannot be resolved to an account raises an exception, which the
                // catch below reports.
                System.Security.Principal.NTAccount user
                  = new System.Security.Principal.NTAccount(User);
                // Uses the same inheritance as the Everyone variant, but the mask also includes
                // ExecuteFile and Delete.
                sec.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(user,
                    System.Security.AccessControl.FileSystemRights.ReadData |
                    System.Security.AccessControl.FileSystemRights.WriteData |
                    System.Security.AccessControl.FileSystemRights.AppendData |
                    System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes |
                    System.Security.AccessControl.FileSystemRights.WriteExtendedAttributes |
                    System.Security.AccessControl.FileSystemRights.ExecuteFile |
                    System.Security.AccessControl.FileSystemRights.ReadAttributes |
                    System.Security.AccessControl.FileSystemRights.WriteAttributes |
                    System.Security.AccessControl.FileSystemRights.Delete |
                    System.Security.AccessControl.FileSystemRights.ReadPermissions |
                    System.Security.AccessControl.FileSystemRights.Synchronize,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                    System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None,
                    System.Security.AccessControl.AccessControlType.Allow));
                // The rule takes effect only once this write succeeds. Until then the directory
                // keeps its earlier list.
                System.IO.Directory.SetAccessControl(Path, sec);

                Console.WriteLine("Directory permissions are configured successfully for user " + User + " on Path " + dirpath + ". ");
                LogWriter("Directory permissions are configured successfully for user " + User + " on Path " + dirpath + ". ");
            }
            catch (Exception exe)
            {
                Console.WriteLine("Error setting directory permissions for " + dirpath + ". " + exe.Message);
                LogWriter("Error setting directory permissions for " + dirpath + ". " + exe.Message);
            }
        }

    }
}
