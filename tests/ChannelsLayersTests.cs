/*
 * Drives four dialogs over an ImGearPageView through UI.Run: switching extra channels on and off,
 * choosing a channel's colour from a book or by typed components, editing a layered page's layers,
 * and editing one layer's properties. Each test builds its own page, and OneBook gives the channel
 * tests a known colour book. Each step passed to UI.Run checks the form it gets and returns false
 * for any other form. Buttons that open a modal dialog are pressed with ClickLater, and all others
 * with UI.Click. Every test ends by asserting on the values its steps captured and on the page
 * itself.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Processing.Layers;
using Xunit;

namespace ImageGear.Windows.Forms.Tests
{
	public class ChannelsLayersTests
	{
		/// <summary>
		/// The custom vendor is used both for the test book and for the spot channels, so a
		/// channel's ColorID is looked up in that book.
		/// </summary>
		const ImGearSpotColorVendorID Vendor = ImGearSpotColorVendorID.IG_SPOT_COLOR_VENDOR_CUSTOM;

		/// <summary>The only colour book: "Pure Red" (id 11) and "Pure Blue" (id 12).</summary>
		static void OneBook()
		{
			// Starting from an empty book list keeps books from other tests out of the colour
			// lists, so index 0 of a list is Pure Red.
			ImGearColorBooks.Initialize(new string[0]);
			ImGearColorBook book = ImGearColorBook.Create(Vendor, "Test Book", ImGearColorSpaceIDs.RGB);
			book.Add(new ImGearColorBookColor("Pure Red", 11, Pixel(8, 255, 0, 0), ImGearColorSpaceIDs.RGB));
			book.Add(new ImGearColorBookColor("Pure Blue", 12, Pixel(8, 0, 0, 255), ImGearColorSpaceIDs.RGB));
		}

		static ImGearPixel Pixel(int bitDepth, params int[] values)
		{
			// There is one component per value, at the given bit depth; Pixel(16, 0, 65535, 65535,
			// 0) is a four-component 16-bit value.
			ImGearPixel pixel = new ImGearPixel(values.Length, bitDepth);
			for (int i = 0; i < values.Length; i++) pixel[i] = values[i];
			return pixel;
		}

		static ImGearPageView View(ImGearPage page)
		{
			ImGearPageView view = new ImGearPageView { Page = page, Size = new Size(120, 90) };
			// Creating the control gives it a window handle; WinForms drops Invalidate calls on a
			// control without one, so the tests' Invalidated counters would stay at 0.
			view.CreateControl();
			return view;
		}

		/// <summary>A page of one colour.</summary>
		static ImGearRasterPage Solid(Color color, int width, int height, params ImGearExtraChannelInfo[] extraChannels)
		{
			Bitmap bmp = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(bmp)) g.Clear(color);
			// There is one extra channel per entry; the tests pass null for a channel that has no
			// description.
			return new ImGearRasterPage(bmp, extraChannels);
		}

		[Fact]
		public void ExtraChannelsListTogglesAndRecolours()
		{
			OneBook();
			// The page gets two extra channels: a spot channel with book colour 12 named "Ink",
			// and one with no description, which the dialog lists as an empty row.
			ImGearRasterPage page = Solid(Color.White, 20, 10, new ImGearSpotChannelInfo(Vendor, 12) { Name = "Ink" }, null);
			ImGearPageView view = View(page);
			// ExtraStartIndex is the display index of the first extra channel, so start + 1 is the
			// undescribed one; hiding it is why its row starts unchecked.
			int start = page.DIB.ColorSpace.ExtraStartIndex;
			view.Display.Channels[start + 1].Visible = false;
			int updates = 0;
			// Repaints are counted so the test can check that toggling a channel redraws the view.
			view.Invalidated += (s, e) => updates++;
			string[] rows = null, after = null;
			bool[] checks = null;
			bool messaged = false;
			UI.Run(() => new ImGearExtraChannelsSwitching(view).ShowDialog(), f =>
			{
				CheckedListBox list = f.Find<CheckedListBox>("checkedListBoxExtraChannels");
				rows = list.Items.Cast<string>().ToArray();
				checks = Enumerable.Range(0, list.Items.Count).Select(list.GetItemChecked).ToArray();
				// Unchecking row 0 hides display channel start, as asserted below.
				list.SetItemChecked(0, false);
				list.SelectedIndex = 0;
				// The colour choice dialog is modal, hence ClickLater; the next step handles it.
				f.ClickLater("buttonChooseColor");
				return true;
			}, f =>
			{
				if (f.Name != "ImGearExtraChannelColorChoice") return false;
				// Index 0 is Pure Red, id 11. Save writes it to the channel and Cancel only closes
				// the dialog, so the new id stays.
				f.Find<ListBox>("listBoxColors").SelectedIndex = 0;
				UI.Click(f, "buttonSave");
				UI.Click(f, "buttonCancel");
				return true;
			}, f =>
			{
				if (f.Name != "ImGearExtraChannelsSwitching") return false;
				CheckedListBox list = f.Find<CheckedListBox>("checkedListBoxExtraChannels");
				// After the save, the row shows the book colour's name in place of "Ink".
				after = list.Items.Cast<string>().ToArray();
				// Row 1 has no channel description; asking to recolour it shows a message box
				// instead of the colour dialog, and the next step closes that box.
				list.SelectedIndex = 1;
				f.ClickLater("buttonChooseColor");
				return true;
			}, f =>
			{
				// A message box is matched by its type name.
				if (!f.GetType().Name.Contains("MessageBox")) return false;
				messaged = true;
				f.Close();
				return true;
			}, f =>
			{
				if (f.Name != "ImGearExtraChannelsSwitching") return false;
				UI.Click(f, "btnOK");
				return true;
			});
			// The rows come from the channel names, and the checks come from the Visible flags set
			// above.
			Assert.Equal(new[] { "Ink", "" }, rows);
			Assert.Equal(new[] { true, false }, checks);
			Assert.False(view.Display.Channels[start].Visible);
			Assert.True(updates > 0);
			Assert.Equal(11, ((ImGearSpotChannelInfo)page.DIB.ExtraChannelInfo[0]).ColorID);
			Assert.Equal(new[] { "Pure Red", "" }, after);
			Assert.True(messaged);
		}

		[Fact]
		public void ColourChoiceWritesBookOrTypedColourKeepingMaskAndOpacity()
		{
			OneBook();
			// This is a mask colour channel in CMYK with 16 bits per component: no cyan, full
			// magenta and yellow, no black. The dialog shows it as 0, 255, 255, 0 and previews it
			// as red.
			ImGearRasterPage page = Solid(Color.White, 8, 8, new ImGearMaskColorChannelInfo(ImGearMaskChannelModes.None,
				new ImGearColorSpace(ImGearColorSpaceIDs.CMYK), Pixel(16, 0, 65535, 65535, 0)) { Name = "Mask", Opacity = 77 });
			// This is the array the dialog edits. infos[0] is read after the typed save, and
			// page.DIB.ExtraChannelInfo after the book save.
			ImGearExtraChannelInfo[] infos = page.DIB.ExtraChannelInfo;
			ImGearPageView view = View(page);
			int updates = 0;
			view.Invalidated += (s, e) => updates++;
			string[] start = null;
			Color cmyk = Color.Empty, rgb = Color.Empty, lab = Color.Empty, book = Color.Empty;
			ImGearExtraChannelInfo typed = null;
			UI.Run(() => new ImGearExtraChannelColorChoice(view, infos, 0).ShowDialog(), f =>
			{
				Label preview = f.Find<Label>("labelColor");
				start = new[] { "comboBoxColorspace", "textColorComponent1", "textColorComponent2", "textColorComponent3", "textColorComponent4" }
					.Select(n => f.Controls.Find(n, true)[0].Text).ToArray();
				cmyk = preview.BackColor;
				// Index 1 is Lab: L 255 with a and b at 128, their neutral middle, previews as
				// white.
				f.Find<ComboBox>("comboBoxColorspace").SelectedIndex = 1;
				f.Find<TextBox>("textColorComponent1").Text = "255";
				f.Find<TextBox>("textColorComponent2").Text = "128";
				f.Find<TextBox>("textColorComponent3").Text = "128";
				lab = preview.BackColor;
				// Index 0 is RGB, and 0, 0, 255 previews as blue.
				f.Find<ComboBox>("comboBoxColorspace").SelectedIndex = 0;
				f.Find<TextBox>("textColorComponent1").Text = "0";
				f.Find<TextBox>("textColorComponent2").Text = "0";
				f.Find<TextBox>("textColorComponent3").Text = "255";
				rgb = preview.BackColor;
				// A cleared box counts as 0 and a value past 255 as 255, in the preview and on save.
				f.Find<TextBox>("textColorComponent1").Text = "";
				f.Find<TextBox>("textColorComponent3").Text = "300";
				Assert.Equal(rgb, preview.BackColor);
				UI.Click(f, "buttonSave");
				typed = infos[0];
				// Book mode with list index 0 previews Pure Red, and saving stores a book colour
				// in place of the typed one.
				f.Find<RadioButton>("radioButtonColorbook").Checked = true;
				f.Find<ListBox>("listBoxColors").SelectedIndex = 0;
				book = preview.BackColor;
				UI.Click(f, "buttonSave");
				UI.Click(f, "buttonCancel");
				return true;
			});
			Assert.Equal(new[] { "CMYK", "0", "255", "255", "0" }, start);
			Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), cmyk.ToArgb());
			Assert.Equal(Color.White.ToArgb(), lab.ToArgb());
			Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), rgb.ToArgb());
			Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), book.ToArgb());

			// A typed save keeps the channel a mask colour channel, now in RGB, and carries over
			// its name and opacity.
			ImGearMaskColorChannelInfo color = Assert.IsType<ImGearMaskColorChannelInfo>(typed);
			Assert.Equal(ImGearColorSpaceIDs.RGB, color.ColorSpace.Value);
			ImGearPixel value = color.GetColorValueCopy8();
			Assert.Equal(new[] { 0, 0, 255 }, new[] { value[0], value[1], value[2] });
			Assert.Equal(("Mask", 77), (color.Name, color.Opacity));

			// A book save turns the channel into a mask spot channel with the book's vendor,
			// colour id and colour name, while its opacity and mask mode stay.
			ImGearMaskSpotChannelInfo spot = Assert.IsType<ImGearMaskSpotChannelInfo>(page.DIB.ExtraChannelInfo[0]);
			Assert.Equal((Vendor, 11L, "Pure Red", 77), (spot.VendorID, spot.ColorID, spot.Name, spot.Opacity));
			Assert.Equal(ImGearMaskChannelModes.None, spot.Mode);
			// There is at least one repaint per save.
			Assert.True(updates >= 2);
		}

		[Fact]
		public void LayersDialogTogglesAddsDeletesRenamesAndFlattens()
		{
			ImGearLayeredPage page = new ImGearLayeredPage();
			// Red is 20 by 10 at the origin, Blue is 10 by 10 at (15, 5) with opacity 128, and
			// Yellow is 30 by 30 at the origin.
			page.Layers.Add(new ImGearImageLayer(Solid(Color.Red, 20, 10)) { Name = "Red" });
			page.Layers.Add(new ImGearImageLayer(Solid(Color.Blue, 10, 10)) { Name = "Blue", Location = new ImGearPoint { X = 15, Y = 5 }, Opacity = 128 });
			page.Layers.Add(new ImGearImageLayer(Solid(Color.Yellow, 30, 30)) { Name = "Yellow" });
			// This 2 by 2 lime image is loaded as a new layer when the New button's file dialog is
			// answered with it.
			string lime = UI.TempFile(".png");
			using (Bitmap bmp = new Bitmap(2, 2))
			{
				using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.Lime);
				bmp.Save(lime, ImageFormat.Png);
			}
			ImGearPageView view = View(page);
			string[] rows = null, end = null;
			bool[] checks = null;
			UI.Run(() => new ImGearLayersSwitching(view).ShowDialog(), f =>
			{
				CheckedListBox list = f.Find<CheckedListBox>("checkedListBoxLayers");
				rows = list.Items.Cast<string>().ToArray();
				checks = Enumerable.Range(0, list.Items.Count).Select(list.GetItemChecked).ToArray();
				// Unchecking a row hides its layer at once, before OK.
				list.SetItemChecked(2, false);
				Assert.False(page.Layers[2].Visible);
				list.SelectedIndex = 2;
				// This deletes the selected Yellow layer. New then opens a modal file dialog,
				// which the next step answers.
				UI.Click(f, "buttonDelete");
				f.ClickLater("buttonNew");
				return true;
			}, f => UI.FileDialog(f, lime), f =>
			{
				if (f.Name != "ImGearLayersSwitching") return false;
				f.Find<CheckedListBox>("checkedListBoxLayers").SelectedIndex = 0;
				// Properties opens LayerPropertiesBox on row 0, which the next step renames to
				// Base.
				f.ClickLater("buttonProperties");
				return true;
			}, f =>
			{
				if (f.Name != "LayerPropertiesBox") return false;
				f.Find<TextBox>("txtName").Text = "Base";
				UI.Click(f, "buttonOK");
				return true;
			}, f =>
			{
				if (f.Name != "ImGearLayersSwitching") return false;
				// The rows are read before merging; the lime layer was added at the end as "New
				// Layer 3".
				end = f.Find<CheckedListBox>("checkedListBoxLayers").Items.Cast<string>().ToArray();
				// Merge flattens the layers into the page's DIB, but the layer list stays, as the
				// count below shows.
				UI.Click(f, "buttonMerge");
				UI.Click(f, "btnOK");
				return true;
			});
			Assert.Equal(new[] { "Red", "Blue", "Yellow" }, rows);
			Assert.Equal(new[] { true, true, true }, checks);
			Assert.Equal(new[] { "Base", "Blue", "New Layer 3" }, end);
			Assert.Equal(3, page.Layers.Count);
			Assert.Equal("Base", page.Layers[0].Name);
			// The flattened size covers every layer. Blue ends at 15 + 10 = 25 across and 5 + 10 =
			// 15 down, beyond Red's 20 by 10; Yellow, at 30 by 30, was deleted.
			Assert.Equal((25, 15), (page.DIB.Width, page.DIB.Height));

			// The flattened page drawn at zoom 1 from the view's corner: lime on top at 0,0, blue at
			// half opacity over red, blue alone at half opacity, and nothing outside the layers.
			view.Display.Background.Color.Red = view.Display.Background.Color.Green = view.Display.Background.Color.Blue = 0;
			// Zoom 1 with top-left alignment puts page pixel (x, y) at bitmap pixel (x, y).
			view.Display.UpdateZoomFrom(new ImGearZoomInfo(1, 1, true, true));
			view.Display.Layout.Alignment.Horizontal = ImGearAlignmentHModes.LeftAligned;
			view.Display.Layout.Alignment.Vertical = ImGearAlignmentVModes.TopAligned;
			using (Bitmap shown = new Bitmap(view.Width, view.Height))
			{
				view.DrawToBitmap(shown, new Rectangle(0, 0, view.Width, view.Height));
				Assert.Equal(Color.Lime.ToArgb(), shown.GetPixel(1, 1).ToArgb());
				Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(5, 5).ToArgb());
				// (17, 7) lies in Red (x < 20, y < 10) and in Blue (x 15 to 24, y 5 to 14); Blue
				// at 128/255 over red gives about (127, 0, 128).
				AssertNear(Color.FromArgb(127, 0, 128), shown.GetPixel(17, 7));
				AssertNear(Color.FromArgb(0, 0, 128), shown.GetPixel(22, 12));
				Assert.Equal(Color.Black.ToArgb(), shown.GetPixel(22, 2).ToArgb());
			}

			// A page that is not layered is refused when the dialog is built.
			Assert.Throws<ArgumentException>(() => new ImGearLayersSwitching(View(Solid(Color.White, 4, 4))));
		}

		static void AssertNear(Color expected, Color actual)
		{
			// Two levels of slack per component allow for rounding when layers are blended.
			Assert.True(Math.Abs(expected.R - actual.R) <= 2 && Math.Abs(expected.G - actual.G) <= 2 && Math.Abs(expected.B - actual.B) <= 2,
				"expected " + expected + ", got " + actual);
		}

		[Fact]
		public void LayerPropertiesShowsTheLayerAndWritesItOnOkOnly()
		{
			ImGearLayeredPage page = new ImGearLayeredPage();
			// The layer is 200 by 100 at (3, 4) with opacity 128, which the dialog shows as
			// "Opacity 50%" (128/255 is about 50%).
			ImGearImageLayer layer = new ImGearImageLayer(Solid(Color.White, 200, 100))
				{ Name = "Top", Location = new ImGearPoint { X = 3, Y = 4 }, Opacity = 128 };
			page.Layers.Add(layer);
			string[] shown = null;
			Size preview = Size.Empty;
			string infoWidth = null, percent = null;
			// This step is reused by two runs. It enters Left 7, an empty Top, which is saved as
			// 0, and opacity 64, which is shown as 25%.
			Func<Form, bool> edit = f =>
			{
				if (f.Name != "LayerPropertiesBox") return false;
				f.Find<TextBox>("txtName").Text = "Moved";
				f.Find<TextBox>("textLeft").Text = "7";
				f.Find<TextBox>("textTop").Text = "";
				f.Find<TrackBar>("trackOpacity").Value = 64;
				percent = f.Find<Label>("lblOpacity").Text;
				return true;
			};
			UI.Run(() => new LayerPropertiesBox(page, layer).ShowDialog(), f =>
			{
				shown = new[] { "txtName", "textLeft", "textTop", "lblOpacity" }.Select(n => f.Controls.Find(n, true)[0].Text)
					.Concat(new[] { f.Find<TrackBar>("trackOpacity").Value.ToString() }).ToArray();
				// The preview keeps the layer's 2:1 shape, so 200 by 100 shows as 136 by 68.
				preview = f.Find<PictureBox>("previewBox").Image.Size;
				// This opens a modal dialog about the layer's image, which reports its width of
				// 200.
				f.ClickLater("buttonPageProps");
				return true;
			}, f =>
			{
				// Any form other than LayerPropertiesBox is taken to be that information dialog.
				if (f.Name == "LayerPropertiesBox") return false;
				infoWidth = f.Find<Control>("imageWidth").Text;
				f.Close();
				return true;
			}, edit, f => { UI.Click(f, "button2"); return true; });
			Assert.Equal(new[] { "Top", "3", "4", "Opacity 50%", "128" }, shown);
			Assert.Equal(new Size(136, 68), preview);
			Assert.Equal("200", infoWidth);
			Assert.Equal("Opacity 25%", percent);
			Assert.Equal(("Top", 3, 4, 128), (layer.Name, layer.Location.X, layer.Location.Y, layer.Opacity));

			// A location that is not an integer is refused with a message, and the dialog stays open.
			bool refused = false;
			UI.Run(() => new LayerPropertiesBox(page, layer).ShowDialog(), f =>
			{
				if (f.Name != "LayerPropertiesBox") return false;
				// 99999999999 is beyond the int range, so this Top is not an integer.
				f.Find<TextBox>("textTop").Text = "99999999999";
				f.ClickLater("buttonOK");
				return true;
			}, f =>
			{
				if (!f.GetType().Name.Contains("MessageBox")) return false;
				f.Close();
				return true;
			}, f =>
			{
				// Seeing LayerPropertiesBox again after the message shows that the dialog stayed
				// open.
				if (f.Name != "LayerPropertiesBox") return false;
				refused = true;
				UI.Click(f, "button2");
				return true;
			});
			Assert.True(refused);
			Assert.Equal(("Top", 3, 4, 128), (layer.Name, layer.Location.X, layer.Location.Y, layer.Opacity));

			// UI.Run returns the dialog's result. This time the same edits are confirmed with OK
			// and written to the layer.
			DialogResult result = UI.Run(() => new LayerPropertiesBox(page, layer).ShowDialog(), edit, f => { UI.Click(f, "buttonOK"); return true; });
			Assert.Equal(DialogResult.OK, result);
			Assert.Equal(("Moved", 7, 0, 64), (layer.Name, layer.Location.X, layer.Location.Y, layer.Opacity));
		}
	}
}
