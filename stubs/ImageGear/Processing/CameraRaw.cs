// Stand-in for the ImageGear imaging SDK: camera-raw colour helpers and white balance.
using System;
using ImageGear.Core;

namespace ImageGear.Processing
{
	/// <summary>Light sources, numbered as the Exif LightSource tag numbers them.</summary>
	public enum ImGearIlluminant
	{
		Unknown = 0,
		StandardLightA = 17,
		D65 = 21,
	}

	public enum ImGearWhiteBalancePreset
	{
		Daylight = 0,
		Cloudy,
		Shade,
		Tungsten,
		Fluorescent,
		Flash,
	}

	/// <summary>A white balance as a colour temperature (kelvin) and a tint.</summary>
	public class ImGearWhiteBalance
	{
		public ImGearWhiteBalance(double temperature, double tint)
		{
			Temperature = temperature;
			Tint = tint;
		}

		public ImGearWhiteBalance(ImGearWhiteBalancePreset preset)
		{
			switch (preset)
			{
				case ImGearWhiteBalancePreset.Cloudy: Temperature = 6500; break;
				case ImGearWhiteBalancePreset.Shade: Temperature = 7500; break;
				case ImGearWhiteBalancePreset.Tungsten: Temperature = 2850; break;
				case ImGearWhiteBalancePreset.Fluorescent: Temperature = 3800; break;
				case ImGearWhiteBalancePreset.Flash: Temperature = 5500; break;
				default: Temperature = 5500; break;
			}
			Tint = 0;
		}

		/// <summary>From a white point as chromaticity x, y (CalculateWhitePoint's result).</summary>
		public ImGearWhiteBalance(double[] whiteXY)
		{
			throw new NotImplementedException();
		}

		public double Temperature { get; private set; }
		public double Tint { get; private set; }

		/// <summary>The white point as chromaticity x, y.</summary>
		public double[] GetWhiteXY()
		{
			throw new NotImplementedException();
		}
	}

	public static class ImGearCameraRawProcessing
	{
		/// <summary>The camera-to-RGB matrix for the white point, interpolated between the two calibrations (either matrix may be null).</summary>
		public static double[,] CalculateCameraToRGBMatrix(double[,] matrix1, ImGearIlluminant illuminant1, double[,] matrix2, ImGearIlluminant illuminant2, double[] whiteXY)
		{
			throw new NotImplementedException();
		}

		/// <summary>The white point (chromaticity x, y) of the as-shot neutral.</summary>
		public static double[] CalculateWhitePoint(double[,] matrix1, ImGearIlluminant illuminant1, double[,] matrix2, ImGearIlluminant illuminant2, double[] asShotWhiteXY)
		{
			throw new NotImplementedException();
		}

		public static ImGearLUT BuildToneLUT(int channelDepth, double shadows, double exposure)
		{
			throw new NotImplementedException();
		}

		public static ImGearLUT BuildSRGBGammaLUT(int channelDepth)
		{
			throw new NotImplementedException();
		}
	}
}
