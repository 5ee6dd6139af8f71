/*
 * Tests remote files in the load and save dialogs against a local HTTP server that demands basic
 * credentials. Server serves its Content to GET and records a PUT body. RemoteBox gives the step
 * handlers that fill the remote file box, open the connection box for user and password, and
 * confirm both. MultiPageTiff writes the multi-page TIFF the server hands out, and LoadRemotePage
 * drives Load Page with a page number through the same boxes. Server listens on its own background
 * thread, so each test disposes it to stop.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;
using Xunit;

namespace ImageGear.Windows.Forms.Tests
{
	public class RemoteFilesTests
	{
		/// <summary>Serves Content to GET and keeps the body of a PUT, for user "ann" with password "pw" only.</summary>
		sealed class Server : IDisposable
		{
			readonly HttpListener listener = new HttpListener();
			public readonly string Url;
			/// <summary>
			/// Public and writable so that a test can change what later GETs return while the
			/// server runs.
			/// </summary>
			public byte[] Content;
			/// <summary>
			/// Body of the last authorised PUT; null until one arrives.
			/// </summary>
			public byte[] Put;

			public Server(byte[] content)
			{
				Content = content;
				// Binding to port 0 lets the system pick a free port, which is read and then
				// released for HttpListener to take.
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				Url = "http://127.0.0.1:" + port + "/image";
				// The prefix covers the whole port, so any path reaches Serve, not only /image.
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				// A background thread, so a server left running does not keep the test process
				// alive.
				new Thread(Serve) { IsBackground = true }.Start();
			}

			void Serve()
			{
				// The header value a valid request must carry: "Basic" and the base64 of
				// user:password.
				string expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("ann:pw"));
				while (true)
				{
					HttpListenerContext c;
					// GetContext throws once Dispose closes the listener, which ends the loop and
					// the thread.
					try { c = listener.GetContext(); } catch { return; }
					MemoryStream body = new MemoryStream();
					// The body is drained before answering, for every request.
					c.Request.InputStream.CopyTo(body);
					if (c.Request.Headers["Authorization"] != expected)
					{
						// Wrong or missing credentials get 401 with a Basic challenge, so the
						// client can answer with its credentials. A wrong password ends in the
						// WebException the load test expects.
						c.Response.StatusCode = 401;
						c.Response.AddHeader("WWW-Authenticate", "Basic realm=\"test\"");
					}
					else if (c.Request.HttpMethod == "PUT")
						Put = body.ToArray();
					else
						c.Response.OutputStream.Write(Content, 0, Content.Length);
					// Closing the response sends it; an authorised PUT gets an empty reply with
					// the default status.
					c.Response.Close();
				}
			}

			public void Dispose() { listener.Close(); }
		}

		/// <summary>Fills the remote file box: URL, then "Advanced ..." with the given user and password.</summary>
		static Func<Form, bool>[] RemoteBox(string url, string user, string password, bool webStream = true)
		{
			// Three steps in order. The first fills the URL and opens Advanced. The second sets
			// the user, password and stream choice and confirms. The third confirms the remote
			// file box once the connection box has closed.
			return new Func<Form, bool>[]
			{
				f =>
				{
					if (f.Name != "IGRemoteFileBox") return false;
					f.Find<TextBox>("path").Text = url;
					f.ClickLater("advanced");
					return true;
				},
				f =>
				{
					if (f.Name != "IGConnectionBox") return false;
					f.Find<TextBox>("userName").Text = user;
					f.Find<TextBox>("password").Text = password;
					f.Find<RadioButton>(webStream ? "useImGearWebStream" : "useWebResponseStream").Checked = true;
					UI.Click(f, "okay");
					return true;
				},
				f => { if (f.Name != "IGRemoteFileBox") return false; UI.Click(f, "okay"); return true; },
			};
		}

		[Fact]
		public void ChooseRemoteFileToLoadKeepsUrlAndConnectionSettings()
		{
			// Each flag starts opposite to its expected value, so a handler that never runs fails
			// the asserts.
			bool okEmpty = true, formatsEnabled = true, keptChoice = false;
			ImGearLoadingSelection chosen = UI.Run(() => ImGearWinForms.SelectRemoteFileToLoad(null, "Remote"),
				f =>
				{
					if (f.Name != "IGRemoteFileBox") return false;
					// Read before the path is typed: OK must be off while the path is empty.
					okEmpty = f.Find<Button>("okay").Enabled;
					formatsEnabled = f.Find<ComboBox>("formatsBox").Enabled;
					f.Find<TextBox>("path").Text = "http://127.0.0.1:1/a.tif";
					f.ClickLater("advanced");
					return true;
				},
				f =>
				{
					if (f.Name != "IGConnectionBox") return false;
					f.Find<TextBox>("userName").Text = "ann";
					f.Find<TextBox>("password").Text = "pw";
					f.Find<TextBox>("domain").Text = "dom";
					f.Find<CheckBox>("useProxy").Checked = true;
					f.Find<TextBox>("proxyAddress").Text = "127.0.0.1";
					f.Find<TextBox>("proxyPort").Text = "3128";
					f.Find<RadioButton>("useWebResponseStream").Checked = true;
					UI.Click(f, "okay");
					return true;
				},
				f => { if (f.Name != "IGRemoteFileBox") return false; f.ClickLater("advanced"); return true; },
				f =>
				{
					if (f.Name != "IGConnectionBox") return false;
					keptChoice = f.Find<RadioButton>("useWebResponseStream").Checked;
					UI.Click(f, "okay");
					return true;
				},
				f => { if (f.Name != "IGRemoteFileBox") return false; UI.Click(f, "okay"); return true; });

			Assert.False(okEmpty);
			Assert.False(formatsEnabled);
			Assert.True(keptChoice);
			ImGearRemoteFile file = Assert.IsType<ImGearRemoteFile>(chosen.File);
			Assert.Equal("http://127.0.0.1:1/a.tif", file.Path);
			// The proxy port text comes back as the number 3128, and choosing the web response
			// stream turns UseImGearWebStream off.
			Assert.Equal(new object[] { "ann", "pw", "dom", true, "127.0.0.1", 3128, false },
				new object[] { file.UserName, file.Password, file.Domain, file.UseProxy, file.ProxyAddress, file.ProxyPort, file.UseImGearWebStream });
			// Loading chooses no format in this box, so the selection's format is unknown.
			Assert.Equal(ImGearFormats.UNKNOWN, chosen.Format);

			// With the remote flag, SelectFileToLoad opens the remote box, and cancelling it
			// returns null.
			Assert.Null(UI.Run(() => ImGearWinForms.SelectFileToLoad(null, "Remote", true),
				f => { if (f.Name != "IGRemoteFileBox") return false; UI.Click(f, "cancel"); return true; }));
		}

		/// <summary>Selects the first entry of the box's format list that names the given format.</summary>
		static void ChooseFormat(Form f, string name)
		{
			ComboBox formats = f.Find<ComboBox>("formatsBox");
			// FindIndex gives -1 when no entry matches, and index -1 leaves the combo box with no
			// selection.
			formats.SelectedIndex = formats.Items.Cast<object>().ToList().FindIndex(o => o.ToString().ToUpperInvariant().Contains(name));
		}

		[Fact]
		public void ChooseRemoteTargetToSaveGivesUrlAndChosenFormat()
		{
			ImGearPage page = UI.LoadPage(UI.Image(".png"));
			bool formatsEnabled = false;
			ImGearSavingSelection chosen = UI.Run(() => ImGearWinForms.SelectFileToSave(null, "Remote", page, true),
				f =>
				{
					if (f.Name != "IGRemoteFileBox") return false;
					// Unlike loading, saving lets the format be chosen.
					formatsEnabled = f.Find<ComboBox>("formatsBox").Enabled;
					ChooseFormat(f, "BMP");
					f.Find<TextBox>("path").Text = "http://127.0.0.1:1/out";
					UI.Click(f, "okay");
					return true;
				});
			Assert.True(formatsEnabled);
			Assert.Equal("http://127.0.0.1:1/out", chosen.File.Path);
			Assert.Equal(ImGearSavingFormats.BMP, chosen.Format);
		}

		[Fact]
		public void LoadRemoteFileWithAdjustDownloadsTheFirstPage()
		{
			// Two pages, 33x21 then 5x7; only the first page's size is expected back.
			using (Server server = new Server(MultiPageTiff(new Size(33, 21), new Size(5, 7))))
			{
				ImGearPage page = UI.Run(() => ImGearWinForms.SelectFileToLoadWithAdjust(null, "Remote", true),
					RemoteBox(server.Url, "ann", "pw"));
				Assert.Equal(new[] { 33, 21 }, new[] { page.DIB.Width, page.DIB.Height });
			}
		}

		/// <summary>Runs Load Page on a remote URL with the given page number, user and stream choice.</summary>
		static ImGearPage LoadRemotePage(string url, int pageNumber, string password, bool webStream)
		{
			// Steps run in order: choose the remote type, set the page number and browse, fill the
			// remote and connection boxes, then confirm the Load Page box.
			return UI.Run(() => ImGearWinForms.LoadPage(null),
				new Func<Form, bool>[]
				{
					f =>
					{
						if (f.Name != "IGLoadPageBox") return false;
						f.Find<RadioButton>("remoteType").Checked = true;
						f.Find<NumericUpDown>("pageNumber").Text = pageNumber.ToString();
						f.ClickLater("browse");
						return true;
					}
				}.Concat(RemoteBox(url, "ann", password, webStream)).Concat(new Func<Form, bool>[]
				{
					f => { if (f.Name != "IGLoadPageBox") return false; UI.Click(f, "okay"); return true; }
				}).ToArray());
		}

		/// <summary>An uncompressed RGB TIFF at 72 dpi, written byte by byte, with one page of each size (libgdiplus cannot add pages).</summary>
		static byte[] MultiPageTiff(params Size[] sizes)
		{
			MemoryStream tiff = new MemoryStream();
			BinaryWriter w = new BinaryWriter(tiff);
			w.Write(new[] { (byte)'I', (byte)'I' });
			w.Write((short)42);
			w.Write(8);
			for (int p = 0; p < sizes.Length; p++)
			{
				// Each directory has 11 entries, so it takes 2 + 132 + 4 bytes. The 72/1
				// resolution rational follows it at dpi, and the pixels follow that: for the first
				// page, at 8, dpi = 146 and pixels = 154.
				int dpi = (int)tiff.Position + 2 + 11 * 12 + 4, pixels = dpi + 8, length = 3 * sizes[p].Width * sizes[p].Height;
				// tag, type (4 LONG, 5 RATIONAL at an offset), value
				int[,] tags = { { 256, 4, sizes[p].Width }, { 257, 4, sizes[p].Height }, { 258, 4, 8 }, { 259, 4, 1 },
					{ 262, 4, 2 }, { 273, 4, pixels }, { 277, 4, 3 }, { 278, 4, sizes[p].Height }, { 279, 4, length },
					{ 282, 5, dpi }, { 283, 5, dpi } };
				w.Write((short)tags.GetLength(0));
				for (int t = 0; t < tags.GetLength(0); t++)
				{
					w.Write((short)tags[t, 0]);
					w.Write((short)tags[t, 1]);
					w.Write(1);
					w.Write(tags[t, 2]);
				}
				// Pixel data is padded to an even length so that the next directory starts on a
				// word boundary. For 33x21, length 2079 pads to 2080, and the next directory is at
				// 4234.
				int next = pixels + length + length % 2;
				// The last page ends the chain with 0.
				w.Write(p + 1 < sizes.Length ? next : 0);
				// The rational 72/1, shared by both resolution entries.
				w.Write(72);
				w.Write(1);
				// Each page is one flat grey whose level depends on the page index, so the pages
				// differ.
				w.Write(Enumerable.Repeat((byte)(60 * p), length + length % 2).ToArray());
			}
			return tiff.ToArray();
		}

		[Fact]
		public void LoadPageFromUrlThroughEitherStreamAndRefusedCredentials()
		{
			using (Server server = new Server(MultiPageTiff(new Size(20, 10), new Size(12, 34))))
			{
				// Page number 1 selects the second page, 12x34.
				ImGearPage second = LoadRemotePage(server.Url, 1, "pw", true);
				Assert.Equal(new[] { 12, 34 }, new[] { second.DIB.Width, second.DIB.Height });

				// The same URL now serves a PNG, read through the plain web response stream.
				server.Content = File.ReadAllBytes(UI.Image(".png", 17, 9));
				ImGearPage direct = LoadRemotePage(server.Url, 0, "pw", false);
				Assert.Equal(new[] { 17, 9 }, new[] { direct.DIB.Width, direct.DIB.Height });

				// A wrong password brings the 401 to the caller as a WebException.
				WebException refused = Assert.Throws<WebException>(() => LoadRemotePage(server.Url, 0, "wrong", true));
				Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
			}
		}

		[Fact]
		public void SavePageToUrlPutsTheEncodedPage()
		{
			ImGearPage page = UI.LoadPage(UI.Image(".bmp", 26, 14));
			using (Server server = new Server(new byte[0]))
			{
				bool saved = UI.Run(() => ImGearWinForms.SavePage(null, page),
					new Func<Form, bool>[]
					{
						f =>
						{
							if (f.Name != "IGSavePageBox") return false;
							f.Find<RadioButton>("remoteType").Checked = true;
							f.ClickLater("browse");
							return true;
						},
						f =>
						{
							if (f.Name != "IGRemoteFileBox") return false;
							ChooseFormat(f, "PNG");
							return true;
						}
					}.Concat(RemoteBox(server.Url, "ann", "pw")).Concat(new Func<Form, bool>[]
					{
						// A local file chosen in between, in another format, is left behind by switching back.
						f =>
						{
							if (f.Name != "IGSavePageBox") return false;
							f.Find<RadioButton>("localType").Checked = true;
							f.ClickLater("browse");
							return true;
						},
						f => UI.FileDialog(f, UI.TempFile(".bmp"), "Windows Bitmap"),
						f =>
						{
							// Waits until the chosen local path is in the box, then switches back
							// to remote and saves.
							if (f.Name != "IGSavePageBox" || !f.Find<TextBox>("filePath").Text.EndsWith(".bmp")) return false;
							f.Find<RadioButton>("remoteType").Checked = true;
							UI.Click(f, "okay");
							return true;
						}
					}).ToArray());
				Assert.True(saved);
				// The body of the authorised PUT must decode as the PNG chosen for the remote
				// target, not as the local BMP.
				using (Bitmap arrived = new Bitmap(new MemoryStream(server.Put)))
				{
					Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, arrived.RawFormat);
					Assert.Equal(new Size(26, 14), arrived.Size);
					// The corner colours of the source image arrive unchanged.
					Assert.Equal(Color.Blue.ToArgb(), arrived.GetPixel(0, 0).ToArgb());
					Assert.Equal(Color.Red.ToArgb(), arrived.GetPixel(25, 13).ToArgb());
				}
			}
		}
	}
}
