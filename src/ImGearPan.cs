/*
 * Links two page views for panning. Dragging in the source view scrolls it. Pressing or dragging
 * in the destination view recenters the source on that point. The destination shows the same page
 * fitted to its width, with a green rectangle marking the part currently visible in the source.
 * Both paths end in RedrawDestination, which maps the source's client area into destination
 * coordinates and stores it as panRect. It then invalidates the old and new rectangles, and
 * DrawPan paints panRect after each destination draw. The view setters move the mouse and paint
 * handlers from the old view to the new one.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// ImGearPan
	///	
	/// Step1. Set the SourceView property
	///	   
	///	NOTE: The SourceView is the view you want to drag on
	///
	/// Step2. Set the DestinationView property
	/// 
	/// NOTE: The Destination view is the view you want your
	/// DragView draw onto. This is the view that will show
	/// the panned image.
	/// 
	/// The appearance of mouse not over the Source View
	/// can be modified by setting Cursor property
	/// 
	/// By default that is defined by Windows.Forms.Cursors.Hand.
	/// </summary>
	public class ImGearPan : System.ComponentModel.Component
	{

		private System.ComponentModel.Container components = null;

		public ImGearPan(System.ComponentModel.IContainer container)
		{
			// Adding to the container lets the container dispose this component, and Dispose
			// unhooks both views.
			container.Add(this);
			InitializeComponent();
		}

		public ImGearPan()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			// Setting both properties to null removes every handler this component placed on the
			// views.
			DestinationView = null;
			SourceView = null;
			if( disposing ){
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Arbitrary data...
		/// <summary>
		/// This is in destination client coordinates. It stays empty until the first
		/// RedrawDestination, and only that method replaces it.
		/// </summary>
		private Rectangle panRect = new Rectangle(0,0,0,0);

		private System.Windows.Forms.Cursor cursor = Cursors.Hand;
		#endregion

		#region IMPLEMENTATION...
		private void InitializeComponent(){
			this.components = new System.ComponentModel.Container();
			this.panButton = MouseButtons.Left;
		}


		private MouseButtons panButton;
		/// <summary>
		/// The handlers use (e.Button &amp; panButton) == panButton, so every button in the value
		/// must be pressed. Setting None would match every mouse event.
		/// </summary>
		public MouseButtons PanButton { get {return panButton;}	set	{panButton=	value;} }

		#region SourceView bind events...
		private ImGearPageView sourceView;
		public ImGearPageView SourceView {
			get { return sourceView; }
			set {
				// Handlers come off the current view before going on the new one.
				if(sourceView != null) {
					sourceView.MouseMove -= new MouseEventHandler(this.sourceView_MouseMove);
					sourceView.MouseDown -= new MouseEventHandler(this.sourceView_MouseDown);
					sourceView.MouseUp -= new MouseEventHandler(this.sourceView_MouseUp);
					sourceView.Invalidated -= new System.Windows.Forms.InvalidateEventHandler(this.sourceView_Invalidated);
				}
				if(value != null) {
					value.MouseMove += new MouseEventHandler(this.sourceView_MouseMove);
					value.MouseDown += new MouseEventHandler(this.sourceView_MouseDown);
					value.MouseUp += new MouseEventHandler(this.sourceView_MouseUp);
					value.Invalidated += new System.Windows.Forms.InvalidateEventHandler(this.sourceView_Invalidated);
				}
			
				sourceView = value;
			}
		}

		/// <summary>
		/// Redrawing invalidates only the destination, so this handler does not retrigger itself.
		/// </summary>
		private void sourceView_Invalidated(object sender, System.Windows.Forms.InvalidateEventArgs e)
		{
			RedrawDestination();
		}
		#endregion

		#region Cursor...
		public System.Windows.Forms.Cursor Cursor
		{ get {return cursor;} set {cursor=value;} }
		#endregion

		#region DestinationView bind events...
		private ImGearPageView destinationView;
		public ImGearPageView DestinationView
		{
			get { return destinationView; }
			set {
				if(destinationView != null) {
					destinationView.MouseMove -= new MouseEventHandler(destinationView_MouseMove);
					destinationView.MouseDown -= new MouseEventHandler(destinationView_MouseDown);
					destinationView.MouseUp -= new MouseEventHandler(destinationView_MouseUp);
					destinationView.SizeChanged -= new System.EventHandler(destinationView_SizeChanged);
					destinationView.AfterDrawEvent	-=	new EventHandler<ImGearAfterDrawEventArgs>
																							(this.DrawPan);
				}

				destinationView = value;

				if(destinationView != null) {
					destinationView.MouseMove += new MouseEventHandler(destinationView_MouseMove);
					destinationView.MouseDown += new MouseEventHandler(destinationView_MouseDown);
					destinationView.MouseUp += new MouseEventHandler(destinationView_MouseUp);
					destinationView.SizeChanged += new System.EventHandler(destinationView_SizeChanged);
					destinationView.AfterDrawEvent	+=	new	EventHandler<ImGearAfterDrawEventArgs>
																							(this.DrawPan);
				}
			}
		}

		private void destinationView_MouseDown(object sender, MouseEventArgs e)
		{
			if (((e.Button&panButton)==panButton))
			{
				// Capturing the mouse keeps move events coming while the pointer leaves the
				// destination.
				DestinationView.Capture = true;
				SetPanCenter(e.X, e.Y);
			}
		}

		private void destinationView_MouseUp(object sender, MouseEventArgs e)
		{
			// Capture is released on any button release, not just the pan button.
			destinationView.Capture = false;
		}

		private void destinationView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (((e.Button&panButton)==panButton))
			{
				SetPanCenter(e.X,e.Y);
			}
		}
		#endregion

		#region Support for dragging Iin SourceView...
		// This class keeps the dragging parameters
		internal class PanSrcDragParams
		{
			public System.Windows.Forms.Cursor oldCursor;
			// initial mouse action point, in control coordinates
			public System.Drawing.Point initialPoint;
			// scroll bars info for SourceView
			public ImageGear.Display.ImGearScrollInfo scrollInfo;
		}
		/// <summary>
		/// This is non-null only between a valid press and the pan button's release. Its presence
		/// is what MouseMove treats as "dragging".
		/// </summary>
		private PanSrcDragParams DragParams;

		// start dragging in SourceView
		private void sourceView_MouseDown(object sender, MouseEventArgs e)
		{
			if (((e.Button&panButton)==panButton) &&
				(sourceView.Page!=null) && 
				(SourceView.Display!=null) &&
				(e.Clicks<2))
			{
				// create DragParams and store them
				DragParams = new PanSrcDragParams();
				DragParams.oldCursor=sourceView.Cursor;
				DragParams.initialPoint.X=e.X;
				DragParams.initialPoint.Y=e.Y;
				// Scroll positions are captured once at the press. Each move is measured from the
				// press point, not the previous move, so offsets do not accumulate.
				DragParams.scrollInfo = sourceView.Display.GetScrollInfo(sourceView);
				sourceView.Cursor = cursor;
				// Calling the move handler right away draws the marker before the mouse moves.
				sourceView_MouseMove(sender, e);

				// capture mouse
				sourceView.Capture = true;
			}
		}

		// End SourceView dragging
		private void sourceView_MouseUp(object sender, MouseEventArgs e)
		{
			if ( ((e.Button&panButton)==panButton) && DragParams!=null)
			{
				// Restore old cursor
				sourceView.Cursor=DragParams.oldCursor;

				// delete dragging parameters
				DragParams = null;
			}

			// release mouse capturing.
			sourceView.Capture = false;
		}


		// If mouse is moved while some button is pressed, we take appropriate action
		private void sourceView_MouseMove(object sender, MouseEventArgs e)
		{
			// if in dragging mode
			if (DragParams!=null)
			{
				// get current scroll bar positions
				int y = DragParams.scrollInfo.Vertical.Pos;
				// The content follows the pointer. With a horizontal position of 100, a press at X
				// 50 and the mouse now at X 30, the view scrolls to 100 - 30 + 50 = 120.
				int x = DragParams.scrollInfo.Horizontal.Pos;

				// move automatic scrollable surface to new position
				sourceView.Display.ScrollTo(sourceView, x-e.X+DragParams.initialPoint.X, y-e.Y+DragParams.initialPoint.Y);

				// Update every view to draw pan
				RedrawDestination();
				// Both views are refreshed so the scroll and the marker repaint together rather
				// than on the next idle paint.
				if(DestinationView!=null) DestinationView.Refresh();
				if(SourceView !=null)	SourceView.Refresh();	
			}
		}
		#endregion

		#region Changing pan center...
		private void SetPanCenter(int X, int Y)
		{
			// This only bails out for a destination without a display. The source view and its
			// display are used without checks.
			if(destinationView.Display == null)
				return;
			
			System.Drawing.Graphics g;

			ImGearPoint[] dstPoint = new ImGearPoint[1];
			dstPoint[0].X = X;
			dstPoint[0].Y = Y;

			g = destinationView.CreateGraphics();
			// The click point and the source rectangle corners go through the same Control-mode
			// conversion, so the centre and the visible size are in one coordinate space.
			destinationView.Display.ConvertCoordinates(
				destinationView, g, ImGearCoordConvModes.Control, dstPoint);
			g.Dispose();

			// Get source view dimensions
			Rectangle srcRect = sourceView.DisplayRectangle;
			ImGearPoint[] srcPoint = new ImGearPoint[2];
			srcPoint[0].X = srcRect.Left;
			srcPoint[0].Y = srcRect.Top;
			srcPoint[1].X = srcRect.Right;
			srcPoint[1].Y = srcRect.Bottom;

			g = sourceView.CreateGraphics();
			sourceView.Display.ConvertCoordinates(
				sourceView, g, ImGearCoordConvModes.Control, srcPoint);
			g.Dispose();

			// Calculate image shift
			System.Drawing.Size imageSize;
			imageSize = new System.Drawing.Size(
				srcPoint[1].X - srcPoint[0].X, srcPoint[1].Y - srcPoint[0].Y);

			int x, y;
			// Half the visible size is subtracted to get the top-left corner of the recentred
			// area. A centre of (500, 400) with a visible size of 200 x 100 gives (400, 350).
			x = dstPoint[0].X - imageSize.Width/2;
			y = dstPoint[0].Y - imageSize.Height/2;

			// Move image
			ImGearPoint[] movedPoint = new ImGearPoint[1];
			movedPoint[0].X = x;
			movedPoint[0].Y = y;

			g = sourceView.CreateGraphics();
			ImGearScrollInfo scrollInfo = sourceView.Display.GetScrollInfo(sourceView);
			sourceView.Display.ConvertCoordinates(
				sourceView, g, ImGearCoordConvModes.Client, movedPoint);

			// ScrollTo takes an absolute scroll position, so the current position is added to the
			// client-space offset.
			movedPoint[0].X += scrollInfo.Horizontal.Pos;
			movedPoint[0].Y += scrollInfo.Vertical.Pos;

			g.Dispose();
			sourceView.Display.ScrollTo(sourceView, movedPoint[0].X, movedPoint[0].Y);

			RedrawDestination();
			if(DestinationView!=null) DestinationView.Refresh();
			if(SourceView !=null)	SourceView.Refresh();
		}
		#endregion

		#region Destination View painting support...
		// Needed to draw pan additionally
		private void DrawPan(object sender, ImGearAfterDrawEventArgs e)
		{
			// This works on a copy so panRect stays unchanged. With panRect (10, 10, 100, 50), the
			// inner rectangle becomes (13, 13, 94, 44) after the two inflates, then (14, 14, 94,
			// 44) after the offset. The result is a double green border.
			Rectangle myRect =	new System.Drawing.Rectangle(panRect.Location, panRect.Size);

			myRect.Inflate(-1,-1);
			e.graphics.DrawRectangle(System.Drawing.Pens.LightGreen, panRect);

			myRect.Inflate(-2,-2);
			myRect.Offset(1,1);

			e.graphics.DrawRectangle(System.Drawing.Pens.LightGreen, myRect);
		}

		private void RedrawDestination()
		{
			// Nothing is drawn unless both views exist, are not disposed, and the source has a
			// page and a display.
			if(	(destinationView!=null) &&
				(sourceView!=null) && 
				(sourceView.Page!=null) && 
				(SourceView.Display!=null) &&
				!sourceView.IsDisposed &&
				!destinationView.IsDisposed	)
			{
				// Check that pages are the same.
				if( (DestinationView.Page == null) || 
						(DestinationView.Page != sourceView.Page)	)
				{
					// The page and width fit are set only when the destination shows a different
					// page, so its layout is not reset on every scroll.
					DestinationView.Page = sourceView.Page;
					DestinationView.Display.Layout.FitMode = ImGearFitModes.Width;
				}

				// Get source view dimensions
				ImGearRectangle rect = ((IImGearScrollableView)sourceView).ClientRectangle;
				ImGearPoint[] points = new ImGearPoint[2];
				points[0].X = rect.Left;
				points[0].Y = rect.Top;
				points[1].X = rect.Right;
				points[1].Y = rect.Bottom;

				Graphics g;

				g = sourceView.CreateGraphics();
				sourceView.Display.ConvertCoordinates(
					sourceView, g, ImGearCoordConvModes.Control, points);
				g.Dispose();

				g = destinationView.CreateGraphics();
				destinationView.Display.ConvertCoordinates(
					destinationView, g, ImGearCoordConvModes.Client, points);
				g.Dispose();

				// Turn into rectangle
				Point topLeft = new Point(points[0].X, points[0].Y);
				Point bottomRight = new Point(points[1].X, points[1].Y);
				// Clip by DestinationView limits
				if(topLeft.X<0)	topLeft.X = 0;
				if(topLeft.Y<0)	topLeft.Y = 0;
				if(bottomRight.X >=DestinationView.Bounds.Width) bottomRight.X = DestinationView.Bounds.Width-1;
				if(bottomRight.Y >=DestinationView.Bounds.Height) bottomRight.Y = DestinationView.Bounds.Height-1;

				Rectangle pointsRect = new Rectangle( topLeft,
					new Size(bottomRight.X-topLeft.X, bottomRight.Y-topLeft.Y));


				// Invalidate the old rectangle to force redraw
				DestinationView.Invalidate(panRect);
				panRect = pointsRect;
				DestinationView.Invalidate(panRect);
				DestinationView.Update();
			}
		}


		/// <summary>
		/// A resize changes how the destination lays out the page, so the marker is recomputed.
		/// </summary>
		private void destinationView_SizeChanged(object sender, System.EventArgs e)
		{
			RedrawDestination();
		}
		#endregion


		#endregion
	}
}
