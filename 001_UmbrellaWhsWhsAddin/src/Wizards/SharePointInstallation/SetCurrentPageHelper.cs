using System;
using System.Linq;
using System.Windows.Forms;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    /// <summary>
    /// Extension methods that move the root wizard to a step chosen by type, reusing an existing
    /// step before creating a new one.
    /// </summary>
    static class SetCurrentPageHelper
    {
        public static bool SetCurrentPage<T>(this Control control) where T : WizardPageBase, new()
        {
            var page = FindNextPage(control, t => t == typeof(T), typeof(T));
            if (null == page) return false;

            page.ShowWizardPage();

            // return true if the page was created
            return !page.ContainsFocus;
        }

        public static bool SetCurrentPage(this Control control, Func<Type, bool> stepChooserPredicate)
        {
            return SetCurrentPage(control, stepChooserPredicate, null);
        }

        public static bool SetCurrentPage(this Control control, Func<Type, bool> stepChooserPredicate, Type fallBackType)
        {
            var page = FindNextPage(control, stepChooserPredicate, fallBackType);
            if (null == page) return false;

            page.ShowWizardPage();

            // return true if the page was created
            return !page.ContainsFocus;
        }

        /// <summary>
        /// Searches in this order: an existing step matching the predicate, then a newly created
        /// matching step, then a newly created fallback step. Returns null only when all three
        /// fail. The fallback is always created, never looked up among existing steps.
        /// </summary>
        static WizardPageBase FindNextPage(Control control, Func<Type, bool> stepChooserPredicate, Type fallBackPage)
        {
            // Find existing
            var wizardPage = control.GetRootWizard().GetStepsOfType(stepChooserPredicate).FirstOrDefault();

            // Create new
            if (null == wizardPage)
                wizardPage = control.GetRootWizard().CreateStepsOfType(stepChooserPredicate).FirstOrDefault();

            // Try the fallback step
            if (null == wizardPage && null != fallBackPage)
                wizardPage = control.GetRootWizard().CreateStepsOfType(t => t == fallBackPage).FirstOrDefault();

            return wizardPage;
        }
    }
}
