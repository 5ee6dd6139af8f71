using System.Drawing;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.ART;

namespace ImageGear.Windows.Forms.Thumbnails
{
    /// <summary>
    /// Represents a thumbnail item within a ImGearThumbnailCtl image-to-thumbnail sequence.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Properties: <see cref="BitDepth"/>, <see cref="Format"/>, <see cref="HighlightBackColor"/>, <see cref="Highlighted"/>, <see cref="HighlightForeColor"/>,
    /// <see cref="ImageSize"/>, <see cref="Source"/>, <see cref="Page"/>, <see cref="PageNumber"/>, <see cref="PrivateData"/>, <see cref="Selected"/>,
    /// <see cref="Thumbnail"/>, <see cref="Title"/>, <see cref="ArtPage"/>.
    /// </para>
    /// <para>
    /// Members: Method<see cref="Update"/>.
    /// </para>
    /// </remarks>
    public interface IImGearThumbnailItem
    {
        //Thumbnail properties group.
        /// <summary>
        /// This property returns the actual bit depth to load image in.
        /// </summary>
        int BitDepth {
            // Read-only. The bit depth is set by the item, not by callers.
            get;
        }

        /// <summary>
        /// This property returns the actual image file format for the image if thumbnail item refers to the existed file.
        /// </summary>
        ImGearFormats Format {
            get;
        }

        /// <summary>
        /// This property determines a background color of the highlighted thumbnail item.
        /// </summary>
        Color HighlightBackColor {
            get; set;
        }

        /// <summary>
        /// This property determines whether a thumbnail item is highlighted or not.
        /// </summary>
        bool Highlighted {
            get; set;
        }

        /// <summary>
        /// This property determines a foreground color of the highlighted thumbnail item.
        /// </summary>
        Color HighlightForeColor {
            get; set;
        }

        /// <summary>
        /// This property contains the image size in bytes.
        /// </summary>
        int ImageSize {
            // Measured in bytes, not pixels.
            get;
        }
        
        /// <summary>
        /// This property determines a source of the image. 
        /// </summary>
        /// <remarks>
        /// This property contains the file from which this image was loaded.
        /// </remarks> 
        ImGearLoadingSelection Source {
            // Read-only. It holds the file the image came from.
            get;
        }

        /// <summary>
        /// This property determines a source of the image. 
        /// </summary>
        /// <remarks>
        /// This property contains the page from which a thumbnail was loaded.
        /// </remarks> 
        ImGearPage Page {
            // Read-only. It holds the page the thumbnail was built from, as opposed to Source,
            // which holds the file.
            get;
        }

        /// <summary>
        /// This property contains the number of a page displayed in the ImGearThumbnailCtl.
        /// </summary>
        int PageNumber {
            get;
        }

        /// <summary>
        /// This property determines a private data.
        /// </summary>
        object PrivateData {
            // Caller-owned data that is attached to the item.
            get; set;
        }

        /// <summary>
        /// This property determines whether a thumbnail item is selected or not.
        /// </summary>
        bool Selected {
            get; set;
        }

        /// <summary>
        /// This property retrieves image to be displayed.
        /// </summary>
        Image Thumbnail {
            // Read-only. It holds the rendered image for display.
            get;
        }

        /// <summary>
        /// This property retrieves an item title to be displayed.
        /// </summary>
        string Title {
            get; set;
        }

        /// <summary>
        /// Unlike Page and Source, this property can be both read and replaced.
        /// </summary>
        ImGearARTPage ArtPage {
            get; set;
        }

        /// <summary>
        /// Updates this ImGearThumbnailItem object.
        /// </summary>
        void Update();
    }
}
