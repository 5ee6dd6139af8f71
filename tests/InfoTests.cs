/*
 * Checks the info, metadata, warning and preflight dialogs of ImGearWinForms. It builds small
 * files byte by byte, opens each dialog through UI.Run, reads or changes named controls inside a
 * callback, closes the form, and asserts on the captured values after Run returns. Tiff writes a
 * multi-page PackBits RGB TIFF, using U for every integer in the file's byte order and Icc for an
 * optional embedded profile, so sizes, resolutions and profile text are known in advance. The
 * warning tests share the static warning list behind ImGearWinForms.AddWarning and ClearWarnings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using Xunit;

namespace ImageGear.Windows.Forms.Tests
{
	public class InfoTests
	{
		/// <summary>value as n bytes in the file's byte order.</summary>
		static byte[] U(bool big, long value, int n)
		{
			byte[] b = new byte[n];
			// Byte i of the value (bits 8i to 8i+7) goes to index i for little-endian or to index
			// n-1-i for big-endian, and bytes above n are dropped. Example: U(false, 300, 2) gives
			// {44, 1} and U(true, 300, 2) gives {1, 44}.
			for (int i = 0; i < n; i++) b[big ? n - 1 - i : i] = (byte)(value >> (8 * i));
			return b;
		}

		/// <summary>A TIFF of 8-bit RGB PackBits pages at 300x150 per unit (ResolutionUnit unit), with an ICC profile if given.</summary>
		static string Tiff(bool big, int unit, byte[] icc, params Size[] pages)
		{
			// The header is the byte-order mark followed by 42 written in that order.
			List<byte> f = new List<byte>(big ? new byte[] { (byte)'M', (byte)'M', 0, 42 } : new byte[] { (byte)'I', (byte)'I', 42, 0 });
			// link marks the 4-byte slot that later receives the offset of the next IFD; for the
			// first page this is the header's first-IFD slot at byte 4, left zero until a page is
			// written.
			int link = f.Count;
			f.AddRange(new byte[4]);
			foreach (Size p in pages)
			{
				// Each page is a single strip whose data comes just before its IFD.
				int strip = f.Count;
				for (int y = 0; y < p.Height; y++)
				{
					// A PackBits header byte of 3*width-1 announces a literal run of the next
					// 3*width bytes, so each row is one run; this holds only while 3*width is at
					// most 128, that is widths up to 42. Example: width 10 writes 29 followed by
					// 30 pixel bytes.
					f.Add((byte)(3 * p.Width - 1));
					// Red rises by 20 per column and green by 20 per row, wrapping past 255, while
					// blue stays at 200.
					for (int x = 0; x < p.Width; x++) f.AddRange(new byte[] { (byte)(x * 20), (byte)(y * 20), 200 });
				}
				// BitsPerSample holds three 8s, six bytes that do not fit the entry's 4-byte value
				// field, so they are written here and the tag points at extra.
				int stripLength = f.Count - strip, extra = f.Count;
				for (int i = 0; i < 3; i++) f.AddRange(U(big, 8, 2));
				int res = f.Count;
				// XResolution is 300/1 at res and YResolution is 150/1 at res + 8, each rational
				// stored as two 4-byte integers.
				foreach (int v in new[] { 300, 1, 150, 1 }) f.AddRange(U(big, v, 4));
				int iccAt = f.Count;
				if (icc != null) f.AddRange(icc);
				// Padding to an even length keeps the IFD word-aligned as TIFF requires, because
				// the strip or profile bytes can leave an odd count.
				if (f.Count % 2 == 1) f.Add(0);
				// Each entry is {tag, field type, count, value or offset}, listed in ascending tag
				// order as TIFF requires. RowsPerStrip equals the height so one strip holds the
				// page. Tag 296 takes the caller's unit, which the tests read back as DPI for 2
				// and per centimeter for 3.
				List<long[]> tags = new List<long[]> {
					new long[] { 256, 3, 1, p.Width }, new long[] { 257, 3, 1, p.Height }, new long[] { 258, 3, 3, extra },
					new long[] { 259, 3, 1, 32773 }, new long[] { 262, 3, 1, 2 }, new long[] { 273, 4, 1, strip },
					new long[] { 277, 3, 1, 3 }, new long[] { 278, 3, 1, p.Height }, new long[] { 279, 4, 1, stripLength },
					new long[] { 282, 5, 1, res }, new long[] { 283, 5, 1, res + 8 }, new long[] { 296, 3, 1, unit } };
				// The profile tag has the highest number, so adding it last keeps the ascending
				// order; its value is the offset of the profile bytes appended above.
				if (icc != null) tags.Add(new long[] { 34675, 7, icc.Length, iccAt });
				// The IFD starts at the current length, so that offset is patched into the pending
				// link slot: the header's slot for the first page, otherwise the previous IFD's
				// next-IFD field.
				byte[] at = U(big, f.Count, 4);
				for (int i = 0; i < 4; i++) f[link + i] = at[i];
				f.AddRange(U(big, tags.Count, 2));
				foreach (long[] t in tags)
				{
					f.AddRange(U(big, t[0], 2));
					f.AddRange(U(big, t[1], 2));
					f.AddRange(U(big, t[2], 4));
					// A single SHORT occupies the first two bytes of the 4-byte value field
					// followed by two zero bytes, while other entries fill all four. In a
					// big-endian file, writing the short as a 4-byte number would put it in the
					// wrong half.
					f.AddRange(t[1] == 3 && t[2] == 1 ? U(big, t[3], 2).Concat(new byte[2]) : U(big, t[3], 4));
				}
				// The new next-IFD slot stays zero unless another page follows, which ends the
				// chain after the last page.
				link = f.Count;
				f.AddRange(new byte[4]);
			}
			string path = UI.TempFile(".tif");
			File.WriteAllBytes(path, f.ToArray());
			return path;
		}

		/// <summary>A display ICC profile holding only a 'desc' tag with that text.</summary>
		static byte[] Icc(string description)
		{
			// The 128-byte header stays zero apart from the fields patched at the end. After it
			// come a big-endian tag count of 1 and the single tag-table entry naming 'desc' with
			// its offset and size.
			List<byte> p = new List<byte>(new byte[128]);
			p.AddRange(U(true, 1, 4));
			p.AddRange(Encoding.ASCII.GetBytes("desc"));
			// Tag data starts at 144, which is 128 header bytes + 4 count bytes + 12 entry bytes.
			p.AddRange(U(true, 144, 4));
			// The declared size covers the type signature, the reserved bytes, the count and the
			// NUL-terminated text: 12 + length + 1.
			p.AddRange(U(true, 12 + description.Length + 1, 4));
			p.AddRange(Encoding.ASCII.GetBytes("desc"));
			p.AddRange(new byte[4]);
			p.AddRange(U(true, description.Length + 1, 4));
			p.AddRange(Encoding.ASCII.GetBytes(description + "\0"));
			// The 80 trailing zero bytes follow the text inside the tag data.
			p.AddRange(new byte[80]);
			byte[] profile = p.ToArray();
			// The total length is known only now, so it is written into the first four header
			// bytes. Example: "Test profile" (12 characters) gives 128 + 4 + 12 + 12 + 13 + 80 =
			// 249 bytes.
			Array.Copy(U(true, profile.Length, 4), profile, 4);
			// The class field at offset 12 marks a display profile, and offset 36 holds the 'acsp'
			// signature an ICC header requires.
			Array.Copy(Encoding.ASCII.GetBytes("mntr"), 0, profile, 12, 4);
			Array.Copy(Encoding.ASCII.GetBytes("acsp"), 0, profile, 36, 4);
			return profile;
		}

		/// <summary>
		/// Returns the Text of the named control on the form, whether it is a label, text box or
		/// combo box.
		/// </summary>
		static string Text(Form f, string name)
		{
			return f.Find<Control>(name).Text;
		}

		/// <summary>
		/// Reads every file and page fact from the info box of a big-endian two-page TIFF with a
		/// profile, then checks the missing-file error and a file that is not an image.
		/// </summary>
		[Fact]
		public void FileInfoShowsFileAndPageFactsAndTheEmbeddedProfile()
		{
			string path = Tiff(true, 2, Icc("Test profile"), new Size(10, 6), new Size(7, 5));
			string size = null, format = null, count = null, page = null, space = null, depths = null, bits = null,
				res = null, compression = null, levels = null, profile = null, second = null;
			// The callback first reads the first page's facts; selecting index 1 in pageNumbers
			// then refreshes the page fields for the second page before the form closes.
			UI.Run(() => ImGearWinForms.ShowFileInfo(null, path), f =>
			{
				size = Text(f, "fileSize"); format = Text(f, "fileFormat"); count = Text(f, "pageCount");
				page = Text(f, "pageSize"); space = Text(f, "pageColorSpace"); depths = Text(f, "pageChannelDepths");
				bits = Text(f, "pageBitDepth"); res = Text(f, "pageResolution"); compression = Text(f, "pageCompression");
				levels = Text(f, "pageResolutionCount"); profile = Text(f, "pageColorProfile");
				f.Find<ComboBox>("pageNumbers").SelectedIndex = 1;
				second = Text(f, "pageSize");
				f.Close();
				return true;
			});
			// Size is the file length in kilobytes with one decimal and a "Kb" suffix.
			Assert.Equal(string.Format("{0:F1} Kb", new FileInfo(path).Length / 1024.0), size);
			Assert.Equal(ImGearFileFormats.Filters.First(x => x.ID == ImGearFormats.TIF).FullName, format);
			Assert.Equal("2", count);
			Assert.Equal("10x6 pixels", page);
			Assert.Equal("RGB", space);
			Assert.Equal("[8, 8, 8]", depths);
			Assert.Equal("24", bits);
			// Unit 2 is shown as DPI, with both resolutions formatted to two decimals in the
			// current culture.
			Assert.Equal(300.0.ToString("0.00") + "x" + 150.0.ToString("0.00") + " DPI", res);
			Assert.Equal("PackBits", compression);
			Assert.Equal("1", levels);
			// The description is stored with a trailing NUL, so the shown text is compared with
			// NULs trimmed.
			Assert.Equal("Test profile", profile.TrimEnd('\0'));
			Assert.Equal("7x5 pixels", second);

			// A missing file throws before any form opens, with FileNotFound as the error code.
			ImGearException missing = Assert.Throws<ImGearException>(() => ImGearWinForms.ShowFileInfo(null, path + ".none"));
			Assert.Equal(ImGearErrorCodes.FileNotFound, missing.ErrorCode);

			string text = UI.TempFile(".txt");
			File.WriteAllText(text, "not an image at all");
			bool enabled = true;
			UI.Run(() => ImGearWinForms.ShowFileInfo(null, text), f =>
			{
				format = Text(f, "fileFormat");
				// For a file of unknown format, the page group box is disabled.
				enabled = f.Find<GroupBox>("pageBox").Enabled;
				f.Close();
				return true;
			});
			Assert.Equal("Unknown", format);
			Assert.False(enabled);
		}

		[Fact]
		public void DocumentInfoShowsFormatPagesAndEachPage()
		{
			// The little-endian TIFF without a profile is loaded as a whole document from a
			// stream, so the document box sees two pages.
			string path = Tiff(false, 2, null, new Size(10, 6), new Size(7, 5));
			ImGearDocument document;
			using (FileStream s = File.OpenRead(path))
				document = ImGearFileFormats.LoadDocument(s);
			string format = null, count = null, size = null, res = null, space = null;
			bool preview = false;
			UI.Run(() => ImGearWinForms.ShowDocumentInfo(null, document), f =>
			{
				format = Text(f, "docFormat"); count = Text(f, "pageCount");
				f.Find<ComboBox>("pageNumbers").SelectedIndex = 1;
				size = Text(f, "pageSize"); res = Text(f, "pageResolution"); space = Text(f, "pageColorSpace");
				preview = f.Find<PictureBox>("pagePreviewBox").Image != null;
				f.Close();
				return true;
			});
			Assert.Equal(ImGearFileFormats.Filters.First(x => x.ID == ImGearFormats.TIF).FullName, format);
			Assert.Equal("2", count);
			Assert.Equal("7x5 pixels", size);
			// Unlike the file info box, the document box shows whole-number resolutions with a
			// lower-case "dpi".
			Assert.Equal("300x150 dpi", res);
			Assert.Equal("RGB", space);
			Assert.True(preview);
		}

		[Fact]
		public void PageInfoShowsTheDibFacts()
		{
			// Unit 3 makes the page report resolution per centimeter.
			ImGearPage page = UI.LoadPage(Tiff(false, 3, null, new Size(10, 6)));
			string[] shown = null;
			bool preview = false;
			UI.Run(() => ImGearWinForms.ShowPageInfo(null, page), f =>
			{
				shown = new[] { "imageWidth", "imageHeight", "imageBitDepth", "imageColorSpace", "imageChannelDepths",
					"pixelsSigned", "resolutionUnits", "hResolution", "vResolution" }.Select(n => Text(f, n)).ToArray();
				preview = f.Find<PictureBox>("previewBox").Image != null;
				f.Close();
				return true;
			});
			Assert.Equal(new[] { "10", "6", "24", "RGB", "[8, 8, 8]", "Unsigned", "Pixels Per Centimeter",
				300.0.ToString("0.00"), 150.0.ToString("0.00") }, shown);
			Assert.True(preview);

			// A BMP's resolution comes from its header (System.Drawing reports none under Mono).
			ImGearPage bmp = UI.LoadPage(UI.Image(".bmp"));
			UI.Run(() => ImGearWinForms.ShowPageInfo(null, bmp), f =>
			{
				shown = new[] { "resolutionUnits", "hResolution" }.Select(n => Text(f, n)).ToArray();
				f.Close();
				return true;
			});
			Assert.Equal(new[] { "Pixels Per Meter", 3780.0.ToString("0.00") }, shown);
		}

		[Fact]
		public void MetadataBoxShowsAndEditsTheLeaves()
		{
			// The page's metadata child is the TIFF tree, whose leaves are the IFD's tags, looked
			// up here by tag number.
			ImGearPage page = UI.LoadPage(Tiff(false, 2, null, new Size(10, 6)));
			ImGearMetadataTree root = (ImGearMetadataTree)page.Metadata.Child;
			ImGearMetadataLeaf width = root.Children.Cast<ImGearMetadataNode>().OfType<ImGearMetadataLeaf>().First(l => l.Tag == 256);
			// A leaf whose type the type list does not hold is edited with its own type.
			ImGearMetadataLeaf length = root.Children.Cast<ImGearMetadataNode>().OfType<ImGearMetadataLeaf>().First(l => l.Tag == 257);
			// The test later checks that the text "7" is stored as a string and that the type
			// remains 99.
			length.NativeType = (ImGearNativeDataTypes)99;
			string[] names = null, shown = null;
			Form box = null;
			// Three steps run in order. The first edits the box and queues a click; the second
			// closes the message box that the click raises, meaning any form other than box; the
			// third closes the box itself.
			UI.Run(() => ImGearWinForms.ManageMetadata(null, page.Metadata), f =>
			{
				box = f;
				TreeView tree = f.Find<TreeView>("metadataTree");
				names = tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
				// The nodes under the first root node are the leaves, labelled by their tag names.
				tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "ImageLength");
				f.Find<TextBox>("valueData").Text = "7";
				UI.Click(f, "update");
				tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "ImageWidth");
				shown = new[] { "tagName", "formatName", "identifier", "valueNativeTypes", "valueItemsCount", "valueData", "ignoredOnSave" }
					.Select(n => Text(f, n)).ToArray();
				// Text that parses for a USHORT leaf is stored by Update as the ushort 12.
				f.Find<TextBox>("valueData").Text = "12";
				UI.Click(f, "update");
				// Text that is not a number raises the message, and the stored 12 stays, as the
				// asserts after Run confirm.
				f.Find<TextBox>("valueData").Text = "twelve";
				// Update shows a modal message: pressed after this tick, so the next step can close it.
				f.ClickLater("update");
				return true;
			}, f =>
			{
				// Returning false while only the box is open makes this step wait for the message
				// box.
				if (f == box) return false;
				f.Close();
				return true;
			}, f =>
			{
				if (f != box) return false;
				f.Close();
				return true;
			});
			Assert.Equal(root.Children.Cast<ImGearMetadataNode>().Select(n => n.Name), names);
			Assert.Contains("XResolution", names);
			// The width leaf shows its name, the tree's format name, its tag in decimal and
			// 8-digit hex, its type, one item, its old value 10 and "Yes" for ignored on save.
			Assert.Equal(new[] { "ImageWidth", root.FormatName, "256 (0x00000100)", "ImGearNativeDataTypes.USHORT", "1", "10", "Yes" }, shown);
			Assert.Equal((ushort)12, width.Data);
			Assert.Equal(ImGearNativeDataTypes.USHORT, width.NativeType);
			Assert.Equal<object>("7", length.Data);
			Assert.Equal<object>((ImGearNativeDataTypes)99, length.NativeType);

			// For a BMP page, the tree holds a single "<Empty>" node.
			ImGearPage bmp = UI.LoadPage(UI.Image(".bmp"));
			string only = null;
			UI.Run(() => ImGearWinForms.ManageMetadata(null, bmp.Metadata), f =>
			{
				only = string.Join("|", f.Find<TreeView>("metadataTree").Nodes.Cast<TreeNode>().Select(n => n.Text));
				f.Close();
				return true;
			});
			Assert.Equal("<Empty>", only);
		}

		/// <summary>
		/// Returns each warning row as "code: message", built from its first two columns.
		/// </summary>
		static string[] Rows(Form f)
		{
			return f.Find<ListView>("listViewWarnings").Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + ": " + i.SubItems[1].Text).ToArray();
		}

		[Fact]
		public void WarningsAreListedAndCleared()
		{
			// The warning list is static and shared by all tests, so it is cleared before the two
			// expected entries are added.
			ImGearWinForms.ClearWarnings();
			ImGearWinForms.AddWarning(new ImGearWarning(ImGearErrorCodes.FileFormatInvalid, "odd header"));
			ImGearWinForms.AddWarning(new ImGearWarning(ImGearErrorCodes.MetadataNotFound, "no Exif"));
			string[] before = null, after = null;
			UI.Run(() => ImGearWinForms.ShowWarningInfo(null), f =>
			{
				before = Rows(f);
				// Clear empties the list shown in the open box.
				UI.Click(f, "buttonClear");
				after = Rows(f);
				UI.Click(f, "buttonClose");
				return true;
			});
			Assert.Equal(new[] { "FileFormatInvalid: odd header", "MetadataNotFound: no Exif" }, before);
			Assert.Empty(after);

			// A warning added and then cleared before the box opens is not shown.
			ImGearWinForms.AddWarning(new ImGearWarning(ImGearErrorCodes.NONE, "gone"));
			ImGearWinForms.ClearWarnings();
			UI.Run(() => ImGearWinForms.ShowWarningInfo(null), f =>
			{
				after = Rows(f);
				f.Close();
				return true;
			});
			Assert.Empty(after);

			// A box created directly lists a warning added to its own instance without being
			// shown.
			using (IGWarningInfoBox own = new IGWarningInfoBox())
			{
				own.AddWarning(new ImGearWarning(ImGearErrorCodes.TYPE_MISMATCH, "own box"));
				Assert.Equal(new[] { "TYPE_MISMATCH: own box" }, Rows(own));
			}
		}

		[Fact]
		public void WarningsBoxButtonsLieInsideIt()
		{
			// The list is not cleared first, so earlier entries may remain; only the layout is
			// checked.
			ImGearWinForms.AddWarning(new ImGearWarning(ImGearErrorCodes.FileFormatInvalid, "odd header"));
			ImGearWinForms.AddWarning(new ImGearWarning(ImGearErrorCodes.MetadataNotFound, "no Exif"));
			Rectangle client = Rectangle.Empty, clear = Rectangle.Empty, close = Rectangle.Empty, list = Rectangle.Empty;
			UI.Run(() => ImGearWinForms.ShowWarningInfo(null), f =>
			{
				client = f.ClientRectangle;
				clear = f.Find<Button>("buttonClear").Bounds;
				close = f.Find<Button>("buttonClose").Bounds;
				list = f.Find<ListView>("listViewWarnings").Bounds;
				f.Close();
				return true;
			});
			// The failure message prints the client area and the three bounds.
			Assert.True(client.Contains(clear) && client.Contains(close) && client.Contains(list), $"{client}: {clear} {close} {list}");
		}

		[Fact]
		public void PreflightReportNamesTheProfileAndNestsTheRecords()
		{
			// Nested reports form the tree: a root with two children, the first of which has one
			// child.
			ImGearPDFPreflightReport report = new ImGearPDFPreflightReport("Document fails", new[] {
				new ImGearPDFPreflightReport("Fonts", new[] { new ImGearPDFPreflightReport("Font F1 not embedded", null) }),
				new ImGearPDFPreflightReport("Transparency used", null) });
			string title = null, tree = null;
			UI.Run(() => ImGearWinForms.PreflightReport(null, ImGearPDFPreflightProfile.PDF_X_3, report), f =>
			{
				title = f.Text;
				TreeNode root = f.Find<TreeView>("treeViewReport").Nodes.Cast<TreeNode>().Single();
				// The tree is flattened to "root [child [grandchild], child]", taking only the
				// first grandchild, so one string comparison covers both structure and text.
				tree = root.Text + " [" + string.Join(", ", root.Nodes.Cast<TreeNode>().Select(n =>
					n.Text + (n.Nodes.Count > 0 ? " [" + n.Nodes[0].Text + "]" : ""))) + "]";
				f.Close();
				return true;
			});
			// The title names the profile passed in.
			Assert.Equal("Preflight Report: Compliance with PDF/X-3", title);
			Assert.Equal("Document fails [Fonts [Font F1 not embedded], Transparency used]", tree);
		}
	}
}
