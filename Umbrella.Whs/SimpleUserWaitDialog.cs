using System.Drawing;
using System.Windows.Forms;
using Umbrella.Whs.Properties;

namespace Umbrella.Whs
{
   /// <summary>
   /// Small borderless wait form with a title and the progress image; shown by UserRecognizeWait on
   /// its own thread and closed from the caller's thread.
   /// </summary>
   public sealed class SimpleUserWaitDialog : Form
   {
      volatile bool _closeRequested;

      public SimpleUserWaitDialog(string title)
      {
         Text = title;
         FormBorderStyle = FormBorderStyle.FixedDialog;
         ControlBox = false;
         ShowInTaskbar = false;
         StartPosition = FormStartPosition.CenterScreen;
         ClientSize = new Size(300, 80);
         Icon = Resources.icoLogo;
         Controls.Add(new PictureBox { Image = Resources.imgProgressAnim, Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.CenterImage });
         Controls.Add(new Label { Text = title, Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleCenter });
         // A close asked for before the form was shown takes effect as soon as it is shown.
         Shown += (s, e) => { if (_closeRequested) base.Close(); };
      }

      /// <summary>
      /// Closes the form on its own thread; safe to call from any thread.
      /// </summary>
      public new void Close()
      {
         _closeRequested = true;
         if (IsHandleCreated) BeginInvoke(new MethodInvoker(() => base.Close()));
      }
   }
}
