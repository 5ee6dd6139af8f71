/*
 * Wraps a Windows Forms open or save file dialog whose filter is built by joining the supplied
 * format filters with '|'. The constructor picks the dialog type: loading formats give an open
 * dialog, saving formats give a save dialog, and custom strings give either one depending on the
 * Save flag. After ShowDialog returns OK, the chosen file name is copied into File.Path, so
 * callers read the result from File rather than from the dialog.
 */
using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	internal class IGLocalFileBox: System.IDisposable
	{
		public IGLocalFileBox(IGLoadingFormat[] formats)
		{
			System.Text.StringBuilder filter = new System.Text.StringBuilder();
			foreach(IGLoadingFormat format in formats)
			{
				// The separator goes only between entries, e.g. "A|*.a" and "B|*.b" become
				// "A|*.a|B|*.b"; an empty array leaves the filter empty.
				if(0<filter.Length) filter.Append(filterSeparator);
				filter.Append(format.Filter);
			}
			fileDialog = new System.Windows.Forms.OpenFileDialog();
			fileDialog.Filter = filter.ToString();
		}

		public IGLocalFileBox(IGSavingFormat[] formats)
		{
			System.Text.StringBuilder filter = new System.Text.StringBuilder();
			foreach(IGSavingFormat format in formats)
			{
				if(0<filter.Length) filter.Append(filterSeparator);
				filter.Append(format.Filter);
			}
			fileDialog = new System.Windows.Forms.SaveFileDialog();
			fileDialog.Filter = filter.ToString();
		}

		public IGLocalFileBox(string[] customFormats, bool Save)
		{
			System.Text.StringBuilder filter = new System.Text.StringBuilder();
			foreach(string customFormat in customFormats)
			{
				if(0<filter.Length) filter.Append(filterSeparator);
				filter.Append(customFormat);
			}
			if(Save)
				fileDialog = new System.Windows.Forms.SaveFileDialog();
			else
				fileDialog = new System.Windows.Forms.OpenFileDialog();
			fileDialog.Filter = filter.ToString();
		}

		public string Title
		{
			get{ return fileDialog.Title; }
			set{ fileDialog.Title = value; }
		}

		public int FormatIndex
		{
			// FormatIndex is zero-based while FilterIndex is one-based, so FormatIndex 0 maps to
			// FilterIndex 1.
			get{ return fileDialog.FilterIndex-1; }
			set{ fileDialog.FilterIndex = value+1; }
		}

		public string InitialDirectory
		{
			get{ return fileDialog.InitialDirectory; }
			set{ fileDialog.InitialDirectory = value; }
		}

		public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner)
		{
			if(System.Windows.Forms.DialogResult.OK==fileDialog.ShowDialog(owner))
			{
				File.Path = fileDialog.FileName;
				return System.Windows.Forms.DialogResult.OK;
			}
			// Any result other than OK is reported as Cancel, and File.Path is left unchanged.
			return System.Windows.Forms.DialogResult.Cancel;
		}

		#region Implementation of IDisposable
		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if(disposing && null!=fileDialog)
			{
				fileDialog.Dispose();
				// Nulling the field makes a repeated Dispose do nothing.
				fileDialog = null;
			}
		}
		#endregion

		private static readonly char filterSeparator = '|';
		private System.Windows.Forms.FileDialog fileDialog = null;
		public readonly ImGearLocalFile File = new ImGearLocalFile();
	}
}
