/*
 * Magnifies the area under the mouse in a source ImGearPageView while the left button is held,
 * showing it either as a bitmap in a popup form or by scrolling a linked destination view.
 * Pressing the button shows the popup form and sizes it, each move recentres it on the mouse and
 * redraws the chosen target, and releasing hides it again. In linked mode the form's size marks
 * how much of the source the destination can show, so UpdateSourceSize must run before
 * RedrawDestination uses popupForm.Size. UpdateSourceSize clears the destination's page, and the
 * next RedrawDestination call sets it up again with the current zoom.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Forms {
    public class ImGearMagnifier : System.ComponentModel.Component {
        /// <summary>
        /// Created on first redraw during a drag and disposed on button release, so each drag
        /// starts from the source's current page and display settings.
        /// </summary>
        private ImGearPageView popupPageView; // used to display zoomed image in PopUp mode
        private ImGearPageView sourceView;
        private ImGearPageView destinationView;
        /// <summary>
        /// Owns the magnifier window; its IsPopUp flag picks popup mode over linked-destination
        /// mode, and in linked mode its size is the source area being magnified.
        /// </summary>
        private MagnifierPopUp popupForm;

        private System.ComponentModel.Container components = null;

        private Cursor oldSourceCursor = null;
        /// <summary>
        /// (-1, -1) means no centre has been drawn yet, so the parameterless RedrawDestination
        /// falls back to the middle of the source view.
        /// </summary>
        private Point lastDestinationCenter =  new Point(-1, -1);

        /// <summary>
        /// Extra magnification on top of the source view's own zoom; clamped by the Zoom setter.
        /// </summary>
        private float zoom = 2;
        private int popupWidth = 100;
        private int popupHeight = 100;

        public ImGearMagnifier(System.ComponentModel.IContainer container) {
            // Registering with the container makes the container dispose this component along with
            // itself.
            container.Add(this);
            InitializeComponent();
        }

        public ImGearMagnifier() {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing ) {
            // Going through the property setters removes the event handlers added to both views.
            SourceView = null;
            DestinationView = null;

            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
                // The popup form is created in InitializeComponent and is disposed only on an
                // explicit Dispose call.
                popupForm.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.popupForm = new MagnifierPopUp();
        }

        #region Events
        private void sourceView_SizeChanged(object sender, EventArgs e) {
            if (!IsPopUp) {
                UpdateSourceSize();
                RedrawDestination();
            }
        }

        private void destinationView_SizeChanged(object sender, EventArgs e) {
            // Reads the same flag as IsPopUp.
            if (!popupForm.IsPopUp) {
                UpdateSourceSize();
                RedrawDestination();
            }
        }
        #endregion

        public ImGearPageView SourceView { get { return sourceView; }
            set {
                if (sourceView != null) {
                    sourceView.MouseMove -= new MouseEventHandler(this.sourceView_MouseMove);
                    sourceView.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.sourceView_MouseDown);
                    sourceView.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.sourceView_MouseUp);
                    sourceView.SizeChanged -= new System.EventHandler(this.sourceView_SizeChanged);
                }
                // The old view's handlers are detached before the field changes, so a view that is
                // set twice does not get a second set of handlers.
                sourceView = value;
                if (value != null) {
                    sourceView.MouseMove += new MouseEventHandler(this.sourceView_MouseMove);
                    sourceView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sourceView_MouseDown);
                    sourceView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.sourceView_MouseUp);
                    sourceView.SizeChanged += new System.EventHandler(this.sourceView_SizeChanged);
                    // A view set to null is not redrawn.
                    RedrawDestination();
                }
            }
        }

        public ImGearPageView DestinationView { get { return destinationView; }
            set {
                if (destinationView != null) {
                    destinationView.SizeChanged -= new System.EventHandler(this.destinationView_SizeChanged);
                }
                if (value != null) {
                    value.SizeChanged += new System.EventHandler(this.destinationView_SizeChanged);
                }
                destinationView = value;
            }
        }

        public float Zoom { get { return zoom; }
            set {
                float newValue = value;
                // Values outside the library limits are clamped to them, and the limits are cast
                // to int before comparing.
                if (value < (int)ImGearWinForms.Constants.IG_ZOOM_MIN) newValue = (int)ImGearWinForms.Constants.IG_ZOOM_MIN;
                if (value > (int)ImGearWinForms.Constants.IG_ZOOM_MAX) newValue = (int)ImGearWinForms.Constants.IG_ZOOM_MAX;
                zoom = newValue;
                // The magnified area depends on the zoom, so its frame is resized before the
                // destination is redrawn.
                UpdateSourceSize();
                RedrawDestination();
            }
        }

        public Cursor Cursor { get { return popupForm.Cursor; } set { popupForm.Cursor = value; } }
        public ImGearMagnifierShapeType ShapeType { get { return popupForm.ShapeType; } set { popupForm.ShapeType = value; } }
        public bool IsPopUp { get { return popupForm.IsPopUp; }
            // Switching mode resizes the frame, and in linked mode that also resets the
            // destination page.
            set { popupForm.IsPopUp = value;
                UpdateSourceSize();
            }
        }

        public int PopupWidth { get { return popupWidth; }
            set {
                popupWidth = value;
                UpdateSourceSize();
            }
        }

        public int PopupHeight { get { return popupHeight; }
            set {
                popupHeight = value;
                UpdateSourceSize();
            }
        }
    
        /// <summary>
        /// Copies orientation, LUT, resampling, anti-aliasing and background from the source, but
        /// always sets top-left alignment and always-visible scrollbars on the target, whatever the
        /// source uses.
        /// </summary>
        private void CopyPageViewAttributes(ImGearPageView from, ImGearPageView to) {
            to.Display.Orientation.Value = from.Display.Orientation.Value;
            to.Display.LUT = from.Display.LUT;
            to.Display.Resampling.Method = from.Display.Resampling.Method;
            to.Display.Layout.Alignment.Horizontal = ImGearAlignmentHModes.LeftAligned;
            to.Display.Layout.Alignment.Vertical   = ImGearAlignmentVModes.TopAligned;
            ImGearScrollInfo si =   to.Display.GetScrollInfo(to);
            si.Horizontal.Mode = ImGearScrollBarModes.AlwaysAppears;
            si.Vertical.Mode =   ImGearScrollBarModes.AlwaysAppears;
            to.Display.UpdateScrollFrom(to, si);
            to.Display.AntiAliasing.Method = from.Display.AntiAliasing.Method;
            to.Display.AntiAliasing.Threshold = from.Display.AntiAliasing.Threshold;
            to.Display.ColorAntiAliasing.Method = from.Display.ColorAntiAliasing.Method;
            to.Display.Background.Color.Red = from.Display.Background.Color.Red;
            to.Display.Background.Color.Green = from.Display.Background.Color.Green;
            to.Display.Background.Color.Blue = from.Display.Background.Color.Blue;
            to.Display.Background.Color.Reserved = from.Display.Background.Color.Reserved;
            to.Display.Background.Mode = from.Display.Background.Mode;
        }

        private void RedrawPopup(int x, int y) {
            sourceView.Refresh();
            // The source area in control pixels, so that it fills the popup at Zoom: with the
            // 100×100 default and Zoom 2 it is 50×50, and its top-left corner is (x − 26, y − 26).
            Size popupFormSize = new Size((int)(popupWidth / zoom), (int)(popupHeight / zoom));
            ImGearPoint[] srcCoords = new ImGearPoint[1];
            srcCoords[0].X = x - popupFormSize.Width/2 - 1;
            srcCoords[0].Y = y - popupFormSize.Height/2 - 1;
            Graphics g = sourceView.CreateGraphics();
            // The corner becomes image coordinates, which both views share.
            sourceView.Display.ConvertCoordinates(sourceView, g, ImGearCoordConvModes.ControlToImage, srcCoords);
            Bitmap popupBitmap = null;
            // An empty DIB (zero width or height) skips rendering, and the popup keeps its
            // previous picture.
            if (this.SourceView.Page.DIB.Width != 0 && this.SourceView.Page.DIB.Height != 0) {
                if (popupPageView == null) {
                    this.popupPageView = new ImGearPageView();
                    this.popupPageView.Page = this.SourceView.Page;
                    this.popupPageView.Width = this.PopupWidth;
                    this.popupPageView.Height = this.PopupHeight;
                    CopyPageViewAttributes(this.SourceView, this.popupPageView);
                }
                ImGearZoomInfo zi = this.SourceView.Display.GetZoomInfo(this.SourceView);
                // The popup view's zoom is absolute, so the source's own zoom is multiplied in; a
                // source at 1.5 and Zoom 2 gives 3.
                double  hZoom = zi.Horizontal.Value * this.Zoom;
                double  vZoom = zi.Vertical.Value * this.Zoom;
                this.popupPageView.Display.UpdateZoomFrom(new ImGearZoomInfo(hZoom, vZoom, true, true) );
                // Scrolling to the origin first makes ImageToControl return the corner's offset
                // from the image origin, and that offset is then used as the scroll position.
                this.popupPageView.Display.ScrollTo(this.popupPageView, 0, 0);
                this.popupPageView.Display.ConvertCoordinates(this.popupPageView, g, ImGearCoordConvModes.ImageToControl, srcCoords);
                this.popupPageView.Display.ScrollTo(this.popupPageView, srcCoords[0].X, srcCoords[0].Y);
                // Renders into an offscreen bitmap of the full popup size, which is then shown in
                // the form's picture box.
                popupBitmap = new Bitmap(PopupWidth, PopupHeight, g);
                Graphics imageGraphics = Graphics.FromImage(popupBitmap);
                this.popupPageView.Display.Draw(this.popupPageView, imageGraphics);
                imageGraphics.Dispose();
            }
            g.Dispose();

            if (popupBitmap != null) {
                // The picture it replaces is disposed once the new one is shown.
                Image lastImage = popupForm.pictureBox.Image;
                popupForm.pictureBox.Image = popupBitmap;
                if (lastImage != null) lastImage.Dispose();
                popupForm.Update();
            }
        }

        /// <summary>
        /// The destination has an absolute zoom of Zoom, not one relative to the source.
        /// </summary>
        private void RedrawDestination(int x, int y) {
            if (destinationView != null && sourceView != null && SourceView.Page != null && SourceView.Display != null) {
                // A null page marks the destination as reset, so the page, display attributes and
                // zoom are set up again here.
                if (this.DestinationView.Page == null) {
                    this.DestinationView.Page = this.SourceView.Page;
                    CopyPageViewAttributes(this.SourceView, this.DestinationView);
                    this.DestinationView.Display.UpdateZoomFrom(new ImGearZoomInfo(this.Zoom, this.Zoom, true, true) );
                }
                // The frame's size is the source area the destination shows, so centring it on (x,
                // y) gives the corner to scroll to.
                Size  popupFormSize = popupForm.Size;
                ImGearPoint[] srcCoords = new ImGearPoint[1];
                srcCoords[0].X = x - popupFormSize.Width/2 - 1;
                srcCoords[0].Y = y - popupFormSize.Height/2 - 1;
                Graphics g = sourceView.CreateGraphics();
                sourceView.Display.ConvertCoordinates(sourceView, g, ImGearCoordConvModes.ControlToImage, srcCoords);
                // Same scroll-to-origin-then-convert sequence as in RedrawPopup, putting the
                // frame's corner at the destination's top-left.
                this.DestinationView.Display.ScrollTo(this.DestinationView, 0, 0);
                this.DestinationView.Display.ConvertCoordinates(this.DestinationView, g, ImGearCoordConvModes.ImageToControl, srcCoords);
                this.DestinationView.Display.ScrollTo(this.DestinationView, srcCoords[0].X, srcCoords[0].Y);
                g.Dispose();
                this.DestinationView.Refresh();
                // Saved so that later size or zoom changes redraw around the same point.
                lastDestinationCenter = new Point(x, y);
            }
        }

        private void RedrawDestination() {
            if (sourceView != null) {
                // A centre outside the source's client size, including the (-1, -1) start value,
                // is replaced by the source's midpoint.
                if (lastDestinationCenter.X < 0 || lastDestinationCenter.X > sourceView.Width ||
                    lastDestinationCenter.Y < 0 || lastDestinationCenter.Y > sourceView.Height) {
                    lastDestinationCenter = new Point(sourceView.Width/2, sourceView.Height/2);
                }
                RedrawDestination(lastDestinationCenter.X, lastDestinationCenter.Y);
            }
        }

        private void sourceView_MouseMove(object sender, MouseEventArgs e) {
            Rectangle rect = popupForm.Bounds;
            Point screenMouse = sourceView.PointToScreen(new Point(e.X, e.Y));
            // Moves the form's rectangle so its centre lands on the mouse: with Left 10, Right 110
            // and the mouse at screen X 200, it moves by 140.
            rect.Offset(screenMouse.X - (rect.Right + rect.Left) / 2, screenMouse.Y - (rect.Bottom + rect.Top) / 2);
            // Returns before the form is moved if the source has no display.
            if (this.SourceView.Display == null) return;
            Rectangle sourceRectScreen = sourceView.Bounds;
            if (sourceView.Parent != null) {
                // Bounds are in the parent's client coordinates, so the parent converts them to
                // screen coordinates for comparison with the mouse.
                sourceRectScreen = sourceView.Parent.RectangleToScreen(sourceRectScreen);
            }
            // Only drags with the left button held inside the source view redraw and move the
            // form.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left && sourceRectScreen.Contains(screenMouse)) {
                if (popupForm.IsPopUp) {
                    this.RedrawPopup(e.X, e.Y);
                } else {
                    this.RedrawDestination(e.X, e.Y);
                }
                popupForm.Bounds = rect;
                // In linked mode the source view is repainted right away, below the moved frame.
                if (sourceView != null && !popupForm.IsPopUp)
                    sourceView.Update();
            }
        }

        private void sourceView_MouseDown(object sender, MouseEventArgs e) {
            // Starts only on a single left click over a displayed page, and only if there is
            // somewhere to magnify to: popup mode or a destination view.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left && this.sourceView.Page != null && this.SourceView.Display != null &&
                e.Clicks < 2 && (IsPopUp || DestinationView != null)) {
                    
                popupForm.Cursor = popupForm.Cursor;
                if (!IsPopUp) {
                    // Clearing the page makes the next linked redraw set the destination up again.
                    if (DestinationView != null) DestinationView.Page = null;
                }
                // Saved so that MouseUp can restore the source's cursor after the drag.
                oldSourceCursor = sourceView.Cursor;
                sourceView.Cursor = popupForm.Cursor;

                // Positions the form and draws the first view before the form becomes visible.
                sourceView_MouseMove(sender, e);
                if (!popupForm.Visible) {
                    popupForm.Visible = true;
                    // Sizes the form once it is shown; in linked mode that resets the
                    // destination, which is drawn again at the press point.
                    UpdateSourceSize();
                    if (!IsPopUp) RedrawDestination();
                }
            }
        }

        private void sourceView_MouseUp(object sender, MouseEventArgs e) {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left) {
                // Hides the form but keeps it for the next drag.
                popupForm.Visible = false;

                if (popupPageView != null) popupPageView.Dispose();
                popupPageView = null;
                // The cursor is restored only if a drag saved one.
                if (oldSourceCursor != null)
                    sourceView.Cursor = oldSourceCursor;
                oldSourceCursor = null;
            }
        }

        private void UpdateSourceSize() {
            Rectangle popupFormRect = popupForm.Bounds;
            Size sourceSize;
            sourceSize = new Size();
            // The current centre is kept so that resizing grows or shrinks the frame around it.
            Point popupCenter = new Point((popupFormRect.Left + popupFormRect.Right)/2, (popupFormRect.Top + popupFormRect.Bottom)/2);
            if (popupForm.IsPopUp) {
                sourceSize.Width = popupWidth;
                sourceSize.Height = popupHeight;
            } else {
                if (destinationView != null) destinationView.Page = null;
                if (destinationView != null && sourceView != null && sourceView.Display != null) {
                    ImGearZoomInfo zi = this.SourceView.Display.GetZoomInfo(this.SourceView);
                    // Destination width in image pixels (destination width / Zoom), converted to
                    // source control pixels: a destination 400 wide at Zoom 2 on a source at zoom
                    // 1.5 gives 400 / 2 × 1.5 = 300.
                    sourceSize.Width = (int) ((double) this.DestinationView.Bounds.Width / this.Zoom * zi.Horizontal.Value);
                    sourceSize.Height = (int) ((double) this.DestinationView.Bounds.Height / this.Zoom * zi.Vertical.Value);
                    // Truncation can give 0, so each side is at least 1 pixel.
                    if (sourceSize.Width == 0) sourceSize.Width = 1;
                    if (sourceSize.Height == 0) sourceSize.Height = 1;
                } else {
                    // With no destination or source display, the frame is kept at 1×1.
                    sourceSize.Width = 1;
                    sourceSize.Height = 1;
                }
            }
            popupFormRect.X = popupCenter.X - sourceSize.Width/2;
            popupFormRect.Width = sourceSize.Width;
            popupFormRect.Y = popupCenter.Y - sourceSize.Height/2;
            popupFormRect.Height = sourceSize.Height;
            // Clamps the frame's corner at 0 so it never starts at a negative screen coordinate,
            // even if that moves its centre.
            if (popupFormRect.X < 0) popupFormRect.X = 0;
            if (popupFormRect.Y < 0) popupFormRect.Y = 0;
            popupForm.Bounds = popupFormRect;
            // Applies the current shape type to the form at its new size.
            popupForm.UpdateShape();
        }
    }
}
