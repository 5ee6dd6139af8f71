/*
 * Drives the file selection, Load Page, Save Page and filter-parameter dialogs of ImGearWinForms
 * the way a user would. Each UI.Run step either recognizes its form, acts on it and returns true,
 * or returns false to wait for another form. Helpers build source files, cancel or answer Mono's
 * common dialogs and message boxes, and script the Load and Save Page boxes, including the Browse
 * round trip through a file dialog. Results are checked against System.Drawing decoding of the
 * same files and against the format lists ImGearFileFormats reports.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Formats;
using Xunit;

namespace ImageGear.Windows.Forms.Tests
{
	public class LocalFilesTests
	{
		/// <summary>Mono's file dialog's filter box: its first plain ComboBox (UI.FileDialog's filterIndex sets the last, the file-name box).</summary>
		static ComboBox FilterBox(Form f)
		{
			return UI.All<ComboBox>(f).First(c => c.GetType() == typeof(ComboBox));
		}

		/// <summary>
		/// Returns the filter labels in display order, as their ToString text.
		/// </summary>
		static string[] FilterItems(Form f)
		{
			return FilterBox(f).Items.Cast<object>().Select(i => i.ToString()).ToArray();
		}

		static bool CancelFileDialog(Form f)
		{
			// Forms other than the file dialog are declined, so the step waits for the dialog.
			if (!f.GetType().FullName.Contains("CommonDialog")) return false;
			// Button texts may carry an '&' mnemonic, which is stripped before matching.
			UI.All<Button>(f).First(b => b.Text.Replace("&", "") == "Cancel").PerformClick();
			return true;
		}

		/// <summary>The labels "FullName (*.ext)" of the formats, sorted as the dialogs sort them, after "All Files".</summary>
		static string[] Labels(params string[] names)
		{
			// "All Files (*.*)" comes first, and the rest are sorted with the current culture's
			// comparer.
			return new[] { "All Files (*.*)" }.Concat(names.OrderBy(n => n, StringComparer.CurrentCulture)).ToArray();
		}

		/// <summary>A TIFF of that many pages, page i being (20 + 10i) x (10 + 5i), appended one by one.</summary>
		static string Tiff(int pages)
		{
			string path = UI.TempFile(".tif");
			// All pages go to one open stream, each saved with APPEND at page index i. Example:
			// Tiff(3) gives pages of 20x10, 30x15 and 40x20.
			using (Stream s = File.Create(path))
				for (int i = 0; i < pages; i++)
					ImGearFileFormats.SavePage(UI.LoadPage(UI.Image(".png", 20 + i * 10, 10 + i * 5)), s, i, ImGearSavingModes.APPEND, ImGearSavingFormats.TIF);
			return path;
		}

		static bool IsFileDialog(Form f)
		{
			return f.GetType().FullName.Contains("CommonDialog");
		}

		/// <summary>Answers OK to Mono's "replace the existing file?" message box.</summary>
		static bool ConfirmOverwrite(Form f)
		{
			if (!f.GetType().FullName.Contains("MessageBox")) return false;
			UI.All<Button>(f).First(b => b.Text.Replace("&", "") == "OK").PerformClick();
			return true;
		}

		/// <summary>Drives the Load Page dialog: Browse to path, then page number and loading options.</summary>
		static ImGearPage LoadPageDialog(string path, decimal pageNumber, ImGearFormats format, bool thumbnail)
		{
			// Step one waits for the Load Page box and queues the Browse click, so the modal file
			// dialog opens after the step returns. Step two fills that dialog. Step three acts
			// only once filePath shows the chosen path, that is after the file dialog has closed.
			return UI.Run(() => ImGearWinForms.LoadPage(null),
				f => { if (f.Name != "IGLoadPageBox") return false; f.ClickLater("browse"); return true; },
				f => UI.FileDialog(f, path),
				f =>
				{
					if (f.Name != "IGLoadPageBox" || f.Find<TextBox>("filePath").Text != path) return false;
					f.Find<NumericUpDown>("pageNumber").Value = pageNumber;
					f.Find<CheckBox>("enableOptions").Checked = true;
					// The format box holds ImGearFormats values, so the enum value itself selects
					// the item.
					f.Find<ComboBox>("formatsBox").SelectedItem = format;
					f.Find<CheckBox>("loadThumbnail").Checked = thumbnail;
					// After OK, UI.Run returns the page LoadPage produced; a loading error
					// surfaces as the exception the tests catch.
					UI.Click(f, "okay");
					return true;
				});
		}

		/// <summary>Drives the Save Page dialog: conversion mode, Browse to path with the filter, page number, mode, thumbnail.</summary>
		static bool SavePageDialog(ImGearPage page, string path, string filter, ImGearSavingModes mode, decimal pageNumber = 1)
		{
			// Whether the target exists is read before the dialog runs, because only an existing
			// file brings up the overwrite question.
			bool exists = File.Exists(path);
			Func<Form, bool>[] steps =
			{
				f =>
				{
					if (f.Name != "IGSavePageBox") return false;
					// Always conversion is set before Browse, and the tests rely on it to pick
					// filters such as Tagged for any page.
					f.Find<ComboBox>("rasterConversionModeBox").SelectedItem = ImGearRasterConversionModes.Always;
					f.ClickLater("browse");
					return true;
				},
				f => UI.FileDialog(f, path, filter),
				ConfirmOverwrite,
				f =>
				{
					if (f.Name != "IGSavePageBox" || f.Find<TextBox>("filePath").Text != path) return false;
					f.Find<NumericUpDown>("pageNumber").Value = pageNumber;
					f.Find<ComboBox>("savingModesBox").SelectedItem = mode;
					f.Find<CheckBox>("thmEnableBox").Checked = true;
					// A 16-pixel-wide thumbnail gives an appended TIFF page a reduced-resolution
					// layer, which the save test counts.
					f.Find<NumericUpDown>("thmWidthBox").Value = 16;
					UI.Click(f, "okay");
					return true;
				},
			};
			// When the file does not exist, the ConfirmOverwrite step at index 2 is dropped, since
			// no message box appears.
			return UI.Run(() => ImGearWinForms.SavePage(null, page), exists ? steps : steps.Where((x, i) => i != 2).ToArray());
		}

		static void AssertSamePixels(string expected, Bitmap actual)
		{
			// Pixels are compared as ARGB integers only after the sizes match, so any color or
			// alpha difference fails at the first differing pixel.
			using (Bitmap e = new Bitmap(expected))
			{
				Assert.Equal(e.Size, actual.Size);
				for (int y = 0; y < e.Height; y++)
					for (int x = 0; x < e.Width; x++)
						Assert.Equal(e.GetPixel(x, y).ToArgb(), actual.GetPixel(x, y).ToArgb());
			}
		}

		/// <summary>Appends the page to a two-page TIFF through the Save Page dialog and compares the third page with expected.</summary>
		static string AppendToTiff(ImGearPage page, string expected)
		{
			// The two-page source makes the appended page index 2.
			string tif = Tiff(2);
			Assert.True(SavePageDialog(page, tif, "Tagged", ImGearSavingModes.APPEND));
			using (Bitmap written = new Bitmap(tif))
			{
				Assert.Equal(3, written.GetFrameCount(FrameDimension.Page));
				// SelectActiveFrame switches the Bitmap to the third page before the comparison.
				written.SelectActiveFrame(FrameDimension.Page, 2);
				AssertSamePixels(expected, written);
			}
			return tif;
		}

		[Fact]
		public void SelectLocalFileToLoadListsAllFilesThenFiltersAndReturnsPathAndFormat()
		{
			string png = UI.Image(".png");
			string[] items = null;
			// The step declines other forms, records the filter labels, then picks the PNG file
			// with the PNG filter.
			ImGearLoadingSelection chosen = UI.Run(() => ImGearWinForms.SelectLocalFileToLoad(null, "Open"), f =>
			{
				if (!f.GetType().FullName.Contains("CommonDialog")) return false;
				items = FilterItems(f);
				return UI.FileDialog(f, png, "Portable Network Graphics");
			});
			// Every filter appears as "FullName (default extension)" after All Files.
			Assert.Equal(Labels(ImGearFileFormats.Filters.Select(x => x.FullName + " (" + x.DefaultExtension + ")").ToArray()), items);
			Assert.Equal(png, chosen.File.Path);
			Assert.Equal(ImGearFormats.PNG, chosen.Format);

			// With the All Files filter the format is UNKNOWN even for a PNG file, so the format
			// follows the chosen filter.
			chosen = UI.Run(() => ImGearWinForms.SelectFileToLoad(null, "Open", false), f => UI.FileDialog(f, png, "All Files"));
			Assert.Equal(ImGearFormats.UNKNOWN, chosen.Format);
			Assert.Null(UI.Run(() => ImGearWinForms.SelectLocalFileToLoad(null, "Open"), CancelFileDialog));
		}
		[Fact]
		public void SelectLocalFileToLoadExGivesPathDetectedFormatAndFirstPage()
		{
			string tif = Tiff(2);
			// No filter is chosen, yet the format comes back as TIF and the page index as the
			// first, 0.
			ImGearLoadingSelectionEx chosen = UI.Run(() => ImGearWinForms.SelectLocalFileToLoadEx(null), f => UI.FileDialog(f, tif));
			Assert.Equal(tif, chosen.File.Path);
			Assert.Equal(ImGearFormats.TIF, chosen.Format);
			Assert.Equal(0, chosen.PageIndex);
			Assert.Null(UI.Run(() => ImGearWinForms.SelectLocalFileToLoadEx(null), CancelFileDialog));
		}

		[Fact]
		public void SelectFileToLoadWithAdjustLoadsTheFirstPage()
		{
			string tif = Tiff(2);
			ImGearPage page = UI.Run(() => ImGearWinForms.SelectFileToLoadWithAdjust(null, "Open", false), f => UI.FileDialog(f, tif));
			// Image.FromFile opens the TIFF's first frame, which the loaded page must match in
			// width, height and bit depth.
			using (Image image = Image.FromFile(tif))
			{
				Assert.Equal(image.Width, page.DIB.Width);
				Assert.Equal(image.Height, page.DIB.Height);
				Assert.Equal(Image.GetPixelFormatSize(image.PixelFormat), page.DIB.BitDepth);
			}
		}

		[Fact]
		public void SelectLocalFileToSaveOffersThePageFormatsAllFilesFirst()
		{
			ImGearPage page = UI.LoadPage(UI.Image(".png"));
			string target = UI.TempFile(".jpg");
			string[] items = null;
			ImGearSavingSelection chosen = UI.Run(() => ImGearWinForms.SelectLocalFileToSave(null, "Save", page), f =>
			{
				if (!IsFileDialog(f)) return false;
				items = FilterItems(f);
				return UI.FileDialog(f, target, "JPEG");
			});
			// The expected labels are the page's saving formats without conversion, minus UNKNOWN,
			// each taken as the text before the first '|' of its saving filter.
			Assert.Equal(Labels(ImGearFileFormats.GetSavingFormats(page, ImGearRasterConversionModes.Never)
				.Where(x => x != ImGearSavingFormats.UNKNOWN).Select(x => ImGearFileFormats.GetSavingFilter(x).Split('|')[0]).ToArray()), items);
			Assert.Equal(target, chosen.File.Path);
			Assert.Equal(ImGearSavingFormats.JPG, chosen.Format);

			// With Always conversion the Tagged filter is offered and yields TIF.
			chosen = UI.Run(() => ImGearWinForms.SelectLocalFileToSave(null, "Save", page, ImGearRasterConversionModes.Always), f => UI.FileDialog(f, target, "Tagged"));
			Assert.Equal(ImGearSavingFormats.TIF, chosen.Format);
			chosen = UI.Run(() => ImGearWinForms.SelectFileToSave(null, "Save", page, false), f => UI.FileDialog(f, target, "All Files"));
			Assert.Equal(ImGearSavingFormats.UNKNOWN, chosen.Format);
			Assert.Null(UI.Run(() => ImGearWinForms.SelectLocalFileToSave(null, "Save", page), CancelFileDialog));
		}

		[Fact]
		public void SelectLocalFileToSaveForADocumentOffersOnlyAllFiles()
		{
			ImGearDocument document;
			using (Stream s = File.OpenRead(Tiff(2)))
				document = ImGearFileFormats.LoadDocument(s);
			string target = UI.TempFile(".tif");
			string[] items = null;
			ImGearSavingSelection chosen = UI.Run(() => ImGearWinForms.SelectLocalFileToSave(null, "Save", document), f =>
			{
				if (!IsFileDialog(f)) return false;
				items = FilterItems(f);
				return UI.FileDialog(f, target);
			});
			// A document is offered only All Files, and the format stays UNKNOWN.
			Assert.Equal(new[] { "All Files (*.*)" }, items);
			Assert.Equal(target, chosen.File.Path);
			Assert.Equal(ImGearSavingFormats.UNKNOWN, chosen.Format);
		}

		[Fact]
		public void ArtFileDialogsGiveTheTypeOfTheChosenFilter()
		{
			// The saving dialog may name a file that does not exist yet; the type follows the
			// chosen filter.
			string art = UI.TempFile(".art");
			ImGearARTSavingSelection saving = UI.Run(() => ImGearWinForms.SelectLocalARTFileToSave(null, "Save"), f => UI.FileDialog(f, art, "WANG"));
			Assert.Equal(art, saving.File.Path);
			Assert.Equal(ImGearARTSaveType.Wang, saving.Format);

			// The loading dialog picks an existing file, so an empty one is written first.
			File.WriteAllText(art, "");
			ImGearARTLoadingSelection loading = UI.Run(() => ImGearWinForms.SelectLocalARTFileToLoad(null, "Open"), f => UI.FileDialog(f, art, "Legacy"));
			Assert.Equal(art, loading.File.Path);
			Assert.Equal(ImGearARTSaveType.Legacy, loading.Format);
		}

		[Fact]
		public void LoadPageDialogLoadsTheChosenPageWithOptions()
		{
			string tif = Tiff(3);
			// Page number 2 is the third page, which the Tiff helper makes 40x20.
			ImGearPage page = LoadPageDialog(tif, 2, ImGearFormats.TIF, false);
			Assert.Equal(40, page.DIB.Width);
			Assert.Equal(20, page.DIB.Height);

			// Loading the thumbnail of a 400x300 PNG gives a narrower page that keeps the 4:3
			// ratio.
			page = LoadPageDialog(UI.Image(".png", 400, 300), 0, ImGearFormats.UNKNOWN, true);
			Assert.True(page.DIB.Width < 400 && page.DIB.Width * 3 == page.DIB.Height * 4);

			// A three-page file has indices 0 to 2, so 3 is past the end.
			ImGearException past = Assert.ThrowsAny<ImGearException>(() => LoadPageDialog(tif, 3, ImGearFormats.UNKNOWN, false));
			Assert.Equal(ImGearErrorCodes.PageNotFound, past.ErrorCode);
			// A page number past the int range is no page of the file either.
			past = Assert.ThrowsAny<ImGearException>(() => LoadPageDialog(tif, 3000000000m, ImGearFormats.UNKNOWN, false));
			Assert.Equal(ImGearErrorCodes.PageNotFound, past.ErrorCode);
			// Forcing the PNG format on a TIFF gives FileFormatInvalid instead of detecting TIF.
			ImGearException forced = Assert.ThrowsAny<ImGearException>(() => LoadPageDialog(tif, 0, ImGearFormats.PNG, false));
			Assert.Equal(ImGearErrorCodes.FileFormatInvalid, forced.ErrorCode);

			// Cancel on the box returns null without opening a file dialog.
			Assert.Null(UI.Run(() => ImGearWinForms.LoadPage(null), f => { if (f.Name != "IGLoadPageBox") return false; UI.Click(f, "cancel"); return true; }));
		}

		[Fact]
		public void SavePageDialogWritesOverwritesAndAppends()
		{
			string png = UI.Image(".png");
			ImGearPage page = UI.LoadPage(png);
			string target = UI.TempFile(".png");
			// A page number past the int range still overwrites a PNG, and the written pixels
			// match the source.
			Assert.True(SavePageDialog(page, target, "Portable Network Graphics", ImGearSavingModes.OVERWRITE, 3000000000m));
			using (Bitmap written = new Bitmap(target))
				AssertSamePixels(png, written);

			string tif = AppendToTiff(page, png);
			// The dialog enabled a 16-wide thumbnail: the appended page alone has a reduced-resolution SubIFD.
			Assert.Equal(2, UI.LoadPage(tif, 2).Metadata.Common.ResolutionLayersCount);
			Assert.Equal(1, UI.LoadPage(tif, 1).Metadata.Common.ResolutionLayersCount);

			// Overwriting the three-page TIFF through the PNG filter replaces the whole file; the
			// check compares only its last eight bytes with a fixed sequence.
			Assert.True(SavePageDialog(page, tif, "Portable Network Graphics", ImGearSavingModes.OVERWRITE));
			byte[] bytes = File.ReadAllBytes(tif);
			Assert.Equal(new byte[] { 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 }, bytes.Skip(bytes.Length - 8).ToArray());

			string none = UI.TempFile(".png");
			// Cancel on the Save Page box returns false.
			Assert.False(UI.Run(() => ImGearWinForms.SavePage(null, page), f => { if (f.Name != "IGSavePageBox") return false; UI.Click(f, "cancel"); return true; }));
			Assert.False(File.Exists(none));
		}

		[Fact]
		public void PalettePageSavesAsBmpAndAppendsToTiff()
		{
			// The GIF page is saved as BMP directly and then appended to a TIFF through the
			// dialog; both results must reproduce the GIF's pixels.
			string gif = UI.Image(".gif");
			ImGearPage page = UI.LoadPage(gif);
			string bmp = UI.TempFile(".bmp");
			using (Stream s = File.Create(bmp))
				ImGearFileFormats.SavePage(page, s, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.BMP);
			using (Bitmap written = new Bitmap(bmp))
				AssertSamePixels(gif, written);

			AppendToTiff(page, gif);
		}

		[Fact]
		public void ControlParamsDialogShowsUpdatesAndResetsFilterParameters()
		{
			// Filter parameters are state shared through ImGearFileFormats.Filters: quality is
			// JPEG's first parameter and gamma is PNG's first.
			IImGearFormat jpeg = ImGearFileFormats.Filters.First(x => x.ID == ImGearFormats.JPG);
			ImGearControlParameter quality = jpeg.Parameters.Cast<ImGearControlParameter>().First();
			ImGearControlParameter gamma = ImGearFileFormats.Filters.First(x => x.ID == ImGearFormats.PNG).Parameters.Cast<ImGearControlParameter>().First();
			string[] filters = null, parameters = null;
			string selected = null, type = null, defaultText = null, valueText = null;
			object updated = null, reset = null, kept = null;
			Exception mismatch = null;
			// The finally block restores gamma for later tests even if the callback fails; quality
			// is restored by the reset button inside the callback.
			try
			{
				UI.Run(() => ImGearWinForms.ManageFiltersControlParams(null, ImGearFormats.JPG), f =>
				{
					TreeView tree = f.Find<TreeView>("paramsTree");
					filters = tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
					selected = tree.SelectedNode.Text;
					parameters = tree.SelectedNode.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
					// Selecting the first parameter node fills the type, default and value boxes.
					tree.SelectedNode = tree.SelectedNode.Nodes[0];
					type = f.Find<TextBox>("paramSystemType").Text;
					defaultText = f.Find<TextBox>("paramDefaultValue").Text;
					valueText = f.Find<TextBox>("paramValue").Text;
					// Update parses "90" into the parameter's type and stores it, and reset brings
					// back the default.
					f.Find<TextBox>("paramValue").Text = "90";
					UI.Click(f, "update");
					updated = quality.Value;
					UI.Click(f, "reset");
					reset = quality.Value;

					// The PNG filter's node is found by its full name under the root, and its
					// first parameter is selected.
					tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == ImGearFileFormats.Filters.First(x => x.ID == ImGearFormats.PNG).FullName).Nodes[0];
					f.Find<TextBox>("paramValue").Text = "1 x 1";
					// Text of the wrong shape makes Update throw; Record.Exception captures it so
					// the form can still be closed.
					mismatch = Record.Exception(() => UI.Click(f, "update"));
					kept = gamma.Value;
					f.Close();
					return true;
				});
			}
			finally { gamma.SetToDefault(); }
			// Filter nodes are sorted by full name in the current culture, and the JPEG node
			// starts selected because the box was opened for JPG.
			Assert.Equal(ImGearFileFormats.Filters.Select(x => x.FullName).OrderBy(n => n, StringComparer.CurrentCulture), filters);
			Assert.Equal(jpeg.FullName, selected);
			Assert.Equal(jpeg.Parameters.Cast<ImGearControlParameter>().Select(p => p.Name), parameters);
			Assert.Equal(quality.GetDefaultValue().GetType().FullName, type);
			Assert.Equal(quality.GetDefaultValue().ToString(), defaultText);
			Assert.Equal(quality.GetDefaultValue().ToString(), valueText);
			// The stored value is the int 90.
			Assert.Equal(90, updated);
			Assert.Equal(quality.GetDefaultValue(), reset);
			// The failed update throws TYPE_MISMATCH and leaves gamma at its default.
			Assert.Equal(ImGearErrorCodes.TYPE_MISMATCH, Assert.IsAssignableFrom<ImGearException>(mismatch).ErrorCode);
			Assert.Equal(gamma.GetDefaultValue(), kept);
		}
	}
}
