// Stand-in for System.DirectoryServices.AccountManagement (local machine accounts only): accounts
// are kept in the XML file that the environment variable LOCAL_ACCOUNTS names (default:
// <temp>/local-accounts.xml), so a later process finds them; passwords are kept as salted SHA-256
// hashes. Only the members that the project calls.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace System.DirectoryServices.AccountManagement
{
   public enum ContextType { Machine = 0, Domain = 1, ApplicationDirectory = 2 }

   public enum IdentityType { SamAccountName = 0, Name = 1 }

   public class PrincipalContext : IDisposable
   {
      /// <summary>
      /// Domain and application-directory contexts throw here, whereas the real class connects to
      /// them.
      /// </summary>
      public PrincipalContext(ContextType contextType)
      {
         if (contextType != ContextType.Machine) throw new NotSupportedException("only local machine accounts");
      }

      internal static string File
      {
         get { return Environment.GetEnvironmentVariable("LOCAL_ACCOUNTS") ?? Path.Combine(Path.GetTempPath(), "local-accounts.xml"); }
      }

      internal static XElement Load()
      {
         return System.IO.File.Exists(File) ? XElement.Load(File) : new XElement("accounts");
      }

      internal static XElement Find(XElement accounts, string name)
      {
         return accounts.Elements("user").FirstOrDefault(u => string.Equals((string)u.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
      }

      internal static string Hash(string salt, string password)
      {
         using (var sha = SHA256.Create())
            return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password)));
      }

      public bool ValidateCredentials(string userName, string password)
      {
         XElement user = Find(Load(), userName);
         return user != null && password != null && (string)user.Attribute("hash") == Hash((string)user.Attribute("salt"), password);
      }

      public void Dispose() { }
   }

   public class UserPrincipal : IDisposable
   {
      string _salt, _hash;

      public UserPrincipal(PrincipalContext context)
      {
         if (context == null) throw new ArgumentNullException("context");
      }

      public string Name { get; set; }
      public string DisplayName { get; set; }
      public string Description { get; set; }
      public bool UserCannotChangePassword { get; set; }
      public bool PasswordNeverExpires { get; set; }

      /// <summary>
      /// The identityType argument is ignored here, and the value is always matched against the
      /// account name without regard to case.
      /// </summary>
      public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
      {
         XElement user = PrincipalContext.Find(PrincipalContext.Load(), identityValue);
         if (user == null) return null;
         return new UserPrincipal(context)
         {
            Name = (string)user.Attribute("name"),
            DisplayName = (string)user.Attribute("displayName"),
            Description = (string)user.Attribute("description"),
            _salt = (string)user.Attribute("salt"),
            _hash = (string)user.Attribute("hash")
         };
      }

      public void SetPassword(string newPassword)
      {
         if (string.IsNullOrEmpty(newPassword)) throw new ArgumentException("null or empty", "newPassword");
         _salt = Guid.NewGuid().ToString("N");
         _hash = PrincipalContext.Hash(_salt, newPassword);
      }

      public void Save()
      {
         if (string.IsNullOrEmpty(Name)) throw new InvalidOperationException("the account has no name");
         XElement accounts = PrincipalContext.Load();
         XElement user = PrincipalContext.Find(accounts, Name);
         if (user != null) user.Remove();
         accounts.Add(new XElement("user", new XAttribute("name", Name), new XAttribute("displayName", DisplayName ?? ""),
            new XAttribute("description", Description ?? ""), new XAttribute("salt", _salt ?? ""), new XAttribute("hash", _hash ?? "")));
         accounts.Save(PrincipalContext.File);
         Console.WriteLine("[Local accounts] saved account " + Name);
      }

      public void Dispose() { }
   }
}
