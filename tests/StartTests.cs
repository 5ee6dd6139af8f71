/*
 * Tests the library's about and exception boxes, its application-wide handler for exceptions
 * raised by UI events, and the start of the Example program. Each UI.Run call shows one window,
 * reads its controls in a step and closes it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ImageGear.Core;
using Xunit;

namespace ImageGear.Windows.Forms.Tests
{
	public class StartTests
	{
		[Fact]
		public void AboutBoxShowsTheSdkVersionSampleAndAssembly()
		{
			string product = null, version = null, sample = null, path = null, os = null;
			UI.Run(() => ImGearWinForms.ShowAboutBox(null, "My Sample"), f =>
			{
				product = f.Find<Label>("mainTitle").Text;
				version = f.Find<Label>("versionInfo").Text;
				sample = f.Find<Label>("sampleName").Text;
				path = f.Find<Label>("lblIGAssmPth").Text;
				os = f.Find<Label>("osInfo").Text;
				f.Close();
				return true;
			});
			Assembly sdk = typeof(ImGearVersion).Assembly;
			Assert.Equal(sdk.GetCustomAttribute<AssemblyProductAttribute>().Product, product);
			Assert.Equal("Version " + ImGearVersion.VersionString, version);
			// The version text also starts with the assembly's major version.
			Assert.StartsWith("Version " + sdk.GetName().Version.Major, version);
			Assert.Equal("My Sample", sample);
			Assert.Equal(sdk.Location, path);
			Assert.EndsWith(Environment.OSVersion.ToString(), os);
		}

		/// <summary>
		/// The fixed stack text gives the exception box a known trace to split: one frame with a
		/// file and line, and one without.
		/// </summary>
		class FrameworkTraceException : Exception
		{
			public FrameworkTraceException() : base("bad thing") { }
			public override string StackTrace =>
				"   at A.B.C(Int32 x) in c:\\src\\b.cs:line 12\r\n   at A.B.Main()";
		}

		[Fact]
		public void ExceptionBoxShowsTypeCodeMessageAndParsedStack()
		{
			ImGearException coded = Assert.ThrowsAny<ImGearException>(
				() => ImGearException.ThrowError(ImGearErrorCodes.TYPE_MISMATCH, "mismatch"));
			string type = null;
			UI.Run(() => ImGearWinForms.ShowExceptionInfo(null, coded), f =>
			{
				type = f.Find<TextBox>("exType").Text;
				f.Close();
				return true;
			});
			// The type box adds the error code's name in brackets after the full type name.
			Assert.Equal(typeof(ImGearException).FullName + " (TYPE_MISMATCH)", type);

			string message = null;
			string[][] rows = null;
			UI.Run(() => ImGearWinForms.ShowExceptionInfo(null, new FrameworkTraceException()), f =>
			{
				message = f.Find<TextBox>("exMessage").Text;
				rows = f.Find<ListView>("stackTable").Items.Cast<ListViewItem>()
					.Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
				f.Close();
				return true;
			});
			Assert.Equal("bad thing", message);
			// A frame "at M in F:line N" splits into method, file and line; a frame without "in"
			// leaves the last two empty.
			Assert.Equal(new[] { "A.B.C(Int32 x)", "c:\\src\\b.cs", "12" }, rows[0]);
			Assert.Equal(new[] { "A.B.Main()", "", "" }, rows[1]);
		}

		/// <summary>Shows a host window whose first paint throws from a UI event.</summary>
		static void ThrowFromUiEvent(params Func<Form, bool>[] steps)
		{
			using (Form host = new Form { Text = "host" })
			{
				bool thrown = false;
				// Throws on the first paint only; later paints of the host go through.
				host.Paint += (s, e) => { if (!thrown) { thrown = true; throw new InvalidOperationException("from a UI event"); } };
				UI.Run(() => host.ShowDialog(), steps);
			}
		}

		[Fact]
		public void RegisteredHandlerShowsUiExceptionsUntilUnregistered()
		{
			string shown = null;
			// Registering routes exceptions from UI events into the exception info box, which the
			// step reads and closes.
			ImGearWinForms.RegisterExceptionHandler();
			try
			{
				ThrowFromUiEvent(
					f => { if (f.Name != "IGExceptionInfoBox") return false; shown = f.Find<TextBox>("exMessage").Text; f.Close(); return true; });
			}
			finally { ImGearWinForms.UnRegisterExceptionHandler(); }
			Assert.Equal("from a UI event", shown);

			Exception other = null;
			ThreadExceptionEventHandler mine = (s, e) => other = e.Exception;
			// With the library's handler gone, WinForms raises Application.ThreadException, which
			// this handler catches.
			Application.ThreadException += mine;
			try
			{
				// An exception box left open here would fail the run as a dialog nobody closed.
				ThrowFromUiEvent();
			}
			finally { Application.ThreadException -= mine; }
			Assert.Equal("from a UI event", other.Message);
		}

		[Fact]
		public void ExampleStartsWithItsWindowAndPageView()
		{
			// The entry point of the Example assembly, run as that program would start.
			MethodInfo main = Assembly.Load("Example").EntryPoint;
			bool hasView = false;
			try
			{
				UI.Run(() => main.Invoke(null, null), f =>
				{
					hasView = UI.All<ImGearPageView>(f).Any();
					f.Close();
					return true;
				});
			}
			finally { ImGearWinForms.UnRegisterExceptionHandler(); }
			Assert.True(hasView);
		}
	}
}
