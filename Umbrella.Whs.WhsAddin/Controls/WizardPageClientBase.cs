/*
 * Lets a wizard page control hold button captions, enabled flags and click handlers before a host
 * WizardPage exists, and passes them on once one is attached. Each setter and event adder records
 * the value in a field and also forwards it if a page is already attached. SetWizardPage runs in
 * two phases: with preInit true it pushes the captions, and with preInit false it applies the
 * enabled flags, replays the stored handlers and attaches the page.
 */
using System;
using System.Collections.Generic;
using Microsoft.HomeServer.Controls;

namespace Umbrella.Whs.WhsAddin.Controls
{
	public partial class WizardPageClientBase : System.Windows.Forms.UserControl
	{
		bool _applyButtonEnabled = true;
		bool _backButtonEnabled = true;
		bool _cancelButtonEnabled = true;
		bool _okButtonEnabled = true;

		/// <summary>
		/// Defaults give Back, Cancel and Next buttons and no Apply button; captions reach the
		/// WizardPage as strings via ToWhsString.
		/// </summary>
		WizardPageClientButtonText _applyButtonName = WizardPageClientButtonText.NoButton;
		WizardPageClientButtonText _backButtonName = WizardPageClientButtonText.Back;
		WizardPageClientButtonText _cancelButtonName = WizardPageClientButtonText.Cancel;
		WizardPageClientButtonText _okButtonName = WizardPageClientButtonText.Next;

		/// <summary>
		/// Every handler ever added is kept here, so handlers subscribed before attachment can
		/// still be hooked onto the WizardPage by SetWizardPage.
		/// </summary>
		List<EventHandler> _applyButtonClickEvents = new List<EventHandler>();
		List<EventHandler> _backButtonClickEvents = new List<EventHandler>();
		List<EventHandler> _cancelButtonClickEvents = new List<EventHandler>();
		List<EventHandler> _okButtonClickEvents = new List<EventHandler>();

		/// <summary>
		/// Null until SetWizardPage runs without preInit; while it is null, setters and event
		/// adders only record values.
		/// </summary>
		private WizardPage _wizardPage;


		public Wizard ParentWizard { get; internal set;	}

		public bool ApplyButtonEnabled
		{
			get { return _applyButtonEnabled; }
			set
			{
				_applyButtonEnabled = value;
				if (_wizardPage != null)
					_wizardPage.ApplyButtonEnabled = value;
			}
		}

		public bool BackButtonEnabled
		{
			get { return _backButtonEnabled; }
			set
			{
				_backButtonEnabled = value;
				if (_wizardPage != null)
					_wizardPage.BackButtonEnabled = value;
			}
		}

		public bool CancelButtonEnabled
		{
			get { return _cancelButtonEnabled; }
			set
			{
				_cancelButtonEnabled = value;
				if (_wizardPage != null)
					_wizardPage.CancelButtonEnabled = value;
			}
		}

		public bool OkButtonEnabled
		{
			get { return _okButtonEnabled; }
			set
			{
				_okButtonEnabled = value;
				if (_wizardPage != null)
					_wizardPage.OkButtonEnabled = value;
			}
		}

		/// <summary>
		/// A caption changed after attachment is converted and forwarded at once; before attachment
		/// it waits for the preInit phase of SetWizardPage.
		/// </summary>
		public WizardPageClientButtonText ApplyButtonName
		{
			get { return _applyButtonName; }
			set
			{
				_applyButtonName = value;
				if (_wizardPage != null)
					_wizardPage.ApplyButtonName = value.ToWhsString();
			}
		}

		public WizardPageClientButtonText BackButtonName
		{
			get { return _backButtonName; }
			set
			{
				_backButtonName = value;
				if (_wizardPage != null)
					_wizardPage.BackButtonName = value.ToWhsString();
			}
		}

		public WizardPageClientButtonText CancelButtonName
		{
			get { return _cancelButtonName; }
			set
			{
				_cancelButtonName = value;
				if (_wizardPage != null)
					_wizardPage.CancelButtonName = value.ToWhsString();
			}
		}

		public WizardPageClientButtonText OkButtonName
		{
			get { return _okButtonName; }
			set
			{
				_okButtonName = value;
				if (_wizardPage != null)
					_wizardPage.OkButtonName = value.ToWhsString();
			}
		}

		/// <summary>
		/// The handler is recorded first and hooked only if a page is attached; a handler added
		/// earlier is hooked later, during SetWizardPage.
		/// </summary>
		public event System.EventHandler ApplyButtonClick
		{
			add
			{
				_applyButtonClickEvents.Add(value);
				if (_wizardPage != null)
					_wizardPage.ApplyButtonhook(value);
			}
			remove { throw new NotImplementedException("not supported by WizardPage"); }
		}

		public event System.EventHandler BackButtonClick
		{
			add
			{
				_backButtonClickEvents.Add(value);
				if (_wizardPage != null)
					_wizardPage.BackButtonhook(value);
			}
			remove { throw new NotImplementedException("not supported by WizardPage"); }
		}

		public event System.EventHandler CancelButtonClick
		{
			add
			{
				_cancelButtonClickEvents.Add(value);
				if (_wizardPage != null)
					_wizardPage.CancelButtonhook(value);
			}
			remove { throw new NotImplementedException("not supported by WizardPage"); }
		}

		public event System.EventHandler OkButtonClick
		{
			add
			{
				_okButtonClickEvents.Add(value);
				if (_wizardPage != null)
					_wizardPage.OkButtonhook(value);
			}
			remove { throw new NotImplementedException("not supported by WizardPage"); }
		}

		/// <summary>
		/// A null wp detaches the page. With preInit true only the captions are written and the
		/// page is not stored; with preInit false the flags and stored handlers are applied, and
		/// then the page is stored.
		/// </summary>
		internal void SetWizardPage(WizardPage wp, bool preInit)
		{
			if (wp == null)
			{
				_wizardPage = null;
			}
			else if (preInit)
			{
				wp.ApplyButtonName = _applyButtonName.ToWhsString();
				wp.BackButtonName = _backButtonName.ToWhsString();
				wp.CancelButtonName = _cancelButtonName.ToWhsString();
				wp.OkButtonName = _okButtonName.ToWhsString();
			}
			else
			{
				// A button is configured only when the page holds a non-null name for it; a button
				// without a name gets neither its enabled flag nor its handlers.
				if (wp.ApplyButtonName != null)
				{
					wp.ApplyButtonEnabled = _applyButtonEnabled;
					foreach (var x in _applyButtonClickEvents)
						wp.ApplyButtonhook(x);
				}
				if (wp.BackButtonName != null)
				{
					wp.BackButtonEnabled = _backButtonEnabled;
					foreach (var x in _backButtonClickEvents)
						wp.BackButtonhook(x);
				}
				if (wp.CancelButtonName != null)
				{
					wp.CancelButtonEnabled = _cancelButtonEnabled;
					foreach (var x in _cancelButtonClickEvents)
						wp.CancelButtonhook(x);
				}
				if (wp.OkButtonName != null)
				{
					wp.OkButtonEnabled = _okButtonEnabled;
					foreach (var x in _okButtonClickEvents)
						wp.OkButtonhook(x);
				}
				// Assigned only after the replay, so setters and event adders forward to this page
				// from now on.
				_wizardPage = wp;
			}
		}

		string _titleText;

		public string TitleText
		{
			get { return _titleText; }
			set { _titleText = value; }
		}

		/// <summary>
		/// Finds the panel by the host type WizardPageHost&lt;T_Page&gt;. Throws
		/// InvalidOperationException when there is no parent wizard, and turns a missing
		/// registration (KeyNotFoundException) into an ArgumentException naming T_Page.
		/// </summary>
		public void SetCurrentPage<T_Page>()
			where T_Page : WizardPageClientBase, new()
		{
			if (ParentWizard == null) throw new InvalidOperationException("no parent wizard set, yet");
			try
			{
				ParentWizard.SetCurrentPanel(typeof(WizardPageHost<T_Page>));
			}
			catch (KeyNotFoundException x)
			{
				throw new ArgumentException("specified panel was not registered; see your wizard implementation: Wizard.SetTypes()", "T_Page", x);
			}
		}

		/// <summary>
		/// Empty by default; derived pages override it to begin their actual work.
		/// </summary>
		virtual public void StartRealWork()
		{ }
	}
}
