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

	/// <summary>The annotations of one page.</summary>
	public class ImGearARTPage
	{
		internal ImGearARTPage() { }
	}

	public static class ImGearART
	{
		/// <summary>The page's annotations, or null when it has none; without an annotation engine no page has any.</summary>
		public static ImGearARTPage LoadPage(ImGearPage page)
		{
			return null;
		}

		/// <summary>A new page: page with the annotations of artPage drawn into it; groupList names the groups to include, or is null.</summary>
		public static ImGearPage BurnIn(ImGearPage page, ImGearARTPage artPage, ImGearARTBurnInOptions options, string[] groupList)
		{
			throw new NotImplementedException();
		}
	}
}

namespace ImageGear.Art
{
	// Keeps the namespace in the assembly, so "using ImageGear.Art;" compiles.
	internal static class NamespaceMarker { }
}
