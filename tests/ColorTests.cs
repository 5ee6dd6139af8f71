/*
 * Tests colour books (adding .acb files, then listing, showing, deleting and remembering them),
 * the prompt for spot colours that no book defines, the colour profile settings dialog and the
 * colour mismatch prompt. These features share static state: the book list in ImGearColorBooks,
 * the profile state in ImGearColorProfileManager and the INI file beside the library. The
 * constructor and Dispose therefore put all three back before and after each test. Acb writes the
 * small book files the tests load. Press and Message build UI.Run steps that act on one named
 * dialog or on a message box and return false for every other form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ImageGear.Core;
using Xunit;

namespace ImageGear.Windows.Forms.Tests
{
	public class ColorTests : IDisposable
	{
		/// <summary>The library's settings file: its own name with ".ini", beside it.</summary>
		static readonly string Ini = Path.ChangeExtension(typeof(ImGearColorBookSettings).Assembly.Location, ".ini");

		public ColorTests() { Reset(); }
		public void Dispose() { Reset(); }

		static void Reset()
		{
			// Deleting the INI drops books and settings remembered by an earlier test.
			File.Delete(Ini);
			ImGearColorBooks.Initialize(null);
			ImGearColorProfileManager.EnableProfiles = false;
			ImGearColorProfileManager.RenderingIntent = default(ImGearRenderingIntents);
			ImGearColorProfileManager.CmykProfile = null;
			ImGearColorProfileManager.RgbProfile = null;
		}

		/// <summary>Writes an .acb colour book (space 0 RGB, 2 CMYK, 7 Lab) with one colour.</summary>
		static string Acb(string title, int space, string name, string code, params byte[] value)
		{
			// The file holds, big-endian: "8BCB"; the numbers 1 and 3000 + space; the title,
			// prefix, postfix and description as UTF-16 strings, each after a four-byte length;
			// four 16-bit numbers ending with the space; then the colour's name, its code and its
			// component bytes as given.
			string path = UI.TempFile(".acb");
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				Action<int> u16 = v => w.Write(new[] { (byte)(v >> 8), (byte)v });
				Action<string> text = t => { w.Write(new byte[] { 0, 0, 0, (byte)t.Length }); w.Write(Encoding.BigEndianUnicode.GetBytes(t)); };
				w.Write(Encoding.ASCII.GetBytes("8BCB"));
				u16(1); u16(3000 + space);
				text(title); text("pre-"); text("-post"); text("about " + title);
				u16(1); u16(1); u16(0); u16(space);
				text(name); w.Write(Encoding.ASCII.GetBytes(code)); w.Write(value);
			}
			return path;
		}

		/// <summary>A step that presses a button of the named form once the current tick is over (it may open a modal dialog).</summary>
		static Func<Form, bool> Press(string form, string button, Action<Form> before = null)
		{
			return f =>
			{
				// Any other form gets false and is left untouched.
				if (f.Name != form) return false;
				// before runs on the form ahead of the click.
				before?.Invoke(f);
				f.ClickLater(button);
				return true;
			};
		}

		/// <summary>A step that reads a message box's text into a holder and closes it.</summary>
		static Func<Form, bool> Message(string[] holder)
		{
			return f =>
			{
				if (f.GetType().Name != "MessageBoxForm") return false;
				// The text is read by reflection from the form's non-public msgbox_text field, so
				// only a MessageBoxForm with that field matches.
				holder[0] = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
				f.Close();
				return true;
			};
		}

		[Fact]
		public void ColorBooksAreAddedListedShownDeletedAndRemembered()
		{
			string reds = Acb("Reds", 0, "Red", "00001R", 200, 30, 40);
			// Reds is in RGB. Greys is in Lab, with a title in the "$$$/.../title=" form, which
			// the dialog lists as "Greys".
			string greys = Acb("$$$/colorbook/Greys/title=Greys", 7, "Grey", "00001G", 128, 128, 128);
			string bad = UI.TempFile(".acb");
			// This file holds nothing but the signature, so adding it fails and the report names
			// it with an error, while the other two files are still added.
			File.WriteAllText(bad, "8BCB and nothing else");
			// This mode is stored in the INI now, so the end of the test can check that the books
			// dialog leaves it there.
			ImGearColorProfileSettings.SetActivationMode(ImGearColorProfileActivationMode.Enable);
			string[] report = new string[1], listed = null, left = null;
			string shown = null;
			using (ImGearPageView view = new ImGearPageView())
				UI.Run(() => { using (ImGearColorBookSettings box = new ImGearColorBookSettings(view)) box.ShowDialog(); },
					Press("ImGearColorBookSettings", "buttonBrowse"),
					f => UI.FileDialog(f, "\"" + reds + "\" \"" + bad + "\" \"" + greys + "\""),
					Message(report),
					Press("ImGearColorBookSettings", "buttonColorBookProperties", f =>
					{
						ListBox list = f.Find<ListBox>("listBoxColorBooks");
						listed = list.Items.Cast<string>().ToArray();
						// Selecting Reds makes the properties dialog show its title.
						list.SetSelected(Array.IndexOf(listed, "Reds"), true);
					}),
					f => { if (f.Name != "ImGearColorBookProperties") return false; shown = f.Find<Label>("labelTitle").Text; f.Close(); return true; },
					f =>
					{
						if (f.Name != "ImGearColorBookSettings") return false;
						// Delete removes Reds, which is still selected.
						UI.Click(f, "buttonDelete");
						left = f.Find<ListBox>("listBoxColorBooks").Items.Cast<string>().ToArray();
						UI.Click(f, "buttonDone");
						return true;
					});
			Assert.Contains(bad + " Error during color book adding.", report[0]);
			Assert.Contains(reds + " The specified color book has been added.", report[0]);
			Assert.Equal(new[] { "Greys", "Reds" }, listed.OrderBy(t => t));
			Assert.Equal("Reds", shown);
			Assert.Equal(new[] { "Greys" }, left);

			// Starting the book list afresh and loading from the INI gives back only Greys, from
			// its own file, since Done stored what the dialog kept.
			ImGearColorBooks.Initialize(null);
			ImGearColorBookSettings.InitializeColorBooks();
			Assert.Equal(new[] { "Greys" }, ImGearColorBooks.GetAllBooks().Select(b => b.Title));
			Assert.Equal(greys, ImGearColorBooks.GetAllBooks()[0].FileName);
			// Closing the books dialog keeps the other settings of the INI file.
			Assert.Equal(ImGearColorProfileActivationMode.Enable, ImGearColorProfileSettings.GetActivationMode());
		}

		[Fact]
		public void BookPropertiesShowTextsAndSwatchesFromRgbLabAndCmyk()
		{
			// There is one book per colour space: RGB, Lab and CMYK.
			string[] files =
			{
				Acb("Reds", 0, "Red", "00001R", 200, 30, 40),
				Acb("Greys", 7, "Grey", "00001G", 128, 128, 128),
				Acb("Inks", 2, "Cyan", "00001C", 0, 255, 255, 255),
			};
			Color[] swatches = new Color[3];
			for (int i = 0; i < 3; i++)
			{
				// Each added book's index follows the ones before it, since the constructor's
				// reset left no books.
				Assert.Equal(i, ImGearColorBooks.AddBookFromFile(files[i]));
				using (ImGearColorBookProperties box = new ImGearColorBookProperties(ImGearColorBooks.GetByIndex(i)))
				{
					// The dialog is shown without blocking and pumped once, so the labels and list
					// are filled and drawn before they are read.
					box.Show();
					Application.DoEvents();
					if (i == 0)
						Assert.Equal(new[] { "Reds", "pre-", "-post", "about Reds" },
							new[] { "labelTitle", "labelPrefix", "labelPostfix", "labelDescription" }.Select(n => box.Find<Label>(n).Text));
					ListBox list = box.Find<ListBox>("listBox1");
					Assert.Equal(new[] { new[] { "Red" }, new[] { "Grey" }, new[] { "Cyan" } }[i], list.Items.Cast<string>());
					using (Bitmap shot = new Bitmap(list.Width, list.Height))
					{
						list.DrawToBitmap(shot, new Rectangle(0, 0, list.Width, list.Height));
						Rectangle item = list.GetItemRectangle(0);
						// This samples 4 pixels into the first row at half its height, where the
						// asserts expect that colour's swatch.
						swatches[i] = shot.GetPixel(item.X + 4, item.Y + item.Height / 2);
					}
				}
			}
			Assert.Equal(Color.FromArgb(200, 30, 40).ToArgb(), swatches[0].ToArgb());
			Assert.InRange(swatches[1].R, 40, 55); // L 50: CBP draws Lab as linear light
			Assert.InRange(Math.Abs(swatches[1].R - swatches[1].G) + Math.Abs(swatches[1].G - swatches[1].B), 0, 12);
			// The CMYK bytes 0, 255, 255, 255 of Inks draw as cyan, (0, 255, 255).
			Assert.Equal(Color.FromArgb(0, 255, 255).ToArgb(), swatches[2].ToArgb());
		}

		[Fact]
		public void MissingSpotColorsAreBrowsedDefinedOrIgnored()
		{
			// No book is loaded for this vendor, so the page's spot colour 17 is missing and the
			// check opens ImGearSpotColorsMissingBox.
			ImGearSpotColorVendorID vendor = (ImGearSpotColorVendorID)3002;
			ImGearPage page = new ImGearRasterPage(new Bitmap(8, 8), new ImGearExtraChannelInfo[] { new ImGearSpotChannelInfo(vendor, 17),
				new ImGearColorChannelInfo(new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new ImGearPixel(3, 8)) });
			bool books = false;
			UI.Run(() => ImGearColorBookSettings.CheckForSpotColors(page),
				Press("ImGearSpotColorsMissingBox", "browseBtn"),
				f => { if (f.Name != "ImGearColorBookSettings") return false; books = true; UI.Click(f, "buttonDone"); return true; });
			Assert.True(books);

			// A cancelled colour choice defines no colour.
			UI.Run(() => ImGearColorBookSettings.CheckForSpotColors(page),
				Press("ImGearSpotColorsMissingBox", "defineColorsBtn"),
				Message(new string[1]),
				f =>
				{
					if (f.Text != "Color") return false;
					UI.All<Button>(f).First(b => b.Text == "Cancel").PerformClick();
					return true;
				});
			Assert.Null(ImGearColorBooks.Get(ImGearSpotColorVendorID.IG_SPOT_COLOR_VENDOR_CUSTOM).Get(17));

			string[] asked = new string[1];
			Color chosen = Color.Empty;
			UI.Run(() => ImGearColorBookSettings.CheckForSpotColors(page),
				Press("ImGearSpotColorsMissingBox", "defineColorsBtn"),
				Message(asked),
				f =>
				{
					if (f.Text != "Color") return false;
					// This is the sixth small swatch of the colour dialog. Its colour is read from
					// a non-public field, and it is clicked by invoking its protected OnClick.
					Control swatch = UI.All<Control>(f).Where(c => c.GetType().Name == "SmallColorControl").ElementAt(5);
					chosen = (Color)swatch.GetType().GetField("internalcolor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(swatch);
					swatch.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(swatch, new object[] { EventArgs.Empty });
					UI.All<Button>(f).First(b => b.Text == "OK").PerformClick();
					return true;
				});
			Assert.Contains("Vendor ID 3002 and Color ID 17", asked[0]);
			// The defined colour goes to the custom vendor's book under the page's colour id 17,
			// holding the RGB of the clicked swatch.
			ImGearColorBookColor defined = ImGearColorBooks.Get(ImGearSpotColorVendorID.IG_SPOT_COLOR_VENDOR_CUSTOM).Get(17);
			Assert.Equal("User Color 17", defined.Name);
			ImGearPixel value = defined.GetColorValueCopy();
			Assert.Equal(new int[] { chosen.R, chosen.G, chosen.B }, new[] { value[0], value[1], value[2] });
			// The custom colour now stands for the page's spot colour: nothing is asked.
			UI.Run(() => ImGearColorBookSettings.CheckForSpotColors(page));

			// This is another missing colour, id 99. Ticking ignore and pressing OK stores the
			// choice in the INI, and the check that follows asks nothing.
			ImGearPage other = new ImGearRasterPage(new Bitmap(8, 8), new ImGearExtraChannelInfo[] { new ImGearSpotChannelInfo(vendor, 99) });
			UI.Run(() => ImGearColorBookSettings.CheckForSpotColors(other),
				Press("ImGearSpotColorsMissingBox", "btnOK", f => f.Find<CheckBox>("chkIgnoreUnknownSpotColors").Checked = true));
			Assert.Contains("Ignore Unknown Spot Colors=1", File.ReadAllText(Ini));
			UI.Run(() => ImGearColorBookSettings.CheckForSpotColors(other));
		}

		[Fact]
		public void ProfileSettingsPreviewRememberDefaultsAndCancel()
		{
			string cmyk = UI.TempFile(".icm"), rgb = UI.TempFile(".icm");
			// The bundled profiles are copied under new temp names, so the stored paths can be
			// told apart from the defaults that the Reset button fills in.
			File.Copy("ig_cmyk_profile.icm", cmyk);
			File.Copy("ig_rgb_profile.icm", rgb);
			ImGearRenderingIntents saturation = ImGearRenderingIntents.Saturation;
			bool previewed = false;
			using (ImGearPageView view = new ImGearPageView())
			{
				UI.Run(() => { using (ImGearColorProfileSettings box = new ImGearColorProfileSettings(view)) box.ShowDialog(); },
					Press("ImGearColorProfileSettings", "cmdCmykBrowse", f =>
					{
						// Checking Enable and choosing an intent reach ImGearColorProfileManager
						// while the dialog is still open.
						f.Find<CheckBox>("chkEnableProfiles").Checked = true;
						f.Find<ComboBox>("cmbRenderingIntents").SelectedItem = saturation;
						previewed = ImGearColorProfileManager.EnableProfiles && ImGearColorProfileManager.RenderingIntent == saturation;
					}),
					f => UI.FileDialog(f, cmyk),
					Press("ImGearColorProfileSettings", "cmdRgbBrowse"),
					f => UI.FileDialog(f, rgb),
					Press("ImGearColorProfileSettings", "okay"));
				Assert.True(previewed);
				// OK stores the intent, both paths and the mode.
				string ini = File.ReadAllText(Ini);
				foreach (string line in new[] { "ColorProfileIntent=Saturation", "CMYKColorProfilePath=" + cmyk, "RGBColorProfilePath=" + rgb, "ColorProfileMode=Enable" })
					Assert.Contains(line, ini);

				string[] defaults = null;
				bool offInPreview = false;
				UI.Run(() => { using (ImGearColorProfileSettings box = new ImGearColorProfileSettings(view)) box.ShowDialog(); },
					Press("ImGearColorProfileSettings", "cancel", f =>
					{
						// Reset fills in the default profile files and intent, and unchecking
						// Enable turns profiles off at once. Cancel then puts back the saved
						// state, which the asserts below check.
						UI.Click(f, "cmdReset");
						defaults = new[] { f.Find<TextBox>("txtCmykProfile").Text, f.Find<TextBox>("txtRgbProfile").Text, f.Find<ComboBox>("cmbRenderingIntents").SelectedItem.ToString() };
						f.Find<CheckBox>("chkEnableProfiles").Checked = false;
						offInPreview = !ImGearColorProfileManager.EnableProfiles && ImGearColorProfileManager.RenderingIntent == default(ImGearRenderingIntents);
					}));
				Assert.Equal(new[] { "ig_cmyk_profile.icm", "ig_rgb_profile.icm", default(ImGearRenderingIntents).ToString() },
					defaults.Select(Path.GetFileName));
				Assert.True(offInPreview);
				Assert.True(ImGearColorProfileManager.EnableProfiles);
				Assert.Equal(saturation, ImGearColorProfileManager.RenderingIntent);

				string[] paths = null;
				// Opening the dialog once more shows the stored paths, since Reset was cancelled.
				UI.Run(() => { using (ImGearColorProfileSettings box = new ImGearColorProfileSettings(view)) box.ShowDialog(); },
					f => { if (f.Name != "ImGearColorProfileSettings") return false; paths = new[] { f.Find<TextBox>("txtCmykProfile").Text, f.Find<TextBox>("txtRgbProfile").Text }; f.Close(); return true; });
				Assert.Equal(new[] { cmyk, rgb }, paths);
			}
		}

		[Fact]
		public void ColorMismatchAsksForColorPagesUntilAChoiceIsStored()
		{
			// These are a colour PNG and a palette GIF, loaded by the UI helpers.
			ImGearPage color = UI.LoadPage(UI.Image(".png")), palette = UI.LoadPage(UI.Image(".gif"));
			string junk = UI.TempFile(".icm");
			File.WriteAllText(junk, "not a profile");
			// The INI names a CMYK profile that is not a profile, so turning profiles on fails.
			File.WriteAllText(Ini, "[ColorProfiles]\nCMYKColorProfilePath=" + junk + "\n");
			string[] failure = new string[1];
			// Yes tries to turn profiles on; after the failure message they stay off and no mode
			// is stored.
			UI.Run(() => ImGearColorProfileSettings.CheckColorMismatch(color),
				Press("ImGearColorProfileActivationCheck", "btnYes"),
				Message(failure));
			Assert.StartsWith("Could not initialize color profiles.", failure[0]);
			Assert.False(ImGearColorProfileManager.EnableProfiles);
			Assert.Equal(ImGearColorProfileActivationMode.Undefined, ImGearColorProfileSettings.GetActivationMode());

			File.Delete(Ini);
			// Without the INI the default profiles load, and ticking Remember stores Enable.
			UI.Run(() => ImGearColorProfileSettings.CheckColorMismatch(color),
				Press("ImGearColorProfileActivationCheck", "btnYes", f => f.Find<CheckBox>("chkRemember").Checked = true));
			Assert.True(ImGearColorProfileManager.EnableProfiles);
			Assert.NotNull(ImGearColorProfileManager.CmykProfile);
			Assert.NotNull(ImGearColorProfileManager.RgbProfile);
			Assert.Equal(ImGearColorProfileActivationMode.Enable, ImGearColorProfileSettings.GetActivationMode());

			// With Enable stored, the check asks nothing, even though profiles were turned off.
			ImGearColorProfileManager.EnableProfiles = false;
			UI.Run(() => ImGearColorProfileSettings.CheckColorMismatch(color));
			// With the mode undefined again, the palette page raises no prompt either; its base
			// colour space is Palette, as the last line checks.
			ImGearColorProfileSettings.SetActivationMode(ImGearColorProfileActivationMode.Undefined);
			UI.Run(() => ImGearColorProfileSettings.CheckColorMismatch(palette));
			Assert.Equal(ImGearColorSpaceIDs.Palette, palette.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BaseMask);
		}
	}
}
