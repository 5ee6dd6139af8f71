// Stand-in for the ImageGear imaging SDK: the annotation (ART) types the library names (no annotation engine).
using System;
using ImageGear.Core;

namespace ImageGear.ART
{
	public enum ImGearARTSaveType
	{
		XML = 0,
		Legacy,
		Wang,
	}

	[Flags]
	public enum ImGearARTBurnInOptions
	{
		None = 0,
		EnableAllAnnotations = 1,
		IncludeGroupList = 2,
	}

	/// <summary>The annotations of one page; without an annotation engine it holds no marks.</summary>
	public class ImGearARTPage
	{
		/// <summary>An empty annotation page set on the page: the one way a program gives a page annotations.</summary>
		public ImGearARTPage(ImGearPage page)
		{
			page.ArtPage = this;
		}
	}

	public static class ImGearART
	{
		/// <summary>The annotation page set on the page, or null when none is.</summary>
		public static ImGearARTPage LoadPage(ImGearPage page)
		{
			return page.ArtPage as ImGearARTPage;
		}

		/// <summary>page with the marks of artPage drawn into it; groupList names the groups to include, or is null.
		/// An ART page here holds no marks (no annotation engine), so the page comes back as it is.</summary>
		public static ImGearPage BurnIn(ImGearPage page, ImGearARTPage artPage, ImGearARTBurnInOptions options, string[] groupList)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			return page;
		}
	}
}
