/*
 * Tests the thumbnail control: adding items from files, directories, pages and documents, deleting
 * and reloading, layout and drawing settings, sorting, mouse selection, the right-click magnifier,
 * and drag and drop. Host puts the control in a shown form. Raise, Mouse, Click and Ctrl feed it
 * input by calling the protected WinForms raisers through reflection and by setting Mono's X11 key
 * state. The two drag tests run xdotool instead, because Mono's drag loop waits on real X events.
 * Wait pumps messages for work the control finishes later, and Shot and Has check drawn pixels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Windows.Forms.Thumbnails;
using Xunit;

namespace ImageGear.Windows.Forms.Tests
{
	public class ThumbnailTests
	{
		// A shown form holding the control, so that items get handles and graphics.
		static ImGearThumbnailCtl Host(out Form form)
		{
			// A fixed place and size, so the layout asserts and the screen points used by xdotool
			// are known.
			form = new Form { Width = 520, Height = 420, StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
			ImGearThumbnailCtl ctl = new ImGearThumbnailCtl { Dock = DockStyle.Fill };
			form.Controls.Add(ctl);
			form.Show();
			// Lets the shown form and the control finish creating their windows before items are
			// added.
			Application.DoEvents();
			return ctl;
		}

		// The file chosen in the library's load dialog, as a program gets a loading selection.
		static ImGearLoadingSelection Select(string path)
		{
			// Answers the load dialog with path. The selection it returns carries the file and a
			// format that the tests compare with the items' formats.
			return UI.Run(() => ImGearWinForms.SelectFileToLoad(null, "Load", false), f => UI.FileDialog(f, path));
		}

		// A TIFF of uncompressed RGB pages 40x30, 21x30, 22x30 ..., written byte by byte
		// (libgdiplus cannot add frames to a TIFF).
		static string Tiff(int pages)
		{
			string path = UI.TempFile(".tif");
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				// Little-endian header. The first-directory offset is not written here, because
				// the first page's loop writes it.
				w.Write(new byte[] { 0x49, 0x49, 42, 0 });
				for (int i = 0; i < pages; i++)
				{
					// Each page begins with the offset of its own directory, which is also the
					// previous directory's next-directory field, and pixels follow those four
					// bytes. For page 0, the offset sits at 4 and the pixels at 8.
					int width = i == 0 ? 40 : 20 + i, height = 30, pixels = (int)w.BaseStream.Position + 4;
					// After the pixels come 6 bytes of bits per sample at extra and two 72/1
					// rationals at extra+6 and extra+14, so the directory begins at extra+22. For
					// 40x30, extra = 3608 and the directory is at 3630.
					int extra = pixels + width * height * 3;
					w.Write(extra + 6 + 16);
					for (int n = 0; n < width * height; n++)
						w.Write(new byte[] { 200, (byte)(i * 60), 40 });
					w.Write(new short[] { 8, 8, 8 }.SelectMany(BitConverter.GetBytes).ToArray());
					w.Write(new[] { 72, 1, 72, 1 }.SelectMany(BitConverter.GetBytes).ToArray());
					// Each entry is id, type, count, and a value or offset; bits per sample and
					// the two resolutions point into the block after the pixels.
					int[][] tags = { new[] { 256, 4, 1, width }, new[] { 257, 4, 1, height }, new[] { 258, 3, 3, extra },
						new[] { 259, 3, 1, 1 }, new[] { 262, 3, 1, 2 }, new[] { 273, 4, 1, pixels }, new[] { 277, 3, 1, 3 },
						new[] { 278, 4, 1, height }, new[] { 279, 4, 1, width * height * 3 },
						new[] { 282, 5, 1, extra + 6 }, new[] { 283, 5, 1, extra + 14 }, new[] { 296, 3, 1, 2 } };
					w.Write((short)tags.Length);
					foreach (int[] t in tags)
					{
						w.Write((short)t[0]); w.Write((short)t[1]); w.Write(t[2]); w.Write(t[3]);
					}
					// Only the last directory is followed by a zero offset; for the others, the
					// next page's first write fills that field.
					if (i == pages - 1)
						w.Write(0);
				}
			}
			return path;
		}

		// Mouse and keyboard input as the control sees it: the protected On* raisers of WinForms,
		// and the Ctrl state that Mono's X11 driver keeps for Control.ModifierKeys.
		static void Raise(Control c, string name, EventArgs e)
		{
			// The raiser is looked up by e's exact runtime type, so the args object must match the
			// On method's parameter type.
			typeof(Control).GetMethod("On" + name, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}

		static void Mouse(Control c, string name, MouseButtons button, int x = 5, int y = 5)
		{
			// A single click at 5, 5 by default, inside any item.
			Raise(c, name, new MouseEventArgs(button, 1, x, y, 0));
		}

		static readonly Type X11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");

		static void Ctrl(bool down)
		{
			object keyboard = X11.GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			byte[] keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
			// 0x11 is Keys.ControlKey, and the high bit marks the key as down, which
			// Control.ModifierKeys then reports as Ctrl.
			keys[0x11] = (byte)(down ? 0x80 : 0);
		}

		static void Click(ImGearThumbnailItem item, bool ctrl = false)
		{
			// The finally clears Ctrl so that a failing handler does not leave it pressed for
			// later input.
			Ctrl(ctrl);
			try
			{
				// Mouse down and then Click, the order in which a real click raises them.
				Mouse(item, "MouseDown", MouseButtons.Left);
				Raise(item, "Click", EventArgs.Empty);
			}
			finally { Ctrl(false); }
		}

		static string[] Titles(ImGearThumbnailCtl ctl)
		{
			return Enumerable.Range(0, ctl.Count).Select(i => ctl.Item(i).Title).ToArray();
		}

		static bool Wait(Func<bool> done)
		{
			// Polls for up to twenty seconds, pumping messages every 20 ms so that posted work can
			// run; the final check gives the result even at the deadline.
			DateTime deadline = DateTime.Now.AddSeconds(20);
			while (!done() && DateTime.Now < deadline)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			return done();
		}

		static Bitmap Shot(Control c)
		{
			Bitmap bmp = new Bitmap(c.Width, c.Height);
			c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
			return bmp;
		}

		/// <summary>
		/// Compares as ARGB, so named and system colours match by value; true at the first matching
		/// pixel in the area.
		/// </summary>
		static bool Has(Bitmap bmp, Rectangle area, Color color)
		{
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
					if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
						return true;
			return false;
		}

		[Fact]
		public void FileAppendAddsOneItemOrEveryPageWithEvents()
		{
			string path = Tiff(3);
			ImGearLoadingSelection selection = Select(path);
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				int created = 0, skipBefore = 0, skipAfter = 0;
				ctl.ItemAfterCreate += (s, e) => created++;
				// Post-decrement: a counter set to 1 skips the first event only, then drops below
				// zero and skips nothing more.
				ctl.ItemBeforeLoad += (s, e) => e.Skip = skipBefore-- > 0;
				ctl.ItemAfterLoad += (s, e) => e.Skip = skipAfter-- > 0;

				ctl.AllPages = false;
				// One item for page 0 only; created becomes 1.
				ctl.FileAppend(selection);
				Assert.Equal(new[] { path + ", page 0" }, Titles(ctl));

				ctl.AllPages = true;
				skipAfter = 1;
				// Items are created for all three pages, bringing created to 4, and the after-load
				// skip drops page 0's.
				ctl.FileAppend(selection);
				// page 0 is skipped after load: items for pages 1 and 2 follow the first append's page 0
				Assert.Equal(new[] { path + ", page 0", path + ", page 1", path + ", page 2" }, Titles(ctl));
				Assert.Equal(4, created);

				skipBefore = 1;
				// With a skip before loading, no item is created or added.
				ctl.FileAppend(selection);
				Assert.Equal(3, ctl.Count);
				Assert.Equal(4, created);

				string single = UI.Image(".png");
				ctl.FileAppend(Select(single));
				// A one-page file gets its bare path as its title, with no page suffix.
				Assert.Equal(single, ctl.Item(3).Title);
			}
			finally { form.Close(); }
		}

		[Fact]
		public void DirectoryAppendAddsTheImagesMatchingTheFiltersSorted()
		{
			string dir = UI.TempFile("");
			Directory.CreateDirectory(dir);
			File.Copy(UI.Image(".png"), Path.Combine(dir, "a.png"));
			File.Copy(UI.Image(".bmp"), Path.Combine(dir, "c.bmp"));
			File.Copy(UI.Image(".jpg"), Path.Combine(dir, "b.jpg"));
			// A .png name with text inside; the expected list shows it is left out, as is b.jpg,
			// which the filters do not match.
			File.WriteAllText(Path.Combine(dir, "d.png"), "not an image");
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				ctl.Sort = ImGearSortOptions.TitleDescending;
				// Filters are separated by semicolons; the scan finishes later, hence Wait.
				ctl.DirectoryAppend(dir, "*.png;*.bmp");
				string[] expected = { Path.Combine(dir, "c.bmp"), Path.Combine(dir, "a.png") };
				Assert.True(Wait(() => Titles(ctl).SequenceEqual(expected)), string.Join(" ", Titles(ctl)));

				// The sort after the scan runs on the control's thread, where the program's comparer is called.
				ByLastLetter comparer = new ByLastLetter();
				ctl.DeleteAllItems();
				ctl.SortComparer = comparer;
				ctl.Sort = ImGearSortOptions.UserSort;
				ctl.DirectoryAppend(dir, "*.png;*.bmp");
				Assert.True(Wait(() => comparer.Threads.Count > 0));
				// Every comparer call came on the test's own thread, the one the control lives on.
				Assert.All(comparer.Threads, t => Assert.Equal(System.Threading.Thread.CurrentThread.ManagedThreadId, t));
			}
			finally { form.Close(); }
		}

		[Fact]
		public void PageAndDocumentAppendAddInMemoryPages()
		{
			ImGearPage page = UI.LoadPage(UI.Image(".png", 40, 30));
			ImGearDocument document;
			using (FileStream s = File.OpenRead(Tiff(2)))
				document = ImGearFileFormats.LoadDocument(s);
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				ctl.PageAppend(page, "one");
				// A null page adds nothing: the titles below contain no "none".
				ctl.PageAppend(null, "none");
				ctl.DocumentAppend(document, "doc");
				Assert.Equal(new[] { "one", "doc: page 0", "doc: page 1" }, Titles(ctl));
				// In-memory items keep the page object itself and have no source file.
				Assert.Same(page, ctl.Item(0).Page);
				Assert.Same(document.Pages[1], ctl.Item(2).Page);
				Assert.Null(ctl.Item(0).Source);
				Assert.NotNull(ctl.Item(2).Thumbnail);
			}
			finally { form.Close(); }
		}

		[Fact]
		public void DeleteAndReloadItems()
		{
			string path = UI.Image(".png", 40, 30);
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				ctl.FileAppend(Select(path));
				ctl.PageAppend(UI.LoadPage(UI.Image(".png", 40, 30)), "b");
				ctl.PageAppend(UI.LoadPage(UI.Image(".png", 40, 30)), "c");
				List<ImGearThumbnailItem> deleted = new List<ImGearThumbnailItem>();
				ctl.ItemBeforeDelete += (s, e) => deleted.Add((ImGearThumbnailItem)e.Item);

				ImGearThumbnailItem b = ctl.Item(1);
				// Deleting raises ItemBeforeDelete with the item and detaches it from the control.
				ctl.DeleteItem(b);
				Assert.Equal(new[] { b }, deleted);
				Assert.Null(b.Parent);
				Assert.Equal(new[] { path, "c" }, Titles(ctl));
				// Item returns null past the last index.
				Assert.Null(ctl.Item(2));

				// the file now holds a tall image: reloading reads it again
				ImGearThumbnailItem item = ctl.Item(0);
				// The file first holds a 40x30 image, so the picture is wider than it is high.
				Assert.True(item.Thumbnail.Width > item.Thumbnail.Height);
				File.Copy(UI.Image(".png", 20, 60), path, true);
				// ReloadItem reads the now 20x60 file again; ReloadAll then does the same for
				// every item.
				ctl.ReloadItem(item);
				Assert.True(item.Thumbnail.Width < item.Thumbnail.Height);
				File.Copy(UI.Image(".png", 60, 20), path, true);
				ctl.ReloadAll();
				Assert.True(item.Thumbnail.Width > item.Thumbnail.Height);

				ImGearThumbnailItem c = ctl.Item(1);
				// DeleteAllItems raises ItemBeforeDelete for each remaining item, in order.
				ctl.DeleteAllItems();
				Assert.Equal(new[] { b, item, c }, deleted);
				Assert.Equal(0, ctl.Count);
			}
			finally { form.Close(); }
		}

		[Fact]
		public void LayoutAndLookSettingsLayOutAndRepaintItems()
		{
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				ctl.PageAppend(UI.LoadPage(UI.Image(".png", 40, 30)), "a");
				ctl.PageAppend(UI.LoadPage(UI.Image(".png", 40, 30)), "b");
				ImGearThumbnailItem a = ctl.Item(0), b = ctl.Item(1);

				// Each setting lays the items out again at once, with no refresh call.
				ctl.ItemWidth = 120;
				ctl.ItemHeight = 90;
				ctl.LeftMargin = 7;
				ctl.TopMargin = 9;
				ctl.XSpacing = 11;
				Assert.Equal(new Size(120, 90), a.Size);
				Assert.Equal(new Point(7, 9), a.Location);
				// The second item starts one item width and one XSpacing to the right: 7 + 120 +
				// 11 = 138.
				Assert.Equal(new Point(7 + 120 + 11, 9), b.Location);
				// The picture fits in the item less shadow, border, interior and, for height, the
				// title band: at most 109 by 39 here.
				Assert.True(a.Thumbnail.Width <= 120 - 3 - 6 - 2 && a.Thumbnail.Height <= 90 - 3 - 6 - 2 - 40);

				// a row too narrow for two items puts the second below, YSpacing apart
				ctl.ItemWidth = 300;
				ctl.YSpacing = 13;
				Assert.Equal(new Point(7, 9 + 90 + 13), b.Location);

				// not flat: the shadow shows at the bottom right; flat: no shadow
				ctl.BackColor = Color.White;
				Bitmap shot = Shot(a);
				Assert.Equal(SystemColors.ControlDark.ToArgb(), shot.GetPixel(a.Width - 1, a.Height - 1).ToArgb());
				ctl.Flat = true;
				Assert.NotEqual(SystemColors.ControlDark.ToArgb(), Shot(a).GetPixel(a.Width - 1, a.Height - 1).ToArgb());

				// the title is drawn in the title band; without titles the band shows no text
				ctl.ShadowWidth = 0;
				ctl.BorderWidth = 1;
				ctl.Interior = 0;
				ctl.TitleHeight = 20;
				ctl.TitleFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
				// One pixel in from the 1-pixel border, the 20-pixel band at the bottom of the
				// item.
				Rectangle band = new Rectangle(1, a.Height - 21, a.Width - 2, 20);
				Assert.True(Has(Shot(a), band, SystemColors.ControlText));
				ctl.ShowTitles = false;
				Assert.False(Has(Shot(a), band, SystemColors.ControlText));
			}
			finally { form.Close(); }
		}

		[Fact]
		public void LayoutChangesRebuildTheItemPictures()
		{
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				ctl.PageAppend(UI.LoadPage(UI.Image(".png", 40, 30)), "a");
				ImGearThumbnailItem a = ctl.Item(0);
				// 100x100 less shadow 3, border 2 x 10 and interior 2 x 1 leaves 75x75, less the title 70
				ctl.BorderWidth = 10;
				ctl.TitleHeight = 70;
				// The 40x30 image, scaled to fit 75x5, keeps its 4:3 ratio: 5 high gives 6 wide
				// after rounding down.
				Assert.Equal(new Size(6, 5), a.Thumbnail.Size);
				ctl.ShowTitles = false;
				// Without the title band the height limit is 75, so 75 wide gives 56 high.
				Assert.Equal(new Size(75, 56), a.Thumbnail.Size);
			}
			finally { form.Close(); }
		}

		class ByLastLetter : IComparer
		{
			// The threads the comparer was called on.
			public readonly List<int> Threads = new List<int>();

			public int Compare(object x, object y)
			{
				// Records the calling thread for the directory test.
				Threads.Add(System.Threading.Thread.CurrentThread.ManagedThreadId);
				string a = ((ImGearThumbnailItem)x).Title, b = ((ImGearThumbnailItem)y).Title;
				// Orders by the last character of each title only.
				return a[a.Length - 1].CompareTo(b[b.Length - 1]);
			}
		}

		[Fact]
		public void SortByTitleOrByTheProgramsComparer()
		{
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				foreach (string title in new[] { "bz", "cx", "ay" })
					ctl.PageAppend(UI.LoadPage(UI.Image(".png", 20, 20)), title);
				ctl.Sort = ImGearSortOptions.TitleAscending;
				// Setting Sort reorders the items and moves them at once: the first now sits left
				// of the second.
				Assert.Equal(new[] { "ay", "bz", "cx" }, Titles(ctl));
				Assert.True(ctl.Item(0).Left < ctl.Item(1).Left);
				ctl.PageAppend(UI.LoadPage(UI.Image(".png", 20, 20)), "aw");
				// An item added while sorted lands in its sorted place.
				Assert.Equal(new[] { "aw", "ay", "bz", "cx" }, Titles(ctl));
				ctl.Sort = ImGearSortOptions.TitleDescending;
				Assert.Equal(new[] { "cx", "bz", "ay", "aw" }, Titles(ctl));
				ctl.SortComparer = new ByLastLetter();
				ctl.Sort = ImGearSortOptions.UserSort;
				// The last letters w, x, y, z give this order.
				Assert.Equal(new[] { "aw", "cx", "ay", "bz" }, Titles(ctl));
			}
			finally { form.Close(); }
		}

		[Fact]
		public void SelectByClickCtrlClickAndRubberBand()
		{
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				for (int i = 0; i < 3; i++)
					ctl.PageAppend(UI.LoadPage(UI.Image(".png", 40, 30)), "t" + i);
				ImGearThumbnailItem a = ctl.Item(0), b = ctl.Item(1), c = ctl.Item(2);
				List<object> clicked = new List<object>(), doubled = new List<object>();
				ctl.ItemClicked += (s, e) => clicked.Add(e.Item);
				ctl.ItemDoubleClicked += (s, e) => doubled.Add(e.Item);

				// A plain click selects only that item and raises ItemClicked.
				Click(a);
				Click(b);
				Assert.Equal(new object[] { a, b }, clicked);
				Assert.Equal(new[] { false, true, false }, new[] { a.Selected, b.Selected, c.Selected });
				// Ctrl-click adds the item to the selection.
				Click(c, ctrl: true);
				Assert.Equal(new[] { false, true, true }, new[] { a.Selected, b.Selected, c.Selected });
				ctl.MultiSelect = false;
				// Without MultiSelect, Ctrl-click acts as a plain click.
				Click(a, ctrl: true);
				Assert.Equal(new[] { true, false, false }, new[] { a.Selected, b.Selected, c.Selected });
				Raise(b, "DoubleClick", EventArgs.Empty);
				Assert.Equal(new object[] { b }, doubled);

				// a selected item's title in the selection colours
				ctl.TitleFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
				Bitmap shot = Shot(a);
				// Inside the title band, clear of the item's edges.
				Rectangle band = new Rectangle(5, a.Height - ctl.TitleHeight - 3, a.Width - 10, ctl.TitleHeight - 3);
				Assert.True(Has(shot, band, SystemColors.Highlight));
				Assert.True(Has(shot, band, SystemColors.HighlightText));

				// the band from empty space selects the items wholly inside it
				Control panel = ctl.Controls[0];
				Mouse(panel, "MouseDown", MouseButtons.Left, 1, 1);
				// Moving past b's bottom-right corner with the button held selects a and b, which
				// lie wholly inside, but not c.
				Mouse(panel, "MouseMove", MouseButtons.Left, b.Right + 1, b.Bottom + 1);
				Assert.Equal(new[] { true, true, false }, new[] { a.Selected, b.Selected, c.Selected });
				Mouse(panel, "MouseUp", MouseButtons.Left, b.Right + 1, b.Bottom + 1);
				// After release, moving the mouse leaves the selection as it is.
				Mouse(panel, "MouseMove", MouseButtons.None, 1, 1);
				Assert.True(b.Selected);

				// AutoFocus: the item under the mouse takes the focus
				ctl.AutoFocus = true;
				Mouse(c, "MouseMove", MouseButtons.None);
				Assert.True(c.Focused);
			}
			finally { form.Close(); }
		}

		[Fact]
		public void RightClickMagnifiesUntilReleased()
		{
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				ctl.PageAppend(UI.LoadPage(UI.Image(".png", 40, 30)), "a");
				ImGearThumbnailItem a = ctl.Item(0);
				// The magnifier shows the thumbnail at twice its size.
				ctl.ZoomFactor = 2;
				Size size = Size.Empty;
				ImGearPage shown = null;
				// Right mouse down opens the magnifier, and this step closes it by releasing the
				// right button over its view.
				UI.Run(() => Mouse(a, "MouseDown", MouseButtons.Right), f =>
				{
					if (f.Name != "ThumbnailMagnifier") return false;
					size = f.Size;
					ImGearPageView view = f.Find<ImGearPageView>("imGearPageView");
					shown = view.Page;
					Mouse(view, "MouseUp", MouseButtons.Right);
					return true;
				});
				// Mono gives a window a minimum width, so only the height is exact
				Assert.Equal(a.Thumbnail.Height * 2, size.Height);
				Assert.True(size.Width >= a.Thumbnail.Width * 2);
				Assert.Same(a.Page, shown);
				// Once released, the magnifier is gone from the open forms.
				Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Name == "ThumbnailMagnifier");

				ctl.ShowMagnify = false;
				// No steps are given, so the run fails if any window opens: with ShowMagnify off,
				// no magnifier may appear.
				UI.Run(() => Mouse(a, "MouseDown", MouseButtons.Right));
			}
			finally { form.Close(); }
		}

		static DragEventArgs Drop(object data, int keys = 0)
		{
			// A string array is wrapped as a FileDrop; the allowed effects are copy and move, and
			// copy is the starting effect.
			return new DragEventArgs(data as IDataObject ?? new DataObject(DataFormats.FileDrop, data), keys, 0, 0,
				DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.Copy);
		}

		[Fact]
		public void DropInAppendsImageFiles()
		{
			string path = UI.Image(".png");
			ImGearThumbnailCtl target = Host(out Form form);
			try
			{
				string text = UI.TempFile(".png");
				File.WriteAllText(text, "no image");
				target.DragDropOptions = ImGearDragDropOptions.Drag;
				// A drag-only control ignores drops.
				Raise(target, "DragDrop", Drop(new[] { path }));
				Assert.Equal(0, target.Count);
				target.DragDropOptions = ImGearDragDropOptions.DragDrop;
				// Key state 4 is Shift, for which the control offers Move.
				DragEventArgs over = Drop(new[] { path }, 4);
				Raise(target, "DragOver", over);
				Assert.Equal(DragDropEffects.Move, over.Effect);
				// Only the image is added: the text file with an image name and the directory are
				// left out.
				Raise(target, "DragDrop", Drop(new[] { text, Path.GetDirectoryName(path), path }));
				Assert.Equal(new[] { path }, Titles(target));
			}
			finally { form.Close(); }
		}

		// Mono's drag loop ends only on real X input: xdotool presses on from, moves over to twice
		// (Mono raises DragEnter on the first move, DragOver on the next) and releases; the Escape
		// after it ends the loop should the release ever be missed.
		static void XDrag(Control from, Control to)
		{
			Application.DoEvents(); // sends the new windows to the X server before xdotool acts
			// The drag starts inside the first item and ends in the middle of the target, 20
			// pixels above its bottom edge.
			Point p = from.PointToScreen(new Point(10, 10)), q = to.PointToScreen(new Point(to.Width / 2, to.Height - 20));
			using (System.Diagnostics.Process x = System.Diagnostics.Process.Start("xdotool", $"mousemove {p.X} {p.Y} mousedown 1 sleep 0.3 " +
				$"mousemove {p.X + 8} {p.Y + 8} sleep 0.3 mousemove {q.X} {q.Y} sleep 0.3 mousemove {q.X + 4} {q.Y} sleep 0.5 mouseup 1 sleep 1 key Escape"))
				Assert.True(Wait(() => x.HasExited));
		}

		[Fact]
		public void DragOutGivesTheSelectedFiles()
		{
			string a = UI.Image(".png"), b = UI.Image(".bmp"), c = UI.Image(".jpg");
			ImGearLoadingSelection sa = Select(a), sb = Select(b), sc = Select(c);
			ImGearThumbnailCtl target = Host(out Form form);
			ImGearThumbnailCtl source = new ImGearThumbnailCtl { Dock = DockStyle.Left, Width = 250 };
			form.Controls.Add(source);
			try
			{
				source.DragDropOptions = ImGearDragDropOptions.Drag;
				target.DragDropOptions = ImGearDragDropOptions.Drop;
				source.FileAppend(sa);
				source.FileAppend(sb);
				source.FileAppend(sc);
				Click(source.Item(0));
				// Items 0 and 2 are selected, so both are dragged.
				Click(source.Item(2), ctrl: true);
				XDrag(source.Item(0), target);
				// dropped with Move: the target reads the files, the source lets those items go
				Assert.Equal(new[] { a, c }, Titles(target));
				Assert.Equal(new[] { b }, Titles(source));
			}
			finally { form.Close(); }
		}

		[Fact]
		public void DragDroppedOnItsOwnControlLeavesTheItems()
		{
			string a = UI.Image(".png"), b = UI.Image(".bmp"), c = UI.Image(".jpg");
			ImGearLoadingSelection sa = Select(a), sb = Select(b), sc = Select(c);
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				ctl.DragDropOptions = ImGearDragDropOptions.DragDrop;
				ctl.FileAppend(sa);
				ctl.FileAppend(sb);
				ctl.FileAppend(sc);
				DragDropEffects? over = null; // as the control's own handler left it
				ctl.DragOver += (s, e) => over = e.Effect;
				Click(ctl.Item(0));
				XDrag(ctl.Item(0), ctl);
				// A drop on the control's own items is refused: DragOver leaves no effect, and no
				// item moves.
				Assert.Equal(DragDropEffects.None, over);
				Assert.Equal(new[] { a, b, c }, Titles(ctl));
			}
			finally { form.Close(); }
		}

		[Fact]
		public void ItemFactsComeFromItsPage()
		{
			string path = UI.TempFile(".bmp");
			using (Bitmap bmp = new Bitmap(41, 30, PixelFormat.Format24bppRgb))
				bmp.Save(path, ImageFormat.Bmp);
			ImGearLoadingSelection selection = Select(Tiff(2));
			ImGearThumbnailCtl ctl = Host(out Form form);
			try
			{
				ImGearLoadingSelection bmp = Select(path);
				ctl.FileAppend(bmp);
				ctl.FileAppend(selection);
				ImGearThumbnailItem item = ctl.Item(0);
				Assert.Equal(24, item.BitDepth);
				// 41 pixels of three bytes on 30 rows: the size counts no row padding.
				Assert.Equal(41 * 3 * 30, item.ImageSize);
				Assert.Equal(path, item.Source.File.Path);
				Assert.Equal(bmp.Format, item.Format);
				// Each read of Page gives a new, freshly loaded page object.
				Assert.NotSame(item.Page, item.Page);
				Assert.Equal(41, item.Page.DIB.Width);
				Assert.True(item.Thumbnail.Width > item.Thumbnail.Height);

				// Index 2 is the TIFF's second page, after the BMP and the TIFF's page 0.
				ImGearThumbnailItem second = ctl.Item(2);
				Assert.Equal(1, second.PageNumber);
				Assert.Equal(selection.Format, second.Format);
				Assert.Equal(21, second.Page.DIB.Width);
			}
			finally { form.Close(); }
		}
	}
}
