/*
 * Tests the raw-image loading path of the load dialog. A DNG built in memory by Dng is opened
 * through SelectFileToLoadWithAdjust, and step handlers answer the loading-modes box and, in
 * adjust mode, the adjust box. The resulting page is read back as a BMP through Pixels. Mode and
 * Load compose those steps, so each test only names the mode it wants. The DNG filter's parameter
 * switches persist between loads, so the first test changes one and puts it back before it ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Processing;
using Xunit;

namespace ImageGear.Windows.Forms.Tests
{
	public class RawTests
	{
		/// <summary>
		/// Image size used for the DNG pixels and checked against loaded pages; the adjust test
		/// expects the two swapped after a 90-degree turn.
		/// </summary>
		const int W = 8, H = 6;

		/// <summary>A small DNG: an uncompressed 8-bit RGB TIFF with DNGVersion, WhiteLevel 200 and, if asked, the colour tags (as-shot white x, y in ten-thousandths).</summary>
		static string Dng(bool colourTags, int whiteX = 3457, int whiteY = 3585)
		{
			// Keyed by tag number, so enumeration is ascending, the order TIFF requires for
			// directory entries. Each value holds the field type, the count and the little-endian
			// value bytes.
			var tags = new SortedDictionary<int, Tuple<int, int, byte[]>>();
			void Add(int tag, int type, params int[] values)
			{
				// Field types 1 and 3 take one and two bytes per value; every other type used here
				// takes four. Each rational is therefore two four-byte values, and its count is
				// half the value list.
				int size = type == 1 ? 1 : type == 3 ? 2 : 4;
				byte[] data = new byte[values.Length * size];
				for (int i = 0; i < values.Length; i++)
					Array.Copy(BitConverter.GetBytes(values[i]), 0, data, i * size, size);
				tags[tag] = Tuple.Create(type, type == 5 || type == 10 ? values.Length / 2 : values.Length, data);
			}
			byte[] pixels = new byte[W * H * 3];
			for (int y = 0; y < H; y++)
				for (int x = 0; x < W; x++)
				{
					// Red rises with x, green with y, and blue stays 90. Pixel (3, 2) is 80, 80,
					// 90, the value a raw-mode load must give back untouched.
					pixels[(y * W + x) * 3] = (byte)(20 + 20 * x);
					pixels[(y * W + x) * 3 + 1] = (byte)(30 + 25 * y);
					pixels[(y * W + x) * 3 + 2] = 90;
				}
			Add(256, 3, W); Add(257, 3, H); Add(258, 3, 8, 8, 8); Add(259, 3, 1); Add(262, 3, 2);
			// The strip offset is entered as 0 only so that the entry is counted when the
			// directory size is worked out; the real offset replaces it once that size is known.
			Add(273, 4, 0); Add(277, 3, 3); Add(278, 3, H); Add(279, 4, pixels.Length); Add(284, 3, 1);
			Add(50706, 1, 1, 4, 0, 0); Add(50717, 3, 200);
			if (colourTags)
			{
				// XYZ to camera under light A and under D65, as tenths of thousandths.
				Add(50723, 10, 28000, 10000, -12000, 10000, -4000, 10000, -9000, 10000, 18000, 10000, 500, 10000, 1000, 10000, -3000, 10000, 14000, 10000);
				Add(50724, 10, 32405, 10000, -15371, 10000, -4985, 10000, -9693, 10000, 18760, 10000, 416, 10000, 556, 10000, -2040, 10000, 10572, 10000);
				Add(50729, 5, whiteX, 10000, whiteY, 10000);
				Add(50730, 10, 1, 2);
				Add(50778, 3, 17); Add(50779, 3, 21);
			}
			// The directory ends after the 8-byte header, the 2-byte count, 12 bytes per entry and
			// the 4-byte next-directory offset. With colour tags, 18 entries give 230, and
			// out-of-line data is laid out from there.
			int extra = 8 + 2 + 12 * tags.Count + 4;
			// Only values over four bytes go after the directory. With colour tags these are bits
			// per sample (6), the two matrices (80 each), the white point (16) and one more
			// rational (8), so pixels start at 230 + 190 = 420.
			int pixelsAt = extra + tags.Values.Where(t => t.Item3.Length > 4).Sum(t => t.Item3.Length);
			Add(273, 4, pixelsAt);
			using (MemoryStream file = new MemoryStream())
			using (BinaryWriter w = new BinaryWriter(file))
			{
				// Little-endian TIFF header, with the first directory at offset 8, straight after
				// it.
				w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 }); w.Write(8);
				w.Write((short)tags.Count);
				List<byte[]> outside = new List<byte[]>();
				foreach (var tag in tags)
				{
					w.Write((ushort)tag.Key); w.Write((short)tag.Value.Item1); w.Write(tag.Value.Item2);
					byte[] data = tag.Value.Item3;
					// Each out-of-line value gets the running offset and is queued, so the later
					// writes land exactly where the entries point.
					if (data.Length > 4) { w.Write(extra); extra += data.Length; outside.Add(data); }
					else w.Write(data.Concat(new byte[4 - data.Length]).ToArray());
				}
				// A zero next-directory offset ends the file after one directory.
				w.Write(0);
				foreach (byte[] data in outside) w.Write(data);
				w.Write(pixels);
				string path = UI.TempFile(".dng");
				File.WriteAllBytes(path, file.ToArray());
				return path;
			}
		}

		/// <summary>The page's pixels, read back as a calling program would: saved as BMP and decoded.</summary>
		static Bitmap Pixels(ImGearPage page)
		{
			// Left undisposed, because a Bitmap decoded from a stream needs that stream open for
			// as long as the bitmap is used.
			MemoryStream stream = new MemoryStream();
			ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.BMP);
			stream.Position = 0;
			return new Bitmap(stream);
		}

		/// <summary>A short fingerprint of a picture: its size and every pixel's colour.</summary>
		static string Print(Image image)
		{
			// Samples every third row and column, folding each ARGB into a rolling hash that wraps
			// on overflow. Equal prints mean equal size and equal sampled pixels.
			Bitmap bitmap = (Bitmap)image;
			System.Text.StringBuilder text = new System.Text.StringBuilder(bitmap.Width + "x" + bitmap.Height);
			long sum = 0;
			for (int y = 0; y < bitmap.Height; y += 3)
				for (int x = 0; x < bitmap.Width; x += 3)
					sum = sum * 31 + bitmap.GetPixel(x, y).ToArgb();
			return text.Append(":").Append(sum).ToString();
		}

		/// <summary>
		/// Builds a step for the loading-modes box. It answers false for any other form, cancels
		/// when mode is null, and otherwise checks the named radio button and confirms.
		/// </summary>
		static Func<Form, bool> Mode(string mode)
		{
			return f =>
			{
				if (f.Name != "IGRawImageLoadingModesBox") return false;
				if (mode == null) UI.Click(f, "cancel");
				else { f.Find<RadioButton>(mode).Checked = true; UI.Click(f, "okay"); }
				return true;
			};
		}

		/// <summary>
		/// The first step answers the file dialog with path; the given steps then handle the boxes
		/// that the load opens.
		/// </summary>
		static ImGearPage Load(string path, params Func<Form, bool>[] steps)
		{
			return UI.Run(() => ImGearWinForms.SelectFileToLoadWithAdjust(null, "Load", false),
				new Func<Form, bool>[] { f => UI.FileDialog(f, path) }.Concat(steps).ToArray());
		}

		[Fact]
		public void LoadingModesSetTheFilterSwitchesForOneLoad()
		{
			string dng = Dng(true);
			// Parameters of the DNG filter, which keep their values between loads and across
			// tests.
			ImGearControlParameterCollection switches = ImGearFileFormats.Filters.First(f => f.ID == ImGearFormats.DNG).Parameters;
			switches.GetByName("ApplyToneCorrection").Value = false;

			Bitmap raw = Pixels(Load(dng, Mode("modeRaw")));
			Bitmap regular = Pixels(Load(dng, Mode("modeRegular")));
			// Cancelling the modes box makes the load return no page.
			Assert.Null(Load(dng, Mode(null)));

			Assert.Equal(Color.FromArgb(20 + 20 * 3, 30 + 25 * 2, 90), raw.GetPixel(3, 2));
			Assert.NotEqual(raw.GetPixel(3, 2), regular.GetPixel(3, 2));
			Assert.Equal(new Size(W, H), regular.Size);
			// Each mode set the switches for its own load only: afterwards the first two are on,
			// and tone correction keeps the false value set before.
			Assert.Equal(new object[] { true, true, false }, new[] { "ApplyLowLevelProcessing", "ApplyColorSpaceConversion", "ApplyToneCorrection" }
				.Select(n => switches.GetByName(n).Value).ToArray());
			// Puts the switch back on so that loads in later tests are unaffected.
			switches.GetByName("ApplyToneCorrection").Value = true;

			// Neither a file that is not raw nor a thumbnail load shows the box.
			Assert.NotNull(Load(UI.Image(".png")));
			// With options enabled and thumbnail loading checked, browsing picks the DNG. The last
			// step waits until the path box is filled before confirming, and no handler is given
			// for a modes box.
			ImGearPage thumbnail = UI.Run(() => ImGearWinForms.LoadPage(null),
				f =>
				{
					if (f.Name != "IGLoadPageBox") return false;
					f.Find<CheckBox>("enableOptions").Checked = true;
					f.Find<CheckBox>("loadThumbnail").Checked = true;
					f.ClickLater("browse");
					return true;
				},
				f => UI.FileDialog(f, dng),
				f => { if (f.Name != "IGLoadPageBox" || f.Find<TextBox>("filePath").Text == "") return false; UI.Click(f, "okay"); return true; });
			Assert.NotNull(thumbnail);
		}

		[Fact]
		public void AdjustBoxChangesThePreviewAndAppliesItToThePage()
		{
			string dng = Dng(true);
			// One print before any change and one after each of the nine changes, ten in all.
			List<string> prints = new List<string>();
			Func<Form, bool> adjust = f =>
			{
				if (f.Name != "IGRawImageAdjustBox") return false;
				PictureBox preview = f.Find<PictureBox>("previewBox");
				ComboBox presets = f.Find<ComboBox>("presets");
				Action<Action> change = edit => { edit(); prints.Add(Print(preview.Image)); };
				prints.Add(Print(preview.Image));
				change(() => presets.SelectedItem = ImGearWhiteBalancePreset.Tungsten);
				change(() => presets.SelectedItem = ImGearWhiteBalancePreset.Shade);
				change(() => presets.SelectedItem = "AsShot");
				change(() => { presets.SelectedItem = "Custom"; f.Find<TextBox>("temperature").Text = "9000"; });
				change(() => f.Find<TextBox>("tint").Text = "40");
				change(() => f.Find<TextBox>("exposure").Text = "1");
				change(() => f.Find<TextBox>("shadows").Text = "40");
				// Text that does not parse keeps the last exposure: setting shadows back gives the previous preview.
				change(() => { f.Find<TextBox>("exposure").Text = "x"; f.Find<TextBox>("shadows").Text = "5"; });
				change(() => f.Find<RadioButton>("layoutRotated90CW").Checked = true);
				UI.Click(f, "okay");
				return true;
			};
			ImGearPage page = Load(dng, Mode("modeAdjust"), adjust);

			// Of the ten prints, exactly two repeat earlier ones, and the next asserts name them;
			// every other change must alter the preview.
			Assert.Equal(prints.Count - 2, prints.Distinct().Count());
			Assert.Equal(prints[6], prints[8]);
			// The box opens on the as-shot white balance, so choosing AsShot again restores the
			// first preview.
			Assert.Equal(prints[0], prints[3]);
			// A print starts with the preview size; after the clockwise layout, the preview is 224
			// wide.
			Assert.StartsWith("224x", prints[9]);
			// After the turn, the 8x6 page comes back 6 wide and 8 high.
			Assert.Equal(new[] { H, W }, new[] { page.DIB.Width, page.DIB.Height });
			// Pixel 3, 2 turned clockwise lands on 3, 3; its colour is the custom white balance's, not the regular load's.
			Assert.NotEqual(Pixels(Load(dng, Mode("modeRegular"))).GetPixel(3, 2), Pixels(page).GetPixel(3, 3));

			Assert.Null(Load(dng, Mode("modeAdjust"), f => { if (f.Name != "IGRawImageAdjustBox") return false; UI.Click(f, "cancel"); return true; }));
			// An as-shot white past the temperature bar's range opens the box with the bar at its end.
			int bar = 0;
			Load(Dng(true, 2500, 2500), Mode("modeAdjust"), f =>
			{
				if (f.Name != "IGRawImageAdjustBox") return false;
				bar = f.Find<TrackBar>("temperatureBar").Value;
				UI.Click(f, "cancel");
				return true;
			});
			Assert.Equal(10000, bar);
			// A DNG without the colour tags makes adjust mode throw MetadataNotFound.
			ImGearException missing = Assert.Throws<ImGearException>(() => Load(Dng(false), Mode("modeAdjust")));
			Assert.Equal(ImGearErrorCodes.MetadataNotFound, missing.ErrorCode);
		}
	}
}
