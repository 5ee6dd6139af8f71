/*
 * Shows a fixed dialog describing one page's image. The constructor builds the designer controls,
 * then reads the page's DIB into read-only text boxes for size, bit depth, color space, channel
 * depths, signedness and resolution. It also renders a gray-backed thumbnail whose shape keeps the
 * page's physical aspect ratio. GetUnitsName turns the resolution unit into display text.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// <para>Info box with page information is showed this class</para>
	/// </summary>
	internal class IGPageInfoBox : Form {

		public IGPageInfoBox(ImGearPage page) : base() {
            // Must run first, because every text box and the preview box used below are created
            // here.
            InitializeComponent();
            ImGearDIB dib = page.DIB; 

            imageWidth.Text = (dib.Width).ToString();
			imageHeight.Text = (dib.Height).ToString();
			imageBitDepth.Text = (dib.BitDepth).ToString();
            // Masking keeps only the base space identifier, so flag bits do not garble the name;
            // alpha and extra channels are appended as suffixes instead.
            imageColorSpace.Text = (dib.ColorSpace.Value & ImGearColorSpaceIDs.SpaceMask).ToString();
			if (dib.ColorSpace.ContainsAlpha)	imageColorSpace.Text += "+Alpha";
			if (dib.ColorSpace.ContainsExtra) imageColorSpace.Text += "+Extra";
            imageChannelDepths.Text = IGConverter.ArrayToString(dib.ChannelDepths);
			pixelsSigned.Text = (dib.Signed)? "Signed" : "Unsigned";
        
            IImGearResolution imageRes = dib.ImageResolution;
			resolutionUnits.Text = GetUnitsName(imageRes.Units);
			// Each resolution is a rational number; double division means a zero denominator
			// yields Infinity or NaN rather than throwing.
			double resX = (double)imageRes.XNumerator / (double)imageRes.XDenominator;
			double resY = (double)imageRes.YNumerator / (double)imageRes.YDenominator;
			hResolution.Text = resX.ToString("0.00");
			vResolution.Text = resY.ToString("0.00");

            Graphics g = this.CreateGraphics();
            // Multiplying width by the vertical resolution and height by the horizontal one gives
            // the physical aspect ratio. For 100x100 pixels at resX 200 and resY 100, this gives
            // 10000 by 20000, a 1:2 shape. A non-positive or NaN ratio falls back to 1.
            double previewWidth = page.DIB.Width * (resY > 0? resY : 1), previewHeight = page.DIB.Height * (resX > 0? resX : 1);
            // The smaller factor fits both sides in the box. In the example above, with a 208x278
            // box, zoom is min(0.0208, 0.0139), giving about 139x278.
            double zoom = Math.Min(previewBox.Width / previewWidth, previewBox.Height / previewHeight);
            previewWidth *= zoom;
            // Clamps the preview to at least one pixel so a tiny scale never asks for a zero-sized
            // thumbnail.
            if( previewWidth < 1 ) previewWidth = 1;
            previewHeight *= zoom;
            if( previewHeight < 1 ) previewHeight = 1;

            // An empty image gets no thumbnail and keeps the designer's background colour.
            if( page.DIB.Width > 0 && page.DIB.Height > 0 ) {
                previewBox.BackColor = Color.Gray;
                previewBox.Image = IGThumbnail.Create(page, (int)previewWidth, (int)previewHeight, previewBox.BackColor, (int)g.DpiX, (int)g.DpiY);
            }
            // The graphics object was only needed for its DPI, which the thumbnail call has
            // already used.
            g.Dispose();
		}   //IGPageInfoBox

        /// <summary>
        /// Any unit value not listed below falls through to "Unknown".
        /// </summary>
        private static string GetUnitsName(ImGearResolutionUnits units) {
			switch(units) {
				case ImGearResolutionUnits.None:
					return ("No Absolute Units");
				case ImGearResolutionUnits.PixelsPerMeter:
					return ("Pixels Per Meter");
				case ImGearResolutionUnits.DotsPerInch:
					return ("Dots Per Inch");
				case ImGearResolutionUnits.PixelsPerCentimeter:
					return ("Pixels Per Centimeter");
				case ImGearResolutionUnits.DotsPer10Inch:
					return ("Dots Per 10 Inch");
				case ImGearResolutionUnits.PixelsPer10Centimeter:
					return ("Pixels Per 10 Centimeter");
			}
			return ("Unknown");
		}   //GetUnitsName

		/// <summary>
		/// Releases the component container when present, then lets the base form dispose its child
		/// controls.
		/// </summary>
		protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
		}

        #region Windows Form Designer generated code


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.imageBox = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pixelsSigned = new System.Windows.Forms.TextBox();
            this.imageColorSpace = new System.Windows.Forms.TextBox();
            this.imageSpaceHead = new System.Windows.Forms.Label();
            this.imageChannelDepths = new System.Windows.Forms.TextBox();
            this.imageChannelDepthsHead = new System.Windows.Forms.Label();
            this.imageWidth = new System.Windows.Forms.TextBox();
            this.imageWidthHead = new System.Windows.Forms.Label();
            this.imageHeightHead = new System.Windows.Forms.Label();
            this.imageBitDepthHead = new System.Windows.Forms.Label();
            this.imageHeight = new System.Windows.Forms.TextBox();
            this.imageBitDepth = new System.Windows.Forms.TextBox();
            this.hResolutionHead = new System.Windows.Forms.Label();
            this.vResolutionHead = new System.Windows.Forms.Label();
            this.hResolution = new System.Windows.Forms.TextBox();
            this.vResolution = new System.Windows.Forms.TextBox();
            this.previewBox = new System.Windows.Forms.PictureBox();
            this.close = new System.Windows.Forms.Button();
            this.resolutionUnitsHead = new System.Windows.Forms.Label();
            this.resolutionUnits = new System.Windows.Forms.TextBox();
            this.resolutionBox = new System.Windows.Forms.GroupBox();
            this.imageBox.SuspendLayout();
            this.resolutionBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageBox
            // 
            this.imageBox.Controls.AddRange(new System.Windows.Forms.Control[] { this.label1, this.pixelsSigned, this.imageColorSpace, this.imageSpaceHead, this.imageChannelDepths, this.imageChannelDepthsHead, this.imageWidth, this.imageWidthHead, this.imageHeightHead, this.imageBitDepthHead, this.imageHeight, this.imageBitDepth });
            this.imageBox.Location = new System.Drawing.Point(224, 8);
            this.imageBox.Name = "imageBox";
            this.imageBox.Size = new System.Drawing.Size(216, 165);
            this.imageBox.TabIndex = 1;
            this.imageBox.TabStop = false;
            this.imageBox.Text = "Image";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(13, 132);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 15);
            this.label1.TabIndex = 10;
            this.label1.Text = "Pixels are";
            // 
            // pixelsSigned
            // 
            this.pixelsSigned.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pixelsSigned.Location = new System.Drawing.Point(107, 132);
            this.pixelsSigned.Name = "pixelsSigned";
            this.pixelsSigned.ReadOnly = true;
            this.pixelsSigned.Size = new System.Drawing.Size(95, 15);
            this.pixelsSigned.TabIndex = 11;
            this.pixelsSigned.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // imageColorSpace
            // 
            this.imageColorSpace.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.imageColorSpace.Location = new System.Drawing.Point(87, 90);
            this.imageColorSpace.Name = "imageColorSpace";
            this.imageColorSpace.ReadOnly = true;
            this.imageColorSpace.Size = new System.Drawing.Size(111, 16);
            this.imageColorSpace.TabIndex = 7;
            this.imageColorSpace.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // imageSpaceHead
            // 
            this.imageSpaceHead.Location = new System.Drawing.Point(13, 90);
            this.imageSpaceHead.Name = "imageSpaceHead";
            this.imageSpaceHead.Size = new System.Drawing.Size(73, 17);
            this.imageSpaceHead.TabIndex = 6;
            this.imageSpaceHead.Text = "ColorSpace:";
            // 
            // imageChannelDepths
            // 
            this.imageChannelDepths.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.imageChannelDepths.Location = new System.Drawing.Point(107, 111);
            this.imageChannelDepths.Name = "imageChannelDepths";
            this.imageChannelDepths.ReadOnly = true;
            this.imageChannelDepths.Size = new System.Drawing.Size(95, 16);
            this.imageChannelDepths.TabIndex = 9;
            this.imageChannelDepths.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // imageChannelDepthsHead
            // 
            this.imageChannelDepthsHead.Location = new System.Drawing.Point(13, 111);
            this.imageChannelDepthsHead.Name = "imageChannelDepthsHead";
            this.imageChannelDepthsHead.Size = new System.Drawing.Size(89, 16);
            this.imageChannelDepthsHead.TabIndex = 8;
            this.imageChannelDepthsHead.Text = "Channel Depths:";
            // 
            // imageWidth
            // 
            this.imageWidth.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.imageWidth.Location = new System.Drawing.Point(93, 28);
            this.imageWidth.Name = "imageWidth";
            this.imageWidth.ReadOnly = true;
            this.imageWidth.Size = new System.Drawing.Size(104, 15);
            this.imageWidth.TabIndex = 1;
            this.imageWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // imageWidthHead
            // 
            this.imageWidthHead.Location = new System.Drawing.Point(13, 28);
            this.imageWidthHead.Name = "imageWidthHead";
            this.imageWidthHead.Size = new System.Drawing.Size(80, 15);
            this.imageWidthHead.TabIndex = 0;
            this.imageWidthHead.Text = "Width:";
            // 
            // imageHeightHead
            // 
            this.imageHeightHead.Location = new System.Drawing.Point(13, 49);
            this.imageHeightHead.Name = "imageHeightHead";
            this.imageHeightHead.Size = new System.Drawing.Size(80, 16);
            this.imageHeightHead.TabIndex = 2;
            this.imageHeightHead.Text = "Height:";
            // 
            // imageBitDepthHead
            // 
            this.imageBitDepthHead.Location = new System.Drawing.Point(13, 69);
            this.imageBitDepthHead.Name = "imageBitDepthHead";
            this.imageBitDepthHead.Size = new System.Drawing.Size(80, 16);
            this.imageBitDepthHead.TabIndex = 4;
            this.imageBitDepthHead.Text = "Bit Depth:";
            // 
            // imageHeight
            // 
            this.imageHeight.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.imageHeight.Location = new System.Drawing.Point(93, 49);
            this.imageHeight.Name = "imageHeight";
            this.imageHeight.ReadOnly = true;
            this.imageHeight.Size = new System.Drawing.Size(104, 15);
            this.imageHeight.TabIndex = 3;
            this.imageHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // imageBitDepth
            // 
            this.imageBitDepth.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.imageBitDepth.Location = new System.Drawing.Point(93, 69);
            this.imageBitDepth.Name = "imageBitDepth";
            this.imageBitDepth.ReadOnly = true;
            this.imageBitDepth.Size = new System.Drawing.Size(104, 16);
            this.imageBitDepth.TabIndex = 5;
            this.imageBitDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // hResolutionHead
            // 
            this.hResolutionHead.Location = new System.Drawing.Point(13, 49);
            this.hResolutionHead.Name = "hResolutionHead";
            this.hResolutionHead.Size = new System.Drawing.Size(104, 16);
            this.hResolutionHead.TabIndex = 2;
            this.hResolutionHead.Text = "Horisontal Value:";
            // 
            // vResolutionHead
            // 
            this.vResolutionHead.Location = new System.Drawing.Point(13, 69);
            this.vResolutionHead.Name = "vResolutionHead";
            this.vResolutionHead.Size = new System.Drawing.Size(104, 16);
            this.vResolutionHead.TabIndex = 4;
            this.vResolutionHead.Text = "Vertical Value:";
            // 
            // hResolution
            // 
            this.hResolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.hResolution.Location = new System.Drawing.Point(133, 49);
            this.hResolution.Name = "hResolution";
            this.hResolution.ReadOnly = true;
            this.hResolution.Size = new System.Drawing.Size(67, 15);
            this.hResolution.TabIndex = 3;
            this.hResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // vResolution
            // 
            this.vResolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.vResolution.Location = new System.Drawing.Point(133, 69);
            this.vResolution.Name = "vResolution";
            this.vResolution.ReadOnly = true;
            this.vResolution.Size = new System.Drawing.Size(67, 16);
            this.vResolution.TabIndex = 5;
            this.vResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // previewBox
            // 
            this.previewBox.BackColor = System.Drawing.SystemColors.Control;
            this.previewBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.previewBox.Location = new System.Drawing.Point(8, 13);
            this.previewBox.Name = "previewBox";
            this.previewBox.Size = new System.Drawing.Size(208, 278);
            this.previewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.previewBox.TabIndex = 2;
            this.previewBox.TabStop = false;
            // 
            // close
            // 
            this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.close.Location = new System.Drawing.Point(367, 312);
            this.close.Name = "close";
            this.close.Size = new System.Drawing.Size(71, 23);
            this.close.TabIndex = 0;
            this.close.Text = "Close";
            // 
            // resolutionUnitsHead
            // 
            this.resolutionUnitsHead.Location = new System.Drawing.Point(13, 28);
            this.resolutionUnitsHead.Name = "resolutionUnitsHead";
            this.resolutionUnitsHead.Size = new System.Drawing.Size(49, 15);
            this.resolutionUnitsHead.TabIndex = 0;
            this.resolutionUnitsHead.Text = "Units:";
            // 
            // resolutionUnits
            // 
            this.resolutionUnits.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.resolutionUnits.Location = new System.Drawing.Point(80, 28);
            this.resolutionUnits.Name = "resolutionUnits";
            this.resolutionUnits.ReadOnly = true;
            this.resolutionUnits.Size = new System.Drawing.Size(120, 15);
            this.resolutionUnits.TabIndex = 1;
            this.resolutionUnits.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // resolutionBox
            // 
            this.resolutionBox.Controls.AddRange(new System.Windows.Forms.Control[] { this.hResolutionHead, this.hResolution, this.vResolution, this.vResolutionHead, this.resolutionUnits, this.resolutionUnitsHead });
            this.resolutionBox.Location = new System.Drawing.Point(224, 187);
            this.resolutionBox.Name = "resolutionBox";
            this.resolutionBox.Size = new System.Drawing.Size(216, 104);
            this.resolutionBox.TabIndex = 2;
            this.resolutionBox.TabStop = false;
            this.resolutionBox.Text = "Resolution";
            // 
            // IGPageInfoBox
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.close;
            this.ClientSize = new System.Drawing.Size(537, 402);
            this.Controls.Add(this.resolutionBox);
            this.Controls.Add(this.close);
            this.Controls.Add(this.imageBox);
            this.Controls.Add(this.previewBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IGPageInfoBox";
            this.ShowInTaskbar = false;
            this.Text = "Page Information";
            this.imageBox.ResumeLayout(false);
            this.resolutionBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label vResolutionHead;
		private System.Windows.Forms.Label hResolutionHead;
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.Label resolutionUnitsHead;
		private System.Windows.Forms.GroupBox resolutionBox;
		private System.Windows.Forms.PictureBox previewBox;
		private System.Windows.Forms.GroupBox imageBox;
		private System.Windows.Forms.TextBox imageWidth;
		private System.Windows.Forms.Label imageWidthHead;
		private System.Windows.Forms.Label imageHeightHead;
		private System.Windows.Forms.Label imageBitDepthHead;
		private System.Windows.Forms.TextBox imageHeight;
		private System.Windows.Forms.TextBox imageBitDepth;
		private System.Windows.Forms.TextBox hResolution;
		private System.Windows.Forms.TextBox vResolution;
		private System.Windows.Forms.TextBox resolutionUnits;
		private System.Windows.Forms.TextBox imageColorSpace;
		private System.Windows.Forms.Label imageSpaceHead;
		private System.Windows.Forms.TextBox imageChannelDepths;
		private System.Windows.Forms.Label imageChannelDepthsHead;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox pixelsSigned;

		private System.ComponentModel.Container components = null;
	}   //IGPageInfoBox
}   //ImageGear.Windows.Forms
