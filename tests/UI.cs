using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ImageGear.Windows.Forms.Tests.RemoteFirst", "ImageGear.Windows.Forms.Tests")]

namespace ImageGear.Windows.Forms.Tests
{
	/// <summary>
	/// Runs the remote-file tests first: under Mono, after the other classes have run in the same process,
	/// a local HttpListener sometimes never receives the library's request (the call times out).
	/// </summary>
	public class RemoteFirst : ITestCollectionOrderer
	{
		public System.Collections.Generic.IEnumerable<ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<ITestCollection> collections)
		{
			return collections.OrderBy(c => c.DisplayName.Contains("RemoteFilesTests") ? 0 : 1);
		}
	}

	/// <summary>Drives modal dialogs from a timer, as a user would.</summary>
	internal static class UI
	{
		/// <summary>
		/// Runs <paramref name="call"/>; each step gets the newest open form on a timer tick and
		/// returns true when it has done its part (false: its form is not up yet).
		/// </summary>
		public static T Run<T>(Func<T> call, params Func<Form, bool>[] steps)
		{
			int next = 0;
			Exception failure = null;
			DateTime deadline = DateTime.Now.AddSeconds(30);
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
				try
				{
					if (next < steps.Length && top != null && steps[next](top))
						next++;
				}
				catch (Exception ex) { failure = failure ?? ex; next = steps.Length; }
				if ((failure != null || DateTime.Now > deadline) && top != null && top.Modal)
				{
					failure = failure ?? new TimeoutException("dialog left open: " + top.Text);
					top.Close();
				}
			};
			timer.Start();
			try
			{
				T result = call();
				if (failure != null) throw new Exception("step failed", failure);
				Assert.Equal(steps.Length, next);
				return result;
			}
			finally { timer.Stop(); timer.Dispose(); }
		}

		public static void Run(Action call, params Func<Form, bool>[] steps)
		{
			Run<bool>(() => { call(); return true; }, steps);
		}

		public static T Find<T>(this Control parent, string name) where T : Control
		{
			Control[] found = parent.Controls.Find(name, true);
			Assert.True(found.Length > 0, "no control " + name + " in " + parent.Name);
			return (T)found[0];
		}

		public static void Click(this Control parent, string name)
		{
			parent.Find<Button>(name).PerformClick();
		}

		/// <summary>Clicks a button once this step has returned, so that a dialog it opens can be filled by a next step.</summary>
		public static void ClickLater(this Form f, string name)
		{
			f.BeginInvoke((Action)(() => Click(f, name)));
		}

		/// <summary>A page of an image file, loaded through the stand-in as a calling program loads one.</summary>
		public static ImageGear.Core.ImGearPage LoadPage(string path, int pageIndex = 0)
		{
			using (Stream s = File.OpenRead(path))
				return ImageGear.Formats.ImGearFileFormats.LoadPage(s, pageIndex);
		}

		/// <summary>
		/// Fills Mono's file dialog (a CommonDialog form) with a path and, if given, the filter whose label
		/// starts with filter, and presses its button after the step, so that a question it asks (replace the
		/// file?) can be answered by a next step.
		/// </summary>
		public static bool FileDialog(Form f, string path, string filter = null)
		{
			if (!f.GetType().FullName.Contains("CommonDialog")) return false;
			ComboBox[] boxes = All<ComboBox>(f).Where(c => c.GetType() == typeof(ComboBox)).ToArray();
			if (filter != null)
				boxes[0].SelectedIndex = boxes[0].Items.Cast<object>().ToList().FindIndex(i => i.ToString().StartsWith(filter));
			boxes[1].Text = path;
			Button button = All<Button>(f).First(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save");
			f.BeginInvoke((Action)button.PerformClick);
			return true;
		}

		public static System.Collections.Generic.IEnumerable<T> All<T>(Control c) where T : Control
		{
			foreach (Control child in c.Controls)
			{
				if (child is T t) yield return t;
				foreach (T inner in All<T>(child)) yield return inner;
			}
		}

		/// <summary>
		/// The folder of test files, emptied when a run starts. It stays in place: Mono's file dialogs open in the
		/// last folder used, and one that no longer exists makes them open on a virtual Desktop that takes no path.
		/// </summary>
		static readonly string TempFolder = CreateTempFolder();

		static string CreateTempFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "igwf-tests");
			DirectoryInfo info = Directory.CreateDirectory(folder);
			foreach (FileInfo file in info.GetFiles()) file.Delete();
			foreach (DirectoryInfo dir in info.GetDirectories()) dir.Delete(true);
			return folder;
		}

		/// <summary>A temp file name with the given extension.</summary>
		public static string TempFile(string extension)
		{
			return Path.Combine(TempFolder, Guid.NewGuid().ToString("N") + extension);
		}

		/// <summary>A small image with a coloured quadrant pattern, saved in the given format.</summary>
		public static string Image(string extension, int width = 40, int height = 30)
		{
			string path = TempFile(extension);
			using (Bitmap bmp = new Bitmap(width, height))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.Red);
					g.FillRectangle(Brushes.Blue, 0, 0, width / 2, height / 2);
				}
				bmp.Save(path, extension == ".png" ? System.Drawing.Imaging.ImageFormat.Png
					: extension == ".bmp" ? System.Drawing.Imaging.ImageFormat.Bmp
					: extension == ".jpg" ? System.Drawing.Imaging.ImageFormat.Jpeg
					: extension == ".gif" ? System.Drawing.Imaging.ImageFormat.Gif
					: System.Drawing.Imaging.ImageFormat.Tiff);
			}
			return path;
		}
	}
}
