// Stand-in for the ImageGear imaging SDK: the page model (pages, documents, DIB facts) and its small value types.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageGear.Core
{
	/// <summary>A page: its DIB facts and its metadata (never null).</summary>
	public abstract class ImGearPage
	{
		internal ImGearPage()
		{
			Metadata = new ImGearMetadataHead();
		}

		public ImGearDIB DIB { get; internal set; }
		public ImGearMetadataHead Metadata { get; internal set; }
		// The annotation page set on this page (ImageGear.ART), or null.
		internal object ArtPage;
	}

	/// <summary>A raster page keeps its pixels in Bitmap; DIB describes that bitmap.</summary>
	public class ImGearRasterPage : ImGearPage
	{
		/// <summary>The pixels. After replacing it, call SetBitmap so the DIB follows.</summary>
		internal Bitmap Bitmap;

		internal ImGearRasterPage(Bitmap bitmap)
		{
			SetBitmap(bitmap);
		}

		/// <summary>
		/// A page of the bitmap's pixels with extra channels of 8 bits each (their pixels are 0), one
		/// for each entry of extraChannels (the DIB keeps that array); none when it is null or empty.
		/// </summary>
		public ImGearRasterPage(Bitmap bitmap, ImGearExtraChannelInfo[] extraChannels)
			: this(bitmap)
		{
			if (extraChannels == null || extraChannels.Length == 0) return;
			// An entry left null is a channel of unknown kind.
			for (int i = 0; i < extraChannels.Length; i++)
				if (extraChannels[i] == null) extraChannels[i] = new ImGearExtraChannelInfo(ImGearExtraChannelType.Unknown);
			int[] depths = new int[DIB.ChannelCount + extraChannels.Length];
			DIB.ChannelDepths.CopyTo(depths, 0);
			for (int i = DIB.ChannelCount; i < depths.Length; i++) depths[i] = 8;
			DIB.ChannelDepths = depths;
			DIB.ChannelCount = depths.Length;
			DIB.BitDepth += 8 * extraChannels.Length;
			DIB.ColorSpace = new ImGearColorSpace(DIB.ColorSpace.Value, DIB.ColorSpace.ContainsAlpha, true);
			DIB.ExtraChannelInfo = extraChannels;
		}

		public ImGearColorProfile ColorProfile { get; internal set; }

		/// <summary>A copy with its own bitmap and DIB; metadata and colour profile are shared.</summary>
		public ImGearPage Clone()
		{
			ImGearRasterPage copy = new ImGearRasterPage((Bitmap)Bitmap.Clone());
			copy.DIB = DIB.Clone();
			copy.Metadata = Metadata;
			copy.ColorProfile = ColorProfile;
			return copy;
		}

		/// <summary>Takes bitmap as the pixels and fills a new DIB from it (size, depths, colour space, DPI).</summary>
		internal void SetBitmap(Bitmap bitmap)
		{
			Bitmap = bitmap;
			ImGearColorSpaceIDs space;
			bool alpha;
			int[] depths;
			Describe(bitmap.PixelFormat, out space, out alpha, out depths);
			int bitDepth = 0;
			foreach (int depth in depths) bitDepth += depth;
			DIB = new ImGearDIB
			{
				Width = bitmap.Width,
				Height = bitmap.Height,
				BitDepth = bitDepth,
				ChannelCount = depths.Length,
				ChannelDepths = depths,
				ColorSpace = new ImGearColorSpace(space, alpha, false),
				ImageResolution = ImGearResolution.FromDouble(bitmap.HorizontalResolution, bitmap.VerticalResolution, ImGearResolutionUnits.PelsPerInch),
				Signed = false,
			};
		}

		static void Describe(PixelFormat format, out ImGearColorSpaceIDs space, out bool alpha, out int[] depths)
		{
			space = ImGearColorSpaceIDs.RGB;
			alpha = false;
			switch (format)
			{
				case PixelFormat.Format1bppIndexed: space = ImGearColorSpaceIDs.Binary; depths = new int[] { 1 }; break;
				case PixelFormat.Format4bppIndexed: space = ImGearColorSpaceIDs.Palette; depths = new int[] { 4 }; break;
				case PixelFormat.Format8bppIndexed: space = ImGearColorSpaceIDs.Palette; depths = new int[] { 8 }; break;
				case PixelFormat.Format16bppGrayScale: space = ImGearColorSpaceIDs.GrayScale; depths = new int[] { 16 }; break;
				case PixelFormat.Format16bppRgb555: depths = new int[] { 5, 5, 5 }; break;
				case PixelFormat.Format16bppRgb565: depths = new int[] { 5, 6, 5 }; break;
				case PixelFormat.Format16bppArgb1555: alpha = true; depths = new int[] { 5, 5, 5, 1 }; break;
				case PixelFormat.Format48bppRgb: depths = new int[] { 16, 16, 16 }; break;
				case PixelFormat.Format64bppArgb:
				case PixelFormat.Format64bppPArgb: alpha = true; depths = new int[] { 16, 16, 16, 16 }; break;
				default:
					alpha = Image.IsAlphaPixelFormat(format);
					depths = alpha ? new int[] { 8, 8, 8, 8 } : new int[] { 8, 8, 8 };
					break;
			}
		}
	}

	public class ImGearVectorPage : ImGearPage
	{
		internal ImGearVectorPage() { }

		/// <summary>No vector engine is in the stand-in, so a vector page holds no marks and renders blank at its size.</summary>
		public virtual ImGearPage Rasterize()
		{
			return Blank(DIB.Width, DIB.Height);
		}

		internal static ImGearRasterPage Blank(int width, int height)
		{
			Bitmap bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format24bppRgb);
			using (Graphics g = Graphics.FromImage(bitmap))
				g.Clear(Color.White);
			return new ImGearRasterPage(bitmap);
		}
	}

	public class ImGearDocument
	{
		internal ImGearDocument()
		{
			Pages = new ImGearPagesCollection();
			Metadata = new ImGearMetadataHead();
		}

		public ImGearPagesCollection Pages { get; private set; }
		public ImGearMetadataHead Metadata { get; internal set; }
	}

	public class ImGearPagesCollection
	{
		internal readonly List<ImGearPage> List = new List<ImGearPage>();

		internal ImGearPagesCollection() { }

		public int Count { get { return List.Count; } }
		public ImGearPage this[int index] { get { return List[index]; } }

	}

	/// <summary>The facts of a page's image. ChannelCount counts every channel, alpha and extra ones included.</summary>
	public class ImGearDIB
	{
		internal ImGearDIB() { }

		public int Width { get; internal set; }
		public int Height { get; internal set; }
		/// <summary>The sum of ChannelDepths.</summary>
		public int BitDepth { get; internal set; }
		public int ChannelCount { get; internal set; }
		public int[] ChannelDepths { get; internal set; }
		public bool Signed { get; internal set; }
		public ImGearColorSpace ColorSpace { get; internal set; }
		public ImGearResolution ImageResolution { get; internal set; }
		/// <summary>The live array (callers edit it in place); null when the image has no extra channels.</summary>
		public ImGearExtraChannelInfo[] ExtraChannelInfo { get; internal set; }

		internal ImGearDIB Clone()
		{
			ImGearDIB copy = (ImGearDIB)MemberwiseClone();
			copy.ChannelDepths = ChannelDepths == null ? null : (int[])ChannelDepths.Clone();
			copy.ImageResolution = ImageResolution == null ? null : ImageResolution.Clone();
			copy.ExtraChannelInfo = ExtraChannelInfo == null ? null : (ImGearExtraChannelInfo[])ExtraChannelInfo.Clone();
			return copy;
		}
	}

	/// <summary>Colour space ids. The mask names, LAB/Lab and RGB/IG_CS_RGB are pairs of names for one value.</summary>
	public enum ImGearColorSpaceIDs
	{
		Invalid = -1,
		Unknown = 0,
		Binary = 1,
		GrayScale = 2,
		Palette = 3,
		RGB = 4,
		IG_CS_RGB = RGB,
		CMYK = 5,
		Lab = 6,
		LAB = Lab,
		/// <summary>The bits of the base colour space.</summary>
		BaseMask = 0xFF,
		PhotometricMask = BaseMask,
		ColorSpaceTypeMask = BaseMask,
		SpaceMask = BaseMask,
	}

	public class ImGearColorSpace
	{
		readonly ImGearColorSpaceIDs value;
		readonly bool containsAlpha;
		readonly bool containsExtra;

		public ImGearColorSpace(ImGearColorSpaceIDs value)
			: this(value, false, false)
		{
		}

		internal ImGearColorSpace(ImGearColorSpaceIDs value, bool containsAlpha, bool containsExtra)
		{
			this.value = value;
			this.containsAlpha = containsAlpha;
			this.containsExtra = containsExtra;
		}

		public ImGearColorSpaceIDs Value { get { return value; } }
		public bool ContainsAlpha { get { return containsAlpha; } }
		public bool ContainsExtra { get { return containsExtra; } }

		/// <summary>Index of the first extra channel: the colour channels, plus one for alpha.</summary>
		public int ExtraStartIndex
		{
			get
			{
				int colorChannels;
				switch (value & ImGearColorSpaceIDs.BaseMask)
				{
					case ImGearColorSpaceIDs.RGB:
					case ImGearColorSpaceIDs.Lab: colorChannels = 3; break;
					case ImGearColorSpaceIDs.CMYK: colorChannels = 4; break;
					case ImGearColorSpaceIDs.Binary:
					case ImGearColorSpaceIDs.GrayScale:
					case ImGearColorSpaceIDs.Palette: colorChannels = 1; break;
					default: colorChannels = 0; break;
				}
				return colorChannels + (containsAlpha ? 1 : 0);
			}
		}
	}

	/// <summary>Resolution units; the Pels*, the Pixels*/Dots* names and Inch are names for the same units.</summary>
	public enum ImGearResolutionUnits
	{
		None = 0,
		PelsPerMeter = 1,
		PixelsPerMeter = PelsPerMeter,
		PelsPerInch = 2,
		DotsPerInch = PelsPerInch,
		Inch = PelsPerInch,
		PelsPerCentimeter = 3,
		PixelsPerCentimeter = PelsPerCentimeter,
		PelsPer10Inches = 4,
		DotsPer10Inch = PelsPer10Inches,
		PelsPer10Centimeters = 5,
		PixelsPer10Centimeter = PelsPer10Centimeters,
	}

	public interface IImGearResolution
	{
		ImGearResolutionUnits Units { get; }
		int XNumerator { get; }
		int XDenominator { get; }
		int YNumerator { get; }
		int YDenominator { get; }
	}

	/// <summary>A resolution as two rationals (pixels per unit). DIB.ImageResolution returns the DIB's own object.</summary>
	public class ImGearResolution : IImGearResolution
	{
		internal ImGearResolution(int xNumerator, int xDenominator, int yNumerator, int yDenominator, ImGearResolutionUnits units)
		{
			XNumerator = xNumerator;
			XDenominator = xDenominator;
			YNumerator = yNumerator;
			YDenominator = yDenominator;
			Units = units;
		}

		public ImGearResolutionUnits Units { get; private set; }
		public int XNumerator { get; private set; }
		public int XDenominator { get; private set; }
		public int YNumerator { get; private set; }
		public int YDenominator { get; private set; }

		/// <summary>Re-expresses the resolution in the given units (exactly, as rationals); nothing changes when either unit is None.</summary>
		public void ConvertUnits(ImGearResolutionUnits units)
		{
			long from = UnitLength(Units), to = UnitLength(units);
			if (from == 0 || to == 0)
				return;
			int n, d;
			Scale(XNumerator, XDenominator, to, from, out n, out d);
			XNumerator = n; XDenominator = d;
			Scale(YNumerator, YDenominator, to, from, out n, out d);
			YNumerator = n; YDenominator = d;
			Units = units;
		}

		internal ImGearResolution Clone()
		{
			return (ImGearResolution)MemberwiseClone();
		}

		internal static ImGearResolution FromDouble(double x, double y, ImGearResolutionUnits units)
		{
			int xn, xd, yn, yd;
			ToRational(x, out xn, out xd);
			ToRational(y, out yn, out yd);
			return new ImGearResolution(xn, xd, yn, yd, units);
		}

		/// <summary>Length of one unit in tenths of a millimetre; 0 for None.</summary>
		static long UnitLength(ImGearResolutionUnits units)
		{
			switch (units)
			{
				case ImGearResolutionUnits.PelsPerMeter: return 10000;
				case ImGearResolutionUnits.PelsPerInch: return 254;
				case ImGearResolutionUnits.PelsPerCentimeter: return 100;
				case ImGearResolutionUnits.PelsPer10Inches: return 2540;
				case ImGearResolutionUnits.PelsPer10Centimeters: return 1000;
				default: return 0;
			}
		}

		/// <summary>numerator/denominator times mul/div, reduced; approximated to 1/1000 if it does not fit in ints.</summary>
		static void Scale(long numerator, long denominator, long mul, long div, out int resultNumerator, out int resultDenominator)
		{
			long n = numerator * mul, d = denominator * div;
			long g = Gcd(n, d);
			if (g > 1) { n /= g; d /= g; }
			if (d < 0) { n = -n; d = -d; }
			if (d != 0 && n >= int.MinValue && n <= int.MaxValue && d <= int.MaxValue)
			{
				resultNumerator = (int)n;
				resultDenominator = (int)d;
			}
			else
				ToRational(d == 0 ? 0 : (double)n / d, out resultNumerator, out resultDenominator);
		}

		static long Gcd(long a, long b)
		{
			a = Math.Abs(a); b = Math.Abs(b);
			while (b != 0) { long t = a % b; a = b; b = t; }
			return a;
		}

		/// <summary>value as numerator/denominator, exact to 1/1000, reduced.</summary>
		static void ToRational(double value, out int numerator, out int denominator)
		{
			if (double.IsNaN(value) || double.IsInfinity(value)) { numerator = 0; denominator = 1; return; }
			long n = (long)Math.Round(value * 1000.0), d = 1000;
			long g = Gcd(n, d);
			if (g > 1) { n /= g; d /= g; }
			numerator = (int)n;
			denominator = (int)d;
		}
	}

	/// <summary>A rectangle whose Right and Bottom are inclusive.</summary>
	public struct ImGearRectangle
	{
		/// <summary>A rectangle at 0,0 of the given size: Right = width - 1, Bottom = height - 1.</summary>
		public ImGearRectangle(int width, int height)
		{
			Left = 0;
			Top = 0;
			Right = width - 1;
			Bottom = height - 1;
		}

		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		internal int Width { get { return Right - Left + 1; } }
		internal int Height { get { return Bottom - Top + 1; } }
	}

	public struct ImGearPoint
	{
		public int X;
		public int Y;
	}

	public struct ImGearSize
	{
		public int cX;
		public int cY;
	}

	/// <summary>A colour; a class, so its members can be set through a property chain.</summary>
	public class ImGearRGBQuad
	{
		public ImGearRGBQuad(int red, int green, int blue)
		{
			Red = red;
			Green = green;
			Blue = blue;
		}

		public int Red { get; set; }
		public int Green { get; set; }
		public int Blue { get; set; }
		public int Reserved { get; set; }
	}
}
