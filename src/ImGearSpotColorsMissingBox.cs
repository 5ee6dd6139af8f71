/*
 * Shows a modal dialog raised when an image holds spot colors that are absent from every available
 * color book, and offers two ways to resolve them. One opens the color book settings dialog. The
 * other asks the user to pick an RGB value for each missing spot color and adds it to the
 * custom-vendor color book, creating that book if it does not exist. Both paths close the dialog
 * with OK, and disposing the dialog saves the ignore-unknown checkbox through IGSpotColorProfiler.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;


namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Creates a ImGearSpotColorsMissingBox dialog to handle spot colors missing exception.
	/// </summary>
	public class ImGearSpotColorsMissingBox : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Label labelWarning;
        private System.Windows.Forms.Button browseBtn;
        private System.Windows.Forms.Button defineColorsBtn;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkIgnoreUnknownSpotColors;
        private System.Windows.Forms.Label lblBrowse;
        private System.Windows.Forms.Label lblDefine;
        private System.Windows.Forms.Button btnOK;
        protected System.Collections.ArrayList m_spotColors;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Initializes a new ImGearSpotColorsMissingBox that contains a list of spot colors which are present in an image file but not in any of color books.
		/// </summary>
		/// <param name="spotColors">Spot colors.</param>
		public ImGearSpotColorsMissingBox(System.Collections.ArrayList spotColors)
		{
			InitializeComponent();
            m_spotColors = spotColors;
		}

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing) 
		{
			if(disposing)
			{
                // The setting is saved on dispose rather than on OK, so the checkbox state is kept
                // however the dialog closes, as long as it is disposed.
                IGSpotColorProfiler.SaveIgnoreState(chkIgnoreUnknownSpotColors.Checked);
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		} 

		private void InitializeComponent() {
            this.labelWarning = new System.Windows.Forms.Label();
            this.browseBtn = new System.Windows.Forms.Button();
            this.defineColorsBtn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkIgnoreUnknownSpotColors = new System.Windows.Forms.CheckBox();
            this.lblBrowse = new System.Windows.Forms.Label();
            this.lblDefine = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelWarning
            // 
            this.labelWarning.Location = new System.Drawing.Point(8, 24);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Size = new System.Drawing.Size(312, 56);
            this.labelWarning.TabIndex = 0;
            this.labelWarning.Text = "The image file contains spot colors not defined in the currently available color " +
                "books. Please choose how you want to handle those spot colors.";
            // 
            // browseBtn
            // 
            this.browseBtn.Location = new System.Drawing.Point(216, 80);
            this.browseBtn.Name = "browseBtn";
            this.browseBtn.Size = new System.Drawing.Size(24, 23);
            this.browseBtn.TabIndex = 1;
            this.browseBtn.Text = "...";
            this.browseBtn.Click += new System.EventHandler(this.browseBtn_Click);
            // 
            // defineColorsBtn
            // 
            this.defineColorsBtn.Location = new System.Drawing.Point(216, 104);
            this.defineColorsBtn.Name = "defineColorsBtn";
            this.defineColorsBtn.Size = new System.Drawing.Size(24, 23);
            this.defineColorsBtn.TabIndex = 2;
            this.defineColorsBtn.Text = "...";
            this.defineColorsBtn.Click += new System.EventHandler(this.defineColorsBtn_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblDefine);
            this.groupBox1.Controls.Add(this.lblBrowse);
            this.groupBox1.Controls.Add(this.chkIgnoreUnknownSpotColors);
            this.groupBox1.Controls.Add(this.labelWarning);
            this.groupBox1.Controls.Add(this.browseBtn);
            this.groupBox1.Controls.Add(this.defineColorsBtn);
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(328, 184);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Spot Colors";
            // 
            // chkIgnoreUnknownSpotColors
            // 
            this.chkIgnoreUnknownSpotColors.Location = new System.Drawing.Point(16, 144);
            this.chkIgnoreUnknownSpotColors.Name = "chkIgnoreUnknownSpotColors";
            this.chkIgnoreUnknownSpotColors.Size = new System.Drawing.Size(296, 27);
            this.chkIgnoreUnknownSpotColors.TabIndex = 7;
            this.chkIgnoreUnknownSpotColors.Text = "Ignore unknown Spot Colors.";
            // 
            // lblBrowse
            // 
            this.lblBrowse.Location = new System.Drawing.Point(56, 88);
            this.lblBrowse.Name = "lblBrowse";
            this.lblBrowse.Size = new System.Drawing.Size(160, 24);
            this.lblBrowse.TabIndex = 8;
            this.lblBrowse.Text = "Browse for Color Books";
            // 
            // lblDefine
            // 
            this.lblDefine.Location = new System.Drawing.Point(56, 112);
            this.lblDefine.Name = "lblDefine";
            this.lblDefine.Size = new System.Drawing.Size(152, 24);
            this.lblDefine.TabIndex = 9;
            this.lblDefine.Text = "Define custom colors";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(272, 200);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(64, 24);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            // 
            // ImGearSpotColorsMissingBox
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(346, 232);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ImGearSpotColorsMissingBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Spot Colors Missing";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        

        private void browseBtn_Click(object sender, System.EventArgs e)
        {
            using(ImGearColorBookSettings colorBookSettingsBox = new ImGearColorBookSettings(null))
            {
                colorBookSettingsBox.ShowDialog(this);
            }
            // The dialog closes with OK whatever the settings dialog returned.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();

        }

        private void defineColorsBtn_Click(object sender, System.EventArgs e)
        {
            ImageGear.Core.ImGearColorBook cb;
            // Reuses the custom-vendor book when one exists, so repeated runs add colors to the
            // same book.
            if ((cb = ImageGear.Core.ImGearColorBooks.Get(ImageGear.Core.ImGearSpotColorVendorID.IG_SPOT_COLOR_VENDOR_CUSTOM)) == null)
                cb = ImageGear.Core.ImGearColorBook.Create(ImageGear.Core.ImGearSpotColorVendorID.IG_SPOT_COLOR_VENDOR_CUSTOM, "My Color Book", ImageGear.Core.ImGearColorSpaceIDs.IG_CS_RGB);

            // Every element must be an ImGearColorBookSettings.SpotColor or the foreach cast
            // throws, and a null list also throws here.
            foreach(ImGearColorBookSettings.SpotColor sc in m_spotColors)
            {
                String message = "Choose spot color value for spot color with Vendor ID " + sc.VendorID.ToString() + " and Color ID " + sc.ColorID.ToString();
                String caption = "Spot color missing";
                MessageBox.Show(message, caption , MessageBoxButtons.OK);

                ColorDialog colorDlg = new ColorDialog();
                // A cancelled ColorDialog adds no color for this spot color.
                bool chosen = DialogResult.OK == colorDlg.ShowDialog();
                Color col = colorDlg.Color;
                colorDlg.Dispose();
                if (!chosen) continue;

                // A three-channel pixel filled with the chosen color's R, G and B values, matching
                // the RGB color space given to both the book and the color.
                ImageGear.Core.ImGearPixel cbColor = new ImageGear.Core.ImGearPixel(3, 8);
                cbColor[0] = (int)col.R;
                cbColor[1] = (int)col.G;
                cbColor[2] = (int)col.B;

                // Each color is named from its ColorID, so a ColorID of 7 gives "User Color 7".
                cb.Add( new ImageGear.Core.ImGearColorBookColor( "User Color " + sc.ColorID.ToString(), sc.ColorID, cbColor, ImageGear.Core.ImGearColorSpaceIDs.IG_CS_RGB ) );
            }
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
	}
}
