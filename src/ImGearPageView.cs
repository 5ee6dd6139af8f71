/*
 * Hosts an ImGearPageDisplay in a user control and implements IImGearScrollableView so the display
 * can drive two child scroll bars. The display holds the page, draws it in OnPaint, and reads or
 * sets scroll ranges through the interface members. User scrolling flows back to the display
 * through HandleScroll, and key presses go through ProcessCmdKey into GetScrollInfo and
 * UpdateScrollFrom. Resizing the control or showing a bar lays the bars out again along the right
 * and bottom edges. A paint failure sets a flag, and the next Page assignment clears it and calls
 * ResetExceptionState, which changes a control state through reflection.
 */
namespace ImageGear.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using ImageGear.Core;
	using ImageGear.Display;

	/// <include file="doc-include\igPageView.xml" path="doc/public_class[@name='ImGearPageView']/*" />
	public class ImGearPageView : System.Windows.Forms.UserControl, IImGearScrollableView
	{
		#region IImGearScrollableView Implementation
		/// <summary>
		/// Only one callback is kept, so a later call replaces the earlier one and null turns it
		/// off. OnPaint calls it after the page and the corner between the scroll bars are drawn.
		/// </summary>
		public void RegisterAfterDraw(AfterDraw callback)
		{
			m_AfterDrawFunc = callback;
		}

		private const int WM_KEYDOWN = 0x0100;
        /// <summary>
        /// Raised from OnPaint right after the registered AfterDraw callback, with the same
        /// Graphics, and only when a display is set.
        /// </summary>
        public event EventHandler<ImGearAfterDrawEventArgs> AfterDrawEvent;

		/// <include file="doc-include\igPageView.xml" path="doc/public_member[@name='ImGearPageView.Display']/*" />
		public ImGearPageDisplay Display
		{
			get
			{
				return pageDisplay;
			}

			set
			{
				pageDisplay = value;
			}
		}

		/// <include file="doc-include\igPageView.xml" path="doc/public_member[@name='ImGearPageView.VericalArrowIncerment']/*" />
	    public int VerticalArrowIncerment
		{
			get
			{
				return nVerticalArrowIncrement;
			}
			set
			{
				nVerticalArrowIncrement = value;
			}
		}

		/// <include file="doc-include\igPageView.xml" path="doc/public_member[@name='ImGearPageView.HorizontalArrowIncerment']/*" />
		public int HorizontalArrowIncerment
		{
			get
			{
				return nHorizontalArrowIncrement;
			}
			set
			{
				nHorizontalArrowIncrement = value;
			}
		}

		/// <include file="doc-include\igPageView.xml" path="doc/public_member[@name='ImGearPageView.BindArrowKeyScrolling']/*" />
		public bool BindArrowKeyScrolling
		{
			get
			{
				return bBindArrowKeyScrolling;
			}
			set
			{
				bBindArrowKeyScrolling = value;
			}
		}

		/// <include file="doc-include\igPageView.xml" path="doc/public_member[@name='ImGearPageView.NotifyPageUp']/*" />
		public DelegatePageCalculate NotifyPageUp
		{
			get
			{
				return dNotifyPageUp;
			}
			set
			{
				dNotifyPageUp = value;
			}
		}

		/// <include file="doc-include\igPageView.xml" path="doc/public_member[@name='ImGearPageView.NotifyPageDown']/*" />
		public DelegatePageCalculate NotifyPageDown
		{
			get
			{
				return dNotifyPageDown;
			}
			set
			{
				dNotifyPageDown = value;
			}
		}

		/// <include file="doc-include\igPageView.xml" path="doc/public_method[@name='ImGearPageView.ProcessCmdKey(Message,Keys)']/*" />
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool bHandled = false;
			// Only key-down messages are intercepted, and only while a display is set; in every
			// other case the key goes to the base class.
			if (WM_KEYDOWN == msg.Msg && null != Display)
			{
				bHandled = true;
				ImGearScrollInfo pageScrollInfo;
				// Arrow keys count as handled even when arrow scrolling is off, so they never
				// reach base processing while a display is set. For example, a Horizontal.Pos of
				// 10 with an increment of 5 becomes 5 on Left or 15 on Right before
				// UpdateScrollFrom applies it.
				switch (keyData)
				{
					case Keys.Left:
					if (bBindArrowKeyScrolling)
					{
						pageScrollInfo = Display.GetScrollInfo(this);
						pageScrollInfo.Horizontal.Pos -= nHorizontalArrowIncrement;
						Display.UpdateScrollFrom(this, pageScrollInfo);
					}
					break;
					case Keys.Right:
					if (bBindArrowKeyScrolling)
					{
						pageScrollInfo = Display.GetScrollInfo(this);
						pageScrollInfo.Horizontal.Pos += nHorizontalArrowIncrement;
						Display.UpdateScrollFrom(this, pageScrollInfo);
					}
					break;
					case Keys.Up:
					if (bBindArrowKeyScrolling)
					{
						pageScrollInfo = Display.GetScrollInfo(this);
						pageScrollInfo.Vertical.Pos -= nVerticalArrowIncrement;
						Display.UpdateScrollFrom(this, pageScrollInfo);
					}
					break;
					case Keys.Down:
					if (bBindArrowKeyScrolling)
					{
						pageScrollInfo = Display.GetScrollInfo(this);
						pageScrollInfo.Vertical.Pos += nVerticalArrowIncrement;
						Display.UpdateScrollFrom(this, pageScrollInfo);
					}
					break;
					// Page Down and Page Up pass the current scroll info by ref to the caller's
					// delegate, which sets the new position. With no delegate assigned, the key
					// falls through to the base class.
					case Keys.Next:
					if (null != NotifyPageDown)
					{
						pageScrollInfo = Display.GetScrollInfo(this);
						dNotifyPageDown(ref pageScrollInfo);
						Display.UpdateScrollFrom(this, pageScrollInfo);
					}
					else
						bHandled = false;
					break;
					case Keys.Prior:
					if (null != NotifyPageUp)
					{
						pageScrollInfo = Display.GetScrollInfo(this);
						dNotifyPageUp(ref pageScrollInfo);
						Display.UpdateScrollFrom(this, pageScrollInfo);
					}
					else
						bHandled = false;
					break;
					default:
					bHandled = false;
					break;
				}
			}
			// The hiding Update asks the display to update and then invalidates, so a handled key
			// leads to a repaint.
			if (bHandled)
			{
				Update();
				return bHandled;
			}
			else
				return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion

		/// <include file="doc-include\igPageView.xml" path="doc/public_member[@name='ImGearPageView.Page']/*" />
		public ImGearPage Page
		{
			get
			{
                return (pageDisplay != null) ? pageDisplay.Page : null;
			}

			set
			{
				// The first non-null page creates the display. Later assignments, including null,
				// go to the existing display, and assigning null when no display exists does
				// nothing.
				if (null == pageDisplay)
				{
					if (null != value)
					{
						pageDisplay = new ImGearPageDisplay(value);
					}
				}
				else
				{
					pageDisplay.Page = value;
				}

				// ResetExceptionState runs once for each recorded paint failure, on the next page
				// assignment.
				if (m_bPaintExceptionOccurred)
				{
					m_bPaintExceptionOccurred = false;
					ResetExceptionState();
				}
			}
		}

		private void ResetExceptionState()
		{
			// After a reflection call fails once, the reset is never tried again for this control.
			if (!m_bOkToResetExceptionState)
				return;

			try
			{
				// Invokes the non-public Control.SetState with the given flag value and false. Any
				// exception it raises is swallowed by the catch below.
				typeof(Control).InvokeMember("SetState",
					System.Reflection.BindingFlags.Instance |
					System.Reflection.BindingFlags.NonPublic |
					System.Reflection.BindingFlags.InvokeMethod,
					null, this, new object[2] { 0x400000, false });
			}
			catch (Exception)
			{
				m_bOkToResetExceptionState = false;
			}
		}

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set by OnPaint when drawing throws and cleared by the Page setter.
		/// </summary>
		private bool m_bPaintExceptionOccurred = false;
		private bool m_bOkToResetExceptionState = true;
		/// <summary>
		/// Serialises Update calls so that HandleUpdate and Invalidate from different callers do
		/// not interleave.
		/// </summary>
		private object updateLock = new object();

		private AfterDraw m_AfterDrawFunc = null;

		private ImGearPageDisplay pageDisplay = null;

		/// <summary>
		/// Arrow-key scroll steps, in scroll-position units, used only while bBindArrowKeyScrolling
		/// is true.
		/// </summary>
		private int nVerticalArrowIncrement = 1;
		private int nHorizontalArrowIncrement = 1;
		private bool bBindArrowKeyScrolling = false;
		private DelegatePageCalculate dNotifyPageUp = null;
		private DelegatePageCalculate dNotifyPageDown = null;

        private System.Windows.Forms.HScrollBar horzScrollBar;
        private System.Windows.Forms.VScrollBar vertScrollBar;

		/// <include file="doc-include\igPageView.xml" path="doc/public_delegate[@name='ImGearPageView.DelegatePageCalculate']/*" />
		public delegate void DelegatePageCalculate(ref ImGearScrollInfo scrollInfo);

		/// <include file="doc-include\igPageView.xml" path="doc/public_delegate[@name='ImGearPageView.AfterDraw']/*" />
		public delegate void AfterDraw(Graphics graphics);

		/// <include file="doc-include\igPageView.xml" path="doc/public_method[@name='ImGearPageView.#ctor']/*" />
		public ImGearPageView()
		{
			InitializeComponent();
			// ResizeRedraw repaints the whole control on every resize. Opaque starts off, and
			// OnPaint switches it depending on whether a display is set.
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Opaque, false);
			// Both bars stay hidden until the display calls ShowScrollBar.
			horzScrollBar.Visible = false;
			vertScrollBar.Visible = false;
		}

		/// <include file="doc-include\igPageView.xml" path="doc/public_method[@name='ImGearPageView.Dispose']/*" />
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
            this.horzScrollBar = new System.Windows.Forms.HScrollBar();
            this.vertScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // horzScrollBar
            // 
            this.horzScrollBar.Location = new System.Drawing.Point(0, 136);
            this.horzScrollBar.Name = "horzScrollBar";
            this.horzScrollBar.Size = new System.Drawing.Size(136, 16);
            this.horzScrollBar.TabIndex = 0;
            this.horzScrollBar.Resize += new System.EventHandler(this.ImGearPageView_Resize);
            this.horzScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.sbHorz_Scroll);
            this.horzScrollBar.ValueChanged += new System.EventHandler(this.ImGearPageView_SBValueChanged);
            // 
            // vertScrollBar
            // 
            this.vertScrollBar.Location = new System.Drawing.Point(136, 0);
            this.vertScrollBar.Name = "vertScrollBar";
            this.vertScrollBar.Size = new System.Drawing.Size(16, 136);
            this.vertScrollBar.TabIndex = 1;
            this.vertScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.sbVert_Scroll);
            this.vertScrollBar.ValueChanged += new System.EventHandler(this.ImGearPageView_SBValueChanged);
            // 
            // ImGearPageView
            // 
            this.Controls.Add(this.vertScrollBar);
            this.Controls.Add(this.horzScrollBar);
            this.Name = "ImGearPageView";
            this.Resize += new System.EventHandler(this.ImGearPageView_Resize);
            this.ResumeLayout(false);

		}
		#endregion

		/// <include file="doc-include\igPageView.xml" path="doc/public_method[@name='ImGearPageView.Update']/*" />
		public new void Update()
		{
			// Unlike Control.Update, this asks the display to update and then only invalidates, so
			// the actual drawing happens on the next paint message.
			lock( updateLock )
			{
				if ( pageDisplay != null )
				{
					pageDisplay.HandleUpdate( this );
				}
			
				Invalidate();
			}
		}


		private void sbVert_Scroll( object sender, System.Windows.Forms.ScrollEventArgs e )
		{
			if ( pageDisplay != null )
			{
				// e.NewValue is the position the bar is moving to, and the display receives it
				// together with which bar moved.
				pageDisplay.HandleScroll( this, ImGearScrollBarType.Vertical, e.NewValue );
			}
		}

		private void sbHorz_Scroll( object sender, System.Windows.Forms.ScrollEventArgs e )
		{
			if ( pageDisplay != null )
			{
				pageDisplay.HandleScroll( this, ImGearScrollBarType.Horizontal, e.NewValue );
			}
		}

		/// <include file="doc-include\igPageView.xml" path="doc/public_method[@name='ImGearPageView.OnPaint(PaintEventArgs)']/*" />
		protected override void OnPaint( System.Windows.Forms.PaintEventArgs e )
		{
			try
			{
				if ( pageDisplay != null )
				{
					// Opaque stops the background from being erased before DrawEx draws the page.
					SetStyle(ControlStyles.Opaque, true);
					pageDisplay.DrawEx( this, e.Graphics, true );
					// When both bars are shown, the square where they meet is filled with
					// BackColor: x is the horizontal bar's width, y is the vertical bar's height,
					// and the size is their thicknesses. For a 200×150 control with 16-pixel bars,
					// that is a 16×16 square at (184, 134).
					if (horzScrollBar.Visible && vertScrollBar.Visible)
					{
						Size vert = vertScrollBar.Size;
						Size horz = horzScrollBar.Size;
						using (SolidBrush brush = new SolidBrush(this.BackColor))
							e.Graphics.FillRectangle(brush, horz.Width, vert.Height, horz.Height, vert.Width);
					}
					if (null != m_AfterDrawFunc)
						m_AfterDrawFunc(e.Graphics);
					if (null != AfterDrawEvent)
						AfterDrawEvent(this, new ImGearAfterDrawEventArgs(e.Graphics));
				}
				else
				{
					// Without a display, the control clears itself with BackColor and lets base
					// painting raise the Paint event.
					SetStyle(ControlStyles.Opaque, false);
					using (SolidBrush brush = new SolidBrush(this.BackColor))
						e.Graphics.FillRectangle(brush, 0, 0, this.Width, this.Height);
					base.OnPaint(e);

				}
			}
			catch(Exception)
			{
				// Records the failure for the Page setter, then rethrows so the exception still
				// propagates.
				m_bPaintExceptionOccurred = true;
				throw;
			}
		}

        #region internal routines

        private void ImGearPageView_SBValueChanged(object sender, System.EventArgs e)
        {
            // Any bar value change, including the one after a relayout, raises the control's
            // Scroll event with null arguments, so Scroll handlers must accept a null
            // ScrollEventArgs.
            this.OnScroll(null);
        }

        private void ImGearPageView_Resize(object sender, System.EventArgs e)
        {
            HandleResizeEvent(e);
        }

        /// <summary>
        /// Places the horizontal bar along the bottom edge and the vertical bar along the right
        /// edge, shortening each by the other's thickness only if the other is visible. For a
        /// 200×150 control with both 16-pixel bars shown, the horizontal bar sits at (0, 134) and
        /// is 184 wide, and the vertical bar sits at (184, 0) and is 134 high. With the vertical
        /// bar hidden, the horizontal bar spans all 200 pixels.
        /// </summary>
        private void HandleResizeEvent(System.EventArgs e)
        {
            Size sThis = this.Size;
            Size vert = vertScrollBar.Size;
            Size horz = horzScrollBar.Size;
            int nHorzPadding = horz.Height;
            int nVertPadding = vert.Width;

            if (!horzScrollBar.Visible)
                nHorzPadding = 0;

            if (!vertScrollBar.Visible)
                nVertPadding = 0;

            horzScrollBar.Location = new Point(0, sThis.Height - horz.Height);
            horzScrollBar.Size = new Size(sThis.Width - nVertPadding, horz.Height);
            vertScrollBar.Location = new Point(sThis.Width - vert.Width, 0);
            vertScrollBar.Size = new Size(vert.Width, sThis.Height - nHorzPadding);
            ImGearPageView_SBValueChanged(this, e);
        }

        #endregion

        #region IImGearScrollableView Members

        bool IImGearScrollableView.IsScrollBarVisible(ImGearScrollBarType scrollBarType)
        {
            // Any bar type other than Horizontal or Vertical reports false.
            bool retVal = false;
            switch(scrollBarType)
            {
                case ImGearScrollBarType.Horizontal:
                    retVal = horzScrollBar.Visible;
                    break;
                case ImGearScrollBarType.Vertical:
                    retVal = vertScrollBar.Visible;
                    break;
            }
            return retVal;
        }

		void IImGearScrollableView.ShowScrollBar(ImGearScrollBarType scrollBarType, bool state)
		{
			switch(scrollBarType)
			{
				case ImGearScrollBarType.Horizontal:
					horzScrollBar.Visible = state;
					break;
				case ImGearScrollBarType.Vertical:
					vertScrollBar.Visible = state;
					break;
			}
			// Lays both bars out again so the other bar grows or shrinks to match this one's new
			// visibility.
			HandleResizeEvent(null);
		}
        
        /// <include file="doc-include\igPageView.xml" path="doc/public_method[@name='ImGearPageView.EnableScrollBar(ImGearScrollBarType,Boolean)']/*" />
        public void EnableScrollBar(ImGearScrollBarType scrollBarType, bool state)
        {
            switch(scrollBarType)
            {
                case ImGearScrollBarType.Horizontal:
                    horzScrollBar.Enabled = state;
                    break;
                case ImGearScrollBarType.Vertical:
                    vertScrollBar.Enabled = state;
                    break;
            }
        }

        ImGearSize IImGearScrollableView.GetScrollBarDimensions(ImGearScrollBarType scrollBarType)
        {
            // Any bar type other than Horizontal or Vertical yields a 0 by 0 size.
            Size sz = new Size(0,0);
            switch(scrollBarType)
            {
                case ImGearScrollBarType.Horizontal:
                    sz = horzScrollBar.Size;
                    break;
                case ImGearScrollBarType.Vertical:
                    sz = vertScrollBar.Size;
                    break;
            }
            return new ImGearSize() { cX = sz.Width, cY = sz.Height };
        }

		ImGearRectangle IImGearScrollableView.ClientRectangle
		{
			get
			{
				ImGearRectangle rect = new ImGearRectangle();
				Size viewControlSize = this.Size;
				rect.Left = 0;
				rect.Top = 0;
				// Right and Bottom are inclusive pixel coordinates, hence the minus one. Each then
				// shrinks by a visible bar's thickness and is clamped at 0, so a 200×150 control
				// with both 16-pixel bars gives Right 183 and Bottom 133.
				rect.Right = viewControlSize.Width - 1;
				rect.Bottom = viewControlSize.Height - 1;

				if (horzScrollBar.Visible)
					rect.Bottom -= horzScrollBar.Size.Height;
				if (rect.Bottom < 0)
					rect.Bottom = 0;

				if (vertScrollBar.Visible)
					rect.Right -= vertScrollBar.Size.Width;
				if (rect.Right < 0)
					rect.Right = 0;

				return rect;
			}
		}

        void IImGearScrollableView.SetScrollParams(ImGearScrollBarType scrollBarType, ImGearScrollInfo scrollInfo, bool redraw)
        {
            // Value is set only after the new Maximum and Minimum. ScrollBar throws if Value lies
            // outside Minimum..Maximum at the moment it is set, so the incoming Pos must fall
            // within the new range.
            switch(scrollBarType)
            {
                case ImGearScrollBarType.Horizontal:
                    horzScrollBar.Maximum = scrollInfo.Horizontal.Max;
                    horzScrollBar.Minimum = scrollInfo.Horizontal.Min;
                    horzScrollBar.Value = scrollInfo.Horizontal.Pos;
                    horzScrollBar.LargeChange = scrollInfo.Horizontal.Page;
                    break;
                case ImGearScrollBarType.Vertical:
                    vertScrollBar.Maximum = scrollInfo.Vertical.Max;
                    vertScrollBar.Minimum = scrollInfo.Vertical.Min;
                    vertScrollBar.Value = scrollInfo.Vertical.Pos;
                    vertScrollBar.LargeChange = scrollInfo.Vertical.Page;
                    break;
            }

            // The page is repainted here only when the caller asks for it.
            if(redraw)
                Invalidate();
        }

        void IImGearScrollableView.GetScrollParams(ImGearScrollBarType scrollBarType, ref ImGearScrollInfo scrollInfo)
        {
            // Only the half of scrollInfo that matches the bar type is filled; the other half
            // keeps whatever the caller passed in.
            switch(scrollBarType)
            {
                case ImGearScrollBarType.Horizontal:
                    scrollInfo.Horizontal.Max = horzScrollBar.Maximum;
                    scrollInfo.Horizontal.Min = horzScrollBar.Minimum;
                    scrollInfo.Horizontal.Pos = horzScrollBar.Value;
                    scrollInfo.Horizontal.Page = horzScrollBar.LargeChange;
                    break;
                case ImGearScrollBarType.Vertical:
                    scrollInfo.Vertical.Max = vertScrollBar.Maximum;
                    scrollInfo.Vertical.Min = vertScrollBar.Minimum;
                    scrollInfo.Vertical.Pos = vertScrollBar.Value;
                    scrollInfo.Vertical.Page = vertScrollBar.LargeChange;
                    break;
            }
        }

        #endregion
	}

    /// <summary>
    /// Provides the graphics surface for the AfterDrawEvent of ImGearPageView.
    /// </summary>
    public class ImGearAfterDrawEventArgs : EventArgs
    {
        private Graphics m_graphics;
        /// <summary>
        /// This is the Graphics that OnPaint is drawing with, and it belongs to that paint call.
        /// </summary>
        public Graphics graphics { get { return m_graphics; } }

        public ImGearAfterDrawEventArgs(Graphics graphics)
        {
            m_graphics = graphics;
        }

    }
}
