/*
 * Provides a disposable wait helper plus static formatting and id helpers. UserRecognizeWait can
 * show a modal wait dialog on a background thread. Its Dispose keeps the dialog up for at least
 * the configured minimum time since construction, then closes it, joins the thread and disposes
 * the dialog. The size and rate formatters divide by 1024 until the value is below 1024 or the
 * largest unit is reached, and CreateId hashes strings into a lowercase hex id.
 */
using Umbrella.Whs.Properties;
using System.Threading;
using System.Text;
using System.Security.Cryptography;
using System;
using log4net;
using System.Security;

namespace Umbrella.Whs
{
   public sealed class UserRecognizeWait : IDisposable
   {
      Thread _dialogThread;
      volatile SimpleUserWaitDialog _dialog;
      string _title;
      /// <summary>
      /// Taken at construction; Dispose sleeps only for the part of the minimum time not yet
      /// elapsed, e.g. with a 2 s minimum and disposal after 0.5 s it sleeps 1.5 s.
      /// </summary>
      DateTime _start = DateTime.Now;

      public UserRecognizeWait(bool showWaitDialog, string title)
      {
         _title = title;
         if (showWaitDialog)
         {
            _dialogThread = new Thread(DialogThreadStart);
            _dialogThread.IsBackground = true;
            _dialogThread.Start();
         }
      }

      public UserRecognizeWait(bool showWaitDialog)
         : this(showWaitDialog, null)
      { }

      /// <summary>
      /// Runs on the dialog thread, which creates the dialog; ShowDialog blocks this thread until
      /// the dialog is closed.
      /// </summary>
      void DialogThreadStart()
      {
         if (string.IsNullOrEmpty(_title))
            _dialog = new SimpleUserWaitDialog(Properties.Resources.txtDefaultWaitDialogTitle);
         else
            _dialog = new SimpleUserWaitDialog(_title);
         _dialog.ShowDialog();
      }

      #region IDisposable Members

      public void Dispose()
      {
         TimeSpan timerInterval = Settings.Default.MinUserRecognizeSeconds;
         TimeSpan passed = DateTime.Now - _start;
         if (timerInterval > passed)
            Thread.Sleep(timerInterval - passed);
         // A dialog that its thread has not created yet is waited for, so it is closed too; null
         // when no dialog was requested or its thread failed.
         while (_dialogThread != null && _dialog == null && _dialogThread.IsAlive)
            Thread.Sleep(10);
         if(_dialog != null)
         {
            _dialog.Close();
            _dialogThread.Join();
            _dialog.Dispose();
         }
      }
      #endregion IDisposable Members
   }

   public static class UmbrellaHelpers
   {
     
      /// <summary>
      /// One shared instance; ComputeHash on it is not thread-safe, so it is called under a lock.
      /// </summary>
      static readonly SHA1CryptoServiceProvider _sha1 = new SHA1CryptoServiceProvider();

      /// <summary>
      /// Example: 1536 gives "1.5 KB"; sizes past GB stay in GB, so 5 TiB gives "5120 GB"; negative
      /// values stay in bytes. The number is formatted with the current culture.
      /// </summary>
      public static string GetNiceFileSize(long size)
      {
         int order = 0;
         double len = Convert.ToDouble(size);

         string[] sizes = new string[] { "B", "KB", "MB", "GB" };

         while (len >= 1024 && order < sizes.Length - 1)
         {
            order++;
            len = len / 1024;
         }
         
         double rounded = Math.Round(len, 2);
         string sSize = rounded.ToString();
         return (sSize + " " + sizes[order]);
      }

      /// <summary>
      /// Same scaling with bit-rate units, e.g. 2048 gives "2 Kb/s".
      /// </summary>
      public static string GetNiceDataRate(long rate)
      {
         int order = 0;
         double len = Convert.ToDouble(rate);

         string[] sizes = new string[] { "b", "Kb", "Mb", "Gb" };

         while (len >= 1024 && order < sizes.Length - 1)
         {
            order++;
            len = len / 1024;
         }

         double rounded = Math.Round(len, 2);
         string sSize = rounded.ToString();
         return (sSize + " " + sizes[order] + "/s");
      }

      /// <summary>
      /// Joins the parts with newlines and hashes the UTF-8 bytes with SHA-1, giving 40 lowercase
      /// hex digits; ("a", "b") and ("a\nb") give the same id.
      /// </summary>
      public static string CreateId(params string[] data)
      {
         string s = string.Join("\n", data);
         byte[] rawHash;
         lock (_sha1) rawHash = _sha1.ComputeHash(Encoding.UTF8.GetBytes(s));

         return BitConverter.ToString(rawHash).Replace("-", string.Empty).ToLower();
      }

   }
}
