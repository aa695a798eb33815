/*
 * Creates, finds and reloads a fixed local machine account used as the SharePoint service
 * identity. Create makes the account with a generated password, saves it, then stores the password
 * encrypted with the DPAPI machine key in the Umbrella registry key. Load reads that value back
 * and decrypts it with the same salt. Both return an instance whose password is held only as a
 * read-only SecureString, and VerifyCredentials checks that password against the local machine.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Data;
using Umbrella.SharePoint.Properties;
using Obviex.CipherLite;
using Microsoft.SharePoint;
using System.DirectoryServices.AccountManagement;
using Microsoft.Win32;
using log4net;
using System.Reflection;
using System.Security;
using Umbrella.Whs;

namespace Umbrella.SharePoint
{
    /// <summary>
    /// Represents the well-known SharePoint service identity that runs the website and back-end services.
    /// </summary>
    public sealed class SharePointServiceAccount : UserAccount
    {
        /// <summary>
        /// The same fixed name is used by Exists, Create and VerifyCredentials to find or build the
        /// local account.
        /// </summary>
        public override string UserNameOnly
        {
            get { return "SharePointUser"; }
        }

        public override string FullName
        {
            get { return Properties.Resources.txtSharePointServiceAccountFullName; }
        }

        /// <summary>
        /// Registry value under the Umbrella key that holds the encrypted password bytes.
        /// </summary>
        private const string SharePointUserPasswordName = "SPUserData";

        public SecureString Password { get; private set; }

        /// <summary>
        /// Create and Load both pass this as DPAPI entropy, so they must run under an entry
        /// assembly with the same simple name; with no entry assembly the value is empty.
        /// </summary>
        private static string Salt
        {
            get
            {
                Assembly a = Assembly.GetEntryAssembly();
                if (a == null)
                    return string.Empty;
                return a.GetName().Name;
            }
        }

        /// <summary>
        /// Verifies the account's credentials against the local machine.
        /// </summary>
        public bool VerifyCredentials()
        {
            // Password is set by Load or Create, the only ways callers obtain an instance, and is
            // converted to a plain string only for this check.
            using (PrincipalContext context = new PrincipalContext(ContextType.Machine))
            {
                return context.ValidateCredentials(UserNameOnly, Password.ToClrString());
            }
        }

        /// <summary>
        /// Loads the SharePoint service account information from the registry; the password is decrypted using 
        /// <see cref="Obviex.CipherLite.Dpapi.Decrypt"/>.
        /// </summary>
        public static SharePointServiceAccount Load()
        {
            byte[] outbuf;
            using (RegistryKey key = UmbrellaRegistry.OpenKey())
                outbuf = key.GetValue(SharePointUserPasswordName) as byte[];
            if (outbuf == null)
                throw new InvalidOperationException("no password stored");

            SharePointServiceAccount acct = new SharePointServiceAccount();
            var sec = new SecureString();
            foreach (var ch in Obviex.CipherLite.Dpapi.Decrypt(outbuf, Salt).ToCharArray())
            {
                sec.AppendChar(ch);
            }
            // Read-only, so the password cannot be changed once attached to the account.
            sec.MakeReadOnly();
            acct.Password = sec;
            return acct;
        }

        /// <summary>
        /// Determines whether the SharePoint service account exists.
        /// </summary>
        public static bool Exists()
        {
            SharePointServiceAccount acct = new SharePointServiceAccount();
            using (PrincipalContext ctx = new PrincipalContext(ContextType.Machine))
            {
                UserPrincipal user = UserPrincipal.FindByIdentity(ctx, IdentityType.Name, acct.UserNameOnly);
                return (user != null);
            }
        }

        /// <summary>
        /// Creates a new SharePoint service account; if one already exists, an exception is thrown.
        /// </summary>
        /// <exception cref="InvalidOperationException">The SharePoint service account already exists.</exception>
        public static SharePointServiceAccount Create()
        {
            // Checked first, so an existing account is never overwritten.
            if (Exists())
                throw new InvalidOperationException("user already exists");

            SharePointServiceAccount acct = new SharePointServiceAccount();
            string pasw = RandomPassword.Generate(15, 20);

            using (PrincipalContext context = new PrincipalContext(ContextType.Machine))
            {
                UserPrincipal user = new UserPrincipal(context)
                {
                    Name = acct.UserNameOnly,
                    DisplayName = acct.FullName,
                    Description = Resources.txtSharePointServiceAccountDesc,
                    UserCannotChangePassword = true,
                    PasswordNeverExpires = true
                };

                // The password is set before Save, so the account is stored with it.
                user.SetPassword(pasw);
                user.Save();
            }

            // Machine-key encryption ties decryption to this machine rather than to one Windows
            // user.
            byte[] encbuf = Obviex.CipherLite.Dpapi.Encrypt(Dpapi.KeyType.MachineKey, Salt, pasw);
            using (RegistryKey key = UmbrellaRegistry.OpenKey())
                key.SetValue(SharePointUserPasswordName, encbuf, RegistryValueKind.Binary);

            var sec = new SecureString();
            foreach (var ch in pasw.ToCharArray())
            {
                sec.AppendChar(ch);
            }

            sec.MakeReadOnly();
            acct.Password = sec;
            return acct;
        }

        /// <summary>
        /// Private, so instances come only from Load, Create and Exists.
        /// </summary>
        private SharePointServiceAccount()
        {
        }
    }
}
