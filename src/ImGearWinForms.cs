#region Using directives.
using System;
using System.Text;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
#endregion

#pragma warning disable 1591 // Disable "Missing XML code comments" warnings

namespace ImageGear.Windows.Forms
{
	#region Public Class ImGearWinForms
	/// <summary>
	/// Represents an access point for the default ImageGear for .NET form classes.
	/// </summary>
	public sealed class ImGearWinForms
	{
		#region Public Events, Constants and Enumerators
		/// <summary>
		/// Miscellaneous integer constants.
		/// </summary>
		[Obsolete("Constants is an internal class which will be removed from the public API in a future release.")]
		public enum Constants
		{
			/// <summary>
			/// Maximum zoom factor.
			/// </summary>
			IG_ZOOM_MAX = 500,
			/// <summary>
			/// Minumum zoom factor.
			/// </summary>
			IG_ZOOM_MIN = 1,
			/// <summary>
			/// Maximum ThumbControl zoom.
			/// </summary>
			IG_THUMBCTL_ZOOM_MAX = 50,
			/// <summary>
			/// Minimum ThumbControl zoom.
			/// </summary>
			IG_THUMBCTL_ZOOM_MIN = 1,
		};
		#endregion Public Events, Constants and Enumerators

		#region Public Methods

		#region About Dialog
		/// <summary>
		/// Shows the <b>IGAboutBox</b> dialog.
		/// </summary>
		/// <param name="owner">Owner window passed to the dialog.</param>
		/// <param name="sampleName">A new title for the dialog.</param>
		public static void ShowAboutBox(IWin32Window owner, String sampleName)
		{
			// using disposes the modal dialog once it closes, since ShowDialog does not dispose
			// it.
			using(IGAboutBox box = new IGAboutBox(sampleName))
			{
				box.ShowDialog(owner);
			}
		} // ShowAboutBox method.
		#endregion About Dialog

		#region Exception Box
		/// <summary>
		/// Shows the <b>IGExceptionInfoBox</b> dialog.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="exception">An instance of the <b>Exception</b> class passed to the dialog.</param>
		public static void ShowExceptionInfo(IWin32Window owner, Exception exception)
		{
			// The dialog is disposed when it closes, whatever the user chose.
			using(IGExceptionInfoBox box = new IGExceptionInfoBox(exception))
			{
				box.ShowDialog(owner);
			}
		} // ShowExceptionInfo method.
		#endregion Exception Box

		#region Exception handling
		/// <summary>
		/// Performs subscribing to the <b>ThreadException</b> event from <b>Application</b> class.
		/// </summary>
		public static void RegisterExceptionHandler()
		{
			// Subscribes the single static delegate, so UnRegisterExceptionHandler removes exactly
			// this handler. Calling this twice subscribes it twice, and each exception is then
			// reported twice.
			Application.ThreadException += exceptionHandler;
		} // RegisterExceptionHandler method.

		/// <summary>
		/// Performs unsubscribing from the <b>ThreadException</b> event from <b>Application</b> class.
		/// </summary>
		public static void UnRegisterExceptionHandler()
		{
			// Removing the handler works only because it is the same delegate instance that was
			// added.
			Application.ThreadException -= exceptionHandler;
		} // UnRegisterExceptionHandler method.
		#endregion Exception handling

		#region File loading
		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> dialog and lets the user select a file to load.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="dialogTitle">Title of the <b>File Local</b> dialog passed to the dialog.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearLoadingSelection SelectLocalFileToLoad(IWin32Window owner, string dialogTitle)
		{
			return SelectFileToLoad(owner, dialogTitle, false);
		} // SelectLocalFileToLoad method.

		/// <summary>
		/// Shows the <b>IGRemoteFileBox</b> dialog and lets the user select a file to load.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="dialogTitle">Title of the <b>File Remote</b> dialog passed to the dialog.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearLoadingSelection SelectRemoteFileToLoad(IWin32Window owner, string dialogTitle)
		{
			return SelectFileToLoad(owner, dialogTitle, true);
		} // SelectRemoteFileToLoad method.


		/// <summary>
		/// Shows a scaled-down <b>OpenFileDialog</b> dialog and lets the user to
		/// select a file to load.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearLoadingSelectionEx SelectLocalFileToLoadEx(IWin32Window owner)
		{
			// Build the file filter
			StringBuilder filterBuilder = new StringBuilder();

			// The filter order follows the order returned here, so the filter index the dialog
			// reports lines up with this array.
			IGLoadingFormat[] formats = IGLoadingFormat.GetAvailable();
			foreach (IGLoadingFormat format in formats)
				filterBuilder.Append(format.Filter + '\0');

			// The filter is passed as a native double-null-terminated list, so each entry ends in
			// a null and the extra trailing nulls close the list even if the last entry has none.
			filterBuilder.Append("\0\0\0\0");
			// Runs after every filter is appended, turning each "description|pattern" pair into
			// two null-separated items. Example: "TIFF (*.tif)|*.tif" becomes "TIFF
			// (*.tif)\0*.tif\0".
			filterBuilder.Replace("|", "\0");

			// Create the dialog
			OpenFileDialogEx dialog = new OpenFileDialogEx("All Files", filterBuilder.ToString(), owner);

			// The dialog is disposed on every exit path, including the early return on success and
			// any exception while showing it.
			try
			{
				// Show dialog
				if (dialog.Show())
				{
					// The dialog result carries only a path, a format and a page index; the path
					// is wrapped as a local file because this dialog browses the local file system
					// only.
					ImGearLocalFile file = new ImGearLocalFile(dialog.SelectedPath);
					return new ImGearLoadingSelectionEx(file, dialog.FileFormat, dialog.SelectedPageIndex);
				}
			}
			finally
			{
				if (dialog != null)
					dialog.Dispose();
			}

			// User did not select a file
			return null;
		} // SelectLocalFileToLoadEx method.


		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> or <b>IGRemoteFileBox</b> dialog and lets the user select a file to load.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="title">Title of the local or remote file dialog passed to the dialog.</param>
		/// <param name="selectRemote">A value that specifies which version of the load file dialog
		/// will be shown, <b>true</b> for remote files, <b>false</b> for local files.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearLoadingSelection SelectFileToLoad(IWin32Window owner, string title, bool selectRemote)
		{
			// Get the loading formats
			IGLoadingFormat[] formats = IGLoadingFormat.GetAvailable();
			// Check if a remote file must be selected
			if (selectRemote)
			{
				// Create the remote file dialog
				using(IGRemoteFileBox dialog = new IGRemoteFileBox(formats))
				{
					// Show the dialog
					dialog.Title = title;
					if(DialogResult.OK == dialog.ShowDialog(owner))
					{
						// FormatIndex indexes the same formats array the dialog was built from, so
						// the array must not be re-fetched between construction and this lookup.
						return new ImGearLoadingSelection(dialog.File, formats[dialog.FormatIndex].ID);
					}
				}
			}
			// Local file must be selected
			else
			{
				// Create the local file dialog
				IGLocalFileBox dialog = new IGLocalFileBox(formats);
				// try/finally gives the same disposal as the using block in the remote branch,
				// covering the return inside the OK case.
				try
				{
					// Show the dialog
					dialog.Title = title;
					if(DialogResult.OK == dialog.ShowDialog(owner))
					{
						// Same rule as the remote branch: FormatIndex must index the array passed
						// to the dialog's constructor.
						return new ImGearLoadingSelection(dialog.File, formats[dialog.FormatIndex].ID);
					}
				}
				finally
				{
					if(dialog != null)
					{
						dialog.Dispose();
					}
				}
			}
			// User did not select a file
			return null;
		} // SelectFileToLoad method.

		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> or <b>IGRemoteFileBox</b> dialog and lets the user select a file to load.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="dialogTitle">Title of the local or remote file dialog passed to the dialog.</param>
		/// <param name="selectRemote">A value that specifies which version of the load file dialog
		/// will be shown, <b>true</b> for remote files, <b>false</b> for local files.</param>
		/// <returns>A ImGearPage object created from the file chosen by the file box dialog</returns>
		public static ImGearPage SelectFileToLoadWithAdjust(IWin32Window owner, string dialogTitle, bool selectRemote)
		{
			// Get the user's file selection
			ImGearLoadingSelection loadInfo = SelectFileToLoad(owner, dialogTitle, selectRemote);
			// A null selection means the user cancelled, and the method then returns null without
			// opening any stream.
			if (null != loadInfo)
			{
				// Check if a remote file was chosen
				using (Stream stream = (loadInfo.File is ImGearLocalFile)
					 ? (loadInfo.File as ImGearLocalFile).OpenToRead()
					 : (loadInfo.File as ImGearRemoteFile).Download())
				{
					// Page number 0 and null options load the first page with default filter
					// settings.
					using (IGPageLoader pageLoader = new IGPageLoader(stream, 0, null))
					{
						// The page is returned from inside both using blocks, so the loader and
						// the stream are disposed only after Run has finished reading.
						return pageLoader.Run(owner);
					}
				}
			}

			return null;
		} // SelectFileToLoadWithAdjust method.
		#endregion File loading

		#region File saving
		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> dialog and lets the user select a file to save.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="title">Title of the local file dialog passed to the dialog.</param>
		/// <param name="page">A selected page that has to be saved.</param>
		/// <param name="conversionMode">Select this to use the Rasterized mode.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearSavingSelection SelectLocalFileToSave(IWin32Window owner, string title, ImGearPage page,
			ImGearRasterConversionModes conversionMode)
		{
			return SelectFileToSave(owner, title, page, false, conversionMode);
		} // SelectLocalFileToSave method.

		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> dialog and lets the user select a file to save.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="title">Title of the local file dialog passed to the dialog.</param>
		/// <param name="page">A selected page that has to be saved.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearSavingSelection SelectLocalFileToSave(IWin32Window owner, string title, ImGearPage page)
		{
			// The default conversion mode is the enum's zero value, passed when the caller gives
			// no mode.
			return SelectFileToSave(owner, title, page, false, default(ImGearRasterConversionModes));
		} // SelectLocalFileToSave method.

		/// <summary>
		/// Shows the <b>IGRemoteFileBox</b> dialog and lets the user select a file to save.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="title">Title of the remote file dialog passed to the dialog.</param>
		/// <param name="page">A selected page that has to be saved.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearSavingSelection SelectRemoteFileToSave(IWin32Window owner, string title, ImGearPage page)
		{
			return SelectFileToSave(owner, title, page, true);
		} // SelectRemoteFileToSave method.

		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> or <b>IGRemoteFileBox</b> dialog and lets the user select a file to save.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="title">Title of the local or remote file dialog passed to the dialog.</param>
		/// <param name="page">A selected page that has to be saved.</param>
		/// <param name="selectRemote">A value that specifies which version of the save file dialog
		/// will be shown, <b>true</b> for remote files, <b>false</b> for local files.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearSavingSelection SelectFileToSave(IWin32Window owner, string title, ImGearPage page,
			bool selectRemote)
		{
			// Forwards with the zero value of the conversion mode, so both public overloads choose
			// formats the same way.
			return SelectFileToSave(owner, title, page, selectRemote, default(ImGearRasterConversionModes));
		} // SelectFileToSave method.

		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> or <b>IGRemoteFileBox</b> dialog and lets the user select a file to save.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="title">Title of the local or remote file dialog passed to the dialog.</param>
		/// <param name="page">A selected page that has to be saved.</param>
		/// <param name="selectRemote">A value that specifies which version of the save file dialog
		/// will be shown, <b>true</b> for remote files, <b>false</b> for local files.</param>
		/// <param name="rasterConversionMode">Whether to save as browsable images or as documents when Raster Basic is filtered.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearSavingSelection SelectFileToSave(IWin32Window owner, string title, ImGearPage page,
			bool selectRemote, ImGearRasterConversionModes rasterConversionMode)
		{
			// Get the saving formats
			IGSavingFormat[] formats;

			// Check if a remote file should be selected
			if (selectRemote)
			{
				// Get the remote saving formats
				formats = IGSavingFormat.GetAvailable(page, false, rasterConversionMode);

				// Create the remote file dialog
				using(IGRemoteFileBox dialog = new IGRemoteFileBox(formats))
				{
					// Show the dialog
					dialog.Title = title;
					if(DialogResult.OK == dialog.ShowDialog(owner))
					{
						// The remote formats array is fetched with false and the local one with
						// true; each dialog must be paired with the array it was built from for
						// this index to be valid.
						return new ImGearSavingSelection(dialog.File, formats[dialog.FormatIndex].ID);
					}
				}
			}
			// Local file should be selected
			else
			{
				// Get the local saving formats
				formats = IGSavingFormat.GetAvailable(page, true, rasterConversionMode);

				// Create the local file dialog
				IGLocalFileBox dialog = new IGLocalFileBox(formats);
				// Disposal in finally covers both the return on OK and an exception thrown while
				// the dialog is shown.
				try
				{
					// Show the dialog
					dialog.Title = title;
					if(DialogResult.OK == dialog.ShowDialog(owner))
					{
						return new ImGearSavingSelection(dialog.File, formats[dialog.FormatIndex].ID);
					}
				}
				finally
				{
					if (dialog != null)
					{
						dialog.Dispose();
					}
				}
			}

			// User did not select a file
			return null;
		} // SelectFileToSave method.

		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> dialog and lets the user select a file to save.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="title">Title of the local file dialog passed to the dialog.</param>
		/// <param name="document">A selected document that has to be saved.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearSavingSelection SelectLocalFileToSave(IWin32Window owner, string title, ImGearDocument document)
		{
			// The document overload always shows the local dialog; it has no remote path.
			return SelectFileToSave(owner, title, document);
		} // SelectLocalFileToSave method.

		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> dialog and lets the user select a file to save.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="title">Title of the local file dialog passed to the dialog.</param>
		/// <param name="document">A selected document that has to be saved.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearSavingSelection SelectFileToSave(IWin32Window owner, string title, ImGearDocument document)
		{
			// Get the saving formats
			IGSavingFormat[] formats = IGSavingFormat.GetAvailable(document, true);

			// Create the local file dialog
			using(IGLocalFileBox dialog = new IGLocalFileBox(formats))
			{
				// Show the dialog
				dialog.Title = title;
				if(DialogResult.OK == dialog.ShowDialog(owner))
				{
					// FormatIndex indexes the formats array built for this document.
					return new ImGearSavingSelection(dialog.File, formats[dialog.FormatIndex].ID);
				}
			}

			// User did not select a file
			return null;
		} // SelectFileToSave method.
		#endregion File saving

		#region ART loading
		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> dialog and lets the user select a file to save as ART.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="title">Title of the local file dialog passed to the dialog.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearARTSavingSelection SelectLocalARTFileToSave(IWin32Window owner, string title)
		{
			// Define the formats that we will display in the file box
			ImGearARTSaveType[] types =
				{
					ImGearARTSaveType.XML, 
					ImGearARTSaveType.Legacy, 
					ImGearARTSaveType.Wang
				};

			// Filters must stay in the same order as the types array, because the chosen filter
			// index picks the save type. Two entries share the *.art pattern, so only the chosen
			// filter, not the extension, tells Legacy from Wang.
			string[] filters =
				{
					"XML Format (*.xml)|*.xml",
					"Legacy Format (*.art)|*.art",
					"WANG Format (*.art)|*.art"
				};

			// Create the local file dialog
			using(IGLocalFileBox dialog = new IGLocalFileBox(filters, true))
			{
				// Show the dialog, if the user did not cancel
				dialog.Title = title;
				if(DialogResult.OK == dialog.ShowDialog(owner))
				{
					// Return the saving parameters
					return new ImGearARTSavingSelection(dialog.File, types[dialog.FormatIndex]);
				}
			}

			// User aborted the saving operation
			return null;
		} // SelectLocalARTFileToSave method. 

		/// <summary>
		/// Shows the <b>IGLocalFileBox</b> dialog and lets the user select a file to load an ART.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="dialogTitle">Title of the local file dialog passed to the dialog.</param>
		/// <returns>A selected file path and format.</returns>
		public static ImGearARTLoadingSelection SelectLocalARTFileToLoad(IWin32Window owner, string dialogTitle)
		{
			// Define the formats that we will display in the file box
			ImGearARTSaveType[] types =
				{
					ImGearARTSaveType.XML, 
					ImGearARTSaveType.Legacy, 
					ImGearARTSaveType.Wang
				};

			// Same pairing rule as the saving method: index i of this list must describe types[i].
			string[] filters =
				{
					"XML Format (*.xml)|*.xml",
					"Legacy Format (*.art)|*.art",
					"WANG Format (*.art)|*.art"
				};

			// Create the local file dialog
			using(IGLocalFileBox dialog = new IGLocalFileBox(filters, false))
			{
				// Show the dialog, if the user did not cancel
				dialog.Title = dialogTitle;
				if(DialogResult.OK == dialog.ShowDialog(owner))
				{
					// Return the saving parameters
					return new ImGearARTLoadingSelection(dialog.File, types[dialog.FormatIndex]);
				}
			}

			// User aborted the loading operation
			return null;
		} // SelectLocalARTFileToLoad method. 
		#endregion ART loading

		#region Load Page
		/// <summary>
		/// Shows the <b>IGLoadPageBox</b> dialog and creates a page from the user's selection.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <returns>A page that wraps the image and description chosen by the load page box dialog.</returns>
		public static ImGearPage LoadPage(IWin32Window owner)
		{
			// Execute the IGLoadPageBox dialog
			using(IGLoadPageBox box = new IGLoadPageBox())
			{
				// User canceled the load operation
				if (DialogResult.Cancel == box.ShowDialog(owner))
				{
					// Only Cancel is tested, so any other dialog result continues into loading.
					return null;
				}

				ImGearFile file = box.File;
				// Declared outside try so the finally block can close whatever was opened, even if
				// the request or loader throws partway.
				WebResponse webResponse = null;
				Stream stream = null;
				ImGearPage page = null;

				try
				{
					// Check if the user selected a remote file
					if(file is ImGearRemoteFile)
					{
						// Check if ImageGear web stream would be used
						ImGearRemoteFile remoteFile = (ImGearRemoteFile)file;

						// The web-stream path has no WebResponse, so only the request path sets
						// webResponse for the finally block to close.
						if(remoteFile.UseImGearWebStream)
							// Download the file
							stream = remoteFile.CreateWebStream();
						else
						{
							// Create the web request for the remote file
							WebRequest webRequest = remoteFile.CreateRequest();
							// Get the web response from the web request
							webResponse = webRequest.GetResponse();
							// Get the response stream from the web response
							stream = webResponse.GetResponseStream();
						}
					}
					// Open the local file stream
					else
					{
						// A non-remote file is cast to a local file; any other ImGearFile type
						// would throw an invalid cast here.
						stream = ((ImGearLocalFile)file).OpenToRead();
					}

					// Pass the stream, file number and filter options to the page loader
					using(IGPageLoader loader = new IGPageLoader(stream, box.PageNumber, box.Options))
					{
						// Get the load page specified by the user and return it.
						page = loader.Run(owner);
					}
				}
				// Finally close the response and the stream
				finally
				{
					// The response is closed before its stream; both checks allow for a failure
					// before either was assigned.
					if(webResponse != null)
						webResponse.Close();
					if(stream != null) 
						stream.Close();
				}

				// The page is read fully inside the try, so it stays usable after the stream has
				// been closed.
				return page;
			}
		} // LoadPage method.
		/// <summary>
		/// Shows the <b>IGSavePageBox</b> dialog and saves the specified page.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="page">A page that has to be saved.</param>
		/// <returns><b>true</b> if saving operation succeeded, <b>false</b> otherwise.</returns>
		public static bool SavePage(IWin32Window owner, ImGearPage page)
		{
			// Execute the IGSavePageBox dialog
			using(IGSavePageBox box = new IGSavePageBox(page))
			{
				// User canceled the save operation
				if(DialogResult.Cancel == box.ShowDialog(owner))
				{
					// Returns false only for Cancel; once saving starts, failures surface as
					// exceptions, not false.
					return false;
				}

				// Save the page using the parameters received from the dialog
				ImGearFile file = box.File;
				if(file is ImGearRemoteFile)
				{
					// The remote target is written to memory first and then uploaded in one call.
					using(MemoryStream memoryStream = new MemoryStream())
					{
						// Unlike the local branch, no save options are passed here.
						ImGearFileFormats.SavePage(page, memoryStream, box.PageNumber, box.SavingMode, box.SavingFormat);
						// Rewinds after SavePage leaves the position at the end, so Upload reads
						// from the first byte rather than sending nothing.
						memoryStream.Position = 0;
						((ImGearRemoteFile)file).Upload(memoryStream);
					}
				}
				else
				{
					using(FileStream fileStream = ((ImGearLocalFile)file).OpenToWrite())
					{
						// Dispose on leaving the using block flushes and closes the file before
						// true is returned.
						ImGearFileFormats.SavePage(page, fileStream, box.PageNumber, box.SavingMode, box.SavingFormat, box.saveOptions);
					}
				}
			}

			return true;
		} // SavePage method.
		#endregion Load Page

		#region Control Params
		/// <summary>
		/// Shows the <b>IGControlParamsBox</b> dialog and lets the user customize processing of dynamic parameters.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		public static void ManageFiltersControlParams(IWin32Window owner)
		{
			// The zero value of the formats enum is used when no format is to be preselected.
			ManageFiltersControlParams(owner, default(ImGearFormats));
		} // ManageFiltersControlParams method.

		/// <summary>
		/// Shows the <b>IGControlParamsBox</b> dialog and lets the user customize processing of dynamic parameters.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="formatToSelect">Select a specific format.</param>
		public static void ManageFiltersControlParams(IWin32Window owner, ImGearFormats formatToSelect)
		{
			// The chosen format is passed so the dialog can open with it selected; the zero value
			// means none.
			using (IGControlParamsBox box = new IGControlParamsBox(formatToSelect))
			{
				box.ShowDialog(owner);
			}
		} // ManageFiltersControlParams method. 
		#endregion Control Params

		#region Metadata
		/// <summary>
		/// Show the metadata manager dialog for the specified metadata header.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="metadata">The metadata header to display within the metadata manager dialog.</param>
		public static void ManageMetadata(IWin32Window owner, ImGearMetadataHead metadata)
		{
			using (IGMetadataBox box = new IGMetadataBox(metadata))
			{
				box.ShowDialog(owner);
			}
		} // ManageMetadata method.
		#endregion Metadata

		#region PDF+ icons and preflight
		/// <summary>
		/// Show the preflight report dialog box.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="profile">Preflight profile that was applied to the document.</param>
		/// <param name="report">Preflight report that was issued after applying the profile to the document.</param>
		public static void PreflightReport(IWin32Window owner, ImGearPDFPreflightProfile profile, ImGearPDFPreflightReport report)
		{
			using (IGPreflightReportBox box = new IGPreflightReportBox(profile, report))
			{
				box.ShowDialog(owner);
			}
		} // PreflightReport method.
		#endregion PDF+ icons and preflight

		#region Info
		/// <summary>
		/// Shows the <b>IGFileInfoBox</b> dialog which displays information about the specified file.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="filePath">Filename of the image file in which the information is to be displayed.</param>
		public static void ShowFileInfo(IWin32Window owner, string filePath)
		{
			using(IGFileInfoBox box = new IGFileInfoBox(filePath))
			{
				box.ShowDialog(owner);
			}
		} // ShowFileInfo method.

		/// <summary>
		/// Show the <b>IGDocumentInfoBox</b> dialog box, which displays information about the specified document.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="document">The image in which the information is to be displayed.</param>
		public static void ShowDocumentInfo(IWin32Window owner, ImGearDocument document)
		{
			using(IGDocumentInfoBox box = new IGDocumentInfoBox(document))
			{
				box.ShowDialog(owner);
			}
		} // ShowDocumentInfo method.

		/// <summary>
		/// Show the <b>IGPageInfoBox</b> dialog box, which displays information about the specified page.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		/// <param name="page">The image in which the information is to be displayed.</param>
		public static void ShowPageInfo(IWin32Window owner, ImGearPage page)
		{
			using (IGPageInfoBox box = new IGPageInfoBox(page))
			{
				box.ShowDialog(owner);
			}
		} // ShowPageInfo method.

		/// <summary>
		/// Show the <b>IGWarningInfo</b> dialog box which displays all potential problems that occur during
		/// loads and saves.
		/// </summary>
		/// <param name="owner">An owner window passed to the dialog.</param>
		public static void ShowWarningInfo(IWin32Window owner)
		{
			// The warning box is one shared instance for the whole process and is not disposed, so
			// it keeps its queued warnings between showings. The Visible check avoids calling
			// ShowDialog on a box that is already open, which Windows Forms rejects.
			if (!warningInfoBox.Visible)
				warningInfoBox.ShowDialog(owner);
		} // ShowWarningInfo method.

		/// <summary>
		/// Add a warning to the warning queue manager that will be display whenever the
		/// <b>IGWarningInfo</b> dialog box will be displayed.
		/// </summary>
		/// <param name="warning">The warning to add to the warning queue.</param>
		public static void AddWarning(ImGearWarning warning)
		{
			// Warnings pile up in the shared box until ClearWarnings is called, whether or not the
			// box is showing.
			warningInfoBox.AddWarning(warning);
		} // AddWarning method.

		/// <summary>
		/// Clear all the warnings in the error queue. The <b>IGWarningInfo</b> will be empty on next
		/// display.
		/// </summary>
		public static void ClearWarnings()
		{
			warningInfoBox.ClearWarnings();
		} // ClearWarnings method.
		#endregion Info
		#endregion Public Methods

		#region Private Methods

		// Constructs the ImageGear for .NET class instance.
		private ImGearWinForms()
		{
		} // ImGearWinForms constructor.

		#region Exception Processing
		private static void ProcessThreadException(object sender, ThreadExceptionEventArgs args)
		{
			// If the exception dialog itself fails, a plain message box is tried instead.
			try
			{
				using(IGExceptionInfoBox box = new IGExceptionInfoBox(args.Exception))
				{
					// No owner is passed, because the handler has no window to attach the dialog
					// to.
					box.ShowDialog();
				}
			}
			catch(Exception ex)
			{
				// Starts as Abort so that if even the message box fails, the application exits
				// rather than continuing in an unknown state.
				DialogResult result = DialogResult.Abort;
				try
				{
					result = MessageBox.Show(ex.Message, "Fatal Error", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Hand);
				}
				catch {} //even MessageBox could not open - do not trouble user any more

				// Retry and Ignore both return and leave the application running.
				if(DialogResult.Abort == result)
				{
					Application.Exit();
				}
			}
		} // ProcessThreadException method.
		#endregion Exception Processing

		#endregion Private Methods

		#region Private Properties
		/// <summary>
		/// Kept as one static instance so that subscribing and unsubscribing refer to the same
		/// delegate.
		/// </summary>
		private static ThreadExceptionEventHandler exceptionHandler = new ThreadExceptionEventHandler(ProcessThreadException);
		/// <summary>
		/// Created when the class is first used, so every caller shares one warning queue.
		/// </summary>
		private static IGWarningInfoBox warningInfoBox = new IGWarningInfoBox();
		#endregion Private Properties

	} // ImGearWinForms class.
	#endregion Public Class ImGearWinForms
}
#pragma warning restore 1591 // Restore "Missing XML code comments" warnings
