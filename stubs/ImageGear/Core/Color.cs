// Stand-in for the ImageGear imaging SDK: pixels, colour books, extra-channel infos and ICC colour profiles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ImageGear.Core
{
	/// <summary>A pixel value: Dimension channels of BitDepth bits each.</summary>
	public class ImGearPixel
	{
		readonly int[] values;

		public ImGearPixel(int dimension, int bitDepth)
		{
			values = new int[dimension];
			BitDepth = bitDepth;
		}

		internal int Dimension { get { return values.Length; } }
		internal int BitDepth { get; private set; }

		public int this[int index]
		{
			get { return values[index]; }
			set { values[index] = value; }
		}

		internal ImGearPixel Copy()
		{
			ImGearPixel copy = new ImGearPixel(values.Length, BitDepth);
			values.CopyTo(copy.values, 0);
			return copy;
		}

		/// <summary>A copy scaled to 8 bits per channel (rounded).</summary>
		internal ImGearPixel Copy8()
		{
			if (BitDepth == 8) return Copy();
			ImGearPixel copy = new ImGearPixel(values.Length, 8);
			long max = (1L << BitDepth) - 1;
			for (int i = 0; i < values.Length; i++)
				copy.values[i] = max <= 0 ? 0 : (int)((values[i] * 255L + max / 2) / max);
			return copy;
		}
	}

	/// <summary>Colour-book vendors; a book read from an .acb file has that file's book identifier as its vendor.</summary>
	public enum ImGearSpotColorVendorID
	{
		IG_SPOT_COLOR_VENDOR_UNKNOWN = 0,
		IG_SPOT_COLOR_VENDOR_CUSTOM,
	}

	public class ImGearColorBookColor
	{
		readonly ImGearPixel value;

		public ImGearColorBookColor(string name, long id, ImGearPixel value, ImGearColorSpaceIDs colorSpace)
		{
			Name = name;
			ID = id;
			this.value = value.Copy();
			ColorSpace = new ImGearColorSpace(colorSpace);
		}

		public string Name { get; private set; }
		public long ID { get; private set; }
		public ImGearColorSpace ColorSpace { get; private set; }

		public ImGearPixel GetColorValueCopy()
		{
			return value.Copy();
		}
	}

	/// <summary>A colour book; enumerates its colours in the order of Colors.</summary>
	public class ImGearColorBook : IEnumerable
	{
		internal readonly List<ImGearColorBookColor> ColorList = new List<ImGearColorBookColor>();

		internal ImGearColorBook(ImGearSpotColorVendorID vendorID, string title, ImGearColorSpaceIDs colorSpace)
		{
			VendorID = vendorID;
			Title = title;
			ColorSpace = colorSpace;
			Prefix = Postfix = Description = FileName = string.Empty;
		}

		/// <summary>Creates an empty book and registers it in ImGearColorBooks.</summary>
		public static ImGearColorBook Create(ImGearSpotColorVendorID vendorID, string title, ImGearColorSpaceIDs colorSpace)
		{
			ImGearColorBook book = new ImGearColorBook(vendorID, title, colorSpace);
			ImGearColorBooks.Books.Add(book);
			return book;
		}

		public string Title { get; internal set; }
		public string Prefix { get; internal set; }
		public string Postfix { get; internal set; }
		public string Description { get; internal set; }
		/// <summary>The file the book was read from; empty for a book made with Create.</summary>
		public string FileName { get; internal set; }
		public ImGearSpotColorVendorID VendorID { get; internal set; }
		internal ImGearColorSpaceIDs ColorSpace { get; set; }

		/// <summary>A snapshot of the colours.</summary>
		public ImGearColorBookColor[] Colors { get { return ColorList.ToArray(); } }

		/// <summary>The colour with that id, or null.</summary>
		public ImGearColorBookColor Get(long colorID)
		{
			foreach (ImGearColorBookColor color in ColorList)
				if (color.ID == colorID) return color;
			return null;
		}

		/// <summary>Adds the colour and returns its index.</summary>
		public int Add(ImGearColorBookColor color)
		{
			ColorList.Add(color);
			return ColorList.Count - 1;
		}

		public IEnumerator GetEnumerator() { return ColorList.GetEnumerator(); }
	}

	/// <summary>The registry of loaded colour books, in load order.</summary>
	public static class ImGearColorBooks
	{
		internal static readonly List<ImGearColorBook> Books = new List<ImGearColorBook>();

		public static ImGearColorBook[] GetAllBooks()
		{
			return Books.ToArray();
		}

		public static ImGearColorBook GetByIndex(int index)
		{
			return Books[index];
		}

		/// <summary>The first book of that vendor, or null.</summary>
		public static ImGearColorBook Get(ImGearSpotColorVendorID vendorID)
		{
			foreach (ImGearColorBook book in Books)
				if (book.VendorID == vendorID) return book;
			return null;
		}

		/// <summary>Vendors whose books stand for this one: the user's custom book stands for every other vendor.</summary>
		public static ImGearSpotColorVendorID[] GetSynonyms(ImGearSpotColorVendorID vendorID)
		{
			if (vendorID == ImGearSpotColorVendorID.IG_SPOT_COLOR_VENDOR_CUSTOM)
				return new ImGearSpotColorVendorID[0];
			return new ImGearSpotColorVendorID[] { ImGearSpotColorVendorID.IG_SPOT_COLOR_VENDOR_CUSTOM };
		}

		/// <summary>Reads a colour-book file and registers it; returns its index, or -2 when the file is not a colour book.</summary>
		public static int AddBookFromFile(string fileName)
		{
			ImGearColorBook book;
			try
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
					book = ReadAcb(reader);
			}
			catch (IOException) { return -2; }
			catch (UnauthorizedAccessException) { return -2; }
			catch (ArgumentException) { return -2; }
			if (book == null) return -2;
			book.FileName = fileName;
			Books.Add(book);
			return Books.Count - 1;
		}

		/// <summary>
		/// An Adobe colour book (.acb), big-endian: "8BCB", version, book identifier, title, prefix,
		/// postfix and description (each a UInt32 count of UTF-16 characters), colour count, page size,
		/// page selector offset, colour space (0 RGB, 2 CMYK, 7 Lab); then each colour: name, a 6-byte
		/// catalog code and 3 component bytes (4 for CMYK). Colour ids are the code's bytes read as a
		/// number; CMYK becomes ink amounts (the file stores 255 for no ink); Lab keeps its bytes
		/// (L scaled to 0..255, a and b offset by 128). Null when the data is not such a book.
		/// </summary>
		static ImGearColorBook ReadAcb(BinaryReader reader)
		{
			if (System.Text.Encoding.ASCII.GetString(ReadBytes(reader, 4)) != "8BCB") return null;
			ReadUInt16(reader);
			int identifier = ReadUInt16(reader);
			string title = ReadText(reader), prefix = ReadText(reader), postfix = ReadText(reader), description = ReadText(reader);
			int count = ReadUInt16(reader);
			ReadUInt16(reader);
			ReadUInt16(reader);
			ImGearColorSpaceIDs space;
			switch (ReadUInt16(reader))
			{
				case 0: space = ImGearColorSpaceIDs.RGB; break;
				case 2: space = ImGearColorSpaceIDs.CMYK; break;
				case 7: space = ImGearColorSpaceIDs.Lab; break;
				default: return null;
			}
			ImGearColorBook book = new ImGearColorBook((ImGearSpotColorVendorID)identifier, title, space);
			book.Prefix = prefix;
			book.Postfix = postfix;
			book.Description = description;
			int components = space == ImGearColorSpaceIDs.CMYK ? 4 : 3;
			for (int i = 0; i < count; i++)
			{
				string name = ReadText(reader);
				long id = 0;
				foreach (byte b in ReadBytes(reader, 6)) id = (id << 8) | b;
				byte[] bytes = ReadBytes(reader, components);
				ImGearPixel value = new ImGearPixel(components, 8);
				for (int c = 0; c < components; c++)
					value[c] = space == ImGearColorSpaceIDs.CMYK ? 255 - bytes[c] : bytes[c];
				book.Add(new ImGearColorBookColor(name, id, value, space));
			}
			return book;
		}

		static int ReadUInt16(BinaryReader reader)
		{
			byte[] b = ReadBytes(reader, 2);
			return b[0] << 8 | b[1];
		}

		static byte[] ReadBytes(BinaryReader reader, int count)
		{
			byte[] bytes = reader.ReadBytes(count);
			if (bytes.Length < count) throw new EndOfStreamException();
			return bytes;
		}

		/// <summary>A UInt32 count of UTF-16BE characters, without trailing NULs; a "$$$/key=text" string gives its text.</summary>
		static string ReadText(BinaryReader reader)
		{
			byte[] b = ReadBytes(reader, 4);
			long length = (long)b[0] << 24 | (long)b[1] << 16 | (long)b[2] << 8 | b[3];
			if (length * 2 > reader.BaseStream.Length - reader.BaseStream.Position) throw new EndOfStreamException();
			string text = System.Text.Encoding.BigEndianUnicode.GetString(ReadBytes(reader, (int)length * 2)).TrimEnd('\0');
			if (text.StartsWith("$$$/") && text.Contains("=")) text = text.Substring(text.IndexOf('=') + 1);
			return text;
		}

		/// <summary>Replaces the registered books with those read from the files (empty names and failures skipped).</summary>
		public static void Initialize(string[] fileNames)
		{
			Books.Clear();
			if (fileNames == null) return;
			foreach (string fileName in fileNames)
				if (!string.IsNullOrEmpty(fileName))
					AddBookFromFile(fileName);
		}

		public static void RemoveAt(int index)
		{
			Books.RemoveAt(index);
		}
	}

	public enum ImGearExtraChannelType
	{
		Unknown = 0,
		Color,
		Spot,
		MaskColor,
		MaskSpot,
	}

	public enum ImGearMaskChannelModes
	{
		None = 0,
	}

	/// <summary>What an extra channel of a page holds.</summary>
	public class ImGearExtraChannelInfo
	{
		internal ImGearExtraChannelInfo(ImGearExtraChannelType type)
		{
			Type = type;
			Name = string.Empty;
		}

		public string Name { get; set; }
		public ImGearExtraChannelType Type { get; private set; }
	}

	public class ImGearColorChannelInfo : ImGearExtraChannelInfo
	{
		readonly ImGearPixel value;

		public ImGearColorChannelInfo(ImGearColorSpace colorSpace, ImGearPixel value)
			: this(ImGearExtraChannelType.Color, colorSpace, value)
		{
		}

		internal ImGearColorChannelInfo(ImGearExtraChannelType type, ImGearColorSpace colorSpace, ImGearPixel value)
			: base(type)
		{
			ColorSpace = colorSpace;
			this.value = value.Copy();
		}

		public ImGearColorSpace ColorSpace { get; private set; }
		public int Opacity { get; set; }

		/// <summary>The colour scaled to 8 bits per component.</summary>
		public ImGearPixel GetColorValueCopy8()
		{
			return value.Copy8();
		}
	}

	public class ImGearSpotChannelInfo : ImGearExtraChannelInfo
	{
		public ImGearSpotChannelInfo(ImGearSpotColorVendorID vendorID, long colorID)
			: this(ImGearExtraChannelType.Spot, vendorID, colorID)
		{
		}

		internal ImGearSpotChannelInfo(ImGearExtraChannelType type, ImGearSpotColorVendorID vendorID, long colorID)
			: base(type)
		{
			VendorID = vendorID;
			ColorID = colorID;
		}

		public ImGearSpotColorVendorID VendorID { get; private set; }
		public long ColorID { get; private set; }
		public int Opacity { get; set; }
	}

	public class ImGearMaskColorChannelInfo : ImGearColorChannelInfo
	{
		public ImGearMaskColorChannelInfo(ImGearMaskChannelModes mode, ImGearColorSpace colorSpace, ImGearPixel value)
			: base(ImGearExtraChannelType.MaskColor, colorSpace, value)
		{
			Mode = mode;
		}

		public ImGearMaskChannelModes Mode { get; private set; }
	}

	public class ImGearMaskSpotChannelInfo : ImGearSpotChannelInfo
	{
		public ImGearMaskSpotChannelInfo(ImGearMaskChannelModes mode, ImGearSpotColorVendorID vendorID, long colorID)
			: base(ImGearExtraChannelType.MaskSpot, vendorID, colorID)
		{
			Mode = mode;
		}

		public ImGearMaskChannelModes Mode { get; private set; }
	}

	/// <summary>An ICC profile. The constructor reads the whole stream and refuses data that is not an ICC profile.</summary>
	public class ImGearColorProfile
	{
		public ImGearColorProfile(Stream stream)
		{
			using (MemoryStream buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				Data = buffer.ToArray();
			}
			// An ICC profile has a 128-byte header with the signature "acsp" at offset 36.
			if (Data.Length < 128 || Data[36] != 'a' || Data[37] != 'c' || Data[38] != 's' || Data[39] != 'p')
				ImGearException.ThrowError(ImGearErrorCodes.FileFormatInvalid, "The data is not an ICC profile.");
		}

		internal byte[] Data { get; private set; }
	}

	public enum ImGearRenderingIntents
	{
		Perceptual = 0,
		RelativeColorimetric = 1,
		Saturation = 2,
		AbsoluteColorimetric = 3,
	}

	/// <summary>The process-wide colour-management settings.</summary>
	public static class ImGearColorProfileManager
	{
		public static bool EnableProfiles { get; set; }
		public static ImGearRenderingIntents RenderingIntent { get; set; }
		public static ImGearColorProfile CmykProfile { get; set; }
		public static ImGearColorProfile RgbProfile { get; set; }
	}
}
