/*
 * Base for local accounts: a subclass supplies the bare user name, from which the
 * machine-qualified name and an email address are built. The constructor asks Home Server for the
 * domain name once. With no domain name, the email uses the machine name, e.g.
 * Administrator@SERVER.
 */
using Microsoft.HomeServer.SDK.Interop.v1;
using System;
namespace Umbrella.Whs
{
   public abstract class UserAccount
   {
      string _domainName;

      public abstract string UserNameOnly { get; }
      public string UserName { get { return Environment.MachineName + @"\" + UserNameOnly; } }

      public virtual string FullName { get { return UserNameOnly; } }
      public string EmailAddress
      {
         get
         {
            if (string.IsNullOrEmpty(_domainName))
               return UserNameOnly + "@" + Environment.MachineName;
            else
               return UserNameOnly + "@" + _domainName;
         }
      }

      protected UserAccount()
      {
         WHSInfoClass whs = new WHSInfoClass();
         whs.Init(Umbrella.Whs.Properties.Constants.ApplicationName);
         _domainName = whs.GetDomainName();
      }
   }
}
