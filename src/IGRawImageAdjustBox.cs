/*
 * A modal dialog for adjusting the white balance, exposure, shadows and orientation of a camera
 * raw page, with a live preview. The constructor reads the as-shot settings from the page's DCRAW
 * Exif metadata into a Transformation and copies it as the working one. It also makes a downscaled
 * copy of the page for the preview. Each control handler edits the working copy and re-renders the
 * preview, and OK applies the same settings to the full page. The track flags mute handlers while
 * code writes to a control's partner, so a text box and its trackbar do not trigger each other.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;

using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms {

	internal class IGRawImageAdjustBox : System.Windows.Forms.Form {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.GroupBox whiteBalanceGroup;
		private System.Windows.Forms.PictureBox previewBox;
		private System.Windows.Forms.Label presetLabel;
		private System.Windows.Forms.Label temperatureLabel;
		private System.Windows.Forms.Label tintLabel;
		private System.Windows.Forms.ComboBox presets;
		private System.Windows.Forms.TextBox tint;
		private System.Windows.Forms.GroupBox toneBox;
		private System.Windows.Forms.Label shadowsLabel;
		private System.Windows.Forms.Label exposureLabel;
		private System.Windows.Forms.TextBox shadows;
		private System.Windows.Forms.TextBox exposure;
		private System.Windows.Forms.TextBox temperature;
		private System.Windows.Forms.TrackBar tintBar;
		private System.Windows.Forms.TrackBar temperatureBar;
		private System.Windows.Forms.GroupBox previewLayoutBox;
		private System.Windows.Forms.RadioButton layoutRotated90CCW;
		private System.Windows.Forms.RadioButton layoutRotated180;
		private System.Windows.Forms.RadioButton layoutRotated90CW;
		private System.Windows.Forms.RadioButton layoutOriginal;
		/// <summary>
		/// When false, the matching handlers do nothing, so programmatic writes to controls neither
		/// re-render nor re-enter each other.
		/// </summary>
		private bool trackToneChanges = true;
		private bool trackWhiteBalanceChanges = true;
		private bool trackLayoutChanges = true;
		private ImGearRasterPage sourcePage;
		private ImGearRasterPage previewPage;
		private Transformation asShotTransformation;
		/// <summary>
		/// A member-wise copy, so it shares the Illuminant objects with asShotTransformation. The
		/// dialog only replaces its value fields, which leaves the as-shot settings intact for the
		/// AsShot preset.
		/// </summary>
		private Transformation currTransformation;
		private static readonly string asShotPreset = "AsShot";
		private static readonly string customPreset = "Custom";
		/// <summary>
		/// Each column of a camera calibration matrix read from metadata has this many rows.
		/// </summary>
		private static readonly int XYZPlanesQty = 3;

		/// <summary>
		/// Order matters: the controls must exist before preview sizing reads previewBox, and both
		/// transformations must exist before FillControls triggers the handlers.
		/// </summary>
		public IGRawImageAdjustBox(ImGearRasterPage page) {
			sourcePage = page;

			InitializeComponent();
			CreateColorConversionAttribs();
			CreatePreviewAttribs();
			FillControls();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
				// The preview bitmaps are created by UpdatePreviewBox and are not in components,
				// so the last one is released here.
				if(null != previewBox.Image) previewBox.Image.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.okay = new System.Windows.Forms.Button();
			this.whiteBalanceGroup = new System.Windows.Forms.GroupBox();
			this.tintBar = new System.Windows.Forms.TrackBar();
			this.temperatureBar = new System.Windows.Forms.TrackBar();
			this.presets = new System.Windows.Forms.ComboBox();
			this.presetLabel = new System.Windows.Forms.Label();
			this.tint = new System.Windows.Forms.TextBox();
			this.temperatureLabel = new System.Windows.Forms.Label();
			this.tintLabel = new System.Windows.Forms.Label();
			this.temperature = new System.Windows.Forms.TextBox();
			this.previewBox = new System.Windows.Forms.PictureBox();
			this.toneBox = new System.Windows.Forms.GroupBox();
			this.shadowsLabel = new System.Windows.Forms.Label();
			this.exposureLabel = new System.Windows.Forms.Label();
			this.shadows = new System.Windows.Forms.TextBox();
			this.exposure = new System.Windows.Forms.TextBox();
			this.previewLayoutBox = new System.Windows.Forms.GroupBox();
			this.layoutOriginal = new System.Windows.Forms.RadioButton();
			this.layoutRotated180 = new System.Windows.Forms.RadioButton();
			this.layoutRotated90CW = new System.Windows.Forms.RadioButton();
			this.layoutRotated90CCW = new System.Windows.Forms.RadioButton();
			this.cancel = new System.Windows.Forms.Button();
			this.whiteBalanceGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tintBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.temperatureBar)).BeginInit();
			this.toneBox.SuspendLayout();
			this.previewLayoutBox.SuspendLayout();
			this.SuspendLayout();

			// okay
			this.okay.Location = new System.Drawing.Point(376, 336);
			this.okay.Name = "okay";
			this.okay.Size = new System.Drawing.Size(72, 24);
			this.okay.TabIndex = 3;
			this.okay.Text = "&OK";
			this.okay.DialogResult = DialogResult.OK;
			this.okay.Click += new EventHandler(UpdateSourcePage);

			// Form
			this.AcceptButton = okay;
			this.Controls.Add(this.toneBox);
			this.Controls.Add(this.whiteBalanceGroup);
			this.Controls.Add(this.okay);
			this.Controls.Add(this.previewLayoutBox);
			this.Controls.Add(this.previewBox);
			this.Controls.Add(this.cancel);
			this.AutoScaleBaseSize		 = new System.Drawing.Size(5, 13);
			this.ClientSize				 = new System.Drawing.Size(554, 367);
			this.FormBorderStyle		 = FormBorderStyle.FixedDialog;
			this.MaximizeBox			 = false;
			this.MinimizeBox			 = false;
			this.Name					 = "IGRawImageAdjustBox";
			this.Text					 = "Adjust Raw Image Attributes";
			this.StartPosition			 = FormStartPosition.CenterParent;

			// whiteBalanceGroup
			this.whiteBalanceGroup.Controls.Add(this.tintBar);
			this.whiteBalanceGroup.Controls.Add(this.temperatureBar);
			this.whiteBalanceGroup.Controls.Add(this.presets);
			this.whiteBalanceGroup.Controls.Add(this.presetLabel);
			this.whiteBalanceGroup.Controls.Add(this.tint);
			this.whiteBalanceGroup.Controls.Add(this.temperatureLabel);
			this.whiteBalanceGroup.Controls.Add(this.tintLabel);
			this.whiteBalanceGroup.Controls.Add(this.temperature);
			this.whiteBalanceGroup.Location = new System.Drawing.Point(352, 8);
			this.whiteBalanceGroup.Name = "whiteBalanceGroup";
			this.whiteBalanceGroup.TabIndex = 1;
			this.whiteBalanceGroup.TabStop = false;
			this.whiteBalanceGroup.Text = "White balance";
			this.whiteBalanceGroup.Size = new System.Drawing.Size(192, 224);

			// tintBar
			this.tintBar.LargeChange		 = 10;
			this.tintBar.Location			 = new System.Drawing.Point(120, 80);
			this.tintBar.Name				 = "tintBar";
			this.tintBar.Orientation		 = Orientation.Vertical;
			this.tintBar.Size				 = new System.Drawing.Size(42, 96);
			this.tintBar.TabIndex			 = 5;
			this.tintBar.TickFrequency		 = 50;
			this.tintBar.Minimum			 = -50;
			this.tintBar.Maximum			 = 50;
			this.tintBar.ValueChanged		+= new EventHandler(TintBarChanged);

			// temperatureBar
			this.temperatureBar.LargeChange		 = 1000;
			this.temperatureBar.Location		 = new System.Drawing.Point(32, 80);
			this.temperatureBar.Name			 = "temperatureBar";
			this.temperatureBar.Orientation		 = Orientation.Vertical;
			this.temperatureBar.Size			 = new System.Drawing.Size(42, 96);
			this.temperatureBar.TabIndex		 = 3;
			this.temperatureBar.SmallChange		 = 100;
			this.temperatureBar.TickFrequency	 = 0;
			this.temperatureBar.Minimum			 = 2000;
			this.temperatureBar.Maximum			 = 10000;
			this.temperatureBar.Value			 = 2000;
			this.temperatureBar.ValueChanged	+= new EventHandler(TemperatureBarChanged);

			// presets
			this.presets.DropDownStyle	 = ComboBoxStyle.DropDownList;
			this.presets.Location		 = new System.Drawing.Point(64, 23);
			this.presets.Name			 = "presets";
			this.presets.TabIndex		 = 1;
			this.presets.Size			 = new System.Drawing.Size(112, 21);
			this.presets.SelectedIndexChanged  += new EventHandler(PresetChanged);

			// presetLabel
			this.presetLabel.Name		 = "presetLabel";
			this.presetLabel.Text		 = "&Preset:";
			this.presetLabel.Size		 = new System.Drawing.Size(48, 20);
			this.presetLabel.Location	 = new System.Drawing.Point(16, 24);
			this.presetLabel.TabIndex	 = 0;
			this.presetLabel.TextAlign	 = ContentAlignment.MiddleLeft;

			// tint
			this.tint.Location			 = new System.Drawing.Point(112, 184);
			this.tint.Name				 = "tint";
			this.tint.TabIndex			 = 7;
			this.tint.Size				 = new System.Drawing.Size(56, 20);
			this.tint.TextAlign			 = HorizontalAlignment.Right;
			this.tint.Text				 = "0";
			this.tint.TextChanged		+= new EventHandler(TintChanged);

			// temperatureLabel
			this.temperatureLabel.Name		 = "temperatureLabel";
			this.temperatureLabel.Text		 = "T&emperature:";
			this.temperatureLabel.Size		 = new System.Drawing.Size(72, 20);
			this.temperatureLabel.Location	 = new System.Drawing.Point(16, 56);
			this.temperatureLabel.TabIndex	 = 2;
			this.temperatureLabel.TextAlign	 = ContentAlignment.MiddleCenter;

			// tintLabel
			this.tintLabel.Name			 = "tintLabel";
			this.tintLabel.Text			 = "T&int:";
			this.tintLabel.Size			 = new System.Drawing.Size(72, 20);
			this.tintLabel.Location		 = new System.Drawing.Point(96, 56);
			this.tintLabel.TabIndex		 = 4;
			this.tintLabel.TextAlign	 = ContentAlignment.MiddleCenter;

			// temperature
			this.temperature.Location	 = new System.Drawing.Point(24, 184);
			this.temperature.Name		 = "temperature";
			this.temperature.TabIndex	 = 6;
			this.temperature.Size		 = new System.Drawing.Size(56, 20);
			this.temperature.TextAlign	 = HorizontalAlignment.Right;
			this.temperature.Text		 = "0";
			this.temperature.TextChanged += new EventHandler(TemperatureChanged);

			// previewBox
			this.previewBox.Location	 = new System.Drawing.Point(8, 8);
			this.previewBox.Name		 = "previewBox";
			this.previewBox.TabIndex	 = 2;
			this.previewBox.Size		 = new System.Drawing.Size(336, 224);
			this.previewBox.SizeMode	 = PictureBoxSizeMode.Zoom;
			this.previewBox.TabStop		 = false;
			this.previewBox.BackColor	 = System.Drawing.Color.White;

			// toneBox
			this.toneBox.Controls.Add(this.shadowsLabel);
			this.toneBox.Controls.Add(this.exposureLabel);
			this.toneBox.Controls.Add(this.shadows);
			this.toneBox.Controls.Add(this.exposure);
			this.toneBox.Location	 = new System.Drawing.Point(352, 240);
			this.toneBox.Name		 = "toneBox";
			this.toneBox.TabIndex	 = 2;
			this.toneBox.TabStop	 = false;
			this.toneBox.Text		 = "Tone";
			this.toneBox.Size		 = new System.Drawing.Size(192, 80);

			// shadowsLabel
			this.shadowsLabel.Name		 = "shadowsLabel";
			this.shadowsLabel.Text		 = "&Shadows:";
			this.shadowsLabel.Size		 = new System.Drawing.Size(64, 20);
			this.shadowsLabel.Location	 = new System.Drawing.Point(24, 48);
			this.shadowsLabel.TabIndex	 = 2;
			this.shadowsLabel.TextAlign	 = ContentAlignment.MiddleLeft;

			// exposureLabel
			this.exposureLabel.Name			 = "exposureLabel";
			this.exposureLabel.Text			 = "E&xposure:";
			this.exposureLabel.Size			 = new System.Drawing.Size(64, 20);
			this.exposureLabel.Location		 = new System.Drawing.Point(24, 19);
			this.exposureLabel.TabIndex		 = 0;
			this.exposureLabel.TextAlign	 = ContentAlignment.MiddleLeft;

			// shadows
			this.shadows.Location		 = new System.Drawing.Point(112, 48);
			this.shadows.Name			 = "shadows";
			this.shadows.TabIndex		 = 3;
			this.shadows.Size			 = new System.Drawing.Size(56, 20);
			this.shadows.TextAlign		 = HorizontalAlignment.Right;
			this.shadows.Text			 = "0";
			this.shadows.TextChanged	+= new EventHandler(ShadowsChanged);

			// exposure
			this.exposure.Location		 = new System.Drawing.Point(112, 19);
			this.exposure.Name			 = "exposure";
			this.exposure.TabIndex		 = 1;
			this.exposure.Size			 = new System.Drawing.Size(56, 20);
			this.exposure.TextAlign		 = HorizontalAlignment.Right;
			this.exposure.Text			 = "0";
			this.exposure.TextChanged	+= new EventHandler(ExposureChanged);

			// previewLayoutBox
			this.previewLayoutBox.Controls.Add(this.layoutOriginal);
			this.previewLayoutBox.Controls.Add(this.layoutRotated180);
			this.previewLayoutBox.Controls.Add(this.layoutRotated90CW);
			this.previewLayoutBox.Controls.Add(this.layoutRotated90CCW);
			this.previewLayoutBox.Location	 = new System.Drawing.Point(8, 240);
			this.previewLayoutBox.Name		 = "previewLayoutBox";
			this.previewLayoutBox.TabIndex	 = 0;
			this.previewLayoutBox.TabStop	 = false;
			this.previewLayoutBox.Text		 = "Image layout";
			this.previewLayoutBox.Size		 = new System.Drawing.Size(336, 80);

			// layoutOriginal
			this.layoutOriginal.Location		 = new System.Drawing.Point(24, 24);
			this.layoutOriginal.Name			 = "layoutOriginal";
			this.layoutOriginal.TabIndex		 = 0;
			this.layoutOriginal.TabStop			 = true;
			this.layoutOriginal.Text			 = "Ori&ginal";
			this.layoutOriginal.Size			 = new System.Drawing.Size(64, 16);
			this.layoutOriginal.CheckedChanged	+= new EventHandler(PreviewLayoutChanged);

			// layoutRotated180
			this.layoutRotated180.Location			 = new System.Drawing.Point(24, 48);
			this.layoutRotated180.Name				 = "layoutRotated180";
			this.layoutRotated180.TabIndex			 = 1;
			this.layoutRotated180.TabStop			 = true;
			this.layoutRotated180.Text				 = "Rotate 1&80°";
			this.layoutRotated180.Size				 = new System.Drawing.Size(88, 16);
			this.layoutRotated180.CheckedChanged	+= new EventHandler(PreviewLayoutChanged);

			// layoutRotated90CW
			this.layoutRotated90CW.Location				 = new System.Drawing.Point(144, 24);
			this.layoutRotated90CW.Name					 = "layoutRotated90CW";
			this.layoutRotated90CW.TabIndex				 = 2;
			this.layoutRotated90CW.TabStop				 = true;
			this.layoutRotated90CW.Text					 = "Rotate &90° Clockwise";
			this.layoutRotated90CW.Size					 = new System.Drawing.Size(138, 16);
			this.layoutRotated90CW.CheckedChanged		+= new EventHandler(PreviewLayoutChanged);

			// layoutRotated90CCW
			this.layoutRotated90CCW.Location			 = new System.Drawing.Point(144, 48);
			this.layoutRotated90CCW.Name				 = "layoutRotated90CCW";
			this.layoutRotated90CCW.TabIndex			 = 3;
			this.layoutRotated90CCW.TabStop				 = true;
			this.layoutRotated90CCW.Text				 = "Rotate 9&0° Counter-Clockwise";
			this.layoutRotated90CCW.Size				 = new System.Drawing.Size(178, 16);
			this.layoutRotated90CCW.CheckedChanged		+= new EventHandler(PreviewLayoutChanged);

			// cancel
			this.cancel.DialogResult = DialogResult.Cancel;
			this.cancel.Location	 = new System.Drawing.Point(464, 336);
			this.cancel.Name		 = "cancel";
			this.cancel.Size		 = new System.Drawing.Size(72, 24);
			this.cancel.TabIndex	 = 4;
			this.cancel.Text		 = "&Cancel";

			this.whiteBalanceGroup.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tintBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.temperatureBar)).EndInit();
			this.toneBox.ResumeLayout(false);
			this.previewLayoutBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Switches all three track flags at once.
		/// </summary>
		private bool TrackUIChanges{set{ trackWhiteBalanceChanges = trackToneChanges = trackLayoutChanges = value;}}

		private void CreateColorConversionAttribs() {
			asShotTransformation	 = Transformation.FromPage(sourcePage);
			currTransformation			 = asShotTransformation.ShallowClone();
		}

		/// <summary>
		/// The page is scaled by the larger ratio so it fits the box on both axes; for example,
		/// 4000x3000 into 336x224 gives ratio 13.39 and 298x224. Max(1, ...) keeps a very thin
		/// image at least one pixel wide.
		/// </summary>
		private void CreatePreviewAttribs() {
			// Calculate resizing that uses integers arithmetic inside of the Resize function.
			double scaling = Math.Max(
				(double)sourcePage.DIB.Width / previewBox.Width,
				(double)sourcePage.DIB.Height / previewBox.Height);
			// Resizing a clone leaves the source page untouched until OK.
			previewPage = (ImGearRasterPage)sourcePage.Clone();
			ImGearProcessing.Resize(previewPage, Math.Max(1, (int)(sourcePage.DIB.Width / scaling)), Math.Max(1, (int)(sourcePage.DIB.Height / scaling)), ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NearestNeighbor));
		}

		/// <summary>
		/// Controls are filled with tracking off so nothing renders yet. Selecting AsShot after
		/// tracking is back on runs PresetChanged, which syncs the white balance controls and draws
		/// the first preview.
		/// </summary>
		private void FillControls() {
			TrackUIChanges	 = false;
			layoutOriginal.Checked	 = true;
			foreach(ImGearWhiteBalancePreset preset in Enum.GetValues(typeof(ImGearWhiteBalancePreset))) {
				presets.Items.Add(preset);
			}
			presets.Items.Add(asShotPreset);
			presets.Items.Add(customPreset);

			// Exposure is the user's offset and starts at 0; the metadata value is kept separately
			// in BaselineExposure.
			exposure.Text	 = asShotTransformation.Exposure.ToString();
			shadows.Text	 = asShotTransformation.Shadows.ToString();
			TrackUIChanges	 = true;

			presets.SelectedItem	 = asShotPreset;
		}

		/// <summary>
		/// Each render starts from a fresh clone of the preview page because Apply changes the page
		/// it gets, so repeated edits do not pile up.
		/// </summary>
		private void UpdatePreviewBox() {
			ImGearRasterPage pagePreview = (ImGearRasterPage)previewPage.Clone();
			currTransformation.Apply(pagePreview);
			Image lastImage	 = previewBox.Image;
			previewBox.Image	 = IGThumbnail.Create(pagePreview,
				pagePreview.DIB.Width,
				pagePreview.DIB.Height,
				Color.White, 0, 0);
			// The old bitmap is disposed only after the box holds the new one.
			if(null != lastImage) lastImage.Dispose();
		}

		private void PreviewLayoutChanged(object sender, EventArgs e) {
			if(trackLayoutChanges) {
				// CheckedChanged fires for both the button losing the check and the one gaining
				// it. Each call reads whichever button is checked now, and the last branch covers
				// 90° counter-clockwise.
				currTransformation.Layout =
					(layoutOriginal.Checked ? ImGearRotationValues.NoRotation :
						(layoutRotated90CW.Checked ? ImGearRotationValues.Rotated90CW :
							(layoutRotated180.Checked ? ImGearRotationValues.Rotated180 : ImGearRotationValues.Rotated90CCW)));
				UpdatePreviewBox();
			}
		}

		private void PresetChanged(object sender, EventArgs e) {
			if(trackWhiteBalanceChanges) {
				// Presets holds enum values plus two strings, so the strings are matched with
				// Equals before any enum cast.
				bool enableCustomControls	 = presets.SelectedItem.Equals(customPreset);
				if(enableCustomControls) {
					currTransformation.WhiteBalance	 = new ImGearWhiteBalance(double.Parse(temperature.Text), double.Parse(tint.Text));
				} else if(presets.SelectedItem.Equals(asShotPreset)) {
					currTransformation.WhiteBalance	 = asShotTransformation.WhiteBalance;
				} else {
					currTransformation.WhiteBalance	 = new ImGearWhiteBalance((ImGearWhiteBalancePreset)presets.SelectedItem);
				}
				// The temperature and tint inputs are editable only under Custom.
				temperature.ReadOnly	 = tint.ReadOnly	 = !enableCustomControls;
				temperatureBar.Enabled	 = tintBar.Enabled	 = enableCustomControls;

				trackWhiteBalanceChanges			 = false;
				// The cast truncates the fraction, and the TrackBar accepts only values inside its
				// Minimum and Maximum, so a white balance past them puts the bar at its end.
				temperatureBar.Value			 = Math.Max(temperatureBar.Minimum, Math.Min(temperatureBar.Maximum, (int)currTransformation.WhiteBalance.Temperature));
				tintBar.Value			 = Math.Max(tintBar.Minimum, Math.Min(tintBar.Maximum, (int)currTransformation.WhiteBalance.Tint));
				// The text boxes show the clamped integer bar values, not the exact white balance.
				temperature.Text		 = temperatureBar.Value.ToString();
				tint.Text				 = tintBar.Value.ToString();
				trackWhiteBalanceChanges			 = true;

				UpdatePreviewBox();
			}
		}

		private void TemperatureChanged(object sender, EventArgs e) {
			// ParseNumber clamps to the bar range, so "12000" sets the bar and white balance to
			// 10000. A value like 5500.7 puts the bar at 5500 but keeps 5500.7 in the white
			// balance.
			if(trackWhiteBalanceChanges && ParseNumber(temperature.Text, temperatureBar.Minimum, temperatureBar.Maximum, out double temperatureValue)) {
				trackWhiteBalanceChanges		 = false;
				temperatureBar.Value	 = (int)temperatureValue;
				trackWhiteBalanceChanges		 = true;

				// The current tint is kept; only the temperature changes.
				currTransformation.WhiteBalance	 = new ImGearWhiteBalance(temperatureValue, currTransformation.WhiteBalance.Tint);
				UpdatePreviewBox();
			}
		}

		private void TemperatureBarChanged(object sender, EventArgs e) {
			if(trackWhiteBalanceChanges) {
				trackWhiteBalanceChanges			 = false;
				// Tracking is off so that writing the text does not run TemperatureChanged and
				// render a second time.
				temperature.Text		 = temperatureBar.Value.ToString();
				trackWhiteBalanceChanges			 = true;

				currTransformation.WhiteBalance	 = new ImGearWhiteBalance(temperatureBar.Value, currTransformation.WhiteBalance.Tint);
				UpdatePreviewBox();
			}
		}

		private void TintChanged(object sender, EventArgs e) {
			// Works like TemperatureChanged, with the -50 to 50 range of tintBar.
			if(trackWhiteBalanceChanges && ParseNumber(tint.Text, tintBar.Minimum, tintBar.Maximum, out double tintValue)) {
				trackWhiteBalanceChanges		 = false;
				tintBar.Value	 = (int)tintValue;
				trackWhiteBalanceChanges		 = true;

				currTransformation.WhiteBalance	 = new ImGearWhiteBalance(currTransformation.WhiteBalance.Temperature, tintValue);
				UpdatePreviewBox();
			}
		}

		private void TintBarChanged(object sender, EventArgs e) {
			if(trackWhiteBalanceChanges) {
				trackWhiteBalanceChanges			 = false;
				// Tracking is off so that writing the text does not run TintChanged.
				tint.Text			 = tintBar.Value.ToString();
				trackWhiteBalanceChanges			 = true;

				currTransformation.WhiteBalance	 = new ImGearWhiteBalance(currTransformation.WhiteBalance.Temperature, tintBar.Value);
				UpdatePreviewBox();
			}
		}

		private void ExposureChanged(object sender, EventArgs e) {
			// Text that does not parse is ignored, so the last valid exposure stays in effect. The
			// range is -5 to 5, added to BaselineExposure when the tone curve is built.
			if(trackToneChanges && ParseNumber(exposure.Text, -5, 5, out double exposureValue)) {
				currTransformation.Exposure	 = exposureValue;
				UpdatePreviewBox();
			}
		}

		private void ShadowsChanged(object sender, EventArgs e) {
			// Shadows is clamped to 0 to 100; text that does not parse is ignored.
			if(trackToneChanges && ParseNumber(shadows.Text, 0, 100, out double shadowsValue)) {
				currTransformation.Shadows	 = shadowsValue;
				UpdatePreviewBox();
			}
		}

		/// <summary>
		/// Runs on the OK click before the dialog closes and processes the full-size page in place.
		/// </summary>
		private void UpdateSourcePage(object sender, EventArgs e) {
			this.Cursor = Cursors.WaitCursor;
			currTransformation.Apply(sourcePage);
		}

		/// <summary>
		/// Pairs an illuminant with its camera calibration matrix. The constructor's illuminant
		/// stays in place when the metadata lacks the tag, and ConversionMatrix stays null without
		/// a calibration tag.
		/// </summary>
		private class Illuminant {
			public ImGearIlluminant Value;
			public double[,] ConversionMatrix;

			public Illuminant(ImGearIlluminant value) {
				this.Value = value;
			}

			public void FromMetadata(ImGearMetadataLeaf illuminantLeaf, ImGearMetadataLeaf conversionMatrixLeaf) {
				if(null != illuminantLeaf) {
					this.Value				 = (ImGearIlluminant)(ushort)illuminantLeaf.Data;
				}
				if(null != conversionMatrixLeaf) {
					ImGearRationalInt[] conversionMatrix = (ImGearRationalInt[])conversionMatrixLeaf.Data;
					// The rationals fill the matrix three at a time per column: 9 values give
					// [3,3], with source index 4 at [1,1]. With a length that is not a multiple of
					// 3, the leftover values are dropped.
					int columns = conversionMatrix.Length / XYZPlanesQty;
					this.ConversionMatrix = new double[columns, XYZPlanesQty];
					for(int column = 0, sourceIndex = 0; column < columns; column++) {
						for(int row = 0; row < XYZPlanesQty; row++) {
							this.ConversionMatrix[column, row] = conversionMatrix[sourceIndex++].ToDouble();
						}
					}
				}
			}
		}

		private class Transformation {
			public ImGearWhiteBalance WhiteBalance;
			/// <summary>
			/// Defaults used when the metadata has no Illuminant1 or Illuminant2 tag.
			/// </summary>
			private Illuminant FirstIlluminant					 = new Illuminant(ImGearIlluminant.StandardLightA);
			private Illuminant SecondIlluminant					 = new Illuminant(ImGearIlluminant.D65);
			public ImGearRotationValues Layout					 = ImGearRotationValues.NoRotation;
			public double BaselineExposure	= 0;
			public double Exposure			= 0;
			public double Shadows			= 5;

			/// <summary>
			/// Instances come only from FromPage or ShallowClone.
			/// </summary>
			private Transformation() {}

			/// <summary>
			/// The tone step reads the channel layout of the page after color conversion, and
			/// rotation runs last on the finished pixels.
			/// </summary>
			public void Apply(ImGearRasterPage page) {
				ConvertColorSpace(page);
				AdjustTone(page);
				Rotate(page);
			}

			private void ConvertColorSpace(ImGearRasterPage page) {
				double[,] matrix				 = ImGearCameraRawProcessing.CalculateCameraToRGBMatrix(FirstIlluminant.ConversionMatrix,
					FirstIlluminant.Value,
					SecondIlluminant.ConversionMatrix, SecondIlluminant.Value,
					this.WhiteBalance.GetWhiteXY());
				ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), matrix);
			}

			private void AdjustTone(ImGearRasterPage page) {
				// Every channel gets a LUT built for the depth of the first channel.
				int channelDepth			 = page.DIB.ChannelDepths[0];
				int channelsQty				 = page.DIB.ChannelCount;
				// The total exposure is the metadata baseline plus the user offset: a baseline of
				// 0.5 and exposure 1 give 1.5.
				ImGearLUT toneLUT = ImGearCameraRawProcessing.BuildToneLUT(channelDepth, this.Shadows, this.BaselineExposure + this.Exposure);
				ImGearLUT gammaLUT = ImGearCameraRawProcessing.BuildSRGBGammaLUT(channelDepth);
				// The tone and sRGB gamma tables are combined so the page is transformed in one
				// pass.
				ImGearLUT lut	 = toneLUT.Concatenate(gammaLUT);
				ImGearMultichannelLUT lutSet = new ImGearMultichannelLUT(channelsQty);
				// Counts down from channelsQty - 1 to 0, giving every channel the same table.
				for(int channel = channelsQty; 0 != channel--; ) lutSet[channel] = lut;
				ImGearRasterProcessing.TransformWithLUT(page, lutSet);
			}

			private void Rotate(ImGearRasterPage page) {
				if(ImGearRotationValues.NoRotation != this.Layout) ImGearProcessing.Rotate(page, this.Layout);
			}

			public Transformation ShallowClone() {
				return (Transformation)MemberwiseClone();
			}

			public static Transformation FromPage(ImGearPage page) {
				// MetadataNotFound is reported when the page has no Exif subtree.
				ImGearMetadataTree asShotSubTree = FindMetaSubTree(page, ImGearDCRAWTagIDs.Exif);
				if(null == asShotSubTree) {
					ImGearException.ThrowError(ImGearErrorCodes.MetadataNotFound);
				}
				Transformation result	 = new Transformation();
				// Both illuminants are read before the white balance, because CalculateWhitePoint
				// uses their values and matrices.
				result.FirstIlluminant.FromMetadata(FindMetaNode(asShotSubTree, ImGearDCRAWTagIDs.Illuminant1),
					FindMetaNode(asShotSubTree, ImGearDCRAWTagIDs.CameraCalibration1));
				result.SecondIlluminant.FromMetadata(FindMetaNode(asShotSubTree, ImGearDCRAWTagIDs.Illuminant2),
					FindMetaNode(asShotSubTree, ImGearDCRAWTagIDs.CameraCalibration2));
				result.WhiteBalanceFromMetadata(FindMetaNode(asShotSubTree, ImGearDCRAWTagIDs.AsShotWhiteXY));
				result.ToneFromMetadata(FindMetaNode(asShotSubTree, ImGearDCRAWTagIDs.BaselineExposure));
				return result;
			}

			/// <summary>
			/// Converts the as-shot white point rationals to doubles. Without the tag, WhiteBalance
			/// keeps its default.
			/// </summary>
			private void WhiteBalanceFromMetadata(ImGearMetadataLeaf whitePointLeaf) {
				if(null != whitePointLeaf) {
					ImGearRationalInt[] whitePoint = (ImGearRationalInt[])whitePointLeaf.Data;
					int quantity				 = whitePoint.Length;
					double[] whitePointDouble	 = new double[quantity];
					while(0 != quantity--) whitePointDouble[quantity]				 = whitePoint[quantity].ToDouble();
					this.WhiteBalance			 = new ImGearWhiteBalance(ImGearCameraRawProcessing.CalculateWhitePoint(FirstIlluminant.ConversionMatrix,
						FirstIlluminant.Value, SecondIlluminant.ConversionMatrix, SecondIlluminant.Value, whitePointDouble));
				}
			}

			private void ToneFromMetadata(ImGearMetadataLeaf toneLeaf) {
				if(null != toneLeaf) {
					this.BaselineExposure	 = ((ImGearRationalInt)toneLeaf.Data).ToDouble();
				}
			}
		}

		private static ImGearMetadataTree FindMetaSubTree(ImGearPage page, Enum metaSubTreeId) {
			// Subtrees are looked up under the first child of the page metadata; the as casts
			// return null when a node has another type.
			ImGearMetadataTree root			 = page.Metadata.Child as ImGearMetadataTree;
			return root.Children.LookUp(metaSubTreeId) as ImGearMetadataTree;
		}

		private static ImGearMetadataLeaf FindMetaNode(ImGearMetadataTree subTree, Enum metaNodeId) {
			return subTree.Children.LookUp(metaNodeId) as ImGearMetadataLeaf;
		}

		/// <summary>
		/// NumberStyles.Float with a null provider accepts a sign, a decimal point and an exponent
		/// in the current culture. For shadows, "1e1" gives 10 and "-7" gives 0. Empty or
		/// unreadable text returns false, and callers then keep their previous value.
		/// </summary>
		private static bool ParseNumber(string text, double minValue, double maxValue, out double value) {
			if(double.TryParse(text, NumberStyles.Float, null, out value)) {
				value = Math.Max(minValue, Math.Min(maxValue, value));
				return true;
			} else return false;
		}
	}
}
