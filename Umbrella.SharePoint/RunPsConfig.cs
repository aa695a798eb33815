using Umbrella.SharePoint.Properties;
using Umbrella.Whs;

namespace Umbrella.SharePoint
{
    /// <summary>
    /// Runs SharePoint's psconfig (the setting PsConfigPath) with the given arguments.
    /// </summary>
    public class RunPsConfig : RunProcessLogged
    {
        public RunPsConfig(string arguments)
            : base(Settings.Default.PsConfigPath, arguments, null)
        {
        }
    }
}
