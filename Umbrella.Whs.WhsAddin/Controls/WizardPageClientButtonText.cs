namespace Umbrella.Whs.WhsAddin.Controls
{
	/// <summary>
	/// The console's standard wizard button names; NoButton hides the button.
	/// </summary>
	public enum WizardPageClientButtonText
	{
		NoButton = 0,
		Apply,
		Back,
		Cancel,
		Close,
		Done,
		Finish,
		Next,
		Ok,
		Refresh,
		RestartLater,
		RestartNow,
		Retry
	}
}
