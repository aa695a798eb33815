using System.Windows.Forms;
using log4net;
using Umbrella.Whs.SingletonService;
using Umbrella.Whs.WhsAddin.Controls;

namespace Umbrella.Whs.WhsAddin.SettingsControls
{
    /// <summary>
    /// Base of every panel of the settings tab: the tab, a logger named after the panel, a client
    /// of the Umbrella service (disposed with the panel) and the line box that the panel's designer
    /// code fills. Panel and line box start 355 pixels wide, as the designers make them, and high
    /// enough for the panels whose designers set no size; a designer's own size overrides it.
    /// </summary>
    public class SettingsControlBase : UserControl
    {
        protected readonly UmbrellaSettingsTab _tab;
        protected readonly ILog _log;
        protected readonly SingletonServiceFactory _singletonService = new SingletonServiceFactory();
        protected DesignerLineBox lineBox = new DesignerLineBox();

        public SettingsControlBase(UmbrellaSettingsTab tab)
        {
            _tab = tab;
            _log = LogManager.GetLogger(GetType());
            Size = lineBox.Size = new System.Drawing.Size(355, 100);
            Controls.Add(lineBox);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _singletonService.Dispose();
            base.Dispose(disposing);
        }
    }
}
