using System;
using System.IO;
using System.Windows.Forms;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// A scaled-down OpenFileDialog: it takes a native (null-separated) filter list, and reports
	/// the chosen path, the format detected from the file's content and the page to load.
	/// </summary>
	internal class OpenFileDialogEx : IDisposable
	{
		private readonly OpenFileDialog dialog = new OpenFileDialog();
		private readonly IWin32Window owner;

		public string SelectedPath;
		public ImGearFormats FileFormat = ImGearFormats.UNKNOWN;
		// The dialog offers no page choice, so the first page is taken.
		public int SelectedPageIndex = 0;

		public OpenFileDialogEx(string defaultFilterName, string nativeFilter, IWin32Window owner)
		{
			this.owner = owner;
			// "Name\0pattern\0Name\0pattern\0\0..." becomes "Name|pattern|Name|pattern".
			string[] items = nativeFilter.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
			dialog.Filter = String.Join("|", items);
			for (int i = 0; i + 1 < items.Length; i += 2)
			{
				if (items[i].StartsWith(defaultFilterName))
				{
					dialog.FilterIndex = i / 2 + 1;
					break;
				}
			}
		}

		public bool Show()
		{
			if (DialogResult.OK != dialog.ShowDialog(owner))
				return false;
			SelectedPath = dialog.FileName;
			try
			{
				using (Stream stream = File.OpenRead(SelectedPath))
				{
					IImGearFormat format = ImGearFileFormats.Detect(stream);
					FileFormat = (null == format) ? ImGearFormats.UNKNOWN : format.ID;
				}
			}
			catch (Exception)
			{
				FileFormat = ImGearFormats.UNKNOWN;
			}
			return true;
		}

		public void Dispose()
		{
			dialog.Dispose();
		}
	}
}
