using System;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	#region class ImGearLoadingSelection
	/// <summary>
	/// Summary description for ImGearLoadingSelection.
	/// </summary>
	public class ImGearLoadingSelection
	{
		public readonly ImGearFile File;
		public readonly ImGearFormats Format;

		internal ImGearLoadingSelection(ImGearFile file, ImGearFormats format)
		{
			File = file;
			Format = format;
		}
	}
	#endregion

	#region class ImGearLoadingSelectionEx
	/// <summary>
	/// A selected file, its format and the page to load from it.
	/// </summary>
	public class ImGearLoadingSelectionEx
	{
		public readonly ImGearLocalFile File;
		public readonly ImGearFormats Format;
		public readonly int PageIndex;

		internal ImGearLoadingSelectionEx(ImGearLocalFile file, ImGearFormats format, int pageIndex)
		{
			File = file;
			Format = format;
			PageIndex = pageIndex;
		}
	}
	#endregion
}
