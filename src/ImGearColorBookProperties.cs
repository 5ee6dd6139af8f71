using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;  

using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// <para><see cref="ImGearColorBookProperties"/> is form of information about color book.</para>
	/// <para><see cref="ImGearColorBookProperties"/> you can view the name titles and prefix postfix strings, 
	/// view the available colors in the colormap with their respective color spaces.</para>
	/// </summary>
	public class ImGearColorBookProperties : Form
	{
		/// <overloads>
        /// Constructor ImGearColorBookProperties 
        /// </overloads>
        /// <devdoc>
		/// <para>Carries out the initialization of the <see cref="ImGearColorBookProperties"/> class form with corresponded information</para>
        /// </devdoc>
		/// <param name="colorBook">An <see cref="ImGearColorBook"/> containing the information on the name, title, 
		/// prefix, postfix and description of the color book as well as the list of all the colors contained in the color book,</param>
		public ImGearColorBookProperties(ImGearColorBook colorBook)
		{
			InitializeComponent();
			m_ColorBook = colorBook;
			labelTitle.Text		= m_ColorBook.Title;
			labelPostfix.Text	= m_ColorBook.Postfix;
			labelPrefix.Text	= m_ColorBook.Prefix;
			labelDescription.Text = m_ColorBook.Description;
			
			// Item i in the list must be Colors[i], because DrawItem looks up the swatch by the
			// list index.
			foreach( ImGearColorBookColor color in m_ColorBook )
				listBox1.Items.Add(color.Name);
		}	//ImGearColorBookProperties

		/// <overloads>
        /// Method Dispose
        /// </overloads>
        /// <devdoc>
		/// <para>Free any resources associated with this form.</para>
        /// </devdoc>
		protected override void Dispose(bool disposing)
		{
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}	//Dispose

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.labelTitle = new System.Windows.Forms.Label();
			this.labelPrefix = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.labelPostfix = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listBox1.Location = new System.Drawing.Point(12, 208);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(349, 134);
			this.listBox1.TabIndex = 0;
			this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Title";
			// 
			// labelTitle
			// 
			this.labelTitle.Location = new System.Drawing.Point(89, 16);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(272, 48);
			this.labelTitle.TabIndex = 2;
			this.labelTitle.Text = "label2";
			// 
			// labelPrefix
			// 
			this.labelPrefix.Location = new System.Drawing.Point(89, 72);
			this.labelPrefix.Name = "labelPrefix";
			this.labelPrefix.Size = new System.Drawing.Size(272, 32);
			this.labelPrefix.TabIndex = 4;
			this.labelPrefix.Text = "label3";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 72);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 23);
			this.label4.TabIndex = 3;
			this.label4.Text = "Prefix";
			// 
			// labelPostfix
			// 
			this.labelPostfix.Location = new System.Drawing.Point(89, 112);
			this.labelPostfix.Name = "labelPostfix";
			this.labelPostfix.Size = new System.Drawing.Size(272, 32);
			this.labelPostfix.TabIndex = 6;
			this.labelPostfix.Text = "label5";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 112);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 23);
			this.label6.TabIndex = 5;
			this.label6.Text = "Postfix";
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(89, 152);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(272, 48);
			this.labelDescription.TabIndex = 8;
			this.labelDescription.Text = "label7";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(16, 152);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 23);
			this.label8.TabIndex = 7;
			this.label8.Text = "Description";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(149, 358);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 9;
			this.buttonOK.Text = "OK";
			// 
			// ImGearColorBookProperties
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(373, 393);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.labelPostfix);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.labelPrefix);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.labelTitle);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ImGearColorBookProperties";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Color Book Properties";
			this.ResumeLayout(false);

		}
		#endregion


        /// <summary>
        /// The method listBox1_DrawItem draws each item.
        /// </summary>
		private void listBox1_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			int			index	= e.Index			;
			// An empty list is drawn with index -1, which names no colour.
			if( index < 0 ) return;
			// The swatch color and the caption both come from the book entry at the same index as
			// the list item.
			ImGearPixel	pixel	= m_ColorBook.Colors[index].GetColorValueCopy();
			ImGearColorSpace cs = m_ColorBook.Colors[index].ColorSpace;
			Color		rgb		= GetRGBColor(pixel, cs);
			SolidBrush	brush	= new System.Drawing.SolidBrush(rgb);
			e.Graphics.FillRectangle(brush, e.Bounds);
			brush.Dispose();
			Pen			pen		= System.Drawing.Pens.Black		;
			e.Graphics.DrawRectangle(pen, e.Bounds);
			
			Brush		textBrush;
			// 382 is about half of the largest sum, 765. Light swatches get black text and dark
			// ones get white, so (200,200,0) = 400 gets black.
			if( 382.0 < (rgb.R + rgb.G + rgb.B) )
				textBrush = System.Drawing.Brushes.Black			;
			else
				textBrush = System.Drawing.Brushes.White			;
						
			string		text	= listBox1.Items[index].ToString();
			int			textLen	= (int)e.Graphics.MeasureString(text, listBox1.Font).Width;
			// The rectangle starts at the centering offset but keeps the full item width, so the
			// name is centered horizontally.
			Rectangle	rect	= new System.Drawing.Rectangle(e.Bounds.X + (e.Bounds.Width - textLen) / 2, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
			e.Graphics.DrawString(text, e.Font, textBrush, rect, System.Drawing.StringFormat.GenericDefault);
			
			e.DrawFocusRectangle();
		}	//listBox1_DrawItem

		private ListBox listBox1;
		private Label label1;
		private Label label4;
		private Label label6;
		private Label label8;
		private Label labelTitle;
		private Label labelPrefix;
		private Label labelPostfix;
		private Label labelDescription;
		private Button buttonOK;
		private ImGearColorBook m_ColorBook;

		private System.ComponentModel.Container components = null;

        /// <summary>
        /// The method GetRGBColor converts N Values to RGB colors.
        /// </summary>
		private Color GetRGBColor(ImGearPixel pixel, ImGearColorSpace colorSpace)
		{
			Color retVal = Color.Black;

			// Color spaces other than RGB, LAB and CMYK are drawn as black.
			switch( colorSpace.Value ) {
				case ImGearColorSpaceIDs.RGB:
					retVal = Color.FromArgb(pixel[0], pixel[1], pixel[2]);
					break; 

				case ImGearColorSpaceIDs.LAB	:
					retVal = LabToRGB(pixel);
					break; 

				case ImGearColorSpaceIDs.CMYK	:
					retVal = CMYKToRGB(pixel);
					break; 

				default: 
				break; 
			} 

			return retVal; 
		}	//GetRGBColor

        /// <summary>
        /// The method InverseLabF undoes the Lab f() function.
        /// </summary>
		static double InverseLabF(double color) 
		{
			// Inverse of the Lab companding function: the cube is used above the threshold and the
			// linear segment (slope 1/7.787) below it.
			return (color <= 0.206893034423 ? 
				(color - 4.0 / 29.0) / 7.787 : color * color * color); 
		} 

        /// <summary>
        /// The method Enclose checks values.
        /// </summary>
		protected byte Enclose(double value) 
		{
			// Clamping comes before the byte cast, so out-of-gamut values saturate at 0 or 255
			// instead of wrapping. Any fraction is truncated.
			return (byte)Math.Max(0, Math.Min(255, value)); 
		} 

        /// <summary>
        /// <para>The method LabToRGB converts Lab values to RGB.</para>
        /// </summary>
		private Color LabToRGB(ImGearPixel pixel)
		{
			// L is a byte from 0 to 255 mapped to 0 to 100. For a and b, the 128 offset is removed
			// and the value scaled by 256/255, so a byte of 255 gives about 127.5.
			double	L = (100 *  pixel[0])/ 255.0											;
			double  A = ((pixel[1] - 128) << 8)/ 255.0										;
			double  B = ((pixel[2] - 128) << 8)/ 255.0										;

			double	fY = (L + 16.0) / 116.0												;
			double	Y =  InverseLabF(fY); 
			// 0.951 and 1.089 scale by the D65 white point X and Z.
			double  X = InverseLabF(A / 500.0 + fY) * 0.951										;
			double  Z = InverseLabF(fY - B / 200.0) * 1.089										;
			                                                                                          
			double	R = ( 3.063 * X) - ( 1.393 * Y) - (0.476 * Z)						;
			double  G = (-0.969 * X) + ( 1.876 * Y) + (0.042 * Z)						;
			double  B2 = ( 0.068 * X) - ( 0.229 * Y) + (1.069 * Z)						;
	
			// Adding 0.5 before the truncating Enclose rounds to the nearest byte.
			byte	R1 = Enclose(255.0 * R + 0.5)											;	
			byte	G1 = Enclose(255.0 * G + 0.5)											;
			byte	B1 = Enclose(255.0 * B2 + 0.5)											;		

             return Color.FromArgb(R1, G1, B1);
		}   //LabToRGB

        /// <summary>
        /// <para>The method CMYKToRGB converts CMYK colors to RGB.</para>
        /// </summary>
		private Color CMYKToRGB(ImGearPixel pixel)
		{

			// Each channel is (255-K)*(1-C/255). With K=51 and C=128: Base=204, and 204 -
			// 128*204/255 = 204 - 102 = 102.
			uint	Base = (uint)(255 - pixel[3]);
			
			// The long cast makes the product and subtraction signed 64-bit instead of uint.
			byte	R = Enclose(Base - pixel[0] * (long)Base / 255)								;	
			byte	G = Enclose(Base - pixel[1] * (long)Base / 255)								;
			byte	B = Enclose(Base - pixel[2] * (long)Base / 255)								;		

			return Color.FromArgb(R, G, B)										;	
		}	//CMYKToRGB
	}	//ImGearColorBookProperties
}   //ImageGear.Windows.Forms
