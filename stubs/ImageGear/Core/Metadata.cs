// Stand-in for the ImageGear imaging SDK: the metadata tree and the enums its nodes use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace ImageGear.Core
{
	/// <summary>The root of a page's or document's metadata. Child may be null; Common never is.</summary>
	public class ImGearMetadataHead
	{
		internal ImGearMetadataHead()
		{
			Common = new ImGearCommonMetadata();
		}

		public ImGearMetadataNode Child { get; internal set; }
		public ImGearCommonMetadata Common { get; private set; }
	}

	/// <summary>Facts common to all formats; null members mean "not known".</summary>
	public class ImGearCommonMetadata
	{
		internal ImGearCommonMetadata() { }

		public ImGearCompressions? Compression { get; internal set; }
		public int? ResolutionLayersCount { get; internal set; }
		/// <summary>The embedded ICC profile, or null.</summary>
		public byte[] ColorProfile { get; internal set; }
	}

	public abstract class ImGearMetadataNode
	{
		internal ImGearMetadataNode(int tag, string name, string formatName)
		{
			Tag = tag;
			Name = name;
			FormatName = formatName;
		}

		public string Name { get; private set; }
		public string FormatName { get; private set; }
		/// <summary>The node's id, e.g. a TIFF tag number or a ImGearDCRAWTagIDs value.</summary>
		public int Tag { get; private set; }
	}

	public class ImGearMetadataLeaf : ImGearMetadataNode
	{
		internal ImGearMetadataLeaf(int tag, string name, string formatName, object nativeType, object data)
			: base(tag, name, formatName)
		{
			NativeType = nativeType;
			Data = data;
		}

		/// <summary>An ImGearNativeDataTypes (or ImGearDICOMValueRepresentations) value.</summary>
		public object NativeType { get; set; }
		public object Data { get; set; }
		public bool IgnoredOnSave { get; internal set; }
	}

	public class ImGearMetadataTree : ImGearMetadataNode
	{
		internal ImGearMetadataTree(int tag, string name, string formatName)
			: base(tag, name, formatName)
		{
			Children = new ImGearMetadataNodeCollection();
		}

		public ImGearMetadataNodeCollection Children { get; private set; }
	}

	public class ImGearMetadataNodeCollection : IEnumerable
	{
		internal readonly List<ImGearMetadataNode> List = new List<ImGearMetadataNode>();

		internal ImGearMetadataNodeCollection() { }

		/// <summary>The first child whose Tag equals the enum's numeric value, or null.</summary>
		public ImGearMetadataNode LookUp(Enum id)
		{
			long tag = Convert.ToInt64(id, CultureInfo.InvariantCulture);
			foreach (ImGearMetadataNode node in List)
				if (node.Tag == tag) return node;
			return null;
		}

		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }
	}

	public enum ImGearNativeDataTypes
	{
		STRING = 0,
		CHAR,
		UCHAR,
		SHORT,
		USHORT,
		INT,
		UINT,
		BOOL,
		UCOLOR,
		RAT_U32,
		FLOAT,
		DOUBLE,
		BYTE,
		INT64,
		UINT64,
	}

	/// <summary>A rational of two ints, as metadata stores it.</summary>
	public struct ImGearRationalInt
	{
		internal ImGearRationalInt(int numerator, int denominator)
		{
			Numerator = numerator;
			Denominator = denominator;
		}

		internal int Numerator;
		internal int Denominator;

		public double ToDouble()
		{
			return (double)Numerator / Denominator;
		}

		/// <summary>Parses "n/d" or "n".</summary>
		public static ImGearRationalInt FromString(string text)
		{
			if (text == null) throw new ArgumentNullException("text");
			int slash = text.IndexOf('/');
			if (slash < 0)
				return new ImGearRationalInt(int.Parse(text.Trim(), CultureInfo.InvariantCulture), 1);
			return new ImGearRationalInt(
				int.Parse(text.Substring(0, slash).Trim(), CultureInfo.InvariantCulture),
				int.Parse(text.Substring(slash + 1).Trim(), CultureInfo.InvariantCulture));
		}

		public override string ToString()
		{
			return Numerator.ToString(CultureInfo.InvariantCulture) + "/" + Denominator.ToString(CultureInfo.InvariantCulture);
		}
	}

	public enum ImGearCompressions
	{
		None = 0,
		Rle,
		Lzw,
		Deflate,
		PackBits,
		Jpeg,
		CcittG3,
		CcittG4,
	}

	/// <summary>Camera-raw metadata ids: the Exif sub-tree and the DNG colour tags in it (TIFF tag numbers).</summary>
	public enum ImGearDCRAWTagIDs
	{
		Exif = 34665,
		CameraCalibration1 = 50723,
		CameraCalibration2 = 50724,
		AsShotWhiteXY = 50729,
		BaselineExposure = 50730,
		Illuminant1 = 50778,
		Illuminant2 = 50779,
	}
}

namespace ImageGear.Formats.DICOM
{
	/// <summary>The DICOM value representations.</summary>
	public enum ImGearDICOMValueRepresentations
	{
		AE, AS, AT, CS, DA, DS, DT, FL, FD, IS, LO, LT, OB, OF, OW, PN, SH, SL, SQ, SS, ST, TM, UI, UL, UN, US, UT,
	}
}
