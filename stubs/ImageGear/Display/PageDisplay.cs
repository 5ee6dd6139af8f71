// Stand-in for the ImageGear imaging SDK: the page renderer, its settings objects and the scrollable-view contract.
using System;
using System.Drawing;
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

	public enum ImGearFitModes
	{
		ActualSize = 0,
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
			throw new NotImplementedException();
		}

		public void UpdateScrollFrom(IImGearScrollableView view, ImGearScrollInfo scrollInfo)
		{
			throw new NotImplementedException();
		}

		/// <summary>Re-lays the view's scroll bars after its size or the page changed.</summary>
		public void HandleUpdate(IImGearScrollableView view)
		{
			throw new NotImplementedException();
		}

		public void HandleScroll(IImGearScrollableView view, ImGearScrollBarType scrollBarType, int newValue)
		{
			throw new NotImplementedException();
		}

		public void Draw(IImGearScrollableView view, Graphics graphics)
		{
			throw new NotImplementedException();
		}

		public void DrawEx(IImGearScrollableView view, Graphics graphics, bool updateScrollBars)
		{
			throw new NotImplementedException();
		}

		/// <summary>Converts points in place between control and image coordinates.</summary>
		public void ConvertCoordinates(IImGearScrollableView view, Graphics graphics, ImGearCoordConvModes mode, ImGearPoint[] points)
		{
			throw new NotImplementedException();
		}

		public ImGearZoomInfo GetZoomInfo(IImGearScrollableView view)
		{
			throw new NotImplementedException();
		}

		public void UpdateZoomFrom(ImGearZoomInfo zoomInfo)
		{
			throw new NotImplementedException();
		}

		/// <summary>Scrolls so that the scroll positions are x, y (device pixels).</summary>
		public void ScrollTo(IImGearScrollableView view, int x, int y)
		{
			throw new NotImplementedException();
		}
	}
}
