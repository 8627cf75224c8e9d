/*
 * A modal window for editing application settings: it fills a working copy from the live settings,
 * hosts six settings pages in frames, and enables OK once that copy or the security page's model
 * raises a property change. OK asks the user to confirm a restart. It then corrects inconsistent
 * cloud and EHR values and logs each difference between the old and new values. Finally it writes
 * the copy back into the live settings, saves them, applies the language and culture, and saves
 * the user-security flag. Closing the window without a button offers to save pending edits through
 * the same OK path.
 */
using Renrerio.AppLib.SLReporter.Helpers;
using Renrerio.AppLib.SLReporter.Models;
using Renrerio.AppLib.SLReporter.Pages;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SysCoreLib;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;
using NLog;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Renrerio.AppLib.SLReporter {
	public partial class PopupSettings : Window {

		#region Fields

		/// <summary>
		/// Ordinary changes go to defaultLogger; a customer ID change is logged without its value
		/// to safeLogger and with a masked value to unsafeLogger.
		/// </summary>
		private static Logger defaultLogger = LogHelper.GetLogger("DefaultLogger");
		private static Logger safeLogger = LogHelper.GetLogger("SafeLogger");
		private static Logger unsafeLogger = LogHelper.GetLogger("UnsafeLogger");

		/// <summary>
		/// Reported through NeedRestart; set as soon as OK runs, before the restart prompt is
		/// answered.
		/// </summary>
		private bool restart = false;
		private Settings settings;
		/// <summary>
		/// Working copy edited by the pages; the live settings object changes only when OK copies
		/// this back.
		/// </summary>
		private Settings scratchPad;
		private bool isClosing = false;
		/// <summary>
		/// Set by either button so the Closing handler does not ask to save a second time.
		/// </summary>
		private bool btnClik = false;

		#endregion

		#region Constructor

		public PopupSettings(Settings settings) {
			InitializeComponent();

			this.settings = settings;

			// Fills the working copy from the live settings; BtnOk_Click later makes the reverse
			// copy.
			scratchPad = new Settings();
			settings.Copy(scratchPad);

			this.Loaded += PopupSettings_Loaded;
			scratchPad.PropertyChanged += Settings_PropertyChanged;

			btnOk.Click += BtnOk_Click;
			btnCancel.Click += BtnCancel_Click;

			Closing += PopupSettings_Closing;

		}

		/// <summary>
		/// For a close that no button started, an enabled OK means unsaved edits; answering Yes
		/// runs the OK logic with null arguments, and isClosing stops it from calling Close again.
		/// </summary>
		private void PopupSettings_Closing(object sender, System.EventArgs e) {
			this.isClosing = true;
			if (!btnClik) {
				if (btnOk.IsEnabled) {
					if (new PopupInformation(FindResource("m_SaveChangesMessage").ToString(), FindResource("m_Settings").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question).ShowDialog().Value) {
						BtnOk_Click(null, null);
					}
				}
			}
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e) {
			btnClik = true;
			this.DialogResult = false;
			this.Close();
		}

		private void BtnOk_Click(object sender, RoutedEventArgs e) {
			btnClik = true;
			restart = true;

			// Declining the restart prompt ends with DialogResult false and nothing saved or
			// logged.
			if (!new PopupInformation(FindResource("m_SettingsChangeRequiresRestart").ToString(), FindResource("m_Settings").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Question).ShowDialog().Value) {
				this.DialogResult = false;
				if (!this.isClosing) {
					this.Close();
				}
				return;
			}

			// Cloud upload stays on only with a valid customer ID; otherwise upload is switched
			// off, and the ID is cleared whenever upload ends up off.
			if (scratchPad.IsCloudUpload) {
				if (!CustomerIdValidationHelper.IsCustomerIdValid(scratchPad.CustomerId)) {
					scratchPad.IsCloudUpload = false;
					scratchPad.CustomerId = null;
				}
			}
			else {
				scratchPad.CustomerId = null;
			}

			bool isIpValid = IpAddressValidationHelper.IsIpAddressValid(scratchPad.IpAddress);
			bool isPortNumberValid = PortNumberValidationHelper.IsPortNumberValid(scratchPad.PortNumber);

			// EHR export needs both a valid IP address and port, or it falls back to file export;
			// the IP and port values themselves are kept.
			if (scratchPad.ExportDestination == ExportDestination.ToEHR) {
				if (!isIpValid || !isPortNumberValid) {
					scratchPad.ExportDestination = ExportDestination.ToFile;
				}
			}

			// Must run before the copy below, because it compares the old live values with the
			// edited ones.
			LogSettingsChanges();

			scratchPad.Copy(settings);

			// Makes sure the folder of the settings file exists before saving into it.
			FileHelper.CreateDirectoryIfNotExists(System.IO.Path.GetDirectoryName(settings.CurrentPath));
			settings.Save();

			App app = (App)Application.Current;

			// Copies the app-wide temperature compensation flag onto the normal-limits object when
			// one is loaded.
			if (app.Settings.NormalLimits != null) {
				app.Settings.NormalLimits.IsTemperateCompensationEnabled = app.Settings.IsTemperatureCompensationEnabled;
			}

			this.DialogResult = true;
			// Skipped when reached from the Closing handler, since the window is already closing.
			if (!isClosing) {
				this.Close();
			}

			if (settings.SelectLanguage != scratchPad.SelectLanguage) {
				if (!string.IsNullOrEmpty(settings.SelectLanguage)) {
					App.Language = new System.Globalization.CultureInfo(settings.SelectLanguage);
					App.Language.DateTimeFormat.ShortDatePattern = settings.DateFormat;
				}
				else {
					defaultLogger.Info("Set current language to null");
				}

			}
			

			// Both thread cultures are set from App.Language whether or not the language branch
			// above ran.
			System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = App.Language;


			// The user-security flag is kept apart from Settings: it is read from the security
			// page's model and saved through the SecuritySettings instance.
			PageSettingsSecurity frSecurityContent = frSecurity.Content as PageSettingsSecurity;
			Renrerio.ClassLibrary.SLDataStore.SecuritySettings securitySettings = Renrerio.ClassLibrary.SLDataStore.SecuritySettings.GetInstance();

			securitySettings.IsUserSecurityOn = (frSecurityContent.DataContext as SecuritySettingsModel).IsUserSecurityOn;
			securitySettings.Save();


		}

		/// <summary>
		/// For text fields, a value that becomes empty logs "Cleared"; any other difference logs
		/// the new value.
		/// </summary>
		private void LogSettingsChanges() {
			if (!settings.IsCloudUpload && scratchPad.IsCloudUpload) {
				defaultLogger.Info("Enabled cloud uploads");
			}
			else if (settings.IsCloudUpload && !scratchPad.IsCloudUpload) {
				defaultLogger.Info("Disabled cloud uploads");
			}
			
			if (!string.IsNullOrEmpty(settings.CustomerId) && string.IsNullOrEmpty(scratchPad.CustomerId)) {
				defaultLogger.Info("Cleared Cloud Customer ID");
			}
			else if (settings.CustomerId != scratchPad.CustomerId) {
				if (!string.IsNullOrEmpty(scratchPad.CustomerId)) {
					// Keeps only the last two characters, so "CUST0042" is logged as "******42".
					string obfuscatedCustomerId = "******" + scratchPad.CustomerId.Substring(scratchPad.CustomerId.Length - 2);
					safeLogger.Info("Changed Cloud Customer ID");
					unsafeLogger.Info("Changed Cloud Customer ID to " + obfuscatedCustomerId);
				}
			}

			if (!string.IsNullOrEmpty(settings.SiteName) && string.IsNullOrEmpty(scratchPad.SiteName)) {
				defaultLogger.Info("Cleared Site Name");
			}
			else if (settings.SiteName != scratchPad.SiteName) {
				defaultLogger.Info("Changed Site Name to " + scratchPad.SiteName);
			}

			if (!string.IsNullOrEmpty(settings.ParentGroupName) && string.IsNullOrEmpty(scratchPad.ParentGroupName)) {
				defaultLogger.Info("Cleared Parent Group Name");
			}
			else if (settings.ParentGroupName != scratchPad.ParentGroupName) {
				defaultLogger.Info("Changed Parent Group Name to " + scratchPad.ParentGroupName);
			}

			if (!string.IsNullOrEmpty(settings.GrandparentGroupName) && string.IsNullOrEmpty(scratchPad.GrandparentGroupName)) {
				defaultLogger.Info("Cleared Grandparent Group Name");
			}
			else if (settings.GrandparentGroupName != scratchPad.GrandparentGroupName) {
				defaultLogger.Info("Changed Grandparent Group Name to " + scratchPad.GrandparentGroupName);
			}

			// Any destination other than ToFile is logged as EHR.
			if (settings.ExportDestination != scratchPad.ExportDestination) {
				if (scratchPad.ExportDestination == ExportDestination.ToFile) {
					defaultLogger.Info("Export Destination set to File");
				}
				else {
					defaultLogger.Info("Export Destination set to EHR");
				}
			}

			if (!string.IsNullOrEmpty(settings.IpAddress) && string.IsNullOrEmpty(scratchPad.IpAddress)) {
				defaultLogger.Info("Cleared IP Address");
			}
			else if (settings.IpAddress != scratchPad.IpAddress) {
				defaultLogger.Info("Changing Export to EHR IP Address value to " + scratchPad.IpAddress);
			}

			if (!string.IsNullOrEmpty(settings.PortNumber) && string.IsNullOrEmpty(scratchPad.PortNumber)) {
				defaultLogger.Info("Cleared Port Number");
			}
			else if (settings.PortNumber != scratchPad.PortNumber) {
				defaultLogger.Info("Changing Export to EHR Port Number value to " + scratchPad.PortNumber);
			}

			if (settings.IsAutoExportEnabled != scratchPad.IsAutoExportEnabled) {
				// The flag is written as Yes or No.
				string isAutoExportEnabled = scratchPad.IsAutoExportEnabled ? "Yes" : "No";
				defaultLogger.Info("Export when Completing Study set to '" + isAutoExportEnabled + "'");
			}
		}

		private void PopupSettings_Loaded(object sender, RoutedEventArgs e) {
			PageSettingsReport pageReport;
			PageSettingsFolders pageFolder;
			PageSettingsHistory pageHistory;
			PageSettingsEHR pageEhr;
			PageSettingsSecurity pageSecurity;
			PageSettingsCloud pageCloud;

			// Each page is created with this window as its argument.
			pageReport = new PageSettingsReport(this);
			frReports.Content = pageReport;

			pageFolder = new PageSettingsFolders(this);
			frDatastore.Content = pageFolder;

			pageHistory = new PageSettingsHistory(this);
			frHistory.Content = pageHistory;

			pageEhr = new PageSettingsEHR(this);
			frEhr.Content = pageEhr;

			pageSecurity = new PageSettingsSecurity(this);
			frSecurity.Content = pageSecurity;

			pageCloud = new PageSettingsCloud(this);
			frCloud.Content = pageCloud;


			((SecuritySettingsModel)pageSecurity.DataContext).PropertyChanged += Settings_PropertyChanged;
			
			// Disabled last so that changes raised while the pages are being set up do not count
			// as edits.
			btnOk.IsEnabled = false;
		}

		/// <summary>
		/// Any change from either source enables OK; nothing in this class disables it again.
		/// </summary>
		private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			btnOk.IsEnabled = true;
		}

		#endregion

		#region Properties

		public Settings Settings {
			// Returns the working copy, not the live settings passed to the constructor.
			get { return scratchPad; }
		}

		public bool NeedRestart {
			get { return restart; }
		}

		#endregion
	}

}
