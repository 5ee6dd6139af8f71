/*
 * A borderless, topmost popup that shows an ImGearPage at a given size, centred on a screen point.
 * On load the page view takes mouse capture. Its MouseUp events are forwarded to a handler that
 * closes the popup on a right-button release.
 */
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Core;

namespace ImageGear.Windows.Forms.Thumbnails
{
	// magnified thumbnail popup
	internal class ThumbnailMagnifier : Form
	{
		private ImGearPageView imGearPageView;		
		private System.ComponentModel.Container components = null;

		// constructor
		private ThumbnailMagnifier()
		{
			InitializeComponent();
		}

		public ThumbnailMagnifier(ImGearPage page, Point pt, int sizeX, int sizeY) : this()
		{
			this.Width = sizeX;
			this.Height = sizeY;

			imGearPageView.Page = page;

			// center the form on the given point
			this.Left = pt.X - this.Width/2;
			// With Left above, this centres the popup on pt. Example: sizeX 200 at pt.X 500 gives
			// Left 400.
			this.Top = pt.Y - this.Height/2;

			// cascade MouseUp
			imGearPageView.MouseUp+=new MouseEventHandler(imGearPageView_MouseUp);
		}

		private void imGearPageView_MouseUp(object sender , MouseEventArgs e) 
		{
			OnMouseUp(sender, e);
		}

		// Clean up any resources being used.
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
			this.imGearPageView = new ImageGear.Windows.Forms.ImGearPageView();
			this.SuspendLayout();
			// 
			// imGearPageView
			// 
			this.imGearPageView.Display = null;
			this.imGearPageView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.imGearPageView.Location = new System.Drawing.Point(0, 0);
			this.imGearPageView.Name = "imGearPageView";
			this.imGearPageView.Page = null;
			this.imGearPageView.Size = new System.Drawing.Size(10, 10);
			this.imGearPageView.TabIndex = 1;
			// 
			// ThumbnailMagnifier
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(10, 10);
			this.ControlBox = false;
			this.Controls.Add(this.imGearPageView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ThumbnailMagnifier";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ThumbnailMagnifier";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.ThumbnailMagnifier_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			if(MouseButtons.Right==e.Button)
			{
				this.Close();
			}		
		}

		private void ThumbnailMagnifier_Load(object sender, System.EventArgs e)
		{
			// Capture keeps mouse events routed to the view even when the pointer leaves the
			// popup, so the closing right-button release is still received.
			this.imGearPageView.Capture=true;
		}
	} // class ThumbnailMagnifier
}
