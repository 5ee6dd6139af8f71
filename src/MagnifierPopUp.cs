using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Borderless window that shows a magnified view, either as a shaped pop-up or as a plain
	/// framed area.
	/// </summary>
	internal class MagnifierPopUp : System.Windows.Forms.Form
	{ 
		internal System.Windows.Forms.PictureBox pictureBox;

		public MagnifierPopUp()
		{
			InitializeComponent();
			// The designer leaves the linked-mode look; match it to the starting mode.
			IsPopUp = isPopUp;
		}

		public bool IsPopUp
		{
			get { return isPopUp; }
			set
			{
				isPopUp = value;
				pictureBox.Visible = isPopUp;
				// Outside pop-up mode the background colour becomes transparent, so only the gold
				// frame drawn in OnPaint stays visible.
				TransparencyKey = !isPopUp? BackColor : Color.Empty;
			}
		}

		public ImGearMagnifierShapeType ShapeType
		{
			get { return shapeType; }
			set
			{
				if(!shapeType.Equals(value))
				{
					shapeType = value;
					UpdateShape();
				}
			}
		}

		public void UpdateShape()
		{
			GraphicsPath path = new GraphicsPath();

			// The ellipse shape applies only in pop-up mode; otherwise the window region is always
			// the full rectangle.
			if((ShapeType==ImGearMagnifierShapeType.Ellipse)&&IsPopUp)
				path.AddEllipse(0, 0, Size.Width, Size.Height);
			else
				path.AddRectangle(new System.Drawing.Rectangle(0, 0, Size.Width, Size.Height));

			// The region must be rebuilt whenever the size or mode changes, since it is fixed to
			// the size at the moment of the call.
			// The path is no longer needed, and the region replaced is disposed.
			Region region = new Region(path);
			path.Dispose();
			Region oldRegion = this.Region;
			this.Region = region;
			if(oldRegion != null) oldRegion.Dispose();
		}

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox.Location = new System.Drawing.Point(0, 0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(56, 56);
			this.pictureBox.TabIndex = 1;
			this.pictureBox.TabStop = false;
			this.pictureBox.Visible = false;
			this.pictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
			// 
			// MagnifierPopUp
			// 
			this.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(56, 56);
			this.Controls.Add(this.pictureBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "MagnifierPopUp";
			this.ShowInTaskbar = false;
			this.Text = "MagnifierPopUp";
			this.TransparencyKey = System.Drawing.SystemColors.Control;
			this.ResumeLayout(false);

		}

		/// <summary>
		/// OnPaint
		/// </summary>
		protected override void  OnPaint(PaintEventArgs e)
		{
			// Small windows of four pixels or fewer in area skip the frame, as a one-pixel-wide
			// rectangle would have nothing to outline.
			if(!isPopUp && Width*Height>4)
			{
				e.Graphics.DrawRectangle(Pens.Gold, 0, 0, Width-1, Height-1);
			}
			base.OnPaint(e);
		}

		private void pictureBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if((ShapeType==ImGearMagnifierShapeType.Ellipse)&&IsPopUp)
				e.Graphics.DrawEllipse(Pens.Black, 1, 1, Width-2, Height-2);
			else
				e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width-1, Height-1);
		}

		private System.ComponentModel.Container components = null;

		private ImGearMagnifierShapeType shapeType = ImGearMagnifierShapeType.Rectangle;
		private bool isPopUp = true;
	}
}
