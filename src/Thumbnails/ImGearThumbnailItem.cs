/*
 * Draws one page thumbnail tile inside an ImGearThumbnailCtl, taking sizes, colors, font and flags
 * from that parent control. A tile is built either from an in-memory page or from a file
 * selection, in which case Page reloads the page from disk on each access. UpdateVisuals computes
 * pictureSize as the parent's item size minus shadow, border, interior and title. ReloadThumbnail
 * then scales the page, with any annotations burned in, into picture, and OnPaint draws the frame,
 * title and centered picture. A right click opens a magnifier when the parent allows it.
 */
namespace ImageGear.Windows.Forms.Thumbnails
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for ImGearThumbnailItem.
	/// </summary>
	public class ImGearThumbnailItem : Panel, IImGearThumbnailItem
	{
		string title;
		bool selected;
		bool highlighted;
		int imageSize;
		int bitDepth;
		int pageNumber;
		Size pictureSize;
		Bitmap picture;
		ImGearLoadingSelection source;
		ImageGear.Formats.ImGearFormats format;

		System.Drawing.Color highlightForeColor;
		System.Drawing.Color highlightBackColor;
		object privateData;
		ImageGear.ART.ImGearARTPage artPage;

		ImageGear.Core.ImGearPage page = null;
		ImGearThumbnailCtl parentCtl = null;

		/// <summary>
		/// Only hooks the mouse handler; both public constructors chain to it.
		/// </summary>
		ImGearThumbnailItem()
		{
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ImGearThumbnailItem_MouseDown);		
		}

		// get the outside color for the thumbnail
		private System.Drawing.Color GetBackColor()
		{
			ImGearThumbnailCtl parent = GetParentCtl();
			System.Drawing.Color clr = System.Drawing.SystemColors.Control;
			if (this.Selected)
			{
				clr = parent.SelectionBackColor;
			}
			if (this.Highlighted)
			{
				clr = parent.HighlightBackColor;
				if (this.HighlightBackColor != System.Drawing.Color.Empty)
					clr = this.HighlightBackColor;
			}

			return clr;
		}


		// get the fore color for the thumbnail
		private System.Drawing.Color GetForeColor()
		{
			ImGearThumbnailCtl parent = GetParentCtl();
			System.Drawing.Color clr = System.Drawing.SystemColors.ControlText;

			if (this.Selected)
			{
				clr = parent.SelectionForeColor;
			}
			if (this.Highlighted)
			{
				clr = parent.HighlightForeColor;
				if (this.HighlightForeColor != System.Drawing.Color.Empty)
					clr = this.HighlightForeColor;
			}

			return clr;
		}

		public ImGearThumbnailItem(
			ImGearThumbnailCtl parent, 
			ImGearLoadingSelection loadingSelection, 
			string title, 
			int pageNumber) : this()
		{
			this.source = loadingSelection;
			this.format = loadingSelection.Format;
			this.Title = title;
			this.parentCtl = parent;
			this.pageNumber = pageNumber;
			// Needs parentCtl, set just above, because UpdateVisuals and ReloadThumbnail read the
			// parent without a null check.
			UpdateVisuals(ItemUpdateOptions.ColorsAndLayout);
			ReloadThumbnail();
		}
		
		public ImGearThumbnailItem(
			ImGearThumbnailCtl parent, 
			ImageGear.Core.ImGearPage pageToLoad, 
			string title, 
			int pageNumber, 
			ImageGear.Formats.ImGearFormats format) : this()
		{
			this.page = pageToLoad;
			this.Title = title;
			this.parentCtl = parent;
			this.pageNumber = pageNumber;
			this.format = format;
			UpdateVisuals(ItemUpdateOptions.ColorsAndLayout);
			ReloadThumbnail();
		}

		/// <summary>
		/// Hides Panel.Width, so it runs only when called through this type. UpdateVisuals then
		/// resets the width to the parent's ItemWidth and the thumbnail is rebuilt.
		/// </summary>
		public new int Width 
		{
			get { return base.Width;}
			set 
			{ 
				base.Width = value;
                UpdateVisuals(ItemUpdateOptions.LayoutOnly);
                ReloadThumbnail();
            }
		}

		public new int Height
		{
			get { return base.Height;}
			set 
			{ 
				base.Height = value;
				UpdateVisuals(ItemUpdateOptions.LayoutOnly);
				ReloadThumbnail();
			}
		}

		public string Title
		{
			get { return this.title;}
			set { this.title = value;}
		}
			
		public bool Selected
		{
			get { return this.selected ;}
			set 
			{ 
				// Colors are recomputed only when the value changes, but the item is repainted and
				// given focus on every assignment.
				if (this.selected != value)
				{
					this.selected = value;
					UpdateVisuals(ItemUpdateOptions.ColorsOnly);
				}
				else
				  this.selected = value;
				
				this.Refresh();
				this.Select();
			
			}
		}

		public bool Highlighted
		{
			get { return this.highlighted; }
			set 
			{
				// Repaints through UpdateVisuals only when the value changes.
				if (this.highlighted != value)
				{
					this.highlighted = value;
					UpdateVisuals(ItemUpdateOptions.ColorsOnly);
				}
			}
		}

		public int ImageSize
		{
			get { return imageSize; }
		}

		public int BitDepth
		{
			get { return bitDepth; }
		}

		public int PageNumber
		{
			get { return pageNumber; }
		}

		public ImGearLoadingSelection Source
		{
			get { return source; }
		}

		public ImageGear.Formats.ImGearFormats Format
		{
			get { return format; }
		}

		public Color HighlightForeColor
		{
			get { return this.highlightForeColor;}
			set { this.highlightForeColor = value; }
		}

		public Color HighlightBackColor
		{
			get { return this.highlightBackColor;}
			set { this.highlightBackColor = value; }
		}

		public object PrivateData
		{
			get { return this.privateData;}
			set { this.privateData = value; }
		}

		public ImageGear.ART.ImGearARTPage ArtPage
		{
			get { return this.artPage;}
			set { artPage = value; }
		}

		public Image Thumbnail
		{
			get {return picture;}
		}

		public ImageGear.Core.ImGearPage Page
		{
			get 
			{	
				// An in-memory page takes priority. Otherwise the page is loaded again from the
				// local file, so each access returns a new page object.
				if (page != null)
					return page;
				else if (source != null)
				{
					using (System.IO.FileStream stream = ((ImGearLocalFile)source.File).OpenToRead())
					{
						return ImageGear.Formats.ImGearFileFormats.LoadPage(stream, this.pageNumber);
					}
				}
				else
					return null;
			}
		}



		// Reloads the layout and the thumbnail
		public void Reload()
		{
			UpdateVisuals(ItemUpdateOptions.ColorsAndLayout);
			ReloadThumbnail();
		}

	
		// Updates the visual appearance of the item
		internal void UpdateVisuals(ItemUpdateOptions opt)
		{
			// Update the layout
			if (opt == ItemUpdateOptions.LayoutOnly || opt == ItemUpdateOptions.ColorsAndLayout)
			{
				ImGearThumbnailCtl parent = GetParentCtl();
				base.Width = parent.ItemWidth;
				base.Height = parent.ItemHeight;

				// These steps must match the rectangle steps in OnPaint. For a 100x120 item with
				// shadow 4, border 1, interior 2 and title 16: the shadow trims it to 96x116 at
				// 0,0, the border to 94x114 at 1,1 and the interior to 90x110 at 3,3. The title
				// then leaves a 90x94 picture area.
				Rectangle rc = this.Bounds;
				rc.X = 0;
				rc.Y = 0;

				// adjust for shadow
				if (!parent.Flat)
				{
					rc.X += parent.ShadowWidth;
					rc.Y += parent.ShadowWidth;
					rc.Width -= parent.ShadowWidth;
					rc.Height -= parent.ShadowWidth;

					rc.Offset(-parent.ShadowWidth, -parent.ShadowWidth);
				}

				// adjust for border (outline)
				rc.X += parent.BorderWidth;
				rc.Y += parent.BorderWidth;
				rc.Width -= 2*parent.BorderWidth;
				rc.Height -= 2*parent.BorderWidth;

				// adjust for interior
				rc.X += parent.Interior;
				rc.Y += parent.Interior;
				rc.Width -= 2*parent.Interior;
				rc.Height -= 2*parent.Interior;
				
				// adjust for title 
				Rectangle rcPicture = new Rectangle(rc.X, rc.Y, rc.Width, rc.Height);
				if (parent.ShowTitles)
				{
					rcPicture.Height -= parent.TitleHeight;
				}

				pictureSize = rcPicture.Size;
			}
			// Runs for every option, so ColorsOnly simply forces an immediate repaint with the new
			// colors.
			this.Invalidate();
			this.Update();
		}

		private void ReloadThumbnail()
		{
			ImageGear.Core.ImGearPage myPage = null;

			myPage = this.Page;

			if (myPage != null)
			{
				using (Graphics g = parentCtl.CreateGraphics())
				{
					// Fits the page into pictureSize while keeping its aspect ratio. A 1000x500
					// page in 90x94 gives min(0.09, 0.188) = 0.09, so 90x45; each side is at least
					// 1.
					float ratio = Math.Min((float)pictureSize.Width/myPage.DIB.Width, (float)pictureSize.Height/myPage.DIB.Height);
					int thumbWidth = (int)(myPage.DIB.Width*ratio);
					if (thumbWidth < 1)
						thumbWidth = 1;
					int thumbHeight = (int)(myPage.DIB.Height*ratio);
					if (thumbHeight < 1)
						thumbHeight = 1;

					// Create the thumbnail
					ImageGear.Processing.ImGearInterpolations opt = myPage.DIB.BitDepth == 1 ? ImageGear.Processing.ImGearInterpolations.BoxFilter : ImageGear.Processing.ImGearInterpolations.Bilinear;

					// Create an ART page, on demand
					if (this.artPage == null)
					{
						// load ART on demand
						this.artPage = ImageGear.ART.ImGearART.LoadPage(myPage);
					}

					// Is there ART in the thumbnail, no
					if (this.artPage == null)
					{
						picture = ImageGear.Windows.Forms.IGThumbnail.Create(
							 myPage, 
							 thumbWidth, 
							 thumbHeight, 
							 GetBackColor(), 
							 (int)g.DpiX, 
							 (int)g.DpiY, 
							 ImageGear.Processing.ImGearInterpolationOptions.GetDefault(opt));
					}
					// Else there is ART
					else
					{
						ImageGear.Display.ImGearPageDisplay myDisplay = new ImageGear.Display.ImGearPageDisplay(myPage, this.artPage);
						// Annotations are burned into a separate page so the thumbnail shows them;
						// the thumbnail size still comes from the original page.
						ImageGear.Core.ImGearPage pageWithArt = ImageGear.ART.ImGearART.BurnIn(myPage, this.artPage, 
							ImageGear.ART.ImGearARTBurnInOptions.EnableAllAnnotations | ImageGear.ART.ImGearARTBurnInOptions.IncludeGroupList, null);


						picture = ImageGear.Windows.Forms.IGThumbnail.Create(
							 pageWithArt, 
							 thumbWidth, 
							 thumbHeight, 
							 GetBackColor(), 
							 (int)g.DpiX, 
							 (int)g.DpiY, 
							 ImageGear.Processing.ImGearInterpolationOptions.GetDefault(opt));
					}
					
					bitDepth = myPage.DIB.BitDepth;
					// Size in bytes, each row rounded up to whole bytes. Example: 24-bit 1000x1000
					// gives 3,000,000. This is an int, so it overflows past int.MaxValue bytes.
					imageSize = (int)(((long)myPage.DIB.BitDepth * myPage.DIB.Width + 7) / 8 * myPage.DIB.Height);
				}
			}

			// A full blocking collection, a wait for finalizers, then a second collection that
			// reclaims objects whose finalizers just ran.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();

		}

		private ImGearThumbnailCtl GetParentCtl()
		{
			return parentCtl;

		}

		// when the right mouse button is clicked on the item
		private void OnRightMouseButton(System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				ImGearThumbnailCtl pCtl = GetParentCtl();
				// Only right clicks on a parent with ShowMagnify set open the magnifier, which is
				// sized to the current thumbnail times the parent's ZoomFactor. picture must
				// already exist.
				if (pCtl != null && pCtl.ShowMagnify)
				{
					ImageGear.Core.ImGearPage page = this.Page;
					if (page == null)
					{
						if (this.Source != null)
						{
							using (System.IO.FileStream stream = ((ImGearLocalFile)this.Source.File).OpenToRead())
							{
								page = ImageGear.Formats.ImGearFileFormats.LoadPage(stream, 0);
							}
						}
					}

					Point pt = new Point(e.X, e.Y);
					// Converts the click from item coordinates to screen coordinates before it is
					// passed to the magnifier.
					pt = PointToScreen(pt);

					// max magnify to size of insider area
					using (ThumbnailMagnifier mag = new ThumbnailMagnifier(page, pt, (int)(this.picture.Width*pCtl.ZoomFactor), (int)(this.picture.Height*pCtl.ZoomFactor)))
						mag.ShowDialog();
				}
			}
		}


		// Override the base class
		protected override void OnPaint(PaintEventArgs e)
		{
			ImGearThumbnailCtl parent = GetParentCtl();
			Rectangle rc = this.Bounds;
			rc.X = 0;
			rc.Y = 0;
		
			// The frame and title are drawn into an off-screen bitmap and copied in one step; the
			// parent's background is painted straight onto the screen.
			Bitmap bmp = new Bitmap(rc.Width, rc.Height, e.Graphics);
			Graphics gr = Graphics.FromImage(bmp);
								
			// background of ctl
			using (SolidBrush brush = new SolidBrush(parent.BackColor)) e.Graphics.FillRectangle(brush, rc);
		
			// if not flat, add a shadow
			if (!parent.Flat)
			{	
				rc.X += parent.ShadowWidth;
				rc.Y += parent.ShadowWidth;
				rc.Width -= parent.ShadowWidth;
				rc.Height -= parent.ShadowWidth;

				// draw the shadow
				gr.FillRectangle(SystemBrushes.ControlDark, rc);

				rc.Offset(-parent.ShadowWidth, -parent.ShadowWidth);
			}

			// interior
			using (SolidBrush brush = new SolidBrush(GetBackColor())) gr.FillRectangle(brush, rc);
									
			// border
			rc.X += parent.BorderWidth;
			rc.Y += parent.BorderWidth;
			rc.Width -= 2*parent.BorderWidth;
			rc.Height -= 2*parent.BorderWidth;
			using (SolidBrush brush = new SolidBrush(GetBackColor())) gr.FillRectangle(brush, rc);

			rc.X += parent.Interior;
			rc.Y += parent.Interior;
			rc.Width -= 2*parent.Interior;
			rc.Height -= 2*parent.Interior;

			// remove rect for title
			Rectangle rcPicture = new Rectangle(rc.X, rc.Y, rc.Width, rc.Height);
			if (parent.ShowTitles)
			{
				rcPicture.Height -= parent.TitleHeight;

				Rectangle rcTitle = new Rectangle(rc.X, rc.Y, rc.Width, rc.Height);
				rcTitle.Y = rcTitle.Bottom - parent.TitleHeight;
				rcTitle.Height = parent.TitleHeight;

				StringFormat sf = System.Drawing.StringFormat.GenericDefault;
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;

				using (SolidBrush brush = new SolidBrush(GetForeColor())) gr.DrawString(title, parent.TitleFont, brush, rcTitle, sf);
			}

			// The bitmap is copied to the screen only when a thumbnail exists; otherwise only the
			// parent's background shows.
			if (this.picture != null)
			{
				Rectangle rcDest = rcPicture;
				rcDest.Size = this.picture.Size;
				// Centers the picture in its area: a 90x45 picture in a 90x94 area at 3,3 lands at
				// 3,27.
				rcDest.X = rcPicture.X + (rcPicture.Width-rcDest.Width)/2;
				rcDest.Y = rcPicture.Y + (rcPicture.Height-rcDest.Height)/2;

				gr.DrawImage(this.picture, rcDest);
				e.Graphics.DrawImage(bmp, 0, 0);
			}

			gr.Dispose();
			bmp.Dispose();
			
			base.OnPaint (e);
		}

		private void ImGearThumbnailItem_MouseDown(object sender, MouseEventArgs e)
		{
			OnRightMouseButton(e);		
		}

		/// <summary>
		/// Explicit interface member that forwards to Control.Update, which repaints any
		/// invalidated area immediately.
		/// </summary>
		void IImGearThumbnailItem.Update()
        {
            this.Update();
		}
	}
}
