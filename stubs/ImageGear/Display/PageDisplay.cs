// Stand-in for the ImageGear imaging SDK: the page renderer, its settings objects and the scrollable-view contract.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Processing;

namespace ImageGear.Display
{
	/// <summary>What a control offers the renderer: its client area and its scroll bars.</summary>
	public interface IImGearScrollableView
	{
		bool IsScrollBarVisible(ImGearScrollBarType scrollBarType);
		void ShowScrollBar(ImGearScrollBarType scrollBarType, bool state);
		ImGearSize GetScrollBarDimensions(ImGearScrollBarType scrollBarType);
		/// <summary>The drawing area (Right and Bottom inclusive), without the visible scroll bars.</summary>
		ImGearRectangle ClientRectangle { get; }
		void SetScrollParams(ImGearScrollBarType scrollBarType, ImGearScrollInfo scrollInfo, bool redraw);
		/// <summary>Fills only the requested axis of scrollInfo.</summary>
		void GetScrollParams(ImGearScrollBarType scrollBarType, ref ImGearScrollInfo scrollInfo);
	}

	public enum ImGearScrollBarType
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public enum ImGearScrollBarModes
	{
		Auto = 0,
		AlwaysAppears,
	}

	/// <summary>One scroll bar's state, in device pixels.</summary>
	public struct ImGearScrollBarInfo
	{
		public int Min;
		public int Max;
		public int Pos;
		public int Page;
		public ImGearScrollBarModes Mode;
	}

	/// <summary>A snapshot of both scroll bars; a struct of fields, so callers edit their copy in place.</summary>
	public struct ImGearScrollInfo
	{
		public ImGearScrollBarInfo Horizontal;
		public ImGearScrollBarInfo Vertical;
	}

	/// <summary>Coordinate conversions. Control is another name of ControlToImage, Client of ImageToControl.</summary>
	public enum ImGearCoordConvModes
	{
		ControlToImage = 0,
		Control = ControlToImage,
		ImageToControl = 1,
		Client = ImageToControl,
	}

	/// <summary>One axis of a zoom: Value is device pixels per image pixel.</summary>
	public struct ImGearZoomValue
	{
		public double Value;
		public bool Fixed;
	}

	public struct ImGearZoomInfo
	{
		public ImGearZoomInfo(double horizontal, double vertical, bool horizontalFixed, bool verticalFixed)
		{
			Horizontal.Value = horizontal;
			Horizontal.Fixed = horizontalFixed;
			Vertical.Value = vertical;
			Vertical.Fixed = verticalFixed;
		}

		public ImGearZoomValue Horizontal;
		public ImGearZoomValue Vertical;
	}

	public enum ImGearAlignmentHModes
	{
		Centered = 0,
		LeftAligned,
		RightAligned,
	}

	public enum ImGearAlignmentVModes
	{
		Centered = 0,
		TopAligned,
		BottomAligned,
	}

	/// <summary>None: the zoom set through UpdateZoomFrom (1 at first).</summary>
	public enum ImGearFitModes
	{
		None = 0,
		ActualSize,
		Width,
		Height,
		BestFit,
	}

	public enum ImGearAliasModes
	{
		None = 0,
		ScaleToGray,
		FavorBlack,
		FavorWhite,
	}

	public enum ImGearColorAliasModes
	{
		None = 0,
		Smoothing,
	}

	public enum ImGearResampleModes
	{
		Default = 0,
		NearestNeighbor,
		Bilinear,
		Bicubic,
	}

	public enum ImGearOrientationModes
	{
		TopLeft = 0,
		TopRight,
		BottomRight,
		BottomLeft,
		LeftTop,
		RightTop,
		RightBottom,
		LeftBottom,
	}

	public enum ImGearBackgroundModes
	{
		Solid = 0,
	}

	public class ImGearOrientation
	{
		internal ImGearOrientation() { }

		public ImGearOrientationModes Value { get; set; }
	}

	public class ImGearResampling
	{
		internal ImGearResampling() { }

		public ImGearResampleModes Method { get; set; }
	}

	public class ImGearAlignment
	{
		internal ImGearAlignment() { }

		public ImGearAlignmentHModes Horizontal { get; set; }
		public ImGearAlignmentVModes Vertical { get; set; }
	}

	public class ImGearLayout
	{
		internal ImGearLayout()
		{
			Alignment = new ImGearAlignment();
		}

		public ImGearAlignment Alignment { get; private set; }
		public ImGearFitModes FitMode { get; set; }
	}

	public class ImGearAntiAliasing
	{
		internal ImGearAntiAliasing() { }

		public ImGearAliasModes Method { get; set; }
		/// <summary>0 to 100.</summary>
		public int Threshold { get; set; }
	}

	public class ImGearColorAntiAliasing
	{
		internal ImGearColorAntiAliasing() { }

		public ImGearColorAliasModes Method { get; set; }
	}

	public class ImGearBackground
	{
		internal ImGearBackground()
		{
			Color = new ImGearRGBQuad(255, 255, 255);
		}

		public ImGearRGBQuad Color { get; private set; }
		public ImGearBackgroundModes Mode { get; set; }
	}

	/// <summary>Whether the display shows one channel of the page.</summary>
	public class ImGearDisplayChannel
	{
		internal ImGearDisplayChannel()
		{
			Visible = true;
		}

		public bool Visible { get; set; }
	}

	/// <summary>Draws a page into a view at its zoom and scroll position, and keeps the display settings.</summary>
	public class ImGearPageDisplay
	{
		ImGearPage page;

		public ImGearPageDisplay(ImGearPage page)
			: this(page, null)
		{
		}

		public ImGearPageDisplay(ImGearPage page, ImGearARTPage artPage)
		{
			ArtPage = artPage;
			Orientation = new ImGearOrientation();
			Resampling = new ImGearResampling();
			Layout = new ImGearLayout();
			AntiAliasing = new ImGearAntiAliasing();
			ColorAntiAliasing = new ImGearColorAntiAliasing();
			Background = new ImGearBackground();
			Page = page;
		}

		/// <summary>The page shown; setting it (null allowed) makes one visible entry in Channels per channel.</summary>
		public ImGearPage Page
		{
			get { return page; }
			set
			{
				page = value;
				int count = (page != null && page.DIB != null) ? page.DIB.ChannelCount : 0;
				Channels = new ImGearDisplayChannel[count];
				for (int i = 0; i < count; i++) Channels[i] = new ImGearDisplayChannel();
			}
		}

		internal ImGearARTPage ArtPage { get; private set; }

		public ImGearOrientation Orientation { get; private set; }
		public ImGearLUT LUT { get; set; }
		public ImGearResampling Resampling { get; private set; }
		public ImGearLayout Layout { get; private set; }
		public ImGearAntiAliasing AntiAliasing { get; private set; }
		public ImGearColorAntiAliasing ColorAntiAliasing { get; private set; }
		public ImGearBackground Background { get; private set; }
		/// <summary>One entry per channel of the page (DIB.ChannelCount), extra channels from ColorSpace.ExtraStartIndex.</summary>
		public ImGearDisplayChannel[] Channels { get; private set; }

		public ImGearScrollInfo GetScrollInfo(IImGearScrollableView view)
		{
			Frame f = Measure(view);
			ImGearScrollInfo info = new ImGearScrollInfo();
			info.Horizontal = Bar(f.Width, f.ClientWidth, scrollX, horizontalMode);
			info.Vertical = Bar(f.Height, f.ClientHeight, scrollY, verticalMode);
			return info;
		}

		/// <summary>Takes the positions (clamped) and the bar modes from scrollInfo and sets the view's bars.</summary>
		public void UpdateScrollFrom(IImGearScrollableView view, ImGearScrollInfo scrollInfo)
		{
			horizontalMode = scrollInfo.Horizontal.Mode;
			verticalMode = scrollInfo.Vertical.Mode;
			ScrollTo(view, scrollInfo.Horizontal.Pos, scrollInfo.Vertical.Pos);
		}

		/// <summary>Re-lays the view's scroll bars after its size or the page changed.</summary>
		public void HandleUpdate(IImGearScrollableView view)
		{
			SetBars(view, false);
		}

		public void HandleScroll(IImGearScrollableView view, ImGearScrollBarType scrollBarType, int newValue)
		{
			if (scrollBarType == ImGearScrollBarType.Horizontal)
				ScrollTo(view, newValue, scrollY);
			else
				ScrollTo(view, scrollX, newValue);
		}

		/// <summary>Draws the view's client area: the background, and the page at its zoom and scroll position.</summary>
		public void Draw(IImGearScrollableView view, Graphics graphics)
		{
			Frame f = Measure(view);
			GraphicsState state = graphics.Save();
			graphics.SetClip(new Rectangle(0, 0, f.ClientWidth, f.ClientHeight), CombineMode.Intersect);
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(Background.Color.Red, Background.Color.Green, Background.Color.Blue)))
				graphics.FillRectangle(brush, 0, 0, f.ClientWidth, f.ClientHeight);
			ImGearRasterPage raster = page as ImGearRasterPage ?? (page is Processing.Layers.ImGearLayeredPage ? ((Processing.Layers.ImGearLayeredPage)page).Flat : null);
			if (raster != null && raster.Bitmap != null && f.Width > 0 && f.Height > 0)
			{
				// The whole page is drawn into the clip: libgdiplus honours nearest-neighbour only without a source rectangle.
				Image image = VisibleChannels(raster.Bitmap);
				Point origin = ToControl(f, 0, 0);
				graphics.InterpolationMode = Interpolation(f);
				graphics.PixelOffsetMode = PixelOffsetMode.Half;
				graphics.DrawImage(image, new Rectangle(origin.X, origin.Y, f.Width, f.Height));
				if (image != raster.Bitmap)
					image.Dispose();
			}
			graphics.Restore(state);
		}

		public void DrawEx(IImGearScrollableView view, Graphics graphics, bool updateScrollBars)
		{
			if (updateScrollBars)
				SetBars(view, false);
			Draw(view, graphics);
		}

		/// <summary>Converts points in place between control and image coordinates.</summary>
		public void ConvertCoordinates(IImGearScrollableView view, Graphics graphics, ImGearCoordConvModes mode, ImGearPoint[] points)
		{
			Frame f = Measure(view);
			for (int i = 0; i < points.Length; i++)
			{
				if (mode == ImGearCoordConvModes.ImageToControl)
				{
					Point p = ToControl(f, points[i].X, points[i].Y);
					points[i].X = p.X;
					points[i].Y = p.Y;
				}
				else
				{
					points[i].X = (int)Math.Floor((points[i].X + scrollX - f.OffsetX) / f.ZoomX);
					points[i].Y = (int)Math.Floor((points[i].Y + scrollY - f.OffsetY) / f.ZoomY);
				}
			}
		}

		/// <summary>The zoom in use: the one set, or the one the fit mode gives for the view.</summary>
		public ImGearZoomInfo GetZoomInfo(IImGearScrollableView view)
		{
			Frame f = Measure(view);
			return new ImGearZoomInfo(f.ZoomX, f.ZoomY, Layout.FitMode == ImGearFitModes.None, Layout.FitMode == ImGearFitModes.None);
		}

		/// <summary>Sets the zoom; it replaces any fit mode.</summary>
		public void UpdateZoomFrom(ImGearZoomInfo zoomInfo)
		{
			if (zoomInfo.Horizontal.Value <= 0 || zoomInfo.Vertical.Value <= 0)
				throw new ArgumentOutOfRangeException("zoomInfo");
			zoomX = zoomInfo.Horizontal.Value;
			zoomY = zoomInfo.Vertical.Value;
			Layout.FitMode = ImGearFitModes.None;
		}

		/// <summary>Scrolls so that the scroll positions are x, y (device pixels), kept within the scroll range.</summary>
		public void ScrollTo(IImGearScrollableView view, int x, int y)
		{
			scrollX = x;
			scrollY = y;
			SetBars(view, true);
		}

		double zoomX = 1, zoomY = 1;
		int scrollX, scrollY;
		ImGearScrollBarModes horizontalMode, verticalMode;

		/// <summary>The layout for a view: zoom, zoomed page size, client size without the bars it needs, page offset when it is smaller.</summary>
		struct Frame
		{
			public double ZoomX, ZoomY;
			public int Width, Height, ClientWidth, ClientHeight, OffsetX, OffsetY;
			public bool HorizontalBar, VerticalBar;
		}

		Frame Measure(IImGearScrollableView view)
		{
			ImGearRectangle rect = view.ClientRectangle;
			int barHeight = view.GetScrollBarDimensions(ImGearScrollBarType.Horizontal).cY;
			int barWidth = view.GetScrollBarDimensions(ImGearScrollBarType.Vertical).cX;
			int fullWidth = rect.Right + 1 + (view.IsScrollBarVisible(ImGearScrollBarType.Vertical) ? barWidth : 0);
			int fullHeight = rect.Bottom + 1 + (view.IsScrollBarVisible(ImGearScrollBarType.Horizontal) ? barHeight : 0);
			int pageWidth = page != null && page.DIB != null ? page.DIB.Width : 0;
			int pageHeight = page != null && page.DIB != null ? page.DIB.Height : 0;
			Frame f = new Frame();
			f.HorizontalBar = horizontalMode == ImGearScrollBarModes.AlwaysAppears;
			f.VerticalBar = verticalMode == ImGearScrollBarModes.AlwaysAppears;
			// A bar that appears narrows the other axis, which may then need its bar too (and change a fitted zoom).
			for (int pass = 0; pass < 3; pass++)
			{
				f.ClientWidth = Math.Max(1, fullWidth - (f.VerticalBar ? barWidth : 0));
				f.ClientHeight = Math.Max(1, fullHeight - (f.HorizontalBar ? barHeight : 0));
				f.ZoomX = zoomX;
				f.ZoomY = zoomY;
				if (pageWidth > 0 && pageHeight > 0)
				{
					double fitWidth = (double)f.ClientWidth / pageWidth, fitHeight = (double)f.ClientHeight / pageHeight;
					switch (Layout.FitMode)
					{
						case ImGearFitModes.ActualSize: f.ZoomX = f.ZoomY = 1; break;
						case ImGearFitModes.Width: f.ZoomX = f.ZoomY = fitWidth; break;
						case ImGearFitModes.Height: f.ZoomX = f.ZoomY = fitHeight; break;
						case ImGearFitModes.BestFit: f.ZoomX = f.ZoomY = Math.Min(fitWidth, fitHeight); break;
					}
				}
				f.Width = (int)Math.Round(pageWidth * f.ZoomX);
				f.Height = (int)Math.Round(pageHeight * f.ZoomY);
				f.HorizontalBar |= f.Width > f.ClientWidth;
				f.VerticalBar |= f.Height > f.ClientHeight;
			}
			f.OffsetX = Offset(f.ClientWidth - f.Width, (int)Layout.Alignment.Horizontal);
			f.OffsetY = Offset(f.ClientHeight - f.Height, (int)Layout.Alignment.Vertical);
			// The scroll position follows the layout: it stays within 0..(page - client).
			scrollX = Math.Max(0, Math.Min(scrollX, f.Width - f.ClientWidth));
			scrollY = Math.Max(0, Math.Min(scrollY, f.Height - f.ClientHeight));
			return f;
		}

		/// <summary>Where a page smaller than the client area starts: alignment 0 centred, 1 left/top, 2 right/bottom.</summary>
		static int Offset(int room, int alignment)
		{
			if (room <= 0 || alignment == 1)
				return 0;
			return alignment == 2 ? room : room / 2;
		}

		Point ToControl(Frame f, int x, int y)
		{
			return new Point((int)Math.Floor(f.OffsetX + x * f.ZoomX) - scrollX, (int)Math.Floor(f.OffsetY + y * f.ZoomY) - scrollY);
		}

		static ImGearScrollBarInfo Bar(int size, int client, int pos, ImGearScrollBarModes mode)
		{
			ImGearScrollBarInfo bar = new ImGearScrollBarInfo();
			bar.Min = 0;
			bar.Max = Math.Max(0, size - 1);
			bar.Page = client;
			bar.Pos = pos;
			bar.Mode = mode;
			return bar;
		}

		/// <summary>Shows the bars the layout needs and sets their ranges and positions.</summary>
		void SetBars(IImGearScrollableView view, bool redraw)
		{
			Frame f = Measure(view);
			if (view.IsScrollBarVisible(ImGearScrollBarType.Horizontal) != f.HorizontalBar)
				view.ShowScrollBar(ImGearScrollBarType.Horizontal, f.HorizontalBar);
			if (view.IsScrollBarVisible(ImGearScrollBarType.Vertical) != f.VerticalBar)
				view.ShowScrollBar(ImGearScrollBarType.Vertical, f.VerticalBar);
			ImGearScrollInfo info = GetScrollInfo(view);
			view.SetScrollParams(ImGearScrollBarType.Horizontal, info, false);
			view.SetScrollParams(ImGearScrollBarType.Vertical, info, redraw);
		}

		/// <summary>Resampling by the chosen method; anti-aliasing smooths a reduced page.</summary>
		InterpolationMode Interpolation(Frame f)
		{
			switch (Resampling.Method)
			{
				case ImGearResampleModes.Bilinear: return InterpolationMode.Bilinear;
				case ImGearResampleModes.Bicubic: return InterpolationMode.HighQualityBicubic;
			}
			bool reduced = f.ZoomX < 1 || f.ZoomY < 1;
			bool smooth = page.DIB.BitDepth == 1 ? AntiAliasing.Method != ImGearAliasModes.None : ColorAntiAliasing.Method != ImGearColorAliasModes.None;
			return reduced && smooth ? InterpolationMode.HighQualityBilinear : InterpolationMode.NearestNeighbor;
		}

		/// <summary>The page's pixels, or for an RGB page with hidden channels a copy without them.</summary>
		Image VisibleChannels(Bitmap bitmap)
		{
			ColorMatrix matrix = new ColorMatrix();
			bool hidden = false;
			if (page.DIB.ColorSpace != null && (page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BaseMask) == ImGearColorSpaceIDs.RGB)
			{
				for (int i = 0; i < 3 && i < Channels.Length; i++)
					if (!Channels[i].Visible)
					{
						matrix[i, i] = 0;
						hidden = true;
					}
			}
			if (!hidden)
				return bitmap;
			Bitmap copy = new Bitmap(bitmap.Width, bitmap.Height);
			using (Graphics g = Graphics.FromImage(copy))
			using (ImageAttributes attributes = new ImageAttributes())
			{
				attributes.SetColorMatrix(matrix);
				g.DrawImage(bitmap, new Rectangle(0, 0, copy.Width, copy.Height), 0, 0, copy.Width, copy.Height, GraphicsUnit.Pixel, attributes);
			}
			return copy;
		}
	}
}
