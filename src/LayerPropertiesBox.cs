/*
 * A dialog that edits one layer of a layered page. Any layer gets its name edited; an image layer
 * also gets an X/Y location, an opacity of 0–255 shown as a percentage, a thumbnail preview and a
 * Details button. The constructor copies the layer's values into the controls, and OK writes them
 * back after parsing the location. Cancel closes without writing anything.
 */
namespace ImageGear.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using ImageGear.Core;
	using ImageGear.Processing.Layers;
	using ImageGear.Processing;
    public class LayerPropertiesBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button button2;
		
		// The current layer
		private ImGearLayer m_imgLayer;

		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox textLeft;
		private System.Windows.Forms.TextBox textTop;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TrackBar trackOpacity;
		private System.Windows.Forms.Button buttonPageProps;
		private System.Windows.Forms.Label lblOpacity;
		private System.Windows.Forms.PictureBox previewBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtName;
		private ImGearLayeredPage m_LayeredPage;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		/// Constructor with current layered page and image layer
        /// <param name="layeredPage"> Layered page </param>
        /// <param name="imageLayer"> Image layer </param>
		public LayerPropertiesBox(ImGearLayeredPage layeredPage, ImGearLayer imageLayer)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_imgLayer = imageLayer;
			m_LayeredPage = layeredPage;

			txtName.Text = imageLayer.Name;

			// Only image layers have these properties
			if (m_imgLayer is ImGearImageLayer)
			{
				ImGearImageLayer imgLayer = (ImGearImageLayer)m_imgLayer;

				textLeft.Text = imgLayer.Location.X.ToString();
				textTop.Text = imgLayer.Location.Y.ToString();
                trackOpacity.Value = imgLayer.Opacity;
				// Opacity is shown as a whole percentage using integer division; for example, 128
				// gives 12800/255 = 50%.
				int iCurrVal = ((imgLayer.Opacity*100)/255);
				lblOpacity.Text = "Opacity " + iCurrVal.ToString() + "%";
				buttonPageProps.Enabled = true;

				Graphics gr = this.CreateGraphics();
				// The smaller of the two ratios fits the whole image in the preview box with its
				// aspect kept; for a 1000x500 image in the 136x136 box, min(0.136, 0.272) = 0.136
				// gives 136x68.
				float scale = Math.Min((float)previewBox.Width / imgLayer.Image.DIB.Width, (float)previewBox.Height / imgLayer.Image.DIB.Height);
				int width = (int)(imgLayer.Image.DIB.Width * scale);
				// Each side is clamped to at least 1 pixel, so a very thin image still gives a
				// thumbnail.
				if(width < 1)
					width = 1;
				int height = (int)(imgLayer.Image.DIB.Height * scale);
				if(height < 1)
					height = 1;
				// The screen DPI comes from a temporary Graphics, which is disposed once the
				// thumbnail is made.
				previewBox.Image = IGThumbnail.Create(imgLayer.Image, width, height, previewBox.BackColor, (int)gr.DpiX, (int)gr.DpiY);
				gr.Dispose();
			}
			else
			{
				// For other layer types, location and Details are disabled; the opacity trackbar
				// stays enabled, but OK does not write its value.
				textLeft.Enabled = false;
				textTop.Enabled = false;
				buttonPageProps.Enabled = false;
			}
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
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
			this.buttonOK = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textLeft = new System.Windows.Forms.TextBox();
			this.textTop = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.trackOpacity = new System.Windows.Forms.TrackBar();
			this.buttonPageProps = new System.Windows.Forms.Button();
			this.lblOpacity = new System.Windows.Forms.Label();
			this.previewBox = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackOpacity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.previewBox)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonOK.Location = new System.Drawing.Point(238, 260);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(70, 23);
			this.buttonOK.TabIndex = 11;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(161, 260);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(70, 23);
			this.button2.TabIndex = 12;
			this.button2.Text = "Cancel";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.textLeft);
			this.groupBox2.Controls.Add(this.textTop);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Location = new System.Drawing.Point(161, 57);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(147, 91);
			this.groupBox2.TabIndex = 15;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Location";
			// 
			// textLeft
			// 
			this.textLeft.Location = new System.Drawing.Point(66, 19);
			this.textLeft.Name = "textLeft";
			this.textLeft.Size = new System.Drawing.Size(48, 20);
			this.textLeft.TabIndex = 15;
			this.textLeft.Text = "0";
			// 
			// textTop
			// 
			this.textTop.Location = new System.Drawing.Point(66, 55);
			this.textTop.Name = "textTop";
			this.textTop.Size = new System.Drawing.Size(48, 20);
			this.textTop.TabIndex = 17;
			this.textTop.Text = "0";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(21, 17);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(39, 23);
			this.label1.TabIndex = 19;
			this.label1.Text = "X";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(13, 53);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(47, 23);
			this.label4.TabIndex = 21;
			this.label4.Text = "Y";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// trackOpacity
			// 
			this.trackOpacity.Location = new System.Drawing.Point(80, 209);
			this.trackOpacity.Maximum = 255;
			this.trackOpacity.Name = "trackOpacity";
			this.trackOpacity.Size = new System.Drawing.Size(233, 42);
			this.trackOpacity.TabIndex = 18;
			this.trackOpacity.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackOpacity.ValueChanged += new System.EventHandler(this.trackOpacity_ValueChanged);
			this.trackOpacity.Scroll += new System.EventHandler(this.trackOpacity_Scroll);
			// 
			// buttonPageProps
			// 
			this.buttonPageProps.Location = new System.Drawing.Point(74, 154);
			this.buttonPageProps.Name = "buttonPageProps";
			this.buttonPageProps.Size = new System.Drawing.Size(70, 23);
			this.buttonPageProps.TabIndex = 19;
			this.buttonPageProps.Text = "Details";
			this.buttonPageProps.Click += new System.EventHandler(this.buttonPageProps_Click);
			// 
			// lblOpacity
			// 
			this.lblOpacity.Location = new System.Drawing.Point(8, 222);
			this.lblOpacity.Name = "lblOpacity";
			this.lblOpacity.Size = new System.Drawing.Size(84, 23);
			this.lblOpacity.TabIndex = 17;
			this.lblOpacity.Text = "Opacity 100%";
			// 
			// previewBox
			// 
			this.previewBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.previewBox.Location = new System.Drawing.Point(8, 12);
			this.previewBox.Name = "previewBox";
			this.previewBox.Size = new System.Drawing.Size(136, 136);
			this.previewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.previewBox.TabIndex = 20;
			this.previewBox.TabStop = false;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(158, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(35, 13);
			this.label2.TabIndex = 21;
			this.label2.Text = "Name";
			// 
			// txtName
			// 
			this.txtName.Font = new System.Drawing.Font("Arial Unicode MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.txtName.Location = new System.Drawing.Point(161, 28);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(147, 22);
			this.txtName.TabIndex = 22;
			// 
			// LayerPropertiesBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(324, 297);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.previewBox);
			this.Controls.Add(this.trackOpacity);
			this.Controls.Add(this.buttonPageProps);
			this.Controls.Add(this.lblOpacity);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "LayerPropertiesBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Layer Properties";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackOpacity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.previewBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		// Update the image layer properties on OK
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Location and opacity are written only for image layers, while the name is written
			// for any layer. The dialog then closes with OK, set here rather than carried by
			// buttonOK, so that a refused location keeps it open.
			if (m_imgLayer is ImGearImageLayer)
			{
				ImGearImageLayer imgLayer = (ImGearImageLayer)m_imgLayer;
				// Get the location
				ImGearPoint imgPoint = new ImGearPoint();
				// An empty box means 0. Any other text must parse as an integer; if it does not, a
				// message is shown, nothing is written and the dialog stays open.
				bool validLocation = true;
				if (textLeft.Text != "")
					validLocation = ParseNumber(textLeft.Text, int.MinValue, int.MaxValue, out imgPoint.X);
				else
					imgPoint.X = 0;
				if (textTop.Text != "")
					validLocation &= ParseNumber(textTop.Text, int.MinValue, int.MaxValue, out imgPoint.Y);
				else
					imgPoint.Y = 0;
				if (!validLocation)
				{
					MessageBox.Show("Incorrect layer location.");
					return;
				}
					
				imgLayer.Location = imgPoint;

                // The trackbar's 0–255 range matches the layer opacity, so the value is written
                // unchanged.
                imgLayer.Opacity = trackOpacity.Value;
			}
			// Set the name
			m_imgLayer.Name = txtName.Text;
			DialogResult = DialogResult.OK;
		}

		private void trackOpacity_Scroll(object sender, System.EventArgs e)
		{
		}

		private void trackOpacity_ValueChanged(object sender, System.EventArgs e)
		{
			// The label follows every change, including the value set in the constructor, using
			// the same integer percentage as there.
			int iCurrVal = (trackOpacity.Value*100)/255;
			lblOpacity.Text = "Opacity " + iCurrVal.ToString() + "%";
		}

        /// <summary>
        /// NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -12 " gives
        /// -12 while "1.5" gives false. The result is then clamped into [minValue, maxValue]; with
        /// the int bounds used here, the clamp leaves it unchanged.
        /// </summary>
        static private bool ParseNumber(string text, int minValue, int maxValue, out int value)
        {
            // Text that is not an integer within the int range gives false.
            if (!int.TryParse(text, System.Globalization.NumberStyles.Integer, null, out value))
                return false;
            value = Math.Max(minValue, Math.Min(maxValue, value));
            return true;
        }

		/// <summary>
		/// Shows page information for the layer's image. The button is enabled only for image
		/// layers, and the type check guards the cast as well.
		/// </summary>
		private void buttonPageProps_Click(object sender, System.EventArgs e)
		{
			if (m_imgLayer is ImGearImageLayer)
			{
				ImGearImageLayer imgLayer = (ImGearImageLayer)m_imgLayer;
				ImGearWinForms.ShowPageInfo(this, imgLayer.Image);
			}
		}
	}
}
