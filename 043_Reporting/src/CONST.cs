/*
 * Static helpers and shared settings for the program: an integer check, reading a network
 * adapter's physical address, sending mail over SMTP, testing FTP or SFTP logins through the
 * Chilkat library, and string encryption and decryption with AES-style Rijndael. The mail and FTP
 * methods catch exceptions and return error text, with an empty string meaning success, so callers
 * must test for "" rather than catch. Encrypt and Decrypt derive the same key and IV from one
 * fixed password and salt, which is what lets each undo the other.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;


namespace Reporting
{
    /// <summary>
    /// Holds only static members, so its public fields act as process-wide state that any form can
    /// read or change.
    /// </summary>
    static class CONST
    {

        /// <summary>
        /// Returns true only when the input's text parses as an Int32 above zero. For example, "5"
        /// gives true, while "0", "-3", "2.5", "abc" or text too large for Int32 all give false. A
        /// null input throws at ToString, and the catch also turns that into false.
        /// </summary>
        public static Boolean isIntValGreaterThan0(Object input)
        {
            try
            {
                if (Int32.Parse(input.ToString()) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The loop keeps going while the result is still empty, so any adapter whose address text
        /// is empty is skipped. The result is the first non-empty address as hex digits with no
        /// separators, or "" when no adapter has one.
        /// </summary>
        public static string GetMACAddress()
        {
            System.Net.NetworkInformation.NetworkInterface[] nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            String sMacAddress = string.Empty;

            foreach (System.Net.NetworkInformation.NetworkInterface adapter in nics)
            {
                if (sMacAddress == string.Empty)// only return MAC Address from first card  
                {
                    System.Net.NetworkInformation.IPInterfaceProperties properties = adapter.GetIPProperties();
                    sMacAddress = adapter.GetPhysicalAddress().ToString();
                }
            }
            return sMacAddress;


        }

        /// <summary>
        /// Returns "" on success, or the full exception text on any failure, including a bad
        /// address, a missing attachment file or a port that is not a number.
        /// </summary>
        public static string SendEmail(string email_list, string email_subject, string email_body, string file_path, string email_host, string email_port, bool email_default, string email_user, string email_password)
        {
            try
            {
                // An empty entry, such as one left by a trailing ";", makes To.Add throw, and the
                // outer catch returns that error.
                string[] mailids = email_list.Split(';'); // mail id semi colon seprated
                MailMessage mailmsg = new MailMessage();
                foreach (string mailid in mailids)
                {
                    mailmsg.To.Add(mailid); // adding all mail id to mailmesasge object
                }
                mailmsg.Subject = email_subject; // mail subjeect field
                mailmsg.IsBodyHtml = true;
                mailmsg.Body = email_body;
                if (file_path != "")
                    mailmsg.Attachments.Add(new Attachment(file_path));// add file attchment if there is
                SmtpClient mailclient = new SmtpClient();
                mailclient.Host = Convert.ToString(email_host);
                // The port arrives as text and must parse as an int, or the method returns the
                // parse error.
                mailclient.Port = int.Parse(Convert.ToString(email_port));
                mailclient.UseDefaultCredentials = bool.Parse(Convert.ToString(email_default));
                // With an empty user, neither the From address nor the credentials are set here.
                if (email_user != "")
                {
                    mailmsg.From = new MailAddress(email_user);
                    mailclient.Credentials = new System.Net.NetworkCredential(email_user, email_password);
                }


                // The first send is tried without SSL. Any failure retries once with SSL on, and
                // if that also fails, the outer catch returns its error.
                try
                {
                    mailclient.Send(mailmsg);

                }
                catch (Exception)
                {
                    mailclient.EnableSsl = true;
                    mailclient.Send(mailmsg);
                }



            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            return "";
        }

       

        /// <summary>
        /// Only connects and disconnects to test the settings, returning "" on success or the
        /// library's LastErrorText. A type other than exactly "FTP" or "SFTP" falls through and
        /// returns "" without any check.
        /// </summary>
        public static string CheckFTP(string ftp_type, string ftp_host_name, string ftp_user_name, string ftp_password, string ftp_port)
        {
            try
            {
                if (ftp_type == "FTP")
                {

                    Chilkat.Ftp2 ftp = new Chilkat.Ftp2();
                    bool success;
                    // Each Chilkat object must be unlocked before use; if unlocking fails, the
                    // method stops and reports why.
                    success = ftp.UnlockComponent("FTP_UNLOCK_CODE_PLACEHOLDER");
                    if (success != true)
                    {
                        return ftp.LastErrorText;
                    }
                    ftp.Hostname = ftp_host_name;
                    int ftpPort;
                    // Port text that does not parse leaves the library's own port in place instead
                    // of failing.
                    if (int.TryParse(ftp_port, out ftpPort)) ftp.Port = ftpPort;
                    ftp.Username = ftp_user_name;
                    ftp.Password = ftp_password;
                    success = ftp.Connect();

                    if (success != true)
                    {
                        return ftp.LastErrorText;

                    }
                    ftp.Disconnect();
                    return "";
                }


                if (ftp_type == "SFTP")
                {
                    Chilkat.SFtp sFtp = new Chilkat.SFtp();
                    bool success;
                    success = sFtp.UnlockComponent("SSH_UNLOCK_CODE_PLACEHOLDER");
                    if (success != true)
                    {
                        return sFtp.LastErrorText;
                    }
                    // Sets a 5000 ms connect timeout and a 10000 ms idle timeout.
                    sFtp.ConnectTimeoutMs = 5000;
                    sFtp.IdleTimeoutMs = 10000;
                    int port;
                    string hostname = ftp_host_name;
                    // Unlike the FTP branch, this port must parse, or the outer catch returns the
                    // exception text.
                    port = int.Parse(ftp_port);
                    success = sFtp.Connect(hostname, port);
                    if (success != true)
                    {
                        return sFtp.LastErrorText;
                    }
                    // SFTP connects first and authenticates as a second step, so a bad password is
                    // reported separately from an unreachable host.
                    success = sFtp.AuthenticatePw(ftp_user_name, ftp_password);
                    if (success != true)
                    {
                        return sFtp.LastErrorText;
                    }
                    sFtp.Disconnect();
                    return "";
                }
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            return "";
        }

        /// <summary>
        /// Shared values that any part of the program can set or read through the class.
        /// </summary>
        public static string APPNAME = "RERA";

        public static bool istrialversion = false;
        public static string trialtext = "";

        public static string client_email = "";
        public static string mac_address = "";

        public static string cur_dir = "";



        /// <summary>
        /// Undoes Encrypt. It decodes base64, derives a 32-byte key and then a 16-byte IV from the
        /// same password and salt, and reads the result as UTF-16. The two GetBytes calls must keep
        /// this order, because each call continues the derived stream. Bad base64 or mismatched
        /// data throws here, since nothing is caught.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            PasswordDeriveBytes pdb = new PasswordDeriveBytes(EncryptionKey,
                System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
            byte[] decryptedData = Decrypt(cipherBytes,
                pdb.GetBytes(32), pdb.GetBytes(16));
            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }

        /// <summary>
        /// Pushes the ciphertext through a decrypting CryptoStream into memory. Close flushes the
        /// final block and strips the padding, so ToArray is read only after it.
        /// </summary>
        private static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms,
                alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            byte[] decryptedData = ms.ToArray();
            return decryptedData;
        }

        /// <summary>
        /// Converts the text to UTF-16 bytes, encrypts them with the derived key and IV, and
        /// returns base64. For example, "ab" becomes 4 bytes, is padded to one 16-byte block, and
        /// comes out as 24 base64 characters.
        /// </summary>
        public static string Encrypt(string clearText)
        {
            string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            byte[] clearBytes =
              System.Text.Encoding.Unicode.GetBytes(clearText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(EncryptionKey,
                System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
            byte[] encryptedData = Encrypt(clearBytes,
                     pdb.GetBytes(32), pdb.GetBytes(16));
            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// Mirrors the private Decrypt overload but is public, so callers can supply their own key
        /// and IV.
        /// </summary>
        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms,
               alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            cs.Close();
            byte[] encryptedData = ms.ToArray();
            return encryptedData;
        }



    }
}
