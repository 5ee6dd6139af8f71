using System;
using System.Windows.Forms;
using ImageGear.Windows.Forms;

// The README's example: a window with a page view; File > Open loads a page through the
// library's Load Page dialog, File > Save saves it, Help > About shows the about box.
static class Program
{
	[STAThread]
	static void Main()
	{
		Application.EnableVisualStyles();
		ImGearWinForms.RegisterExceptionHandler();

		Form window = new Form { Text = "ImageGear.Windows.Forms example", Width = 640, Height = 480 };
		ImGearPageView view = new ImGearPageView { Dock = DockStyle.Fill };
		MenuStrip menu = new MenuStrip();
		ToolStripMenuItem file = new ToolStripMenuItem("&File");
		file.DropDownItems.Add("&Open...", null, (s, e) =>
		{
			var page = ImGearWinForms.LoadPage(window);
			if (page != null) view.Page = page;
		});
		file.DropDownItems.Add("&Save...", null, (s, e) =>
		{
			if (view.Page != null) ImGearWinForms.SavePage(window, view.Page);
		});
		file.DropDownItems.Add("E&xit", null, (s, e) => window.Close());
		ToolStripMenuItem help = new ToolStripMenuItem("&Help");
		help.DropDownItems.Add("&About...", null, (s, e) => ImGearWinForms.ShowAboutBox(window, "Example"));
		menu.Items.Add(file);
		menu.Items.Add(help);
		window.Controls.Add(view);
		window.Controls.Add(menu);
		window.MainMenuStrip = menu;
		Application.Run(window);
	}
}
