// Stand-in for the ImageGear imaging SDK: the camera-raw (DNG) format's metadata and its loader's processing.
using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Processing;

namespace ImageGear.Formats
{
	/// <summary>A DNG is a TIFF whose first IFD holds DNGVersion. Its pixels are linear camera values, scaled by
	/// BlackLevel/WhiteLevel, converted to RGB by its colour tags and toned as the filter's switches say.</summary>
	internal static class Dng
	{
		public const int Version = 50706, BlackLevel = 50714, WhiteLevel = 50717;
		public const string LowLevel = "ApplyLowLevelProcessing", ColorSpace = "ApplyColorSpaceConversion", Tone = "ApplyToneCorrection";
		const double DefaultShadows = 5;

		/// <summary>Whether the stream holds a TIFF whose first IFD has DNGVersion; leaves the stream where it was.</summary>
		public static bool Matches(Stream stream)
		{
			long start = stream.Position;
			byte[] head = new byte[8];
			int read = stream.Read(head, 0, head.Length);
			stream.Position = start;
			if (read < head.Length || !TiffTags.IsTiff(head)) return false;
			TiffIfd ifd = TiffTags.ReadPage(stream, 0);
			return ifd != null && ifd.Find(Version) != null;
		}

		/// <summary>The switches of a camera-raw filter, all on.</summary>
		public static ImGearControlParameter[] Parameters()
		{
			return new ImGearControlParameter[]
			{
				new ImGearControlParameter(LowLevel, true),
				new ImGearControlParameter(ColorSpace, true),
				new ImGearControlParameter(Tone, true),
			};
		}

		/// <summary>Puts the colour tags into the page's metadata tree (as the Exif sub-tree, when the file has any of them) and processes its pixels.</summary>
		public static void Load(ImGearRasterPage page, TiffIfd ifd, IImGearFormat filter)
		{
			ImGearMetadataTree exif = new ImGearMetadataTree((int)ImGearDCRAWTagIDs.Exif, "Exif", filter.FullName);
			foreach (ImGearDCRAWTagIDs id in new[] { ImGearDCRAWTagIDs.Illuminant1, ImGearDCRAWTagIDs.Illuminant2, ImGearDCRAWTagIDs.CameraCalibration1,
				ImGearDCRAWTagIDs.CameraCalibration2, ImGearDCRAWTagIDs.AsShotWhiteXY, ImGearDCRAWTagIDs.BaselineExposure })
			{
				TiffTag tag = ifd.Find((int)id);
				if (tag == null) continue;
				object data = id == ImGearDCRAWTagIDs.Illuminant1 || id == ImGearDCRAWTagIDs.Illuminant2 ? (object)(ushort)tag.Numbers()[0] : Rationals(tag);
				if (id == ImGearDCRAWTagIDs.BaselineExposure) data = ((ImGearRationalInt[])data)[0];
				exif.Children.List.Add(new ImGearMetadataLeaf((int)id, id.ToString(), filter.FullName,
					data is ushort ? ImGearNativeDataTypes.USHORT : ImGearNativeDataTypes.RAT_U32, data));
			}
			ImGearMetadataTree root = page.Metadata.Child as ImGearMetadataTree;
			if (root == null)
				page.Metadata.Child = root = new ImGearMetadataTree(0, filter.FullName, filter.FullName);
			// The tags join an Exif sub-tree the page already has (a TIFF's Exif IFD), else make one.
			ImGearMetadataTree existing = root.Children.LookUp(ImGearDCRAWTagIDs.Exif) as ImGearMetadataTree;
			if (existing != null)
				existing.Children.List.AddRange(exif.Children.List);
			else if (exif.Children.List.Count > 0)
				root.Children.List.Add(exif);

			if (On(filter, LowLevel))
				ScaleLevels(page, Number(ifd, BlackLevel, 0), Number(ifd, WhiteLevel, 255));
			if (On(filter, ColorSpace))
			{
				double[,] matrix1 = Matrix(ifd, ImGearDCRAWTagIDs.CameraCalibration1), matrix2 = Matrix(ifd, ImGearDCRAWTagIDs.CameraCalibration2);
				ImGearIlluminant illuminant1 = (ImGearIlluminant)(int)Number(ifd, (int)ImGearDCRAWTagIDs.Illuminant1, (int)ImGearIlluminant.StandardLightA);
				ImGearIlluminant illuminant2 = (ImGearIlluminant)(int)Number(ifd, (int)ImGearDCRAWTagIDs.Illuminant2, (int)ImGearIlluminant.D65);
				// Without an as-shot white the camera's neutral is taken as equal values.
				TiffTag white = ifd.Find((int)ImGearDCRAWTagIDs.AsShotWhiteXY);
				double[] whiteXY = ImGearCameraRawProcessing.CalculateWhitePoint(matrix1, illuminant1, matrix2, illuminant2,
					white != null ? white.Numbers() : new double[] { 1, 1, 1 });
				ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(ImGearColorSpaceIDs.RGB),
					ImGearCameraRawProcessing.CalculateCameraToRGBMatrix(matrix1, illuminant1, matrix2, illuminant2, whiteXY));
			}
			if (On(filter, Tone))
			{
				int depth = page.DIB.ChannelDepths[0];
				ImGearLUT lut = ImGearCameraRawProcessing.BuildToneLUT(depth, DefaultShadows, Number(ifd, (int)ImGearDCRAWTagIDs.BaselineExposure, 0))
					.Concatenate(ImGearCameraRawProcessing.BuildSRGBGammaLUT(depth));
				ApplyToColours(page, lut);
			}
		}

		static bool On(IImGearFormat filter, string name)
		{
			return (bool)filter.Parameters.GetByName(name).Value;
		}

		/// <summary>Maps black to 0 and white to the top of the range.</summary>
		static void ScaleLevels(ImGearRasterPage page, double black, double white)
		{
			ImGearLUT lut = new ImGearLUT(8, 8);
			for (int i = 0; i < 256; i++)
				lut.Table[i] = (int)Math.Round(Math.Max(0, Math.Min(255, (i - black) * 255 / Math.Max(1, white - black))));
			ApplyToColours(page, lut);
		}

		static void ApplyToColours(ImGearRasterPage page, ImGearLUT lut)
		{
			ImGearMultichannelLUT luts = new ImGearMultichannelLUT(3);
			for (int channel = 0; channel < 3; channel++) luts[channel] = lut;
			ImGearRasterProcessing.TransformWithLUT(page, luts);
		}

		static double Number(TiffIfd ifd, int number, double missing)
		{
			TiffTag tag = ifd.Find(number);
			double[] values = tag == null ? null : tag.Numbers();
			return values == null || values.Length == 0 ? missing : values[0];
		}

		static double[,] Matrix(TiffIfd ifd, ImGearDCRAWTagIDs id)
		{
			TiffTag tag = ifd.Find((int)id);
			if (tag == null || tag.Numbers().Length != 9) return null;
			double[] values = tag.Numbers();
			double[,] matrix = new double[3, 3];
			for (int i = 0; i < 9; i++) matrix[i / 3, i % 3] = values[i];
			return matrix;
		}

		static ImGearRationalInt[] Rationals(TiffTag tag)
		{
			Array pairs = (Array)tag.Value;
			bool rational = tag.Type == 5 || tag.Type == 10;
			ImGearRationalInt[] result = new ImGearRationalInt[rational ? pairs.Length / 2 : pairs.Length];
			for (int i = 0; i < result.Length; i++)
				result[i] = rational
					? new ImGearRationalInt(Convert.ToInt32(pairs.GetValue(2 * i)), Convert.ToInt32(pairs.GetValue(2 * i + 1)))
					: new ImGearRationalInt(Convert.ToInt32(pairs.GetValue(i)), 1);
			return result;
		}
	}
}
