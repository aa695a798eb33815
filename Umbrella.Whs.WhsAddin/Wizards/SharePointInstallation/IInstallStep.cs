namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    /// <summary>
    /// One step of the installation that Step40_Install runs in order; the progress bar moves by
    /// each step's weight.
    /// </summary>
    internal interface IInstallStep
    {
        string Title { get; }
        int Weight { get; }
        void PerformInstall();
    }
}
