/*
 * Install step that creates the Umbrella website through WebsiteManager in one language: the
 * current thread's UI culture if its LCID is among those passed to the constructor, otherwise
 * English (1033).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Umbrella.SharePoint;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    class InstallStepCreateUmbrellaWebsite : IInstallStep
    {
        private IEnumerable<int> _languageLCIDs;

        public string Title
        {
            get { return Resources.txtCreatingUmbrellaWebsite; }
        }

        public int Weight
        {
            get { return 200; }
        }

        public void PerformInstall()
        {
            WebsiteManager websiteManager = new WebsiteManager();
            int currentUILCID = Thread.CurrentThread.CurrentUICulture.LCID;
            // Example: UI culture LCID 1031 with list {1033, 1031} keeps 1031; with list {1033} it
            // falls back to 1033.
            if (!_languageLCIDs.Contains(currentUILCID))
                currentUILCID = 1033; //Default to English, since it is known to exist in SharePoint installation
            websiteManager.CreateUmbrellaWebsite(currentUILCID);
        }

        public InstallStepCreateUmbrellaWebsite(IEnumerable<int> languageLCIDs)
        {
            // Rejecting null here means the Contains call in PerformInstall never runs on a null
            // list.
            if (languageLCIDs == null) throw new ArgumentNullException("languageLCIDs");
            _languageLCIDs = languageLCIDs;
        }
    }
}
