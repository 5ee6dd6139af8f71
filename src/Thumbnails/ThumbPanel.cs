/*
 * A Panel that makes the protected VScroll property public and turns off horizontal scrolling when
 * it is created.
 */
namespace ImageGear.Windows.Forms.Thumbnails
{
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for ThumbPanel.
	/// </summary>
	internal class ThumbPanel : System.Windows.Forms.Panel 
	{
		public new bool VScroll
		{
			get	{ return base.VScroll;	}
			set	{ base.VScroll = value;	}
		}

		public ThumbPanel()
		{
			this.HScroll = false;

		}
	}
}
