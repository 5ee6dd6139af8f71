/*
 * Collects the target location, format, page index, saving mode, thumbnail settings and raster
 * conversion mode for saving one page. The constructor asks which formats can save the page
 * locally and remotely, builds a file picker for each, and limits thumbnail size to the page size.
 * Browse opens the picker for the selected location and records the path and format. OK copies the
 * remaining choices into fields that the caller reads after the dialog closes. Changing the
 * conversion mode rebuilds both format lists and both pickers, and clears the chosen path.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ImageGear.Formats;
using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Dialog for choosing where and how a page is saved.
	/// </summary>
	internal class IGSavePageBox : System.Windows.Forms.Form
	{
		/// <summary>
		/// Static, so it is shared by every instance: the folder of the last local file picked
		/// becomes the starting folder of the next dialog's local picker.
		/// </summary>
		private static string initialDir = "";
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.GroupBox locationBox;
		private System.Windows.Forms.Button browse;
		private System.Windows.Forms.Label storeTypeTitle;
		private System.Windows.Forms.RadioButton localType;
		private System.Windows.Forms.RadioButton remoteType;
		private System.Windows.Forms.Label pathHead;
		private System.Windows.Forms.TextBox filePath;
		private System.Windows.Forms.Label pathTitleHead;
		private System.Windows.Forms.Label pageNumberTitle;
		private System.Windows.Forms.Label pageNumberHead;
		private System.Windows.Forms.NumericUpDown pageNumber;
		private System.Windows.Forms.GroupBox optionsBox;
		private System.Windows.Forms.ComboBox savingModesBox;
		private System.Windows.Forms.Label savingModeHead;
		private System.Windows.Forms.Label savingModeTitle;
		/// <summary>
		/// Set when a file is picked, or on a location switch while a path is shown. It is reset to
		/// default when the conversion mode changes.
		/// </summary>
		private ImGearSavingFormats savingFormat;
		private ImGearSavingModes savingMode;
		/// <summary>
		/// Created in the constructor. It reflects the dialog's thumbnail and conversion settings
		/// only after OnOkay has written them.
		/// </summary>
		public ImGearSaveOptions saveOptions;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox thmCompressedBox;
		private System.Windows.Forms.CheckBox thmEnableBox;
		private System.Windows.Forms.NumericUpDown thmWidthBox;
		private System.Windows.Forms.NumericUpDown thmHeightBox;
		private System.Windows.Forms.Label rasterConversionModeHead;
		private System.Windows.Forms.ComboBox rasterConversionModeBox;
		private ImGearPage pageToSave;

		private System.ComponentModel.Container components = null;

		private IGLocalFileBox localFileBox = null;
		private IGRemoteFileBox remoteFileBox = null;
		/// <summary>
		/// The matching picker's FormatIndex indexes this array, so the array and the picker must
		/// be rebuilt together.
		/// </summary>
		private IGSavingFormat[] formatsListLocal = null;
		private IGSavingFormat[] formatsListRemote = null;
		/// <summary>
		/// Stays zero until OnOkay reads the page number field.
		/// </summary>
		public int numberOfPage = 0;

		/// <summary>
		/// Public constructor
		/// </summary>
		public IGSavePageBox(ImGearPage page)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Lifting the control's default maximum lets any page index be entered. OnOkay then
			// caps the value at int.MaxValue.
			pageNumber.Maximum = decimal.MaxValue;

			// Retrieve formats which can save pages from page
			formatsListLocal =
				IGSavingFormat.GetAvailable(pageToSave = page, true, ImGearRasterConversionModes.Never);
			formatsListRemote =
				IGSavingFormat.GetAvailable(pageToSave = page, false, ImGearRasterConversionModes.Never);

			// Fill with corresponding modes
			IGControlHelper.FillWithEnumValues(
				savingModesBox, typeof(ImGearSavingModes));
			IGControlHelper.FillWithEnumValues(
				rasterConversionModeBox, typeof(ImGearRasterConversionModes));

			// create file types
			localFileBox = new IGLocalFileBox(formatsListLocal);
			remoteFileBox = new IGRemoteFileBox(formatsListRemote);

			// common titles
			localFileBox.Title = remoteFileBox.Title = this.Text;

			localFileBox.InitialDirectory = initialDir;

			saveOptions = new ImGearSaveOptions();
			thmEnableBox.Checked = saveOptions.Thumbnail.Enabled;

			// Thumbnail size cannot exceed the page. For example, on a page 120 pixels wide, a
			// larger default thumbnail width starts at 120.
			thmWidthBox.Maximum  = page.DIB.Width;
			thmWidthBox.Value	 = Math.Min(saveOptions.Thumbnail.Width, page.DIB.Width);

			thmHeightBox.Maximum = page.DIB.Height;
			thmHeightBox.Value	 = Math.Min(saveOptions.Thumbnail.Height, page.DIB.Height);

			thmCompressedBox.Checked = saveOptions.Thumbnail.Compressed;
		}
		
		/// <summary>
		/// Selected file
		/// </summary>
		public ImGearFile File
		{
			// Follows the radio button, so only the picker for the selected location supplies the
			// file, even if the other picker also holds one.
			get {
				if(localType.Checked)
					return localFileBox.File;
				else
					return remoteFileBox.File;
			}
		}

		/// <summary>
		/// Selected Saving Format
		/// </summary>
		public ImGearSavingFormats SavingFormat
		{
			get { return savingFormat; }
		}

		/// <summary>
		/// Selected saving mode
		/// </summary>
		public ImGearSavingModes SavingMode
		{
			get { return savingMode; }
		}

		/// <summary>
		/// Selected page
		/// </summary>
		public int PageNumber
		{
			get { return numberOfPage; }
		}
		
		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Form Designer support.
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IGSavePageBox));
			this.okay = new System.Windows.Forms.Button();
			this.cancel = new System.Windows.Forms.Button();
			this.locationBox = new System.Windows.Forms.GroupBox();
			this.pageNumberHead = new System.Windows.Forms.Label();
			this.pageNumber = new System.Windows.Forms.NumericUpDown();
			this.pageNumberTitle = new System.Windows.Forms.Label();
			this.browse = new System.Windows.Forms.Button();
			this.storeTypeTitle = new System.Windows.Forms.Label();
			this.localType = new System.Windows.Forms.RadioButton();
			this.remoteType = new System.Windows.Forms.RadioButton();
			this.pathHead = new System.Windows.Forms.Label();
			this.filePath = new System.Windows.Forms.TextBox();
			this.pathTitleHead = new System.Windows.Forms.Label();
			this.optionsBox = new System.Windows.Forms.GroupBox();
			this.rasterConversionModeHead = new System.Windows.Forms.Label();
			this.rasterConversionModeBox = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.thmHeightBox = new System.Windows.Forms.NumericUpDown();
			this.thmWidthBox = new System.Windows.Forms.NumericUpDown();
			this.thmCompressedBox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.thmEnableBox = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.savingModesBox = new System.Windows.Forms.ComboBox();
			this.savingModeHead = new System.Windows.Forms.Label();
			this.savingModeTitle = new System.Windows.Forms.Label();
			this.locationBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pageNumber)).BeginInit();
			this.optionsBox.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.thmHeightBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.thmWidthBox)).BeginInit();
			this.SuspendLayout();
			// 
			// okay
			// 
			this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okay.Enabled = false;
			this.okay.Location = new System.Drawing.Point(213, 522);
			this.okay.Name = "okay";
			this.okay.Size = new System.Drawing.Size(75, 23);
			this.okay.TabIndex = 2;
			this.okay.Text = "Ok";
			this.okay.Click += new System.EventHandler(this.OnOkay);
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(300, 522);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(75, 23);
			this.cancel.TabIndex = 3;
			this.cancel.Text = "Cancel";
			// 
			// locationBox
			// 
			this.locationBox.Controls.Add(this.pageNumberHead);
			this.locationBox.Controls.Add(this.pageNumber);
			this.locationBox.Controls.Add(this.pageNumberTitle);
			this.locationBox.Controls.Add(this.browse);
			this.locationBox.Controls.Add(this.storeTypeTitle);
			this.locationBox.Controls.Add(this.localType);
			this.locationBox.Controls.Add(this.remoteType);
			this.locationBox.Controls.Add(this.pathHead);
			this.locationBox.Controls.Add(this.filePath);
			this.locationBox.Controls.Add(this.pathTitleHead);
			this.locationBox.Location = new System.Drawing.Point(8, 8);
			this.locationBox.Name = "locationBox";
			this.locationBox.Size = new System.Drawing.Size(368, 264);
			this.locationBox.TabIndex = 0;
			this.locationBox.TabStop = false;
			this.locationBox.Text = "General";
			// 
			// pageNumberHead
			// 
			this.pageNumberHead.Location = new System.Drawing.Point(24, 224);
			this.pageNumberHead.Name = "pageNumberHead";
			this.pageNumberHead.Size = new System.Drawing.Size(256, 16);
			this.pageNumberHead.TabIndex = 8;
			this.pageNumberHead.Text = "Zero-based &number (index) of page to be saved:";
			// 
			// pageNumber
			// 
			this.pageNumber.Location = new System.Drawing.Point(280, 224);
			this.pageNumber.Name = "pageNumber";
			this.pageNumber.Size = new System.Drawing.Size(64, 20);
			this.pageNumber.TabIndex = 9;
			// 
			// pageNumberTitle
			// 
			this.pageNumberTitle.Location = new System.Drawing.Point(12, 176);
			this.pageNumberTitle.Name = "pageNumberTitle";
			this.pageNumberTitle.Size = new System.Drawing.Size(344, 40);
			this.pageNumberTitle.TabIndex = 7;
			this.pageNumberTitle.Text = "Select the page number to save at within a multipage file.  The page will be saved" +
				" according to the saving mode specified below.  For a single page file, leave th" +
				"e page number at 0.";
			// 
			// browse
			// 
			this.browse.Location = new System.Drawing.Point(280, 144);
			this.browse.Name = "browse";
			this.browse.Size = new System.Drawing.Size(64, 22);
			this.browse.TabIndex = 6;
			this.browse.Text = "B&rowse ...";
			this.browse.Click += new System.EventHandler(this.BrowseForFile);
			// 
			// storeTypeTitle
			// 
			this.storeTypeTitle.Location = new System.Drawing.Point(16, 16);
			this.storeTypeTitle.Name = "storeTypeTitle";
			this.storeTypeTitle.Size = new System.Drawing.Size(344, 32);
			this.storeTypeTitle.TabIndex = 0;
			this.storeTypeTitle.Text = "Choose the type of location where the file will be saved. This will affect how th" +
				"e selected file will be stored (locally or to remote store).";
			// 
			// localType
			// 
			this.localType.Checked = true;
			this.localType.Location = new System.Drawing.Point(24, 48);
			this.localType.Name = "localType";
			this.localType.Size = new System.Drawing.Size(264, 16);
			this.localType.TabIndex = 1;
			this.localType.TabStop = true;
			this.localType.Text = "&Local File System";
			this.localType.CheckedChanged += new System.EventHandler(this.FileTypeChanged);
			// 
			// remoteType
			// 
			this.remoteType.Location = new System.Drawing.Point(24, 64);
			this.remoteType.Name = "remoteType";
			this.remoteType.Size = new System.Drawing.Size(264, 16);
			this.remoteType.TabIndex = 2;
			this.remoteType.Text = "R&emote (Internet, Local Area Network and etc.)";
			this.remoteType.CheckedChanged += new System.EventHandler(this.FileTypeChanged);
			// 
			// pathHead
			// 
			this.pathHead.Location = new System.Drawing.Point(24, 144);
			this.pathHead.Name = "pathHead";
			this.pathHead.Size = new System.Drawing.Size(40, 16);
			this.pathHead.TabIndex = 4;
			this.pathHead.Text = "&Path:";
			// 
			// filePath
			// 
			this.filePath.Location = new System.Drawing.Point(64, 144);
			this.filePath.Name = "filePath";
			this.filePath.ReadOnly = true;
			this.filePath.Size = new System.Drawing.Size(208, 20);
			this.filePath.TabIndex = 5;
			this.filePath.TextChanged += new System.EventHandler(this.FilePathChanged);
			// 
			// pathTitleHead
			// 
			this.pathTitleHead.Location = new System.Drawing.Point(16, 88);
			this.pathTitleHead.Name = "pathTitleHead";
			this.pathTitleHead.Size = new System.Drawing.Size(344, 56);
			this.pathTitleHead.TabIndex = 3;
			this.pathTitleHead.Text = resources.GetString("pathTitleHead.Text");
			// 
			// optionsBox
			// 
			this.optionsBox.Controls.Add(this.rasterConversionModeHead);
			this.optionsBox.Controls.Add(this.rasterConversionModeBox);
			this.optionsBox.Controls.Add(this.groupBox1);
			this.optionsBox.Controls.Add(this.savingModesBox);
			this.optionsBox.Controls.Add(this.savingModeHead);
			this.optionsBox.Controls.Add(this.savingModeTitle);
			this.optionsBox.Location = new System.Drawing.Point(8, 280);
			this.optionsBox.Name = "optionsBox";
			this.optionsBox.Size = new System.Drawing.Size(368, 227);
			this.optionsBox.TabIndex = 1;
			this.optionsBox.TabStop = false;
			this.optionsBox.Text = "Options";
			// 
			// rasterConversionModeHead
			// 
			this.rasterConversionModeHead.Location = new System.Drawing.Point(24, 80);
			this.rasterConversionModeHead.Name = "rasterConversionModeHead";
			this.rasterConversionModeHead.Size = new System.Drawing.Size(127, 16);
			this.rasterConversionModeHead.TabIndex = 3;
			this.rasterConversionModeHead.Text = "Allow raster conversion:";
			// 
			// rasterConversionModeBox
			// 
			this.rasterConversionModeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.rasterConversionModeBox.ItemHeight = 13;
			this.rasterConversionModeBox.Location = new System.Drawing.Point(174, 78);
			this.rasterConversionModeBox.Name = "rasterConversionModeBox";
			this.rasterConversionModeBox.Size = new System.Drawing.Size(170, 21);
			this.rasterConversionModeBox.TabIndex = 4;
			this.rasterConversionModeBox.SelectedIndexChanged += new System.EventHandler(this.rasterConversionModeBox_SelectedIndexChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.thmHeightBox);
			this.groupBox1.Controls.Add(this.thmWidthBox);
			this.groupBox1.Controls.Add(this.thmCompressedBox);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.thmEnableBox);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Location = new System.Drawing.Point(13, 110);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(340, 104);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Thumbnail (if supported by image format)";
			this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
			// 
			// thmHeightBox
			// 
			this.thmHeightBox.Location = new System.Drawing.Point(180, 49);
			this.thmHeightBox.Name = "thmHeightBox";
			this.thmHeightBox.Size = new System.Drawing.Size(153, 20);
			this.thmHeightBox.TabIndex = 5;
			// 
			// thmWidthBox
			// 
			this.thmWidthBox.Location = new System.Drawing.Point(180, 21);
			this.thmWidthBox.Name = "thmWidthBox";
			this.thmWidthBox.Size = new System.Drawing.Size(153, 20);
			this.thmWidthBox.TabIndex = 4;
			// 
			// thmCompressedBox
			// 
			this.thmCompressedBox.Location = new System.Drawing.Point(93, 76);
			this.thmCompressedBox.Name = "thmCompressedBox";
			this.thmCompressedBox.Size = new System.Drawing.Size(234, 21);
			this.thmCompressedBox.TabIndex = 3;
			this.thmCompressedBox.Text = "Compressed";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(93, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(60, 21);
			this.label1.TabIndex = 1;
			this.label1.Text = "Width:";
			// 
			// thmEnableBox
			// 
			this.thmEnableBox.Location = new System.Drawing.Point(13, 21);
			this.thmEnableBox.Name = "thmEnableBox";
			this.thmEnableBox.Size = new System.Drawing.Size(74, 21);
			this.thmEnableBox.TabIndex = 0;
			this.thmEnableBox.Text = "Enable";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(93, 49);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(60, 20);
			this.label2.TabIndex = 1;
			this.label2.Text = "Height:";
			// 
			// savingModesBox
			// 
			this.savingModesBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.savingModesBox.ItemHeight = 13;
			this.savingModesBox.Location = new System.Drawing.Point(112, 48);
			this.savingModesBox.Name = "savingModesBox";
			this.savingModesBox.Size = new System.Drawing.Size(232, 21);
			this.savingModesBox.TabIndex = 2;
			// 
			// savingModeHead
			// 
			this.savingModeHead.Location = new System.Drawing.Point(24, 50);
			this.savingModeHead.Name = "savingModeHead";
			this.savingModeHead.Size = new System.Drawing.Size(88, 16);
			this.savingModeHead.TabIndex = 1;
			this.savingModeHead.Text = "Saving &mode:";
			// 
			// savingModeTitle
			// 
			this.savingModeTitle.Location = new System.Drawing.Point(16, 16);
			this.savingModeTitle.Name = "savingModeTitle";
			this.savingModeTitle.Size = new System.Drawing.Size(336, 32);
			this.savingModeTitle.TabIndex = 0;
			this.savingModeTitle.Text = "Select the way in which page should be saved. For multipage files this gives the" +
				" opportunity to add or replace a particular page.";
			// 
			// IGSavePageBox
			// 
			this.AcceptButton = this.okay;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(383, 553);
			this.Controls.Add(this.okay);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.optionsBox);
			this.Controls.Add(this.locationBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGSavePageBox";
			this.ShowInTaskbar = false;
			this.Text = "Save Page";
			this.Load += new System.EventHandler(this.IGSavePageBox_Load);
			this.locationBox.ResumeLayout(false);
			this.locationBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pageNumber)).EndInit();
			this.optionsBox.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.thmHeightBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.thmWidthBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void FilePathChanged(object sender, System.EventArgs args)
		{
			// OK is enabled only when a path is shown. filePath is read-only, so only Browse, a
			// location switch or a conversion mode change alter it.
			okay.Enabled = 0 < filePath.Text.Length;
		}

		private void BrowseForFile(object sender, System.EventArgs e)
		{
			if(localType.Checked)
			{
				// For Local File
				if(DialogResult.OK == localFileBox.ShowDialog(this))
				{
					filePath.Text = localFileBox.File.Path;
					// FormatIndex selects from the same list that built localFileBox.
					savingFormat = formatsListLocal[localFileBox.FormatIndex].ID;
					// Remembers the folder including its trailing backslash, so C:\img\a.tif gives
					// C:\img\. A path with no backslash leaves initialDir unchanged.
					int i = filePath.Text.LastIndexOf('\\');
					if(i != -1) initialDir = filePath.Text.Substring(0, i) + "\\";
				}
			}
			else
			{
				// For Remote File
				if(DialogResult.OK ==
					remoteFileBox.ShowDialog(this))
				{
					filePath.Text = remoteFileBox.File.Path;
					savingFormat = formatsListRemote[remoteFileBox.FormatIndex].ID;
				}
			}
		}

		private void OnOkay(object sender, System.EventArgs args)
		{
			// Text is used rather than Value, so an edit the control has not yet committed is
			// still picked up; an empty field keeps the previous page number, and a number past the
			// int range stops at int.MaxValue.
			if(0 < pageNumber.Text.Length) numberOfPage = (int)Math.Min(decimal.Parse(pageNumber.Text), int.MaxValue);
			savingMode = (ImGearSavingModes)savingModesBox.SelectedItem;

			saveOptions.Thumbnail.Enabled = thmEnableBox.Checked;
			// When thumbnails are disabled, the stored width, height and compression are left as
			// they were.
			if(saveOptions.Thumbnail.Enabled)
			{
				saveOptions.Thumbnail.Width  = (int)thmWidthBox.Value;
				saveOptions.Thumbnail.Height = (int)thmHeightBox.Value;
				saveOptions.Thumbnail.Compressed = thmCompressedBox.Checked;
			}
			saveOptions.ConversionMode = (ImGearRasterConversionModes)rasterConversionModeBox.SelectedItem;
		}

		private void FileTypeChanged(object sender, System.EventArgs e)
		{
			// Shows the path already picked for the newly chosen location type, so switching back
			// and forth keeps each selection, with the format chosen in the same box. This runs for
			// both radio buttons on a single switch, and gives the same result each time.
			filePath.Text = File.Path;
			if(0 < filePath.Text.Length)
				savingFormat = localType.Checked ? formatsListLocal[localFileBox.FormatIndex].ID : formatsListRemote[remoteFileBox.FormatIndex].ID;
		}

		private void groupBox1_Enter(object sender, System.EventArgs e)
		{
		
		}

		private void IGSavePageBox_Load(object sender, System.EventArgs e)
		{
		
		}

		private void rasterConversionModeBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ImGearRasterConversionModes  rasterMode = (ImGearRasterConversionModes)rasterConversionModeBox.SelectedItem;
			// A new conversion mode can change which formats are available, so both lists and
			// pickers are rebuilt and any earlier pick is dropped. Clearing the path disables OK
			// through FilePathChanged.
			formatsListLocal = IGSavingFormat.GetAvailable(pageToSave, true, rasterMode);
			formatsListRemote = IGSavingFormat.GetAvailable(pageToSave, false, rasterMode);
			filePath.Text = "";
			savingFormat = default(ImGearSavingFormats);

			// create file types
			localFileBox = new IGLocalFileBox(formatsListLocal);
			remoteFileBox = new IGRemoteFileBox(formatsListRemote);
			// The new pickers get the dialog title again, but the local picker is not given
			// initialDir here.
			localFileBox.Title = remoteFileBox.Title = this.Text;
		}
	}
}
