using System;
using System.Windows.Forms;
using Microsoft.HomeServer.Controls;
using Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation;

namespace Umbrella.Whs.WhsAddin.Controls
{
    /// <summary>
    /// This class can host any <see cref="WizardPageClientBase"/>-derived class, 
    /// so that it can be added as a page in a wizard
    /// </summary>
    /// <typeparam name="T_Panel">The type of the hosted client class.</typeparam>
    public class WizardPageHost<T_Panel> : WizardPage
        where T_Panel : WizardPageClientBase, new()
    {
        private WizardPageClientBase _child;

        //Start real work (background work, skripts etc.) on child control
        public override void StartRealWork()
        {
            base.StartRealWork();
            // Forwards the start to the hosted child after the page's own start.
            if (_child != null) _child.StartRealWork();
        }

        public WizardPageHost(Wizard parentWizard, object currentSubject, object currentParameter1)
        {
            if (parentWizard == null) throw new ArgumentNullException("parentWizard");

            ParentWizard = parentWizard;

            //First create child control
            _child = new T_Panel();
            // A child without a title gives an empty string, never null.
            TitleText = _child.TitleText ?? string.Empty;
            HideTopBannerAndLines = false;
            HideLeftBanner = true;
            ContentsControl = _child;

            //Inform child control of its new parent 
            //(so it can communicate with its parent, like for example with the OnFormInfoChanged event)
            _child.SetWizardPage(this, true);

            // Init runs only after the child is the contents control and has had its first
            // SetWizardPage call.
            Init();

            //This needs to be done after the Init() above
            _child.ParentWizard = parentWizard;

            // The second call, with false, comes after ParentWizard is set, so the pair brackets
            // Init and the parent assignment.
            _child.SetWizardPage(this, false);
        }
    }
}
