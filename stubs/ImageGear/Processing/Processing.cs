// Stand-in for the ImageGear imaging SDK: image processing (resize, rotate, export, colour conversion) and LUTs.
using System;
using System.Drawing;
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
		public static void Resize(ImGearRasterPage page, int width, int height, ImGearInterpolationOptions interpolation)
		{
			throw new NotImplementedException();
		}

		public static void Rotate(ImGearRasterPage page, ImGearRotationValues rotation)
		{
			throw new NotImplementedException();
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

		/// <summary>Converts the page's pixels to colorSpace through matrix (in place).</summary>
		public static void ConvertColorSpace(ImGearRasterPage page, ImGearColorSpace colorSpace, double[,] matrix)
		{
			throw new NotImplementedException();
		}

		public static void TransformWithLUT(ImGearRasterPage page, ImGearMultichannelLUT luts)
		{
			throw new NotImplementedException();
		}
	}
}
