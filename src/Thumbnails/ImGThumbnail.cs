using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Display;
using ImageGear.ART;
using System.Windows.Forms;
using System.Security;

namespace ImageGear.Windows.Forms.Thumbnails
{
	/// <summary>
	/// Event Arguments for IMGThumbnail_ImageClick event.
	/// </summary>
	public class ImGearThumbnailItemEventArgs : EventArgs 
	{
		/// <summary>
		/// The item the event refers to; fixed at construction.
		/// </summary>
		private ImGearThumbnailItem item; // thumbnail item

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="item">thumbnail item.</param>
		public ImGearThumbnailItemEventArgs(ImGearThumbnailItem item) { this.item = item; }

		/// <summary>
		/// Gets the item.
		/// </summary>
		public ImGearThumbnailItem Item { get { return item; } }
	}

	/// <summary>
	/// Event Arguments for IMGThumbnail_Pre-Load event
	/// </summary>
	public class ImGearThumbnailBeforeLoadEventArgs : EventArgs 
	{
		/// <summary>
		/// All values are fixed at construction except skip.
		/// </summary>
		private ImGearLoadingSelection source;
		private ImGearPage page;
		private int pageNumber;
		private bool skip;

		/// <summary>
		/// Initializes a new instance of the ImGearThumbnailBeforeLoadEventArgs class.
		/// </summary>
		public ImGearThumbnailBeforeLoadEventArgs(ImGearLoadingSelection source, ImGearPage page, int pageNumber, bool skip) 
		{
			this.source = source;
			this.page = page;
			this.pageNumber = pageNumber;
			// Starts from the caller's value; a handler may change it, and the other values are
			// read-only.
			this.skip = skip;
		}

		/// <summary>
		/// Gets the ImGearPage object corresponding to the page that was just read by the ImGearThumbnail.
		/// </summary>
		public ImGearPage Page { get { return page; } }

		/// <summary>
		/// Gets a value that determines what ImGear Formats object the ImGearThumbnail object reads the image from.
		/// </summary>
		public ImGearLoadingSelection Source { get { return source; } }

		/// <summary>
		/// Gets the page number that ImGearThumbnail just read.
		/// </summary>
		public int PageNumber { get { return pageNumber; } }

		/// <summary>
		/// Gets or sets a value that determines whether or not the page is skipped and has a thumbnail created. 
		/// </summary>
		public bool Skip { get { return skip; } set { skip = value; } }
	}

	/// <summary>
	/// Event Arguments for IMGThumbnail_Post-Load event.
	/// </summary>
	public class ImGearThumbnailAfterLoadEventArgs : EventArgs 
	{
		/// <summary>
		/// Only skip can be changed after construction.
		/// </summary>
		private ImGearPage page;
		private bool skip;

		/// <summary>
		/// Initializes a new instance of the ImGearThumbnailAfterLoadEventArgs class.
		/// </summary>
		public ImGearThumbnailAfterLoadEventArgs(ImGearPage page, bool skip) 
		{
			this.page = page;
			// Skip is the only settable member, so it is the only way a handler can report back to
			// the code that raised the event.
			this.skip = skip;
		}

		/// <summary>
		/// Gets the ImGearPage object corresponding to the page that was just read.
		/// </summary>
		public ImGearPage Page { get { return page; } }

		/// <summary>
		/// Gets or sets a value that determines whether or not the item is added, or skipped.
		/// </summary>
		public bool Skip { get { return skip; } set { skip = value; } }
	}
}
