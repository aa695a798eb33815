/*
 * Maps each WizardPageClientButtonText value to a wizard button caption read from CommonSettings,
 * for use as an extension method on the enum (value.ToWhsString()). The result is null only for
 * NoButton; values without a case throw instead of returning a default.
 */
using System;
using Microsoft.HomeServer.Controls;
using Umbrella.Whs.WhsAddin.Controls;

public static class WizardPageClientButtonTextExtensionMethods
{
    public static string ToWhsString(this WizardPageClientButtonText bt)
    {
        switch (bt)
        {
            case WizardPageClientButtonText.NoButton:
                // NoButton is the only case that returns null rather than a CommonSettings name.
                return null;
            case WizardPageClientButtonText.Apply:
                return CommonSettings.WizardStandardButtonNameApply;
            case WizardPageClientButtonText.Back:
                return CommonSettings.WizardStandardButtonNameBack;
            case WizardPageClientButtonText.Cancel:
                return CommonSettings.WizardStandardButtonNameCancel;
            case WizardPageClientButtonText.Close:
                return CommonSettings.WizardStandardButtonNameClose;
            case WizardPageClientButtonText.Done:
                return CommonSettings.WizardStandardButtonNameDone;
            case WizardPageClientButtonText.Finish:
                return CommonSettings.WizardStandardButtonNameFinish;
            case WizardPageClientButtonText.Next:
                return CommonSettings.WizardStandardButtonNameNext;
            case WizardPageClientButtonText.Ok:
                return CommonSettings.WizardStandardButtonNameOk;
            case WizardPageClientButtonText.Refresh:
                return CommonSettings.WizardStandardButtonNameRefresh;
            case WizardPageClientButtonText.RestartLater:
                return CommonSettings.WizardStandardButtonNameRestartLater;
            case WizardPageClientButtonText.RestartNow:
                return CommonSettings.WizardStandardButtonNameRestartNow;
            case WizardPageClientButtonText.Retry:
                return CommonSettings.WizardStandardButtonNameRetry;
            // Any value not listed, such as an integer cast to the enum or a member added later
            // without its own case here, throws ArgumentException naming bt.
            default:
                throw new ArgumentException("unknown value", "bt");
        }
    }
}
