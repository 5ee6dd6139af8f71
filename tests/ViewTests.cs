/*
 * Runs the ImageGear page view, magnifier, pan and anti-aliasing dialog on real shown forms and
 * checks what they draw and how they scroll. The helpers build a page whose colour at each point
 * is a known function of its position, and they place the views in a form. They photograph a
 * control with DrawToBitmap and reach protected mouse and key handlers by reflection. Assertions
 * then compare snapshot pixels with Block at page coordinates worked out from zoom, scroll
 * position and centring. Each test hosts its views before setting a page, and the using blocks
 * dispose the form and tools at the end.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using Xunit;

namespace ImageGear.Windows.Forms.Tests
{
	public class ViewTests
	{
		/// <summary>A page of 10x10 blocks, each its own colour (never black), with one black pixel at dot.</summary>
		static ImGearPage BlockPage(int width, int height, Point dot)
		{
			Bitmap bmp = new Bitmap(width, height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					bmp.SetPixel(x, y, Block(x, y));
			// The black dot is written after the loop, so it replaces that pixel's block colour.
			// Block never yields black, so the dot is the page's only black pixel.
			bmp.SetPixel(dot.X, dot.Y, Color.Black);
			// The bitmap goes through a temporary PNG so the page comes from
			// ImGearFileFormats.LoadPage. The using disposes the stream before the finally deletes
			// the file, and the delete runs even if loading throws.
			string path = UI.TempFile(".png");
			bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
			try
			{
				using (FileStream stream = File.OpenRead(path))
					return ImGearFileFormats.LoadPage(stream, 0);
			}
			finally { File.Delete(path); }
		}

		static Color Block(int x, int y)
		{
			// Red rises by 8 every 10 columns and green by 12 every 10 rows, wrapping at 256. Blue
			// stays at 100. For example, (55,75) gives (40,84,100). All pixels in one 10x10 block
			// share a colour, so small offsets inside a block still match.
			return Color.FromArgb(x / 10 * 8 % 256, y / 10 * 12 % 256, 100);
		}

		static Form Host(params ImGearPageView[] views)
		{
			Form form = new Form { ClientSize = new Size(500, 400) };
			// Views are laid left to right from x 0 with a 10 pixel gap. Show followed by DoEvents
			// lets handles and layout exist before bars or pixels are read.
			int left = 0;
			foreach (ImGearPageView view in views)
			{
				view.Left = left;
				left += view.Width + 10;
				form.Controls.Add(view);
			}
			form.Show();
			Application.DoEvents();
			return form;
		}

		static Bitmap Snap(Control view)
		{
			Bitmap shot = new Bitmap(view.Width, view.Height);
			// Snapshot coordinates are the control's own, scroll bars included.
			view.DrawToBitmap(shot, new Rectangle(0, 0, view.Width, view.Height));
			return shot;
		}

		static void Call(object target, string method, params object[] args)
		{
			// Finds the instance method by name whether public or not. If no method matches,
			// GetMethod returns null and the call fails with a NullReferenceException.
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
		}

		static void Mouse(Control c, string what, MouseButtons button, int x, int y)
		{
			// The event uses one click and no wheel delta. DoEvents then drains any messages the
			// handler posted before the test looks at the result.
			Call(c, "OnMouse" + what, new MouseEventArgs(button, 1, x, y, 0));
			Application.DoEvents();
		}

		static void Key(ImGearPageView view, Keys key)
		{
			Message msg = Message.Create(view.Handle, 0x0100, IntPtr.Zero, IntPtr.Zero);
			// Passes the key data straight to ProcessCmdKey. No DoEvents follows, so the scroll
			// change must happen inside that call.
			typeof(ImGearPageView).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { msg, key });
		}

		static Rectangle BlackArea(Bitmap shot)
		{
			int black = Color.Black.ToArgb(), count = 0;
			Rectangle box = Rectangle.Empty;
			for (int y = 0; y < shot.Height; y++)
				for (int x = 0; x < shot.Width; x++)
					if (shot.GetPixel(x, y).ToArgb() == black)
					{
						// The first black pixel starts the box and each later one widens it with
						// Union.
						box = count++ == 0 ? new Rectangle(x, y, 1, 1) : Rectangle.Union(box, new Rectangle(x, y, 1, 1));
					}
			// The count must equal the box area, so the black pixels must form one solid rectangle
			// with no gaps or strays. A shot with no black gives an empty box and passes.
			Assert.Equal(box.Width * box.Height, count);
			return box;
		}

		static Color At(Bitmap shot, int x, int y)
		{
			// Rebuilds the colour from its ARGB value so it compares equal to the FromArgb colours
			// Block returns.
			return Color.FromArgb(shot.GetPixel(x, y).ToArgb());
		}

		[Fact]
		public void PageViewShowsThePageWithBarsAndOverlays()
		{
			ImGearPageView view = new ImGearPageView { Size = new Size(200, 150) };
			using (Form form = Host(view))
			{
				// A 300x200 page in a 200x150 view overflows both ways, so both bars must show.
				view.Page = BlockPage(300, 200, new Point(0, 0));
				// The registered callback and the AfterDraw event both paint over the page. The
				// black square also covers the page's own dot at (0,0).
				view.RegisterAfterDraw(g => g.FillRectangle(Brushes.Black, 0, 0, 5, 5));
				view.AfterDrawEvent += (s, e) => e.graphics.FillRectangle(Brushes.Yellow, 5, 0, 5, 5);
				Bitmap shot = Snap(view);
				Assert.True(view.Find<HScrollBar>("horzScrollBar").Visible);
				Assert.True(view.Find<VScrollBar>("vertScrollBar").Visible);
				Assert.Equal(Block(55, 75), At(shot, 55, 75));
				// At zoom 1 with no scrolling, screen and page pixels coincide. The point
				// (178,128) still lies in the page area inside the bars.
				Assert.Equal(Block(178, 128), At(shot, 178, 128));
				Assert.Equal(Color.Black.ToArgb(), shot.GetPixel(2, 2).ToArgb());
				Assert.Equal(Color.Yellow.ToArgb(), shot.GetPixel(7, 2).ToArgb());

				// Half size fits: after Update the bars go and the page sits centred on the background.
				view.Display.UpdateZoomFrom(new ImGearZoomInfo(0.5, 0.5, true, true));
				view.Update();
				Assert.False(view.Find<HScrollBar>("horzScrollBar").Visible);
				Assert.False(view.Find<VScrollBar>("vertScrollBar").Visible);
				shot = Snap(view);
				Assert.Equal(Color.White.ToArgb(), shot.GetPixel(10, 20).ToArgb());
				// At zoom 0.5 the page is 150x100, centred with offsets (200-150)/2 = 25 and
				// (150-100)/2 = 25. Screen (42,33) therefore shows page (34,16).
				Assert.Equal(Block(2 * (42 - 25), 2 * (33 - 25)), At(shot, 42, 33));
			}
		}

		[Fact]
		public void PageViewScrollsWithBarsArrowKeysAndPageKeys()
		{
			ImGearPageView view = new ImGearPageView { Size = new Size(200, 150) };
			using (Form form = Host(view))
			{
				view.Page = BlockPage(300, 400, new Point(0, 0));
				view.Update();
				HScrollBar bar = view.Find<HScrollBar>("horzScrollBar");
				// A ThumbPosition scroll to 40 must update both the display's position and the
				// bar's value.
				Call(bar, "OnScroll", new ScrollEventArgs(ScrollEventType.ThumbPosition, 40));
				Assert.Equal(40, view.Display.GetScrollInfo(view).Horizontal.Pos);
				Assert.Equal(40, bar.Value);
				// With a horizontal position of 40, screen x 5 shows page x 45.
				Assert.Equal(Block(45, 15), At(Snap(view), 5, 15));

				// While BindArrowKeyScrolling is off, the arrow key leaves the position at 40.
				Key(view, Keys.Right);
				Assert.Equal(40, view.Display.GetScrollInfo(view).Horizontal.Pos);
				view.BindArrowKeyScrolling = true;
				view.HorizontalArrowIncerment = 7;
				view.VerticalArrowIncerment = 3;
				Key(view, Keys.Right);
				Key(view, Keys.Down);
				ImGearScrollInfo info = view.Display.GetScrollInfo(view);
				// Right adds 7 (40 to 47) and Down adds 3 (0 to 3).
				Assert.Equal(47, info.Horizontal.Pos);
				Assert.Equal(3, info.Vertical.Pos);
				Key(view, Keys.Left);
				Key(view, Keys.Up);
				Key(view, Keys.Up);
				info = view.Display.GetScrollInfo(view);
				Assert.Equal(40, info.Horizontal.Pos);
				// Left gives 47-7 = 40. Two Up presses give 3-3-3 = -3, which is clamped to 0.
				Assert.Equal(0, info.Vertical.Pos);

				// The page-key delegates edit the scroll info by ref. Here the vertical Page is
				// 134, so Next goes to 134 and Prior takes off half of it, leaving 67.
				view.NotifyPageDown = (ref ImGearScrollInfo si) => si.Vertical.Pos += si.Vertical.Page;
				view.NotifyPageUp = (ref ImGearScrollInfo si) => si.Vertical.Pos -= si.Vertical.Page / 2;
				Key(view, Keys.Next);
				Assert.Equal(134, view.Display.GetScrollInfo(view).Vertical.Pos);
				Key(view, Keys.Prior);
				Assert.Equal(67, view.Display.GetScrollInfo(view).Vertical.Pos);
				Assert.Equal(67, view.Find<VScrollBar>("vertScrollBar").Value);
			}
		}

		[Fact]
		public void MagnifierPopUpShowsTheZoomedAreaUnderTheMouse()
		{
			ImGearPageView view = new ImGearPageView { Size = new Size(200, 150) };
			using (Form form = Host(view))
			using (ImGearMagnifier magnifier = new ImGearMagnifier())
			{
				// The view shows the page at zoom 2 with no scroll, so view point (100,80) is page
				// (50,40), where the dot is.
				view.Page = BlockPage(300, 200, new Point(50, 40));
				view.Display.UpdateZoomFrom(new ImGearZoomInfo(2, 2, true, true));
				view.Update();
				magnifier.SourceView = view;
				magnifier.PopupWidth = 90;
				magnifier.PopupHeight = 60;
				magnifier.Zoom = 3;
				magnifier.ShapeType = ImGearMagnifierShapeType.Ellipse;

				Mouse(view, "Down", MouseButtons.Left, 100, 80);
				// Single requires exactly one visible form of that type, so a popup left showing
				// would break this lookup.
				Form popup = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "MagnifierPopUp" && f.Visible);
				PictureBox picture = popup.Find<PictureBox>("pictureBox");
				Assert.True(popup.Visible);
				Assert.True(picture.Visible);
				Assert.Equal(new Size(90, 60), popup.Size);
				// The black source pixel, at source zoom 2 times Zoom 3, is a 6x6 square near the middle.
				Rectangle dot = BlackArea((Bitmap)picture.Image);
				Assert.Equal(new Size(6, 6), dot.Size);
				Assert.InRange(dot.X, 35, 55);
				Assert.InRange(dot.Y, 22, 42);
				// With the Ellipse shape, the region leaves out the corner at (2,2) and includes
				// the centre at (45,30).
				Assert.False(popup.Region.IsVisible(2, 2));
				Assert.True(popup.Region.IsVisible(45, 30));

				// Each move shows a new picture; the one it replaces is disposed.
				Image first = picture.Image;
				Mouse(view, "Move", MouseButtons.Left, 120, 90);
				Assert.NotSame(first, picture.Image);
				// GDI+ raises ArgumentException when a disposed Image is read, which shows the old
				// picture was released.
				Assert.Throws<ArgumentException>(() => first.Width);
				Point mouse = view.PointToScreen(new Point(120, 90));
				// The popup is centred on the pointer's screen position, within 1 pixel: Left +
				// 90/2 equals the mouse X.
				Assert.InRange(popup.Left + 45 - mouse.X, -1, 1);
				Assert.InRange(popup.Top + 30 - mouse.Y, -1, 1);
				Mouse(view, "Up", MouseButtons.Left, 120, 90);
				Assert.False(popup.Visible);

				// Zoom is clamped to the range 1 to 500.
				magnifier.Zoom = 0.5f;
				Assert.Equal(1, magnifier.Zoom);
				magnifier.Zoom = 800;
				Assert.Equal(500, magnifier.Zoom);
			}
		}

		[Fact]
		public void MagnifierPopUpPictureFillsThePopUp()
		{
			ImGearPageView view = new ImGearPageView { Size = new Size(200, 150) };
			using (Form form = Host(view))
			using (ImGearMagnifier magnifier = new ImGearMagnifier { PopupWidth = 120, PopupHeight = 90 })
			{
				view.Page = BlockPage(300, 200, new Point(50, 40));
				magnifier.SourceView = view;
				Mouse(view, "Down", MouseButtons.Left, 100, 80);
				Form popup = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "MagnifierPopUp" && f.Visible);
				// The picture box is sized to the full PopupWidth by PopupHeight.
				Assert.Equal(new Size(120, 90), popup.Find<PictureBox>("pictureBox").Size);
				Mouse(view, "Up", MouseButtons.Left, 100, 80);
			}
		}

		[Fact]
		public void MagnifierLinkedModeShowsTheAreaInTheDestination()
		{
			ImGearPageView view = new ImGearPageView { Size = new Size(200, 150) };
			ImGearPageView destination = new ImGearPageView { Size = new Size(160, 120) };
			using (Form form = Host(view, destination))
			using (ImGearMagnifier magnifier = new ImGearMagnifier())
			{
				// The source stays at zoom 1, so view point (100,80) is the dot.
				view.Page = BlockPage(300, 200, new Point(100, 80));
				view.Update();
				magnifier.SourceView = view;
				magnifier.DestinationView = destination;
				magnifier.IsPopUp = false;
				magnifier.Zoom = 2;

				// The press alone fills the destination.
				Mouse(view, "Down", MouseButtons.Left, 100, 80);
				Assert.Same(view.Page, destination.Page);
				Assert.Equal(2, destination.Display.GetZoomInfo(destination).Horizontal.Value);
				Rectangle dot = BlackArea(Snap(destination));
				// The destination shares the source's Page object. At zoom 2 the one-pixel dot
				// becomes 2x2 near the centre of the 160x120 view.
				Assert.Equal(new Size(2, 2), dot.Size);
				Assert.InRange(dot.X, 60, 90);
				Assert.InRange(dot.Y, 40, 70);
				Mouse(view, "Up", MouseButtons.Left, 100, 80);
			}
		}

		[Fact]
		public void PanFramesTheSourceAreaAndScrollsTheSource()
		{
			ImGearPageView source = new ImGearPageView { Size = new Size(100, 80) };
			ImGearPageView destination = new ImGearPageView { Size = new Size(150, 100) };
			ImGearPageView other = new ImGearPageView { Size = new Size(50, 50) };
			using (Form form = Host(source, destination, other))
			using (ImGearPan pan = new ImGearPan())
			{
				source.Page = BlockPage(300, 200, new Point(0, 0));
				source.Update();
				// The source is switched from other to source, so the last check can confirm that
				// other's handlers were unhooked.
				pan.SourceView = other;
				pan.SourceView = source;
				pan.DestinationView = destination;
				pan.PanButton = MouseButtons.Right;
				source.Update();

				// Fitted to its width (zoom 0.5), framing the source's 84x64 client area twice.
				Assert.Equal(0.5, destination.Display.GetZoomInfo(destination).Horizontal.Value);
				Bitmap shot = Snap(destination);
				// The 150-wide destination fits the 300-wide page at 0.5, so screen (112,72) shows
				// page (224,144).
				Assert.Equal(Block(224, 144), At(shot, 112, 72));
				Assert.Equal(Color.LightGreen.ToArgb(), shot.GetPixel(20, 0).ToArgb());
				// The 84x64 client area at 0.5 is 42x32, so the frame's right edge is at x 41.
				Assert.Equal(Color.LightGreen.ToArgb(), shot.GetPixel(41, 20).ToArgb());
				Assert.Equal(Color.LightGreen.ToArgb(), shot.GetPixel(20, 4).ToArgb());
				// Rows 0 and 4 are green but row 2 is not, so the frame is two separate outlines,
				// not a solid band.
				Assert.NotEqual(Color.LightGreen.ToArgb(), shot.GetPixel(20, 2).ToArgb());

				Mouse(destination, "Down", MouseButtons.Right, 75, 50);
				Mouse(destination, "Up", MouseButtons.Right, 75, 50);
				// A right click at destination (75,50) is page (150,100) at zoom 0.5. The source
				// scrolls so that point is at its centre: 150-100/2 = 100 and 100-80/2 = 60.
				ImGearScrollInfo info = source.Display.GetScrollInfo(source);
				Assert.Equal(new[] { 100, 60 }, new[] { info.Horizontal.Pos, info.Vertical.Pos });

				Mouse(source, "Down", MouseButtons.Right, 50, 40);
				Mouse(source, "Move", MouseButtons.Right, 40, 35);
				Mouse(source, "Up", MouseButtons.Right, 40, 35);
				info = source.Display.GetScrollInfo(source);
				// Dragging from (50,40) to (40,35) moves the pointer by (-10,-5). The content
				// follows it, so the scroll position grows by (10,5) to reach (110,65).
				Assert.Equal(new[] { 110, 65 }, new[] { info.Horizontal.Pos, info.Vertical.Pos });

				// The view that was the source before no longer drags it.
				Mouse(other, "Down", MouseButtons.Right, 30, 30);
				Mouse(other, "Move", MouseButtons.Right, 10, 10);
				Mouse(other, "Up", MouseButtons.Right, 10, 10);
				info = source.Display.GetScrollInfo(source);
				Assert.Equal(new[] { 110, 65 }, new[] { info.Horizontal.Pos, info.Vertical.Pos });
			}
		}

		[Fact]
		public void AntiAliasingDialogShowsAndAppliesTheViewsSettings()
		{
			ImGearPageView view = new ImGearPageView { Size = new Size(200, 150) };
			using (Form form = Host(view))
			{
				view.Page = BlockPage(300, 200, new Point(0, 0));
				view.Display.AntiAliasing.Method = ImGearAliasModes.FavorBlack;
				view.Display.AntiAliasing.Threshold = 30;
				view.Display.ColorAntiAliasing.Method = ImGearColorAliasModes.Smoothing;
				view.Display.Resampling.Method = ImGearResampleModes.Bicubic;
				object[] modes = null, shown = null;
				// These values are captured inside the dialog callback and checked after UI.Run
				// returns.
				int threshold = -1, viewThreshold = -1;
				UI.Run(() => new AntiAliasingOptions(view).ShowDialog(), f =>
				{
					ComboBox method = f.Find<ComboBox>("method"), color = f.Find<ComboBox>("colorAAmethod"), resampling = f.Find<ComboBox>("resamplingMethod");
					TrackBar bar = f.Find<TrackBar>("threshold");
					modes = method.Items.Cast<object>().ToArray();
					shown = new[] { method.SelectedItem, color.SelectedItem, resampling.SelectedItem };
					threshold = bar.Value;
					// Read while the dialog is open, this shows that opening the dialog leaves the
					// view's threshold unchanged.
					viewThreshold = view.Display.AntiAliasing.Threshold;
					method.SelectedItem = ImGearAliasModes.ScaleToGray;
					bar.Value = 75;
					// Setting TrackBar.Value in code raises no Scroll event, so OnScroll is called
					// directly to make the dialog pick up 75.
					Call(bar, "OnScroll", EventArgs.Empty);
					color.SelectedItem = ImGearColorAliasModes.None;
					resampling.SelectedItem = ImGearResampleModes.Bilinear;
					UI.Click(f, "close");
					return true;
				});
				// The method combo lists every ImGearAliasModes value in enum order.
				Assert.Equal(Enum.GetValues(typeof(ImGearAliasModes)).Cast<object>(), modes);
				Assert.Equal(new object[] { ImGearAliasModes.FavorBlack, ImGearColorAliasModes.Smoothing, ImGearResampleModes.Bicubic }, shown);
				Assert.Equal(30, threshold);
				Assert.Equal(30, viewThreshold);
				// Once the dialog closes, the view holds every setting chosen in it.
				Assert.Equal(ImGearAliasModes.ScaleToGray, view.Display.AntiAliasing.Method);
				Assert.Equal(75, view.Display.AntiAliasing.Threshold);
				Assert.Equal(ImGearColorAliasModes.None, view.Display.ColorAntiAliasing.Method);
				Assert.Equal(ImGearResampleModes.Bilinear, view.Display.Resampling.Method);
			}
		}
	}
}
