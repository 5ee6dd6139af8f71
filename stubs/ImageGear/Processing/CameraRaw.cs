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

	/// <summary>A white balance as a colour temperature (kelvin) and a tint (green-magenta offset from the Planckian locus, in 1/3000 of a CIE 1960 uv unit).</summary>
	public class ImGearWhiteBalance
	{
		const double MinTemperature = 1667, MaxTemperature = 25000, TintScale = 3000;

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

		/// <summary>From a white point as chromaticity x, y (CalculateWhitePoint's result): the nearest point of the locus gives the temperature, the distance from it the tint.</summary>
		public ImGearWhiteBalance(double[] whiteXY)
		{
			double u, v;
			ToUV(whiteXY[0], whiteXY[1], out u, out v);
			// The distance to the locus has one minimum over the mired scale; a ternary search finds it.
			double low = 1e6 / MaxTemperature, high = 1e6 / MinTemperature;
			for (int i = 0; i < 100; i++)
			{
				double a = low + (high - low) / 3, b = high - (high - low) / 3;
				if (LocusDistance(1e6 / a, u, v) < LocusDistance(1e6 / b, u, v)) high = b; else low = a;
			}
			Temperature = 1e6 / ((low + high) / 2);
			double lu, lv, nu, nv;
			Locus(Temperature, out lu, out lv, out nu, out nv);
			Tint = ((u - lu) * nu + (v - lv) * nv) * TintScale;
		}

		public double Temperature { get; private set; }
		public double Tint { get; private set; }

		/// <summary>The white point as chromaticity x, y.</summary>
		public double[] GetWhiteXY()
		{
			double lu, lv, nu, nv;
			Locus(Math.Max(MinTemperature, Math.Min(MaxTemperature, Temperature)), out lu, out lv, out nu, out nv);
			double u = lu + nu * Tint / TintScale, v = lv + nv * Tint / TintScale;
			double d = 2 * u - 8 * v + 4;
			return new double[] { 3 * u / d, 2 * v / d };
		}

		static double LocusDistance(double temperature, double u, double v)
		{
			double lu, lv, nu, nv;
			Locus(temperature, out lu, out lv, out nu, out nv);
			return (u - lu) * (u - lu) + (v - lv) * (v - lv);
		}

		/// <summary>The Planckian locus at temperature in CIE 1960 uv, and its unit normal (pointing to green, i.e. higher v at high temperature).</summary>
		static void Locus(double temperature, out double u, out double v, out double nu, out double nv)
		{
			LocusUV(temperature, out u, out v);
			double u1, v1, u2, v2;
			LocusUV(temperature / 1.0001, out u1, out v1);
			LocusUV(temperature * 1.0001, out u2, out v2);
			double tu = u2 - u1, tv = v2 - v1, length = Math.Sqrt(tu * tu + tv * tv);
			// This normal points above the locus, towards green.
			nu = tv / length;
			nv = -tu / length;
		}

		/// <summary>The locus by the cubic approximations of Kim et al. (1667 K to 25000 K).</summary>
		static void LocusUV(double t, out double u, out double v)
		{
			double x = t <= 4000
				? -0.2661239e9 / (t * t * t) - 0.2343589e6 / (t * t) + 0.8776956e3 / t + 0.179910
				: -3.0258469e9 / (t * t * t) + 2.1070379e6 / (t * t) + 0.2226347e3 / t + 0.240390;
			double y = t <= 2222
				? -1.1063814 * x * x * x - 1.34811020 * x * x + 2.18555832 * x - 0.20219683
				: t <= 4000
					? -0.9549476 * x * x * x - 1.37418593 * x * x + 2.09137015 * x - 0.16748867
					: 3.0817580 * x * x * x - 5.87338670 * x * x + 3.75112997 * x - 0.37001483;
			ToUV(x, y, out u, out v);
		}

		static void ToUV(double x, double y, out double u, out double v)
		{
			double d = -2 * x + 12 * y + 3;
			u = 4 * x / d;
			v = 6 * y / d;
		}
	}

	/// <summary>A calibration matrix maps XYZ (under its illuminant) to camera values, rows first; a missing one is taken as XYZ to linear sRGB.</summary>
	public static class ImGearCameraRawProcessing
	{
		static readonly double[,] XYZToSRGB =
		{
			{ 3.2404542, -1.5371385, -0.4985314 },
			{ -0.9692660, 1.8760108, 0.0415560 },
			{ 0.0556434, -0.2040259, 1.0572252 },
		};
		static readonly double[,] Bradford =
		{
			{ 0.8951, 0.2664, -0.1614 },
			{ -0.7502, 1.7135, 0.0367 },
			{ 0.0389, -0.0685, 1.0296 },
		};
		static readonly double[] D65XY = { 0.31271, 0.32902 };

		/// <summary>The camera-to-RGB matrix for the white point, interpolated between the two calibrations (either matrix may be null).</summary>
		public static double[,] CalculateCameraToRGBMatrix(double[,] matrix1, ImGearIlluminant illuminant1, double[,] matrix2, ImGearIlluminant illuminant2, double[] whiteXY)
		{
			double[,] xyzToCamera = Interpolate(matrix1, illuminant1, matrix2, illuminant2, whiteXY);
			double[] white = XYZ(whiteXY);
			double[] neutral = Multiply(xyzToCamera, white);
			double scale = Math.Max(neutral[0], Math.Max(neutral[1], neutral[2]));
			double[,] result = Multiply(Multiply(XYZToSRGB, Adaptation(white, XYZ(D65XY))), Invert(xyzToCamera));
			// A neutral that saturates the camera's strongest channel becomes RGB white.
			for (int row = 0; row < 3; row++)
				for (int column = 0; column < 3; column++)
					result[row, column] *= scale;
			return result;
		}

		/// <summary>The white point (chromaticity x, y) of the as-shot neutral: two values are a white x, y already;
		/// three are a camera neutral, whose white point is found by turns with the matrix interpolated for it.</summary>
		public static double[] CalculateWhitePoint(double[,] matrix1, ImGearIlluminant illuminant1, double[,] matrix2, ImGearIlluminant illuminant2, double[] asShotWhiteXY)
		{
			if (asShotWhiteXY.Length == 2)
			{
				if (asShotWhiteXY[1] <= 0 || asShotWhiteXY[0] <= 0 || asShotWhiteXY[0] + asShotWhiteXY[1] >= 1)
					throw new ArgumentException("The white point is not a chromaticity.", "asShotWhiteXY");
				return new double[] { asShotWhiteXY[0], asShotWhiteXY[1] };
			}
			if (asShotWhiteXY.Length != 3)
				throw new ArgumentException("The white point needs two or three values.", "asShotWhiteXY");
			double[] xy = { D65XY[0], D65XY[1] };
			for (int i = 0; i < 30; i++)
			{
				double[] xyz = Multiply(Invert(Interpolate(matrix1, illuminant1, matrix2, illuminant2, xy)), asShotWhiteXY);
				double sum = xyz[0] + xyz[1] + xyz[2];
				double[] next = { xyz[0] / sum, xyz[1] / sum };
				bool done = Math.Abs(next[0] - xy[0]) + Math.Abs(next[1] - xy[1]) < 1e-7;
				xy = next;
				if (done) break;
			}
			return xy;
		}

		/// <summary>Exposure scales by 2^exposure; shadows (0 to 100) sets the black point at shadows/400 of the range.</summary>
		public static ImGearLUT BuildToneLUT(int channelDepth, double shadows, double exposure)
		{
			ImGearLUT lut = new ImGearLUT(channelDepth, channelDepth);
			int max = lut.Table.Length - 1;
			double gain = Math.Pow(2, exposure), black = Math.Max(0, Math.Min(100, shadows)) / 400;
			for (int i = 0; i <= max; i++)
				lut.Table[i] = Level((i * gain / max - black) / (1 - black), max);
			return lut;
		}

		public static ImGearLUT BuildSRGBGammaLUT(int channelDepth)
		{
			ImGearLUT lut = new ImGearLUT(channelDepth, channelDepth);
			int max = lut.Table.Length - 1;
			for (int i = 0; i <= max; i++)
			{
				double linear = (double)i / max;
				lut.Table[i] = Level(linear <= 0.0031308 ? 12.92 * linear : 1.055 * Math.Pow(linear, 1 / 2.4) - 0.055, max);
			}
			return lut;
		}

		static int Level(double value, int max)
		{
			return (int)Math.Round(Math.Max(0, Math.Min(1, value)) * max);
		}

		/// <summary>The calibration for the white point: weighted by inverse temperature between the two illuminants' temperatures.</summary>
		static double[,] Interpolate(double[,] matrix1, ImGearIlluminant illuminant1, double[,] matrix2, ImGearIlluminant illuminant2, double[] whiteXY)
		{
			if (matrix1 == null && matrix2 == null) return XYZToSRGB;
			if (matrix1 == null) return Check(matrix2);
			if (matrix2 == null) return Check(matrix1);
			double inverse = 1 / new ImGearWhiteBalance(whiteXY).Temperature;
			double inverse1 = 1 / Temperature(illuminant1), inverse2 = 1 / Temperature(illuminant2);
			double weight = inverse1 == inverse2 ? 1 : Math.Max(0, Math.Min(1, (inverse - inverse2) / (inverse1 - inverse2)));
			Check(matrix1);
			Check(matrix2);
			double[,] result = new double[3, 3];
			for (int row = 0; row < 3; row++)
				for (int column = 0; column < 3; column++)
					result[row, column] = weight * matrix1[row, column] + (1 - weight) * matrix2[row, column];
			return result;
		}

		static double[,] Check(double[,] matrix)
		{
			if (matrix.GetLength(0) != 3 || matrix.GetLength(1) != 3)
				throw new ArgumentException("A calibration matrix must be 3x3.");
			return matrix;
		}

		/// <summary>The correlated colour temperature of an illuminant; an unknown one counts as D65.</summary>
		static double Temperature(ImGearIlluminant illuminant)
		{
			return illuminant == ImGearIlluminant.StandardLightA ? 2856 : 6504;
		}

		static double[] XYZ(double[] xy)
		{
			return new double[] { xy[0] / xy[1], 1, (1 - xy[0] - xy[1]) / xy[1] };
		}

		/// <summary>The Bradford adaptation from one white (XYZ) to another.</summary>
		static double[,] Adaptation(double[] from, double[] to)
		{
			double[] coneFrom = Multiply(Bradford, from), coneTo = Multiply(Bradford, to);
			double[,] scale = new double[3, 3];
			for (int i = 0; i < 3; i++) scale[i, i] = coneTo[i] / coneFrom[i];
			return Multiply(Multiply(Invert(Bradford), scale), Bradford);
		}

		static double[] Multiply(double[,] m, double[] v)
		{
			double[] result = new double[3];
			for (int row = 0; row < 3; row++)
				result[row] = m[row, 0] * v[0] + m[row, 1] * v[1] + m[row, 2] * v[2];
			return result;
		}

		static double[,] Multiply(double[,] a, double[,] b)
		{
			double[,] result = new double[3, 3];
			for (int row = 0; row < 3; row++)
				for (int column = 0; column < 3; column++)
					for (int k = 0; k < 3; k++)
						result[row, column] += a[row, k] * b[k, column];
			return result;
		}

		static double[,] Invert(double[,] m)
		{
			double det = m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
				- m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
				+ m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
			if (Math.Abs(det) < 1e-12)
				throw new ArgumentException("The calibration matrix cannot be inverted.");
			double[,] r = new double[3, 3];
			r[0, 0] = (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) / det;
			r[0, 1] = (m[0, 2] * m[2, 1] - m[0, 1] * m[2, 2]) / det;
			r[0, 2] = (m[0, 1] * m[1, 2] - m[0, 2] * m[1, 1]) / det;
			r[1, 0] = (m[1, 2] * m[2, 0] - m[1, 0] * m[2, 2]) / det;
			r[1, 1] = (m[0, 0] * m[2, 2] - m[0, 2] * m[2, 0]) / det;
			r[1, 2] = (m[0, 2] * m[1, 0] - m[0, 0] * m[1, 2]) / det;
			r[2, 0] = (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]) / det;
			r[2, 1] = (m[0, 1] * m[2, 0] - m[0, 0] * m[2, 1]) / det;
			r[2, 2] = (m[0, 0] * m[1, 1] - m[0, 1] * m[1, 0]) / det;
			return r;
		}
	}
}
