/*
 * Shows and applies the color profile settings held on the static ImGearColorProfileManager:
 * whether profiles are enabled, the CMYK and RGB profile files, and the rendering intent. The
 * dialog keeps a working copy of these values plus a snapshot taken when it is built. With Preview
 * checked, each edit is pushed to the manager at once and the page view is repainted; Cancel or
 * unchecking Preview puts the snapshot back. OK applies the working copy and then either writes it
 * to an INI file beside this library or clears those keys. Static members read that file to
 * decide, when a page is opened, whether to prompt about enabling profiles, and to load remembered
 * profiles.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Dialog for the color profile settings.
	/// </summary>
	public class ImGearColorProfileSettings : System.Windows.Forms.Form
	{
		/// <summary>
		/// Constructor the ImGearColorProfileSettings class.
		/// </summary>
		/// <param name="pageView">ImGearPageView object that represents the page view in which the image will be displayed.</param>
		public ImGearColorProfileSettings(ImGearPageView pageView)
		{
			InitializeComponent();
			m_PageView = pageView;
			// The host executable's path is cut just after its last backslash, e.g.
			// C:\App\Host.exe becomes C:\App\, and the default profile file names are appended to
			// that.
			string location = Assembly.GetEntryAssembly().Location;
			int last_backslash = location.LastIndexOf("\\");
			location = location.Remove(last_backslash+1, location.Length-last_backslash-1);
			// The static paths are filled only while still null, so a path set earlier by
			// InitializeAndEnableProfiles or by a successful profile load carries over to every
			// later dialog.
			if(null == s_ImageGearCMYKProfilePath)
				s_ImageGearCMYKProfilePath = location + "ig_cmyk_profile.icm";
			if(null == s_ImageGearRGBProfilePath)
				s_ImageGearRGBProfilePath = location + "ig_rgb_profile.icm";

			// This snapshot of the state on entry is what Cancel and unchecking Preview restore
			// the manager from.
			m_EnableOrig = ImGearColorProfileManager.EnableProfiles;
			m_CMYKProfilePathOrig = s_ImageGearCMYKProfilePath;
			m_RGBProfilePathOrig = s_ImageGearRGBProfilePath;
			m_IntentOrig = ImGearColorProfileManager.RenderingIntent;

			m_Enable = m_EnableOrig;
			m_CMYKProfilePath = m_CMYKProfilePathOrig;
			m_RGBProfilePath = m_RGBProfilePathOrig;
			m_Intent = m_IntentOrig;

			foreach(ImGearRenderingIntents intent in Enum.GetValues(typeof(ImGearRenderingIntents)))
				this.cmbRenderingIntents.Items.Add(intent);
			// Selecting the item raises SelectedIndexChanged, which sets m_Intent; Preview is
			// still unchecked here, so nothing is applied yet.
			this.cmbRenderingIntents.SelectedItem = ImGearColorProfileManager.RenderingIntent;
			UpdateControls();
			chkRememberSettings.Checked = true;
			// Checking Preview last raises its handler, which calls ApplySettings once and loads
			// both profile files from the working paths; the setup steps above therefore run
			// without applying anything.
			chkPreview.Checked = true;
		}

		/// <summary>
		/// Checks for potential differences between a colorants (e.g., RGB, ARGB, GrayScale) defined in the specific page
		/// and colorants defined in the host application.
		/// </summary>
		/// <param name="page">ImGearPage object from which colorant information is retrieved.</param>
		public static void CheckColorMismatch(ImGearPage page)
		{
			if(ImGearColorProfileManager.EnableProfiles)
				// The profiles were already activated by user from the GUI => no message should be shown at all.
				return;

			if(ImGearColorProfileActivationMode.Undefined!=GetActivationMode())
				// The profile activation mode was chosen by user before => no message should be shown at all.
				return;

			if(!(page is ImGearRasterPage))
				// We don't display warnings for vector pages.
				return;

			// A raster page with an embedded profile always reaches the prompt; without one, only
			// base color spaces other than the four listed below reach it.
			if(null==((ImGearRasterPage)page).ColorProfile)
			{
				// The ID is masked with BaseMask before matching, so only those bits decide the
				// case.
				switch(page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BaseMask)
				{
				case ImGearColorSpaceIDs.Binary:
				case ImGearColorSpaceIDs.GrayScale:
				case ImGearColorSpaceIDs.Palette:
				case ImGearColorSpaceIDs.Unknown:
					// No ICC profile is embedded => no message should be shown at all.
					return;
				default: break;
				}
			}

			ImGearColorProfileActivationCheck checker = new ImGearColorProfileActivationCheck();
			// Yes enables and loads profiles for this session, and RememberChoice also writes
			// Enable or Disable to the INI file; after that GetActivationMode is no longer
			// Undefined and this prompt is skipped.
			if(System.Windows.Forms.DialogResult.Yes==checker.ShowDialog())
			{
				InitializeAndEnableProfiles();
				if(checker.RememberChoice)
					// The profiles mode is stored in a place where ImageGear Active-X and GeckoActiveX
					// can access it, since these control don't each have their setuo dialog, but rely on
					// of a single one.
					SetActivationMode(ImGearColorProfileActivationMode.Enable);
			}
			else
			{
				if(checker.RememberChoice)
					// The profiles mode is stored in a place where ImageGear Active-X and GeckoActiveX
					// can access it, since these control don't each have their setuo dialog, but rely on
					// of a single one.
					SetActivationMode(ImGearColorProfileActivationMode.Disable);
			}
		}

		/// <summary>
		/// Enables the use of color profiles and initializes them.
		/// The enabling will restart profile-management i.e.
		/// re-use remembered settings or defaults, as if
		/// the host is started for the first time.
		/// </summary>
		public static void InitializeAndEnableProfiles()
		{
			// Profiles are enabled first; if loading below fails, the catch turns them off again.
			ImGearColorProfileManager.EnableProfiles = true;

			ImGearColorProfileManager.RenderingIntent = RetrieveIntent();

			string location = Assembly.GetEntryAssembly().Location;
			int last_backslash = location.LastIndexOf("\\");
			location = location.Remove(last_backslash+1, location.Length-last_backslash-1);

			try
			{
				// A profile is loaded only if the manager does not already hold one. The INI path
				// is used first, and an empty or missing key falls back to the file beside the
				// host executable.
				if(null==ImGearColorProfileManager.CmykProfile)
				{
					s_ImageGearCMYKProfilePath = RetrieveCMYKProfilePath();
					if(null==s_ImageGearCMYKProfilePath)
						s_ImageGearCMYKProfilePath = location + "ig_cmyk_profile.icm";		
					// A missing or unreadable file throws here and ends in the catch, which also
					// skips the RGB load when the CMYK load fails.
					ImGearColorProfileManager.CmykProfile = new ImGearColorProfile(System.IO.File.OpenRead(s_ImageGearCMYKProfilePath));
				}
				if(null==ImGearColorProfileManager.RgbProfile)
				{
					s_ImageGearRGBProfilePath = RetrieveRGBProfilePath();
					if(null==s_ImageGearRGBProfilePath)
						s_ImageGearRGBProfilePath = location + "ig_rgb_profile.icm";					
					ImGearColorProfileManager.RgbProfile = new ImGearColorProfile(System.IO.File.OpenRead(s_ImageGearRGBProfilePath));
				}
			}
			catch(System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("Could not initialize color profiles. " + ex.Message +
					"\n\nICC support has been disabled.", "ICC Profiles", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				// Disable color profile management for the reason of this error.
				ImGearColorProfileManager.EnableProfiles = false;
			}
		}

		/// <summary>
		/// The static path is updated only after the profile loads. On failure a message is shown,
		/// the exception is not rethrown, and both the manager and the static path keep their
		/// previous values.
		/// </summary>
		private void SetCmykProfile(string Path)
		{
			try
			{
				ImGearColorProfileManager.CmykProfile = new ImGearColorProfile(File.OpenRead(Path));
				s_ImageGearCMYKProfilePath = Path;
			}
			catch(Exception ex)
			{
				MessageBox.Show("Could not initialize CMYK color profile. " + ex.Message, "ICC Profiles", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Follows the same pattern as SetCmykProfile, for the RGB profile.
		/// </summary>
		private void SetRgbProfile(string Path)
		{
			try
			{
				ImGearColorProfileManager.RgbProfile = new ImGearColorProfile(File.OpenRead(Path));
				s_ImageGearRGBProfilePath = Path;
			}
			catch(Exception ex)
			{
				MessageBox.Show("Could not initialize RGB color profile. " + ex.Message, "ICC Profiles", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmbRenderingIntents = new System.Windows.Forms.ComboBox();
			this.cancel = new System.Windows.Forms.Button();
			this.okay = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkPreview = new System.Windows.Forms.CheckBox();
			this.chkEnableProfiles = new System.Windows.Forms.CheckBox();
			this.cmdRgbBrowse = new System.Windows.Forms.Button();
			this.cmdCmykBrowse = new System.Windows.Forms.Button();
			this.txtRgbProfile = new System.Windows.Forms.TextBox();
			this.txtCmykProfile = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtRenderingIntents = new System.Windows.Forms.Label();
			this.chkRememberSettings = new System.Windows.Forms.CheckBox();
			this.cmdReset = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmbRenderingIntents
			// 
			this.cmbRenderingIntents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbRenderingIntents.Location = new System.Drawing.Point(107, 55);
			this.cmbRenderingIntents.Name = "cmbRenderingIntents";
			this.cmbRenderingIntents.Size = new System.Drawing.Size(240, 21);
			this.cmbRenderingIntents.TabIndex = 1;
			this.cmbRenderingIntents.SelectedIndexChanged += new System.EventHandler(this.cmbRenderingIntents_SelectedIndexChanged);
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(267, 236);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(75, 27);
			this.cancel.TabIndex = 2;
			this.cancel.Text = "Cancel";
			this.cancel.Click += new System.EventHandler(this.cancel_Click);
			// 
			// okay
			// 
			this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okay.Location = new System.Drawing.Point(180, 236);
			this.okay.Name = "okay";
			this.okay.Size = new System.Drawing.Size(73, 27);
			this.okay.TabIndex = 1;
			this.okay.Text = "OK";
			this.okay.Click += new System.EventHandler(this.okay_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkPreview);
			this.groupBox1.Controls.Add(this.chkEnableProfiles);
			this.groupBox1.Controls.Add(this.cmdRgbBrowse);
			this.groupBox1.Controls.Add(this.cmdCmykBrowse);
			this.groupBox1.Controls.Add(this.txtRgbProfile);
			this.groupBox1.Controls.Add(this.txtCmykProfile);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.cmbRenderingIntents);
			this.groupBox1.Controls.Add(this.txtRenderingIntents);
			this.groupBox1.Controls.Add(this.chkRememberSettings);
			this.groupBox1.Location = new System.Drawing.Point(8, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(399, 210);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Color Profiles";
			// 
			// chkPreview
			// 
			this.chkPreview.Location = new System.Drawing.Point(13, 173);
			this.chkPreview.Name = "chkPreview";
			this.chkPreview.Size = new System.Drawing.Size(294, 21);
			this.chkPreview.TabIndex = 13;
			this.chkPreview.Text = "Preview";
			this.chkPreview.CheckedChanged += new System.EventHandler(this.chkPreview_CheckedChanged);
			// 
			// chkEnableProfiles
			// 
			this.chkEnableProfiles.Location = new System.Drawing.Point(15, 24);
			this.chkEnableProfiles.Name = "chkEnableProfiles";
			this.chkEnableProfiles.Size = new System.Drawing.Size(296, 25);
			this.chkEnableProfiles.TabIndex = 5;
			this.chkEnableProfiles.Text = "Enable color profiles for display";
			this.chkEnableProfiles.CheckedChanged += new System.EventHandler(this.chkEnableProfiles_CheckedChanged);
			// 
			// cmdRgbBrowse
			// 
			this.cmdRgbBrowse.Enabled = false;
			this.cmdRgbBrowse.Location = new System.Drawing.Point(353, 111);
			this.cmdRgbBrowse.Name = "cmdRgbBrowse";
			this.cmdRgbBrowse.Size = new System.Drawing.Size(24, 16);
			this.cmdRgbBrowse.TabIndex = 11;
			this.cmdRgbBrowse.Text = "...";
			this.cmdRgbBrowse.Click += new System.EventHandler(this.cmdRgbBrowse_Click);
			// 
			// cmdCmykBrowse
			// 
			this.cmdCmykBrowse.Enabled = false;
			this.cmdCmykBrowse.Location = new System.Drawing.Point(353, 86);
			this.cmdCmykBrowse.Name = "cmdCmykBrowse";
			this.cmdCmykBrowse.Size = new System.Drawing.Size(24, 16);
			this.cmdCmykBrowse.TabIndex = 10;
			this.cmdCmykBrowse.Text = "...";
			this.cmdCmykBrowse.Click += new System.EventHandler(this.cmdCmykBrowse_Click);
			// 
			// txtRgbProfile
			// 
			this.txtRgbProfile.Enabled = false;
			this.txtRgbProfile.Location = new System.Drawing.Point(107, 107);
			this.txtRgbProfile.Name = "txtRgbProfile";
			this.txtRgbProfile.ReadOnly = true;
			this.txtRgbProfile.Size = new System.Drawing.Size(240, 20);
			this.txtRgbProfile.TabIndex = 9;
			// 
			// txtCmykProfile
			// 
			this.txtCmykProfile.Enabled = false;
			this.txtCmykProfile.Location = new System.Drawing.Point(107, 83);
			this.txtCmykProfile.Name = "txtCmykProfile";
			this.txtCmykProfile.ReadOnly = true;
			this.txtCmykProfile.Size = new System.Drawing.Size(240, 20);
			this.txtCmykProfile.TabIndex = 8;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(15, 111);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 7;
			this.label2.Text = "RGB profile:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(15, 86);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "CMYK profile:";
			// 
			// txtRenderingIntents
			// 
			this.txtRenderingIntents.AutoSize = true;
			this.txtRenderingIntents.Location = new System.Drawing.Point(15, 61);
			this.txtRenderingIntents.Name = "txtRenderingIntents";
			this.txtRenderingIntents.Size = new System.Drawing.Size(86, 13);
			this.txtRenderingIntents.TabIndex = 12;
			this.txtRenderingIntents.Text = "Rendering Intent";
			// 
			// chkRememberSettings
			// 
			this.chkRememberSettings.Location = new System.Drawing.Point(13, 139);
			this.chkRememberSettings.Name = "chkRememberSettings";
			this.chkRememberSettings.Size = new System.Drawing.Size(296, 27);
			this.chkRememberSettings.TabIndex = 5;
			this.chkRememberSettings.Text = "Remember these settings for the next session";
			// 
			// cmdReset
			// 
			this.cmdReset.Location = new System.Drawing.Point(80, 236);
			this.cmdReset.Name = "cmdReset";
			this.cmdReset.Size = new System.Drawing.Size(87, 27);
			this.cmdReset.TabIndex = 7;
			this.cmdReset.Text = "Set defaults";
			this.cmdReset.Click += new System.EventHandler(this.cmdReset_Click);
			// 
			// ImGearColorProfileSettings
			// 
			this.AcceptButton = this.okay;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(506, 322);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.okay);
			this.Controls.Add(this.cmdReset);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImGearColorProfileSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Color Profile Settings";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// m_Enable follows the check box, and UpdateControls then enables or disables the profile
		/// fields to match.
		/// </summary>
		private void chkEnableProfiles_CheckedChanged(object sender, System.EventArgs e)
		{
			m_Enable = chkEnableProfiles.Checked;
			UpdateControls();
			if(chkPreview.Checked)
				ApplySettings();
		}

		/// <summary>
		/// A new OpenFileDialog is shown each time; only OK changes the working path, which is
		/// applied at once when Preview is on.
		/// </summary>
		private void cmdCmykBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Color Profiles (*.icm;*.icc)|*.icm;*.icc|All files (*.*)|*.*";
			dlg.FilterIndex = 0;
			if(DialogResult.OK==dlg.ShowDialog())
			{
				m_CMYKProfilePath = dlg.FileName;
				UpdateControls();
				if(chkPreview.Checked)
					ApplySettings();
			}
		}

		private void cmdRgbBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Color Profiles (*.icm;*.icc)|*.icm;*.icc|All files (*.*)|*.*";
			dlg.FilterIndex = 0;
			if(DialogResult.OK==dlg.ShowDialog())
			{
				m_RGBProfilePath = dlg.FileName;
				UpdateControls();
				if(chkPreview.Checked)
					ApplySettings();
			}
		}

		private void cmbRenderingIntents_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedItem holds a boxed ImGearRenderingIntents value, because the constructor
			// filled the combo with the enum's values.
			m_Intent = (ImGearRenderingIntents)cmbRenderingIntents.SelectedItem;
			if(chkPreview.Checked)
				ApplySettings();
		}

		private void cancel_Click(object sender, System.EventArgs e)
		{
			// The snapshot is copied back into the working copy and applied, so previewed changes
			// are undone in the manager and the view as the Cancel button closes the dialog.
			m_Enable = m_EnableOrig;
			m_CMYKProfilePath = m_CMYKProfilePathOrig;
			m_RGBProfilePath = m_RGBProfilePathOrig;
			m_Intent = m_IntentOrig;
			ApplySettings();
		}

		private void okay_Click(object sender, System.EventArgs e)
		{
			// ApplySettings runs again here so the manager holds the working copy even when
			// Preview was off; the mode stored below is then read back from the manager.
			ApplySettings();

			ImGearColorProfileActivationMode mode;

			// When checked, the mode and intent come from the manager and the paths from the
			// working copy. When unchecked, the keys are written empty and the mode is set to
			// Undefined, so a later CheckColorMismatch can prompt again.
			if(chkRememberSettings.Checked)
			{
				mode = ImGearColorProfileManager.EnableProfiles ? 
					ImGearColorProfileActivationMode.Enable : ImGearColorProfileActivationMode.Disable;
				StoreIntent(ImGearColorProfileManager.RenderingIntent);
				StoreRGBProfilePath(m_RGBProfilePath);
				StoreCMYKProfilePath(m_CMYKProfilePath);
			}
			else
			{
				mode = ImGearColorProfileActivationMode.Undefined;
				ResetIntent();
				ResetRGBProfilePath();
				ResetCMYKProfilePath();
			}

			// The color profile options preferences are stored in a place where ImageGear Active-X and GeckoActiveX
			// can access it, since these controls don't each have their setup dialog, but rather rely on
			// the single dialog presented here.
			SetActivationMode(mode);
		}

		private void ApplySettings()
		{
			// The Enable setting is read from m_Enable, which the CheckedChanged handler keeps
			// equal to the check box and Cancel restores.
			ImGearColorProfileManager.EnableProfiles = m_Enable;
			// Both profile files are reopened and reloaded on every call, even when their paths
			// have not changed; a failed load leaves the previous profile in place.
			SetRgbProfile(m_RGBProfilePath);
			SetCmykProfile(m_CMYKProfilePath);
			ImGearColorProfileManager.RenderingIntent = m_Intent;

			// m_PageView may be null, in which case the settings are applied without a repaint.
			if(null!=m_PageView)
				m_PageView.Update();
		}

		private void UpdateControls()
		{
			// Setting Checked raises chkEnableProfiles_CheckedChanged only when the value changes.
			// That handler calls back here, and the second pass writes the same values, so the
			// recursion stops after one level.
			chkEnableProfiles.Checked = m_Enable;
			txtCmykProfile.Text = m_CMYKProfilePath;
			txtRgbProfile.Text = m_RGBProfilePath;
			cmbRenderingIntents.SelectedItem = m_Intent;

			// The profile fields follow the check box, which was just set from m_Enable.
			cmbRenderingIntents.Enabled = chkEnableProfiles.Checked;
			txtCmykProfile.Enabled = chkEnableProfiles.Checked;
			cmdCmykBrowse.Enabled = chkEnableProfiles.Checked;
			txtRgbProfile.Enabled = chkEnableProfiles.Checked;
			cmdRgbBrowse.Enabled = chkEnableProfiles.Checked;
		}

		private void cmdReset_Click(object sender, System.EventArgs e)
		{
			// Resets the working copy to the default files beside the host executable and to the
			// enum's zero value, but leaves Enable as it is.
			string location = Assembly.GetEntryAssembly().Location;
			int last_backslash = location.LastIndexOf("\\");
			location = location.Remove(last_backslash+1, location.Length-last_backslash-1);
			m_CMYKProfilePath = location + "ig_cmyk_profile.icm";
			m_RGBProfilePath = location + "ig_rgb_profile.icm";
			m_Intent = default(ImGearRenderingIntents);
			UpdateControls();
			if(chkPreview.Checked)
				ApplySettings();
		}

		private void chkPreview_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkPreview.Checked)
			{
				ApplySettings();
			}
			else
			{
				// Unchecking writes the snapshot straight into the manager but keeps the working
				// copy, so checking Preview again reapplies the edits made so far.
				ImGearColorProfileManager.EnableProfiles = m_EnableOrig;
				SetRgbProfile(m_RGBProfilePathOrig);
				SetCmykProfile(m_CMYKProfilePathOrig);
				ImGearColorProfileManager.RenderingIntent = m_IntentOrig;

				if(null!=m_PageView)
					m_PageView.Update();
			}
		}

		/// <summary>
		/// These are P/Invoke declarations for the kernel32 INI-file functions used to read and
		/// write the settings below.
		/// </summary>
		internal class Win32
		{
			// Private profile functions.
			[DllImport("Kernel32.dll", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Auto)]
			public static extern int GetPrivateProfileString(string sSection, string sKey, string sDefault, System.Text.StringBuilder sString, int iSize, string sFile);
			[DllImport("Kernel32.dll", EntryPoint = "WritePrivateProfileString", CharSet = CharSet.Auto)]
			public static extern bool WritePrivateProfileString(string sSection, string sKey, string sString, string sFile);
		}

		private static string GetINIFileName()
		{
			// The INI file sits beside this library rather than the host executable: the three
			// characters after the last dot are replaced, e.g. C:\App\Lib.dll becomes
			// C:\App\Lib.ini.
			string path = Assembly.GetExecutingAssembly().Location;
			int extension = path.LastIndexOf(".");
			path = path.Remove(extension+1, 3) + "ini";
			return path;
		}

		private static string GetIniString(string key, string defaultValue)
		{
			// A 255-character buffer is passed for the native call to fill.
			System.Text.StringBuilder buffer = new System.Text.StringBuilder(255);
			// When the key or the file is absent, the native call copies defaultValue into the
			// buffer, so callers get their default string back.
			Win32.GetPrivateProfileString(IniSection, key, defaultValue, buffer, 255, GetINIFileName());
			return buffer.ToString();
		}

		/// <summary>
		/// The profiles mode is stored in a place where ImageGear Active-X and GeckoActiveX
		/// can access it, as well as a hypothetical host implementation.
		/// </summary>
		public static ImGearColorProfileActivationMode GetActivationMode()
		{
			// Undefined is the fallback both for a missing key and for stored text that is not one
			// of the enum's names, because Enum.Parse then throws and the catches leave mode
			// unchanged.
			ImGearColorProfileActivationMode mode = ImGearColorProfileActivationMode.Undefined;
			string stored_mode = GetIniString(IniModeKey, ImGearColorProfileActivationMode.Undefined.ToString());

			try
			{
				mode = (ImGearColorProfileActivationMode)Enum.Parse(typeof(ImGearColorProfileActivationMode), stored_mode);
			}
			catch(FormatException) {} // Ignore invalid strings => reset them back
			catch(ArgumentException) {} // Ignore invalid strings => reset them back
			return mode;
		}

		private static ImGearRenderingIntents RetrieveIntent()
		{
			ImGearRenderingIntents intent = default(ImGearRenderingIntents);
			// A key cleared by ResetIntent reads back as an empty string; Enum.Parse throws
			// ArgumentException on it, so the enum's zero value is returned.
			string storedIntent = GetIniString(IniIntentKey, default(ImGearRenderingIntents).ToString());

			try
			{
				intent = (ImGearRenderingIntents)Enum.Parse(typeof(ImGearRenderingIntents), storedIntent);
			}
			catch(FormatException) {} // Ignore invalid strings => reset them back
			catch(ArgumentException) {} // Ignore invalid strings => reset them back
			return intent;
		}

		private static string RetrieveRGBProfilePath()
		{
			// An empty string, whether from a missing key or one cleared by ResetRGBProfilePath,
			// is mapped to null, which InitializeAndEnableProfiles treats as a request for the
			// default file.
			string path = GetIniString(IniRGBProfilePathKey, "");
			if(""==path) path = null;
			return path;
		}

		private static string RetrieveCMYKProfilePath()
		{
			// An empty value maps to null in the same way, for the CMYK key.
			string path = GetIniString(IniCMYKProfilePathKey, "");
			if(""==path) path = null;
			return path;
		}

		/// <summary>
		/// The profiles mode is stored in a place where ImageGear Active-X and GeckoActiveX
		/// can access it, as well as a hypotetical host implementation.
		/// </summary>
		public static void SetActivationMode(ImGearColorProfileActivationMode mode)
		{
			// The enum name is stored as text, e.g. Enable, which GetActivationMode parses back.
			Win32.WritePrivateProfileString(IniSection, IniModeKey, mode.ToString(), GetINIFileName());
		}

		private static void StoreIntent(ImGearRenderingIntents intent)
		{
			Win32.WritePrivateProfileString(IniSection, IniIntentKey, intent.ToString(), GetINIFileName());
		}

		private static void ResetIntent()
		{
			// Writing an empty string leaves the key present but blank, which RetrieveIntent reads
			// as no stored value.
			Win32.WritePrivateProfileString(IniSection, IniIntentKey, "", GetINIFileName());
		}

		private static void StoreRGBProfilePath(string path)
		{
			Win32.WritePrivateProfileString(IniSection, IniRGBProfilePathKey, path, GetINIFileName());
		}

		private static void ResetRGBProfilePath()
		{
			Win32.WritePrivateProfileString(IniSection, IniRGBProfilePathKey, "", GetINIFileName());
		}

		private static void StoreCMYKProfilePath(string path)
		{
			Win32.WritePrivateProfileString(IniSection, IniCMYKProfilePathKey, path, GetINIFileName());
		}

		private static void ResetCMYKProfilePath()
		{
			Win32.WritePrivateProfileString(IniSection, IniCMYKProfilePathKey, "", GetINIFileName());
		}

		/// <summary>
		/// These are the section and key names in the INI file; the readers and writers must use
		/// the same strings.
		/// </summary>
		private const string IniSection				= "ColorProfiles";
		private const string IniModeKey				= "ColorProfileMode";
		private const string IniIntentKey				= "ColorProfileIntent";
		private const string IniRGBProfilePathKey		= "RGBColorProfilePath";
		private const string IniCMYKProfilePathKey	= "CMYKColorProfilePath";

		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.ComboBox cmbRenderingIntents;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkEnableProfiles;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtCmykProfile;
		private System.Windows.Forms.Button cmdCmykBrowse;
		private System.Windows.Forms.Button cmdRgbBrowse;
		private System.Windows.Forms.TextBox txtRgbProfile;
		private System.Windows.Forms.Label txtRenderingIntents;
		private ImGearPageView m_PageView;
		private System.Windows.Forms.CheckBox chkRememberSettings;
		private System.Windows.Forms.Button cmdReset;
		private System.Windows.Forms.CheckBox chkPreview;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// This working copy is edited by the controls and pushed to the manager by ApplySettings.
		/// </summary>
		private bool m_Enable = false;
		private string m_CMYKProfilePath = null;
		private string m_RGBProfilePath = null;
		private ImGearRenderingIntents m_Intent = default(ImGearRenderingIntents);

		/// <summary>
		/// These hold the values on entry to the dialog and are restored by Cancel and when Preview
		/// is unchecked.
		/// </summary>
		private bool m_EnableOrig = false;
		private string m_CMYKProfilePathOrig = null;
		private string m_RGBProfilePathOrig = null;
		private ImGearRenderingIntents m_IntentOrig = default(ImGearRenderingIntents);

		/// <summary>
		/// These are shared by every dialog instance and by the static methods, and hold the
		/// profile paths last loaded into the manager or the defaults set by the constructor.
		/// </summary>
		private static string s_ImageGearCMYKProfilePath = null;
		private static string s_ImageGearRGBProfilePath = null;
	}
}
