/*
 * Fixes the bare user name to Administrator, from which UserAccount builds the qualified name and
 * email.
 */
namespace Umbrella.Whs
{
   public sealed class AdministratorAccount : UserAccount
   {
      public override string UserNameOnly { get { return "Administrator"; } }
   }
}
