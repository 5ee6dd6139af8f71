// Stand-in for the ImageGear imaging SDK: the PDF types the library names (no PDF engine).
using System;
using ImageGear.Core;

namespace ImageGear.Formats.PDF
{
	public class ImGearPDFDocument : ImGearDocument
	{
		internal ImGearPDFDocument() { }
	}

	public class ImGearPDFPage : ImGearVectorPage
	{
		internal ImGearPDFPage() { }

		/// <summary>Renders the page into a raster page of that bit depth at resX x resY dots per inch.</summary>
		/// <remarks>The page's size is in points (1/72 inch); with no PDF engine its content is blank.</remarks>
		public ImGearPage Rasterize(int bitDepth, int resX, int resY)
		{
			return Blank(DIB.Width * resX / 72, DIB.Height * resY / 72);
		}
	}

	public enum ImGearPDFPreflightProfile
	{
		PDF_A_1a,
		PDF_A_1b,
		PDF_X_3,
	}

	/// <summary>A node of a preflight report; Records holds its child nodes, or is null. A program builds one from what its PDF engine found.</summary>
	public class ImGearPDFPreflightReport
	{
		public ImGearPDFPreflightReport(string description, ImGearPDFPreflightReport[] records)
		{
			Description = description;
			Records = records;
		}

		public string Description { get; private set; }
		public ImGearPDFPreflightReport[] Records { get; private set; }
	}
}
