/*
 * Shows a read-only dialog describing an image file and one chosen page of it. The constructor
 * checks the path, then opens the file once to show its size, detected format and page count, and
 * fills the page list with indexes from zero up. Picking an entry in that list, including the
 * constructor's own selection of index 0, runs UpdatePageInfo. UpdatePageInfo reopens the file,
 * loads that page, fills the page fields and builds a thumbnail whose shape follows the page's
 * physical proportions. GetColorProfileDescription reads the embedded ICC colour profile bytes to
 * find a text description, and currPageNumber remembers the last page shown so the same page is
 * not loaded twice.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.ART;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Dialog showing file and page information for an image file.
	/// </summary>
	internal class IGFileInfoBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.ComboBox pageNumbers;
		private System.Windows.Forms.TextBox filePath;
		private System.Windows.Forms.Label filePathHead;
		private System.Windows.Forms.Label fileFormatHead;
		private System.Windows.Forms.TextBox fileFormat;
		private System.Windows.Forms.Label pageCountHead;
		private System.Windows.Forms.TextBox pageCount;
		private System.Windows.Forms.TextBox fileSize;
		private System.Windows.Forms.Label fileSizeHead;
		private System.Windows.Forms.GroupBox pageBox;
		private System.Windows.Forms.Label pageSizeHead;
		private System.Windows.Forms.Label pageBitDepthHead;
		private System.Windows.Forms.Label pageResolutionHead;
		private System.Windows.Forms.TextBox pageBitDepth;
		private System.Windows.Forms.TextBox pageSize;
		private System.Windows.Forms.TextBox pageResolution;
		private System.Windows.Forms.PictureBox pagePreviewBox;
		private System.Windows.Forms.TextBox pageColorSpace;
		private System.Windows.Forms.Label pageSpaceHead;
		private System.Windows.Forms.TextBox pageChannelDepths;
		private System.Windows.Forms.Label pageChannelDepthsHead;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox pageCompression;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox pageResolutionCount;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox pageColorProfile;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Starts at -1, which no list entry can equal, so the first selection always loads its
		/// page.
		/// </summary>
		private int currPageNumber = -1;

		/// <summary>
		/// A missing file is reported before the try block, so it is not turned into the "Unknown"
		/// display by the catch below.
		/// </summary>
		public IGFileInfoBox(string filePath)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Check the path
			//
			if (!File.Exists(filePath))
				ImGearException.ThrowError(
					ImGearErrorCodes.FileNotFound,
					"Path '" + filePath + "' doesn't exists.");

			//
			// Setting the path
			//
			this.filePath.Text = filePath;
			//
			// Setting the file size
			//
			try
			{
				// The stream is opened for reading with read sharing, so other readers of the file
				// are not blocked while size, format and page count are read.
				using (FileStream s = new FileStream(
					filePath,
					FileMode.Open,
					FileAccess.Read, FileShare.Read))
				{
					// The size is shown in kilobytes with one decimal place, so a file of 2560
					// bytes shows as "2.5 Kb".
					fileSize.Text = string.Format("{0:F1} Kb", s.Length / 1024.0);
					//
					// Setting the format
					//
					IImGearFormat format = ImGearFileFormats.Detect(s);
					// This check sits inside the try block, so a format that cannot be detected
					// ends in the catch, which shows "Unknown" and disables the page group.
					if (ImGearFormats.Unknown == format.ID)
						ImGearException.ThrowError(
							ImGearErrorCodes.FileFormatInvalid,
							"Failed to detect file format.");
					fileFormat.Text = format.FullName;
					//
					// Setting the page numbers
					// and the page count
					//
					int count = ImGearFileFormats.GetPageCount(s, format.ID);
					// A count of zero or less shows "Unknown", and the loop below then adds no
					// entries, so no page is ever selected or loaded.
					if (count > 0)
						pageCount.Text = count.ToString();
					else
						pageCount.Text = "Unknown";
					// The entries are the integers 0 to count-1, which UpdatePageInfo turns back
					// into page indexes with int.Parse.
					for (int i = 0; i < count; i++)
						pageNumbers.Items.Add(i);
				}
				//
				// Update the contents
				//
				if (pageNumbers.Items.Count > 0)
					pageNumbers.SelectedIndex = 0;
			}
			catch
			{
				// Any failure while reading the file, the format or the page count leaves the page
				// group disabled, so no page can be chosen.
				fileFormat.Text = "Unknown";
				pageBox.Enabled = false;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.close = new System.Windows.Forms.Button();
			this.pageNumbers = new System.Windows.Forms.ComboBox();
			this.filePath = new System.Windows.Forms.TextBox();
			this.filePathHead = new System.Windows.Forms.Label();
			this.fileFormatHead = new System.Windows.Forms.Label();
			this.fileFormat = new System.Windows.Forms.TextBox();
			this.pageCountHead = new System.Windows.Forms.Label();
			this.pageCount = new System.Windows.Forms.TextBox();
			this.fileSize = new System.Windows.Forms.TextBox();
			this.fileSizeHead = new System.Windows.Forms.Label();
			this.pageBox = new System.Windows.Forms.GroupBox();
			this.pageSizeHead = new System.Windows.Forms.Label();
			this.pageBitDepthHead = new System.Windows.Forms.Label();
			this.pageResolutionHead = new System.Windows.Forms.Label();
			this.pageBitDepth = new System.Windows.Forms.TextBox();
			this.pageSize = new System.Windows.Forms.TextBox();
			this.pageResolution = new System.Windows.Forms.TextBox();
			this.pagePreviewBox = new System.Windows.Forms.PictureBox();
			this.pageColorSpace = new System.Windows.Forms.TextBox();
			this.pageSpaceHead = new System.Windows.Forms.Label();
			this.pageChannelDepths = new System.Windows.Forms.TextBox();
			this.pageChannelDepthsHead = new System.Windows.Forms.Label();
			this.pageCompression = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.pageColorProfile = new System.Windows.Forms.TextBox();
			this.pageResolutionCount = new System.Windows.Forms.TextBox();
			this.pageBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pagePreviewBox)).BeginInit();
			this.SuspendLayout();
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(445, 356);
			this.close.Name = "close";
			this.close.Size = new System.Drawing.Size(90, 27);
			this.close.TabIndex = 0;
			this.close.Text = " Close";
			// 
			// pageNumbers
			// 
			this.pageNumbers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.pageNumbers.Location = new System.Drawing.Point(55, 106);
			this.pageNumbers.Name = "pageNumbers";
			this.pageNumbers.Size = new System.Drawing.Size(67, 24);
			this.pageNumbers.TabIndex = 9;
			this.pageNumbers.SelectedIndexChanged += new System.EventHandler(this.UpdatePageInfo);
			// 
			// filePath
			// 
			this.filePath.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.filePath.Location = new System.Drawing.Point(87, 18);
			this.filePath.Name = "filePath";
			this.filePath.ReadOnly = true;
			this.filePath.Size = new System.Drawing.Size(442, 15);
			this.filePath.TabIndex = 2;
			this.filePath.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// filePathHead
			// 
			this.filePathHead.Location = new System.Drawing.Point(19, 18);
			this.filePathHead.Name = "filePathHead";
			this.filePathHead.Size = new System.Drawing.Size(48, 19);
			this.filePathHead.TabIndex = 1;
			this.filePathHead.Text = "Path:";
			// 
			// fileFormatHead
			// 
			this.fileFormatHead.Location = new System.Drawing.Point(19, 55);
			this.fileFormatHead.Name = "fileFormatHead";
			this.fileFormatHead.Size = new System.Drawing.Size(58, 19);
			this.fileFormatHead.TabIndex = 5;
			this.fileFormatHead.Text = "Format:";
			// 
			// fileFormat
			// 
			this.fileFormat.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.fileFormat.Location = new System.Drawing.Point(97, 55);
			this.fileFormat.Name = "fileFormat";
			this.fileFormat.ReadOnly = true;
			this.fileFormat.Size = new System.Drawing.Size(432, 15);
			this.fileFormat.TabIndex = 6;
			this.fileFormat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageCountHead
			// 
			this.pageCountHead.Location = new System.Drawing.Point(19, 74);
			this.pageCountHead.Name = "pageCountHead";
			this.pageCountHead.Size = new System.Drawing.Size(87, 18);
			this.pageCountHead.TabIndex = 7;
			this.pageCountHead.Text = "Page Count:";
			// 
			// pageCount
			// 
			this.pageCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageCount.Location = new System.Drawing.Point(126, 74);
			this.pageCount.Name = "pageCount";
			this.pageCount.ReadOnly = true;
			this.pageCount.Size = new System.Drawing.Size(403, 15);
			this.pageCount.TabIndex = 8;
			this.pageCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// fileSize
			// 
			this.fileSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.fileSize.Location = new System.Drawing.Point(87, 37);
			this.fileSize.Name = "fileSize";
			this.fileSize.ReadOnly = true;
			this.fileSize.Size = new System.Drawing.Size(442, 15);
			this.fileSize.TabIndex = 4;
			this.fileSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// fileSizeHead
			// 
			this.fileSizeHead.Location = new System.Drawing.Point(19, 37);
			this.fileSizeHead.Name = "fileSizeHead";
			this.fileSizeHead.Size = new System.Drawing.Size(48, 18);
			this.fileSizeHead.TabIndex = 3;
			this.fileSizeHead.Text = "Size:";
			// 
			// pageBox
			// 
			this.pageBox.Controls.Add(this.pageSizeHead);
			this.pageBox.Controls.Add(this.pageBitDepthHead);
			this.pageBox.Controls.Add(this.pageResolutionHead);
			this.pageBox.Controls.Add(this.pageBitDepth);
			this.pageBox.Controls.Add(this.pageSize);
			this.pageBox.Controls.Add(this.pageResolution);
			this.pageBox.Controls.Add(this.pagePreviewBox);
			this.pageBox.Controls.Add(this.pageColorSpace);
			this.pageBox.Controls.Add(this.pageSpaceHead);
			this.pageBox.Controls.Add(this.pageChannelDepths);
			this.pageBox.Controls.Add(this.pageChannelDepthsHead);
			this.pageBox.Controls.Add(this.pageCompression);
			this.pageBox.Controls.Add(this.label1);
			this.pageBox.Controls.Add(this.label2);
			this.pageBox.Controls.Add(this.label3);
			this.pageBox.Controls.Add(this.pageColorProfile);
			this.pageBox.Controls.Add(this.pageResolutionCount);
			this.pageBox.Location = new System.Drawing.Point(10, 111);
			this.pageBox.Name = "pageBox";
			this.pageBox.Size = new System.Drawing.Size(531, 239);
			this.pageBox.TabIndex = 10;
			this.pageBox.TabStop = false;
			this.pageBox.Text = "Page";
			// 
			// pageSizeHead
			// 
			this.pageSizeHead.Location = new System.Drawing.Point(269, 28);
			this.pageSizeHead.Name = "pageSizeHead";
			this.pageSizeHead.Size = new System.Drawing.Size(86, 18);
			this.pageSizeHead.TabIndex = 0;
			this.pageSizeHead.Text = "Dimensions:";
			// 
			// pageBitDepthHead
			// 
			this.pageBitDepthHead.Location = new System.Drawing.Point(269, 86);
			this.pageBitDepthHead.Name = "pageBitDepthHead";
			this.pageBitDepthHead.Size = new System.Drawing.Size(96, 19);
			this.pageBitDepthHead.TabIndex = 6;
			this.pageBitDepthHead.Text = "Bit Depth:";
			// 
			// pageResolutionHead
			// 
			this.pageResolutionHead.Location = new System.Drawing.Point(269, 106);
			this.pageResolutionHead.Name = "pageResolutionHead";
			this.pageResolutionHead.Size = new System.Drawing.Size(96, 18);
			this.pageResolutionHead.TabIndex = 8;
			this.pageResolutionHead.Text = "Resolution:";
			// 
			// pageBitDepth
			// 
			this.pageBitDepth.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageBitDepth.Location = new System.Drawing.Point(385, 85);
			this.pageBitDepth.Name = "pageBitDepth";
			this.pageBitDepth.ReadOnly = true;
			this.pageBitDepth.Size = new System.Drawing.Size(134, 15);
			this.pageBitDepth.TabIndex = 7;
			this.pageBitDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageSize
			// 
			this.pageSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageSize.Location = new System.Drawing.Point(375, 28);
			this.pageSize.Name = "pageSize";
			this.pageSize.ReadOnly = true;
			this.pageSize.Size = new System.Drawing.Size(144, 15);
			this.pageSize.TabIndex = 1;
			this.pageSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageResolution
			// 
			this.pageResolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageResolution.Location = new System.Drawing.Point(385, 104);
			this.pageResolution.Name = "pageResolution";
			this.pageResolution.ReadOnly = true;
			this.pageResolution.Size = new System.Drawing.Size(134, 15);
			this.pageResolution.TabIndex = 9;
			this.pageResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pagePreviewBox
			// 
			this.pagePreviewBox.BackColor = System.Drawing.SystemColors.Control;
			this.pagePreviewBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pagePreviewBox.Location = new System.Drawing.Point(19, 28);
			this.pagePreviewBox.Name = "pagePreviewBox";
			this.pagePreviewBox.Size = new System.Drawing.Size(240, 194);
			this.pagePreviewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pagePreviewBox.TabIndex = 2;
			this.pagePreviewBox.TabStop = false;
			// 
			// pageColorSpace
			// 
			this.pageColorSpace.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageColorSpace.Location = new System.Drawing.Point(375, 47);
			this.pageColorSpace.Name = "pageColorSpace";
			this.pageColorSpace.ReadOnly = true;
			this.pageColorSpace.Size = new System.Drawing.Size(144, 15);
			this.pageColorSpace.TabIndex = 3;
			this.pageColorSpace.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageSpaceHead
			// 
			this.pageSpaceHead.Location = new System.Drawing.Point(269, 47);
			this.pageSpaceHead.Name = "pageSpaceHead";
			this.pageSpaceHead.Size = new System.Drawing.Size(86, 19);
			this.pageSpaceHead.TabIndex = 2;
			this.pageSpaceHead.Text = "ColorSpace:";
			// 
			// pageChannelDepths
			// 
			this.pageChannelDepths.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageChannelDepths.Location = new System.Drawing.Point(394, 66);
			this.pageChannelDepths.Name = "pageChannelDepths";
			this.pageChannelDepths.ReadOnly = true;
			this.pageChannelDepths.Size = new System.Drawing.Size(125, 15);
			this.pageChannelDepths.TabIndex = 5;
			this.pageChannelDepths.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageChannelDepthsHead
			// 
			this.pageChannelDepthsHead.Location = new System.Drawing.Point(269, 67);
			this.pageChannelDepthsHead.Name = "pageChannelDepthsHead";
			this.pageChannelDepthsHead.Size = new System.Drawing.Size(105, 18);
			this.pageChannelDepthsHead.TabIndex = 4;
			this.pageChannelDepthsHead.Text = "Channel Depths:";
			// 
			// pageCompression
			// 
			this.pageCompression.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageCompression.Location = new System.Drawing.Point(385, 123);
			this.pageCompression.Name = "pageCompression";
			this.pageCompression.ReadOnly = true;
			this.pageCompression.Size = new System.Drawing.Size(134, 15);
			this.pageCompression.TabIndex = 9;
			this.pageCompression.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(269, 125);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 18);
			this.label1.TabIndex = 8;
			this.label1.Text = "Compression:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(269, 165);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(91, 18);
			this.label2.TabIndex = 8;
			this.label2.Text = "Color profile:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(269, 144);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(187, 18);
			this.label3.TabIndex = 8;
			this.label3.Text = "Number of resolution levels:";
			// 
			// pageColorProfile
			// 
			this.pageColorProfile.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageColorProfile.Location = new System.Drawing.Point(366, 165);
			this.pageColorProfile.Name = "pageColorProfile";
			this.pageColorProfile.ReadOnly = true;
			this.pageColorProfile.Size = new System.Drawing.Size(153, 15);
			this.pageColorProfile.TabIndex = 9;
			this.pageColorProfile.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageResolutionCount
			// 
			this.pageResolutionCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageResolutionCount.Location = new System.Drawing.Point(479, 144);
			this.pageResolutionCount.Name = "pageResolutionCount";
			this.pageResolutionCount.ReadOnly = true;
			this.pageResolutionCount.Size = new System.Drawing.Size(40, 15);
			this.pageResolutionCount.TabIndex = 9;
			this.pageResolutionCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// IGFileInfoBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.close;
			this.ClientSize = new System.Drawing.Size(553, 395);
			this.Controls.Add(this.pageNumbers);
			this.Controls.Add(this.filePath);
			this.Controls.Add(this.fileFormat);
			this.Controls.Add(this.pageCount);
			this.Controls.Add(this.fileSize);
			this.Controls.Add(this.filePathHead);
			this.Controls.Add(this.fileFormatHead);
			this.Controls.Add(this.pageCountHead);
			this.Controls.Add(this.fileSizeHead);
			this.Controls.Add(this.pageBox);
			this.Controls.Add(this.close);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGFileInfoBox";
			this.ShowInTaskbar = false;
			this.Text = "File Information";
			this.Load += new System.EventHandler(this.IGFileInfoBox_Load);
			this.pageBox.ResumeLayout(false);
			this.pageBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pagePreviewBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Maps a resolution unit to the short suffix shown after the resolution numbers, so
		/// 300x300 per inch shows as "300.00x300.00 DPI".
		/// </summary>
		private static string GetUnitsName(ImGearResolutionUnits units)
		{
			//
			// Selecting the format name
			//
			switch (units)
			{
				case ImGearResolutionUnits.None:
					return "None";
				case ImGearResolutionUnits.PelsPerMeter:
					return "PPM";
				case ImGearResolutionUnits.PelsPerInch:
					return "DPI";
				case ImGearResolutionUnits.PelsPerCentimeter:
					return "PPCm";
				case ImGearResolutionUnits.PelsPer10Inches:
					return "DP10I";
				case ImGearResolutionUnits.PelsPer10Centimeters:
					return "PP10Cm";
				default:
					return "Unknown";
			}
		}

		/// <summary>
		/// Display page info
		/// </summary>
		private void UpdatePageInfo(object sender, EventArgs e)
		{
			//
			// Check if need to update the information
			//
			int pageNumber = int.Parse(
				pageNumbers.SelectedItem.ToString());
			// Selecting the entry that is already shown does nothing, so the file is not reopened.
			if (currPageNumber == pageNumber)
				return;
			//
			// Getting the path
			//
			string filePath = this.filePath.Text;
			try
			{
				// The group is enabled again before loading, and the catch below leaves it enabled
				// while showing the failure text.
				pageBox.Enabled = true;
				using (FileStream s = new FileStream(
					filePath,
					FileMode.Open,
					FileAccess.Read, FileShare.Read))
				{
					//
					// Loading the page
					//
					ImGearPage page = ImGearFileFormats.LoadPage(s, pageNumber);
					//
					// Preparing date for updating
					//
					ImGearDIB dib = page.DIB;
					//
					// Setting page properties
					//
					pageSize.Text =
						dib.Width + "x" + dib.Height + " pixels";
					pageBitDepth.Text =
						dib.BitDepth.ToString();
					// Only the photometric part of the colour space value is shown; alpha and
					// extra channels are added after it as text.
					pageColorSpace.Text =
						(dib.ColorSpace.Value & ImGearColorSpaceIDs.PhotometricMask).ToString();
					if (dib.ColorSpace.ContainsAlpha) pageColorSpace.Text += "+Alpha";
					if (dib.ColorSpace.ContainsExtra) pageColorSpace.Text += "+Extra";
					pageChannelDepths.Text =
						IGConverter.ArrayToString(dib.ChannelDepths);
					ImGearResolution res = dib.ImageResolution;
					// The resolution is stored as a fraction per axis, so 600 over 2 shows as
					// 300.00.
					double dpiWidth = (double)res.XNumerator / (double)res.XDenominator;
					double dpiHeight = (double)res.YNumerator / (double)res.YDenominator;
					pageResolution.Text =
						dpiWidth.ToString("0.00") + "x" + dpiHeight.ToString("0.00") + " " +
						GetUnitsName(res.Units);
					//
					pageCompression.Text = (page.Metadata.Common.Compression != null && page.Metadata.Common.Compression != ImGearCompressions.None) ? page.Metadata.Common.Compression.ToString() : "Unknown";
					pageResolutionCount.Text = (page.Metadata.Common.ResolutionLayersCount != null) ? page.Metadata.Common.ResolutionLayersCount.ToString() : "N/A";
					byte[] profile = page.Metadata.Common.ColorProfile;
					pageColorProfile.Text = (profile == null) ? "None" : GetColorProfileDescription(profile);					
					//
					// Create thumbnail
					//
					Graphics g = this.CreateGraphics();
					// Each pixel dimension is multiplied by the other axis's resolution, which
					// keeps the page's physical shape: width over height becomes
					// (W/dpiX)/(H/dpiY). A resolution of zero or less is replaced by 1, which
					// leaves that axis as plain pixels.
					double width = page.DIB.Width * (dpiHeight > 0 ? dpiHeight : 1);
					double height = page.DIB.Height * (dpiWidth > 0 ? dpiWidth : 1);
					// The smaller of the two scale factors fits the whole page inside the preview
					// box; a 2000x1000 page in a 240x194 box uses 0.12 and gives 240x120.
					double ratio = Math.Min(
						(double)pagePreviewBox.Width / width,
						(double)pagePreviewBox.Height / height);
					width *= ratio;
					// Each side is held at 1 or more, so a very thin page still gets a thumbnail
					// of at least one pixel.
					if (width < 1) width = 1;
					height *= ratio;
					if (height < 1) height = 1;
					pagePreviewBox.BackColor = System.Drawing.Color.Gray;
					// The screen DPI values are taken from a Graphics object of this form and
					// passed with the size and the gray background to build the preview image.
					pagePreviewBox.Image = IGThumbnail.Create(page,
						(int)width,
						(int)height,
						pagePreviewBox.BackColor,
						(int)g.DpiX, (int)g.DpiY);
					g.Dispose();
					//
					currPageNumber = pageNumber;
				}
			}
			catch
			{
				// Only the preview and these five fields are reset; the compression, resolution
				// level count and colour profile fields keep their earlier text.
				pagePreviewBox.Image = null;
				pageSize.Text = pageBitDepth.Text = pageChannelDepths.Text =
					pageColorSpace.Text = pageResolution.Text =
					"Failed to retrieve";
			}
		}

		/// <summary>
		/// Walks an ICC profile: it checks the header and the device class at offset 12, finds the
		/// description tag in the tag table at offset 128, and returns its text. Any check that
		/// fails returns an error string and nothing is thrown.
		/// </summary>
		internal string GetColorProfileDescription(byte[] ProfileData)
		{
			uint offset = 0;
			// The 128-byte header and the tag count have to be there before anything is read.
			if (ProfileData.Length < 132)
				return "Error reading profile.";
			uint profileSize = IGConverter.ToUInt32(ProfileData, (int)offset, IGByteOrder.BigEndian);
			offset += 4;
			// All header values are big-endian, and the first four bytes hold the declared profile
			// size, which must not be larger than the data passed in.
			if (ProfileData.Length < profileSize)
				return "Error reading profile.";
			offset += 4; //Skip past CMM type signature
			offset += 4; //Skip past profile version
			uint[] DeviceSignaturesSupported = {0x73636E72, 0x6D6E7472, 0x70727472, 0x6C696E6B,
												   0x73706163, 0x61627374, 0x6E6D636C};
			bool deviceSignatureSupported = false;
			uint ProfileDeviceSignature = IGConverter.ToUInt32(ProfileData, (int)offset, IGByteOrder.BigEndian);
			offset += 4;
			foreach (uint sig in DeviceSignaturesSupported)
			{
				if (ProfileDeviceSignature == sig)
					deviceSignatureSupported = true;
			}
			if (deviceSignatureSupported == false)
				return "Error reading profile.";

			// Get to the tag table, which has to lie inside the data.
			offset = 128;
			uint TagCount = IGConverter.ToUInt32(ProfileData, (int)offset, IGByteOrder.BigEndian);
			offset += 4;
			// Each tag table entry is 12 bytes: signature, offset and size. The product is done in
			// long so a huge count cannot wrap round; for example 3 tags need at least 132 + 36 =
			// 168 bytes.
			if (ProfileData.Length < offset + 12L * TagCount)
				return "Error reading profile.";
			uint desc = 0x64657363;
			uint tag = 0;
			uint tagOffset = 0;
			uint tagSize = 0;
			bool found = false;
			// The scan stops at the first entry whose signature equals desc, and tagOffset and
			// tagSize then hold that entry's values.
			for (int i=0; i<TagCount; i++)
			{
				tag = IGConverter.ToUInt32(ProfileData, (int)offset, IGByteOrder.BigEndian);
				offset += 4;
				tagOffset = IGConverter.ToUInt32(ProfileData, (int)offset, IGByteOrder.BigEndian);
				offset += 4;
				tagSize = IGConverter.ToUInt32(ProfileData, (int)offset, IGByteOrder.BigEndian);
				offset += 4;
				if (tag == desc)
				{
					found = true;
					break;
				}
			}
			if (found == false)
				return "Error reading profile.";
			
			// Tag offsets are counted from the start of the profile data, not from the tag table.
			offset = tagOffset;
			if (offset + tagSize >= ProfileData.Length)
				return "Error reading profile.";
			string desc_value = null;
			uint desc_type = IGConverter.ToUInt32(ProfileData, (int)offset, IGByteOrder.BigEndian);
			offset += 4;
			switch (desc_type)
			{
				// For this type the text length is read after 4 reserved bytes, so a tag at offset
				// 200 has its length at 208 and its text from 212.
				case 0x64657363:
					offset += 4; //Skip past next/reserved 32 bits
					uint strLength = IGConverter.ToUInt32(ProfileData, (int)offset, IGByteOrder.BigEndian);
					offset += 4;
					// The length is added in long so a very large value cannot wrap round and pass
					// the bounds check.
					if (offset + (long)strLength > ProfileData.Length)
						return "Error reading profile.";
					desc_value = Encoding.Default.GetString(ProfileData, (int)offset, (int)strLength);
					break;
				case 0x6D6C7563:
					return "Error: unsupported tag in profile header.";
				// Any other type leaves desc_value null, so it returns the general error text
				// below.
				default:
					break;
			}
			if (desc_value == null)
				return "Error reading profile.";
			return desc_value;
		}

		private void IGFileInfoBox_Load(object sender, System.EventArgs e)
		{
		}
	}
}
