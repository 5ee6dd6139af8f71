// Stand-in for the ImageGear imaging SDK: fills a loaded page's metadata from its file (a TIFF's tags, or what System.Drawing reports).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageGear.Core;

namespace ImageGear.Formats
{
	internal static class MetadataReader
	{
		static readonly Dictionary<int, string> Names = new Dictionary<int, string>();

		/// <summary>Tags the saver writes from the image itself, so their loaded values are not saved.</summary>
		static readonly int[] Structural = { 256, 257, 258, 259, 262, 273, 277, 278, 279, 284, 322, 323, 324, 325, 330, 338, 34665, 34853, 40965 };

		static MetadataReader()
		{
			const string names = "254 NewSubfileType,256 ImageWidth,257 ImageLength,258 BitsPerSample,259 Compression,262 PhotometricInterpretation,"
				+ "266 FillOrder,269 DocumentName,270 ImageDescription,271 Make,272 Model,273 StripOffsets,274 Orientation,277 SamplesPerPixel,"
				+ "278 RowsPerStrip,279 StripByteCounts,282 XResolution,283 YResolution,284 PlanarConfiguration,296 ResolutionUnit,297 PageNumber,"
				+ "301 TransferFunction,305 Software,306 DateTime,315 Artist,316 HostComputer,317 Predictor,318 WhitePoint,319 PrimaryChromaticities,"
				+ "320 ColorMap,322 TileWidth,323 TileLength,324 TileOffsets,325 TileByteCounts,330 SubIFDs,338 ExtraSamples,339 SampleFormat,"
				+ "769 Gamma,20736 FrameDelay,20737 LoopCount,33432 Copyright,34665 ExifIFD,34675 ICCProfile,34853 GPSIFD,"
				+ "33434 ExposureTime,33437 FNumber,36864 ExifVersion,36867 DateTimeOriginal,37386 FocalLength,40961 ColorSpace,40962 PixelXDimension,"
				+ "40963 PixelYDimension,40965 InteroperabilityIFD,50706 DNGVersion,50708 UniqueCameraModel,50721 ColorMatrix1,50722 ColorMatrix2,"
				+ "50723 CameraCalibration1,50724 CameraCalibration2,50728 AsShotNeutral,50729 AsShotWhiteXY,50730 BaselineExposure,"
				+ "50778 CalibrationIlluminant1,50779 CalibrationIlluminant2";
			foreach (string pair in names.Split(','))
			{
				int space = pair.IndexOf(' ');
				Names[int.Parse(pair.Substring(0, space))] = pair.Substring(space + 1);
			}
		}

		/// <summary>Fills page.Metadata from the file in stream (a TIFF's resolution tags and a BMP's header also set the DIB's resolution);
		/// leaves the stream where it was.</summary>
		public static void Fill(ImGearPage page, Stream stream, int pageIndex, IImGearFormat format)
		{
			byte[] data = TiffTags.ReadAll(stream);
			ImGearMetadataHead head = page.Metadata;
			ImGearMetadataTree root = new ImGearMetadataTree(0, format.FullName, format.FullName);
			TiffIfd ifd = TiffTags.ReadPage(data, pageIndex);
			if (ifd != null)
			{
				AddTags(root.Children, ifd, format.FullName);
				TiffTag tag = ifd.Find(259);
				head.Common.Compression = Compression(tag == null ? 1 : (int)tag.Numbers()[0]);
				int levels = 1;
				tag = ifd.Find(TiffTags.SubIfds);
				if (tag != null)
					foreach (TiffIfd sub in tag.Children)
						if (sub.Find(254) != null && ((int)sub.Find(254).Numbers()[0] & 1) != 0) levels++;
				head.Common.ResolutionLayersCount = levels;
				tag = ifd.Find(TiffTags.IccProfile);
				head.Common.ColorProfile = tag == null ? null : tag.Value as byte[];
				SetResolution(page, ifd);
			}
			else
			{
				using (Image image = Image.FromStream(new MemoryStream(data), false, false))
					foreach (PropertyItem item in image.PropertyItems)
					{
						int size = item.Type < TiffTags.TypeSizes.Length ? TiffTags.TypeSizes[item.Type] : 0;
						if (size == 0 || item.Value == null) continue;
						object value = TiffTags.ReadValue(item.Value, false, item.Type, item.Len / size, 0);
						root.Children.List.Add(Leaf(item.Id, item.Type, item.Len / size, value, format.FullName));
						if (item.Id == TiffTags.IccProfile) head.Common.ColorProfile = item.Value;
					}
				switch (format.ID)
				{
					case ImGearFormats.PNG: head.Common.Compression = ImGearCompressions.Deflate; break;
					case ImGearFormats.JPG: head.Common.Compression = ImGearCompressions.Jpeg; break;
					case ImGearFormats.GIF: head.Common.Compression = ImGearCompressions.Lzw; break;
					case ImGearFormats.BMP:
						int bmp = data.Length >= 34 ? BitConverter.ToInt32(data, 30) : 0;
						head.Common.Compression = bmp == 1 || bmp == 2 ? ImGearCompressions.Rle : bmp == 4 ? ImGearCompressions.Jpeg
							: bmp == 5 ? ImGearCompressions.Deflate : ImGearCompressions.None;
						// System.Drawing reports no DPI for a BMP; its header holds pixels per meter.
						if (data.Length >= 46 && BitConverter.ToInt32(data, 14) >= 40 && BitConverter.ToInt32(data, 38) > 0 && BitConverter.ToInt32(data, 42) > 0)
							page.DIB.ImageResolution = new ImGearResolution(BitConverter.ToInt32(data, 38), 1, BitConverter.ToInt32(data, 42), 1, ImGearResolutionUnits.PelsPerMeter);
						break;
				}
			}
			head.Child = root.Children.List.Count > 0 ? root : null;
		}

		/// <summary>The document's metadata: a tree named after the format holding each page's nodes under "Page n".</summary>
		public static void Fill(ImGearDocument document, IImGearFormat format)
		{
			ImGearMetadataTree root = new ImGearMetadataTree(0, format.FullName, format.FullName);
			for (int i = 0; i < document.Pages.Count; i++)
			{
				ImGearMetadataTree page = new ImGearMetadataTree(i, "Page " + (i + 1), format.FullName);
				ImGearMetadataTree pageRoot = document.Pages[i].Metadata.Child as ImGearMetadataTree;
				if (pageRoot != null) page.Children.List.AddRange(pageRoot.Children.List);
				root.Children.List.Add(page);
			}
			document.Metadata.Child = root;
		}

		static void AddTags(ImGearMetadataNodeCollection nodes, TiffIfd ifd, string formatName)
		{
			foreach (TiffTag tag in ifd.Tags)
			{
				if (tag.Children == null)
				{
					nodes.List.Add(Leaf(tag.Number, tag.Type, tag.Count, tag.Value, formatName));
					continue;
				}
				ImGearMetadataTree tree = new ImGearMetadataTree(tag.Number, Name(tag.Number), formatName);
				for (int i = 0; i < tag.Children.Count; i++)
				{
					if (tag.Children.Count == 1)
						AddTags(tree.Children, tag.Children[i], formatName);
					else
					{
						ImGearMetadataTree one = new ImGearMetadataTree(i, Name(tag.Number) + " " + i, formatName);
						AddTags(one.Children, tag.Children[i], formatName);
						tree.Children.List.Add(one);
					}
				}
				nodes.List.Add(tree);
			}
		}

		/// <summary>A leaf whose Data has the type IGConverter.TextToData gives for its NativeType: one value alone, several as an array.</summary>
		static ImGearMetadataLeaf Leaf(int number, int type, int count, object value, string formatName)
		{
			ImGearNativeDataTypes nativeType;
			Array values = value as Array;
			switch (type)
			{
				case 1: nativeType = ImGearNativeDataTypes.BYTE; break;
				case 2: nativeType = ImGearNativeDataTypes.STRING; break;
				case 3: nativeType = ImGearNativeDataTypes.USHORT; break;
				case 4:
				case 13: nativeType = ImGearNativeDataTypes.UINT; break;
				case 5:
				case 10:
					nativeType = ImGearNativeDataTypes.RAT_U32;
					ImGearRationalInt[] rationals = new ImGearRationalInt[values.Length / 2];
					for (int i = 0; i < rationals.Length; i++)
						rationals[i] = new ImGearRationalInt(Convert.ToInt32(values.GetValue(2 * i)), Convert.ToInt32(values.GetValue(2 * i + 1)));
					values = rationals;
					break;
				case 6:
				case 8:
					nativeType = ImGearNativeDataTypes.SHORT;
					short[] shorts = new short[values.Length];
					for (int i = 0; i < shorts.Length; i++) shorts[i] = Convert.ToInt16(values.GetValue(i));
					values = shorts;
					break;
				case 9: nativeType = ImGearNativeDataTypes.INT; break;
				case 11: nativeType = ImGearNativeDataTypes.FLOAT; break;
				case 12: nativeType = ImGearNativeDataTypes.DOUBLE; break;
				default: nativeType = ImGearNativeDataTypes.UCHAR; break;
			}
			object data = values == null ? value : values.Length == 1 && type != 7 ? values.GetValue(0) : values;
			ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(number, Name(number), formatName, nativeType, data);
			leaf.IgnoredOnSave = Array.IndexOf(Structural, number) >= 0;
			return leaf;
		}

		static string Name(int number)
		{
			string name;
			return Names.TryGetValue(number, out name) ? name : "Tag " + number;
		}

		static ImGearCompressions Compression(int tiffCompression)
		{
			switch (tiffCompression)
			{
				case 2: return ImGearCompressions.Rle;
				case 3: return ImGearCompressions.CcittG3;
				case 4: return ImGearCompressions.CcittG4;
				case 5: return ImGearCompressions.Lzw;
				case 6:
				case 7: return ImGearCompressions.Jpeg;
				case 8:
				case 32946: return ImGearCompressions.Deflate;
				case 32773: return ImGearCompressions.PackBits;
				default: return ImGearCompressions.None;
			}
		}

		/// <summary>The DIB's resolution from XResolution, YResolution and ResolutionUnit (inch if absent), when the file gives them.</summary>
		static void SetResolution(ImGearPage page, TiffIfd ifd)
		{
			TiffTag x = ifd.Find(282), y = ifd.Find(283), unit = ifd.Find(296);
			if (page.DIB == null || x == null || y == null || !(x.Value is uint[]) || !(y.Value is uint[])) return;
			uint[] xr = (uint[])x.Value, yr = (uint[])y.Value;
			int u = unit == null ? 2 : (int)unit.Numbers()[0];
			page.DIB.ImageResolution = new ImGearResolution((int)xr[0], (int)xr[1], (int)yr[0], (int)yr[1],
				u == 3 ? ImGearResolutionUnits.PelsPerCentimeter : u == 1 ? ImGearResolutionUnits.None : ImGearResolutionUnits.PelsPerInch);
		}
	}
}
