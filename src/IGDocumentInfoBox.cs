/*
 * Displays read-only information about an ImageGear document: its format name and page count at
 * the top, and, for one chosen page, its size, color space, channel depths, bit depth, resolution
 * and a scaled preview. The constructor fills the document fields and the page drop-down. Any
 * index selected there, including the initial one set by the constructor, runs UpdatePageInfo,
 * which reads that page's DIB and builds the preview. currPageNumber remembers the last page
 * shown, so choosing the same page again does nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Summary description for IGDocumentInfoBox.
	/// </summary>
	internal class IGDocumentInfoBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.ComboBox pageNumbers;
		private System.Windows.Forms.Label docFormatHead;
		private System.Windows.Forms.TextBox docFormat;
		private System.Windows.Forms.Label pageCountHead;
		private System.Windows.Forms.TextBox pageCount;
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
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// -1 matches no page index, so the first selection always loads a page. It is updated only
		/// after a page loads successfully, so a page that failed is retried when it is selected
		/// again.
		/// </summary>
		private int currPageNumber = -1;
		private ImageGear.Core.ImGearDocument m_Document = null;

		public IGDocumentInfoBox( ImageGear.Core.ImGearDocument Document)
		{
			InitializeComponent();

			// Initialize the UI.
			this.m_Document = Document;
			// A failure here disables the page group instead of failing construction. Examples are
			// a null document, where Pages throws, or a document with no pages, where setting
			// SelectedIndex to 0 on an empty list throws. The format text has already been set by
			// then.
			try
			{
                // Determine the format name
				try
				{
					if(  (this.m_Document != null)  &&  (this.m_Document.Metadata != null)  &&  (this.m_Document.Metadata.Child != null)  )
						this.docFormat.Text = this.m_Document.Metadata.Child.FormatName;
					else
						this.docFormat.Text = "Unknown";
				}
				catch
				{
					this.docFormat.Text = "Unknown";
				}

				// Set the page #.
				int NbPage = this.m_Document.Pages.Count;
				this.pageCount.Text = NbPage.ToString();

				// Fill the index drop-down.
				for( int i = 0; i < NbPage; i++ )
				{
					this.pageNumbers.Items.Add( i );
				}
				// Setting the index raises SelectedIndexChanged, which runs UpdatePageInfo and
				// fills the page group for page 0.
				this.pageNumbers.SelectedIndex = 0;
			}
			catch
			{
				this.pageBox.Enabled = false;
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.close = new System.Windows.Forms.Button();
			this.pageNumbers = new System.Windows.Forms.ComboBox();
			this.docFormatHead = new System.Windows.Forms.Label();
			this.docFormat = new System.Windows.Forms.TextBox();
			this.pageCountHead = new System.Windows.Forms.Label();
			this.pageCount = new System.Windows.Forms.TextBox();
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
			this.pageBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(368, 248);
			this.close.Name = "close";
			this.close.Size = new System.Drawing.Size(75, 23);
			this.close.TabIndex = 0;
			this.close.Text = " Close";
			// 
			// pageNumbers
			// 
			this.pageNumbers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.pageNumbers.Location = new System.Drawing.Point(46, 60);
			this.pageNumbers.Name = "pageNumbers";
			this.pageNumbers.Size = new System.Drawing.Size(56, 21);
			this.pageNumbers.TabIndex = 9;
			this.pageNumbers.SelectedIndexChanged += new System.EventHandler(this.UpdatePageInfo);
			// 
			// docFormatHead
			// 
			this.docFormatHead.Location = new System.Drawing.Point(16, 16);
			this.docFormatHead.Name = "docFormatHead";
			this.docFormatHead.Size = new System.Drawing.Size(48, 16);
			this.docFormatHead.TabIndex = 5;
			this.docFormatHead.Text = "Format:";
			// 
			// docFormat
			// 
			this.docFormat.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.docFormat.Location = new System.Drawing.Point(64, 16);
			this.docFormat.Name = "docFormat";
			this.docFormat.ReadOnly = true;
			this.docFormat.Size = new System.Drawing.Size(360, 13);
			this.docFormat.TabIndex = 6;
			this.docFormat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageCountHead
			// 
			this.pageCountHead.Location = new System.Drawing.Point(16, 32);
			this.pageCountHead.Name = "pageCountHead";
			this.pageCountHead.Size = new System.Drawing.Size(72, 16);
			this.pageCountHead.TabIndex = 7;
			this.pageCountHead.Text = "Page Count:";
			// 
			// pageCount
			// 
			this.pageCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageCount.Location = new System.Drawing.Point(88, 32);
			this.pageCount.Name = "pageCount";
			this.pageCount.ReadOnly = true;
			this.pageCount.Size = new System.Drawing.Size(336, 13);
			this.pageCount.TabIndex = 8;
			this.pageCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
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
			this.pageBox.Location = new System.Drawing.Point(8, 64);
			this.pageBox.Name = "pageBox";
			this.pageBox.Size = new System.Drawing.Size(432, 176);
			this.pageBox.TabIndex = 10;
			this.pageBox.TabStop = false;
			this.pageBox.Text = "Page";
			// 
			// pageSizeHead
			// 
			this.pageSizeHead.Location = new System.Drawing.Point(224, 24);
			this.pageSizeHead.Name = "pageSizeHead";
			this.pageSizeHead.Size = new System.Drawing.Size(72, 16);
			this.pageSizeHead.TabIndex = 0;
			this.pageSizeHead.Text = "Dimensions:";
			// 
			// pageBitDepthHead
			// 
			this.pageBitDepthHead.Location = new System.Drawing.Point(224, 72);
			this.pageBitDepthHead.Name = "pageBitDepthHead";
			this.pageBitDepthHead.Size = new System.Drawing.Size(80, 16);
			this.pageBitDepthHead.TabIndex = 6;
			this.pageBitDepthHead.Text = "Bit Depth:";
			// 
			// pageResolutionHead
			// 
			this.pageResolutionHead.Location = new System.Drawing.Point(224, 88);
			this.pageResolutionHead.Name = "pageResolutionHead";
			this.pageResolutionHead.Size = new System.Drawing.Size(80, 16);
			this.pageResolutionHead.TabIndex = 8;
			this.pageResolutionHead.Text = "Resolution:";
			// 
			// pageBitDepth
			// 
			this.pageBitDepth.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageBitDepth.Location = new System.Drawing.Point(304, 72);
			this.pageBitDepth.Name = "pageBitDepth";
			this.pageBitDepth.ReadOnly = true;
			this.pageBitDepth.Size = new System.Drawing.Size(112, 13);
			this.pageBitDepth.TabIndex = 7;
			this.pageBitDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageSize
			// 
			this.pageSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageSize.Location = new System.Drawing.Point(296, 24);
			this.pageSize.Name = "pageSize";
			this.pageSize.ReadOnly = true;
			this.pageSize.Size = new System.Drawing.Size(120, 13);
			this.pageSize.TabIndex = 1;
			this.pageSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageResolution
			// 
			this.pageResolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageResolution.Location = new System.Drawing.Point(304, 88);
			this.pageResolution.Name = "pageResolution";
			this.pageResolution.ReadOnly = true;
			this.pageResolution.Size = new System.Drawing.Size(112, 13);
			this.pageResolution.TabIndex = 9;
			this.pageResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pagePreviewBox
			// 
			this.pagePreviewBox.BackColor = System.Drawing.SystemColors.Control;
			this.pagePreviewBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pagePreviewBox.Location = new System.Drawing.Point(16, 24);
			this.pagePreviewBox.Name = "pagePreviewBox";
			this.pagePreviewBox.Size = new System.Drawing.Size(200, 136);
			this.pagePreviewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pagePreviewBox.TabIndex = 2;
			this.pagePreviewBox.TabStop = false;
			// 
			// pageColorSpace
			// 
			this.pageColorSpace.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageColorSpace.Location = new System.Drawing.Point(296, 40);
			this.pageColorSpace.Name = "pageColorSpace";
			this.pageColorSpace.ReadOnly = true;
			this.pageColorSpace.Size = new System.Drawing.Size(120, 13);
			this.pageColorSpace.TabIndex = 3;
			this.pageColorSpace.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageSpaceHead
			// 
			this.pageSpaceHead.Location = new System.Drawing.Point(224, 40);
			this.pageSpaceHead.Name = "pageSpaceHead";
			this.pageSpaceHead.Size = new System.Drawing.Size(72, 16);
			this.pageSpaceHead.TabIndex = 2;
			this.pageSpaceHead.Text = "ColorSpace:";
			// 
			// pageChannelDepths
			// 
			this.pageChannelDepths.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageChannelDepths.Location = new System.Drawing.Point(312, 56);
			this.pageChannelDepths.Name = "pageChannelDepths";
			this.pageChannelDepths.ReadOnly = true;
			this.pageChannelDepths.Size = new System.Drawing.Size(104, 13);
			this.pageChannelDepths.TabIndex = 5;
			this.pageChannelDepths.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageChannelDepthsHead
			// 
			this.pageChannelDepthsHead.Location = new System.Drawing.Point(224, 56);
			this.pageChannelDepthsHead.Name = "pageChannelDepthsHead";
			this.pageChannelDepthsHead.Size = new System.Drawing.Size(88, 16);
			this.pageChannelDepthsHead.TabIndex = 4;
			this.pageChannelDepthsHead.Text = "Channel Depths:";
			// 
			// IGDocumentInfoBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(448, 280);
			this.Controls.Add(this.pageNumbers);
			this.Controls.Add(this.docFormat);
			this.Controls.Add(this.pageCount);
			this.Controls.Add(this.docFormatHead);
			this.Controls.Add(this.pageCountHead);
			this.Controls.Add(this.pageBox);
			this.Controls.Add(this.close);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGDocumentInfoBox";
			this.ShowInTaskbar = false;
			this.Text = "Document Information";
			this.pageBox.ResumeLayout(false);
			this.pageBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void UpdatePageInfo(object sender, System.EventArgs e)
		{
			// The items are the ints 0..N-1 added by the constructor, so the parsed value is the
			// page index.
			int currPageSelect = Int32.Parse( this.pageNumbers.SelectedItem.ToString() );
			if( this.currPageNumber != currPageSelect )
			{
				try
				{
					pageBox.Enabled = true;
					ImageGear.Core.ImGearPage page = this.m_Document.Pages[currPageSelect];
					ImageGear.Core.ImGearDIB dib = page.DIB;

					// page attributes.
					pageSize.Text = dib.Width.ToString() + "x" + dib.Height.ToString() + " pixels";
					pageBitDepth.Text = dib.BitDepth.ToString();
					// The mask keeps only the color space type bits; alpha and extra channels are
					// reported separately as suffixes.
					pageColorSpace.Text = (dib.ColorSpace.Value & ImageGear.Core.ImGearColorSpaceIDs.ColorSpaceTypeMask).ToString();
					if( dib.ColorSpace.ContainsAlpha ) 	pageColorSpace.Text += "+Alpha";
					if( dib.ColorSpace.ContainsExtra ) 	pageColorSpace.Text += "+Extra";
					pageChannelDepths.Text = IGConverter.ArrayToString( dib.ChannelDepths );
				
					// page resolution attributes.
					ImageGear.Core.ImGearResolution imgRes = dib.ImageResolution;
					// Resolution is stored as a fraction per unit. After conversion to inches,
					// 3000/10 gives 300 dpi, and the cast drops any fractional dpi.
					imgRes.ConvertUnits( ImageGear.Core.ImGearResolutionUnits.Inch );
					int xRes = (int)((double)imgRes.XNumerator/(double)imgRes.XDenominator);
					int yRes = (int)((double)imgRes.YNumerator/(double)imgRes.YDenominator);
					pageResolution.Text = xRes.ToString() + "x" + yRes.ToString() + " dpi";
					
					// generate thumbnail.
					Graphics graph = this.CreateGraphics();
					// Uses one scale for both sides so the page fits the preview box. A 1000x500
					// page in the 200x136 box gives min(0.2, 0.272) = 0.2, so 200x100.
					float scale = Math.Min((float)pagePreviewBox.Width/(float)page.DIB.Width, (float)pagePreviewBox.Height/(float)page.DIB.Height);
					int thumbWidth = (int)(page.DIB.Width*scale);
					// A very thin page can scale to 0 pixels on one side; that side is raised to
					// 1.
					if( thumbWidth < 1 )
						thumbWidth = 1;
					int thumbHeight = (int)(page.DIB.Height*scale);
					if( thumbHeight < 1 )
						thumbHeight = 1;

					// Create the thumbnail; the one it replaces is disposed.
					pagePreviewBox.BackColor = Color.Gray;
					Image lastImage = pagePreviewBox.Image;
					pagePreviewBox.Image = IGThumbnail.Create(
						page, 
						thumbWidth, 
						thumbHeight, 
						pagePreviewBox.BackColor, 
						(int)graph.DpiX, 
						(int)graph.DpiY );
					// The old image is disposed only after the new one is assigned, so the
					// PictureBox never holds a disposed image.
					if (null != lastImage) lastImage.Dispose();
		
					// free resources.
					graph.Dispose();
					this.currPageNumber = currPageSelect;
				}
				catch
				{
					// currPageNumber is left unchanged here, so the same page can be tried again
					// later.
					if (null != this.pagePreviewBox.Image) this.pagePreviewBox.Image.Dispose();
					this.pagePreviewBox.Image = null;
					this.pageResolution.Text = this.pageBitDepth.Text = this.pageChannelDepths.Text = this.pageColorSpace.Text = this.pageSize.Text = "Failed to retrieve";
				}

			}
		}
	}
}
