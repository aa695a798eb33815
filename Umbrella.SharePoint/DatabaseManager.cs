/*
 * Builds the local SQL Server instance name and an integrated-security, pooled connection string
 * for it from application settings. For machine SERVER and instance X, SqlServerName is
 * "SERVER\X". The cast keeps only whole seconds of the configured timeout, so 1.9 s becomes 1.
 */
using System;
using System.Data.SqlClient;
using log4net;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Umbrella.SharePoint.Properties;

namespace Umbrella.SharePoint
{
    public sealed class DatabaseManager
    {
        public string SqlServerName
        {
            get { return Environment.MachineName + @"\" + Settings.Default.SqlInstanceName; }
        }

        public string ConnectionString
        {
            get
            {
                var csBuilder = new SqlConnectionStringBuilder 
                { 
                    ApplicationName = "Umbrella",
                    DataSource = SqlServerName,
                    IntegratedSecurity = true, 
                    Pooling = true,
                    ConnectTimeout = (int) Settings.Default.SqlConnectTimeout.TotalSeconds 
                };
                return csBuilder.ConnectionString;
            }
        }

    }
}
