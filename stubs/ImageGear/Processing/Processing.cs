// Stand-in for the ImageGear imaging SDK: image processing (resize, rotate, export, colour conversion) and LUTs.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace ImageGear.Processing
{
	public enum ImGearInterpolations
	{
		DEFAULT = 0,
		NearestNeighbor,
		Bilinear,
		BoxFilter,
	}

	public class ImGearInterpolationOptions
	{
		ImGearInterpolationOptions(ImGearInterpolations method)
		{
			Method = method;
		}

		internal ImGearInterpolations Method { get; private set; }

		public static ImGearInterpolationOptions GetDefault(ImGearInterpolations method)
		{
			return new ImGearInterpolationOptions(method);
		}
	}

	public enum ImGearRotationValues
	{
		NoRotation = 0,
		Rotated90CW,
		Rotated180,
		Rotated90CCW,
	}

	/// <summary>A lookup table from InputDepth-bit values to OutputDepth-bit values.</summary>
	public class ImGearLUT
	{
		internal ImGearLUT(int inputDepth, int outputDepth)
		{
			InputDepth = inputDepth;
			OutputDepth = outputDepth;
			Table = new int[1 << inputDepth];
		}

		internal int InputDepth { get; private set; }
		internal int OutputDepth { get; private set; }
		internal int[] Table { get; private set; }

		/// <summary>The table that applies this one, then next.</summary>
		public ImGearLUT Concatenate(ImGearLUT next)
		{
			ImGearLUT result = new ImGearLUT(InputDepth, next.OutputDepth);
			int last = next.Table.Length - 1;
			for (int i = 0; i < Table.Length; i++)
				result.Table[i] = next.Table[Math.Max(0, Math.Min(last, Table[i]))];
			return result;
		}
	}

	/// <summary>One LUT per channel; a null entry leaves its channel as it is.</summary>
	public class ImGearMultichannelLUT
	{
		readonly ImGearLUT[] luts;

		public ImGearMultichannelLUT(int channelCount)
		{
			luts = new ImGearLUT[channelCount];
		}

		internal int ChannelCount { get { return luts.Length; } }

		public ImGearLUT this[int channel]
		{
			get { return luts[channel]; }
			set { luts[channel] = value; }
		}
	}

	/// <summary>Processing that changes a page in place.</summary>
	public static class ImGearProcessing
	{
		/// <summary>Nearest neighbour picks each pixel's nearest source pixel; the other methods blend the four nearest (bilinear).</summary>
		public static void Resize(ImGearRasterPage page, int width, int height, ImGearInterpolationOptions interpolation)
		{
			if (width < 1 || height < 1)
				throw new ArgumentOutOfRangeException(width < 1 ? "width" : "height");
			Pixels source = Pixels.Read(page);
			Pixels target = new Pixels(width, height, source.Size);
			bool nearest = interpolation != null && interpolation.Method == ImGearInterpolations.NearestNeighbor;
			double scaleX = (double)source.Width / width, scaleY = (double)source.Height / height;
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					double sx = (x + 0.5) * scaleX - 0.5, sy = (y + 0.5) * scaleY - 0.5;
					for (int c = 0; c < source.Size; c++)
					{
						double value;
						if (nearest)
							value = source.At(Clamp((int)Math.Round(sx), source.Width), Clamp((int)Math.Round(sy), source.Height), c);
						else
						{
							int x0 = (int)Math.Floor(sx), y0 = (int)Math.Floor(sy);
							double fx = sx - x0, fy = sy - y0;
							int xa = Clamp(x0, source.Width), xb = Clamp(x0 + 1, source.Width), ya = Clamp(y0, source.Height), yb = Clamp(y0 + 1, source.Height);
							value = (source.At(xa, ya, c) * (1 - fx) + source.At(xb, ya, c) * fx) * (1 - fy)
								+ (source.At(xa, yb, c) * (1 - fx) + source.At(xb, yb, c) * fx) * fy;
						}
						target.Data[y * target.Stride + x * target.Size + c] = (byte)Math.Round(value);
					}
				}
			target.Write(page);
		}

		public static void Rotate(ImGearRasterPage page, ImGearRotationValues rotation)
		{
			RotateFlipType type;
			switch (rotation)
			{
				case ImGearRotationValues.NoRotation: return;
				case ImGearRotationValues.Rotated90CW: type = RotateFlipType.Rotate90FlipNone; break;
				case ImGearRotationValues.Rotated180: type = RotateFlipType.Rotate180FlipNone; break;
				case ImGearRotationValues.Rotated90CCW: type = RotateFlipType.Rotate270FlipNone; break;
				default: throw new ArgumentOutOfRangeException("rotation");
			}
			Bitmap bitmap = page.Bitmap;
			bitmap.RotateFlip(type);
			page.SetBitmap(bitmap);
		}

		static int Clamp(int value, int length)
		{
			return Math.Max(0, Math.Min(length - 1, value));
		}
	}

	/// <summary>A page's pixels as bytes: 24bpp (B, G, R) or, with alpha, 32bpp (B, G, R, A) per pixel.</summary>
	internal class Pixels
	{
		public readonly int Width, Height, Size, Stride;
		public readonly byte[] Data;
		float dpiX = 96, dpiY = 96;

		public Pixels(int width, int height, int size)
		{
			Width = width;
			Height = height;
			Size = size;
			Stride = (width * size + 3) & ~3;
			Data = new byte[Stride * height];
		}

		PixelFormat Format { get { return Size == 4 ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb; } }

		/// <summary>The byte of channel (0 red, 1 green, 2 blue, 3 alpha) of pixel x, y.</summary>
		public int Index(int x, int y, int channel)
		{
			return y * Stride + x * Size + (channel < 3 ? 2 - channel : 3);
		}

		public byte At(int x, int y, int c)
		{
			return Data[y * Stride + x * Size + c];
		}

		/// <summary>The page's pixels; a page in another pixel format is read as RGB (with alpha if it has one).</summary>
		public static Pixels Read(ImGearRasterPage page)
		{
			Bitmap bitmap = page.Bitmap;
			Pixels pixels = new Pixels(bitmap.Width, bitmap.Height, Image.IsAlphaPixelFormat(bitmap.PixelFormat) ? 4 : 3);
			pixels.dpiX = bitmap.HorizontalResolution;
			pixels.dpiY = bitmap.VerticalResolution;
			Bitmap source = bitmap.PixelFormat == pixels.Format ? bitmap : Convert(bitmap, pixels.Format);
			BitmapData data = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, pixels.Format);
			try
			{
				for (int y = 0; y < pixels.Height; y++)
					Marshal.Copy(data.Scan0 + y * data.Stride, pixels.Data, y * pixels.Stride, pixels.Stride);
			}
			finally
			{
				source.UnlockBits(data);
				if (source != bitmap) source.Dispose();
			}
			return pixels;
		}

		/// <summary>Puts the pixels into the page: into its own bitmap when the size and format match, else into a new one.</summary>
		public void Write(ImGearRasterPage page)
		{
			Bitmap bitmap = page.Bitmap;
			if (bitmap.Width != Width || bitmap.Height != Height || bitmap.PixelFormat != Format)
			{
				bitmap = new Bitmap(Width, Height, Format);
				bitmap.SetResolution(dpiX, dpiY);
			}
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, Format);
			try
			{
				for (int y = 0; y < Height; y++)
					Marshal.Copy(Data, y * Stride, data.Scan0 + y * data.Stride, Stride);
			}
			finally
			{
				bitmap.UnlockBits(data);
			}
			page.SetBitmap(bitmap);
		}

		static Bitmap Convert(Bitmap bitmap, PixelFormat format)
		{
			Bitmap copy = new Bitmap(bitmap.Width, bitmap.Height, format);
			using (Graphics graphics = Graphics.FromImage(copy))
				graphics.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
			return copy;
		}
	}

	public static class ImGearRasterProcessing
	{
		/// <summary>A new bitmap of destRect's size over background, with sourceRect of the page fitted into clipRect; ppmX/ppmY give its resolution (0 = unset).</summary>
		public static Bitmap Export(ImGearRasterPage page, ImGearRectangle sourceRect, ImGearRectangle destRect, ImGearRectangle clipRect,
			ImGearInterpolationOptions interpolation, ImGearRGBQuad background, int ppmX, int ppmY)
		{
			Bitmap result = new Bitmap(destRect.Width, destRect.Height);
			if (0 < ppmX && 0 < ppmY)
				result.SetResolution(ppmX * 0.0254f, ppmY * 0.0254f);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.Clear(Color.FromArgb(background.Red, background.Green, background.Blue));
				switch (interpolation.Method)
				{
					case ImGearInterpolations.NearestNeighbor: g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor; break;
					case ImGearInterpolations.Bilinear: g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear; break;
					default: g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic; break;
				}
				g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
				g.DrawImage(page.Bitmap,
					new Rectangle(clipRect.Left - destRect.Left, clipRect.Top - destRect.Top, clipRect.Width, clipRect.Height),
					new Rectangle(sourceRect.Left, sourceRect.Top, sourceRect.Width, sourceRect.Height), GraphicsUnit.Pixel);
			}
			return result;
		}

		/// <summary>Converts the page's pixels to colorSpace through matrix (in place): each pixel's R, G, B (0 to 1) times the 3x3 matrix, clipped.</summary>
		public static void ConvertColorSpace(ImGearRasterPage page, ImGearColorSpace colorSpace, double[,] matrix)
		{
			if (colorSpace.Value != ImGearColorSpaceIDs.RGB)
				throw new NotSupportedException("Only conversion to RGB is supported.");
			if (matrix.GetLength(0) != 3 || matrix.GetLength(1) != 3)
				throw new ArgumentException("The matrix must be 3x3.", "matrix");
			Pixels pixels = Pixels.Read(page);
			double[] rgb = new double[3];
			for (int y = 0; y < pixels.Height; y++)
				for (int x = 0; x < pixels.Width; x++)
				{
					for (int c = 0; c < 3; c++) rgb[c] = pixels.Data[pixels.Index(x, y, c)] / 255.0;
					for (int c = 0; c < 3; c++)
					{
						double value = matrix[c, 0] * rgb[0] + matrix[c, 1] * rgb[1] + matrix[c, 2] * rgb[2];
						pixels.Data[pixels.Index(x, y, c)] = (byte)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
					}
				}
			pixels.Write(page);
		}

		/// <summary>Looks each channel's values up in its table (channels 0 to 2 are R, G, B, 3 is alpha); tables of other depths are scaled to the 8-bit pixels.</summary>
		public static void TransformWithLUT(ImGearRasterPage page, ImGearMultichannelLUT luts)
		{
			Pixels pixels = Pixels.Read(page);
			for (int c = 0; c < Math.Min(luts.ChannelCount, pixels.Size); c++)
			{
				ImGearLUT lut = luts[c];
				if (lut == null) continue;
				int inputMax = lut.Table.Length - 1, outputMax = (1 << lut.OutputDepth) - 1;
				byte[] map = new byte[256];
				for (int v = 0; v < 256; v++)
					map[v] = (byte)Math.Round(Math.Max(0, Math.Min(outputMax, lut.Table[(v * inputMax + 127) / 255])) * 255.0 / outputMax);
				for (int y = 0; y < pixels.Height; y++)
					for (int x = 0; x < pixels.Width; x++)
					{
						int i = pixels.Index(x, y, c);
						pixels.Data[i] = map[pixels.Data[i]];
					}
			}
			pixels.Write(page);
		}
	}
}
