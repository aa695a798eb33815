/*
 * Creates SharePoint's configuration database and central administration content database by
 * building a psconfig-style configdb command for RunPsConfig. The SQL server name comes from a
 * DatabaseManager and the credentials from the loaded SharePointServiceAccount. Each value is
 * escaped before it is placed inside quotes in the argument string, so quotes and backslashes in
 * names or passwords survive command-line parsing.
 */
using System;
using System.Text.RegularExpressions;
using Umbrella.SharePoint;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    internal class InstallStepConfigDbAndCentralAdmin : IInstallStep
    {
        #region Fields

        private readonly DatabaseManager _dbm = new DatabaseManager();

        #endregion

        #region IInstallStep Members

        public string Title
        {
            get { return Resources.txtConfiguringSharePoint; }
        }

        public int Weight
        {
            get { return 180; }
        }

        public void PerformInstall()
        {
            var sharePointServiceAccount = SharePointServiceAccount.Load();
            var runpsconfig = new RunPsConfig(
                String.Format(
                    "-cmd configdb -server \"{0}\" -create -database WSS_Config -user \"{1}\" -password \"{2}\" -admincontentdatabase WSS_Content_CentralAdmin",
                    EscapeArgument(_dbm.SqlServerName), EscapeArgument(sharePointServiceAccount.UserName), EscapeArgument(sharePointServiceAccount.Password.ToClrString())));
            runpsconfig.Run();
        }

        #endregion

        #region Helpers

        internal static string EscapeArgument(string value)
        {
            // A null value is returned as is, and String.Format then inserts it as empty text.
            if (value == null)
                return value;

            // escape embedded quotes and trailing backslashes for a quoted command-line argument
            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // The previous step turned a\"b into a\\\"b by doubling the backslashes before the
            // quote and adding one to escape it. Here a trailing run is doubled, so C:\dir\
            // becomes C:\dir\\ and the closing quote added by the format string is not read as
            // escaped.
            return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }

        #endregion
    }
}
