using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using ImageGear.Core;

namespace ImageGear.Windows.Forms.Thumbnails
{
    #region Supporting data structures

    /// <summary>
    /// Specifies the behavior of an ImGearThumbnailCtl control for drag and drop operations. 
    /// </summary>
    /// <remarks>
    /// The values of member Drag and Drop are combined with a logical OR operation. 
    /// </remarks>
    public enum ImGearDragDropOptions
    {
        /// <summary>
        /// Neither drag nor drop operations are allowed. 
        /// </summary>
        Disable		= 0x0000,	
        /// <summary>
        /// Local files may be dragged from the ImGearThumbnailCtl.
        /// </summary>
        Drag		= 0x0001,	
        /// <summary>
        /// Local files may be dropped in the the ImGearThumbnailCtl.
        /// </summary>
        Drop		= 0x0002,	
        /// <summary>
        /// Local files may be both dragged and dropped.
        /// </summary>
        DragDrop	= 0x0003,
    };

    /// <summary>
    /// Specifies the sorting behavior of an ImGearThumbnailCtl control. 
    /// </summary>
    /// <remarks>
    /// The <b>ImGearSortOptions</b> enumeration is used by the <see cref="IImGearThumbnailCtl.Sort"/> property.    
    /// </remarks> 
    public enum ImGearSortOptions
    {
        /// <summary> 
        /// Represents no sorting of ImGearThumnailItems (default).
        /// </summary>
        NoSort		    	= 0,

        /// <summary>
        /// Represents ascending sort order by item title. 
        /// </summary>
        TitleAscending		= 1,

        /// <summary>
        /// Represents descending sort order by item title. 
        /// </summary>
        TitleDescending		= 2,

        /// <summary>
        /// Represents a custom sort order.
        /// </summary>
        /// <remarks>
        /// To create a user-defined sort, write a public class implementing the <b>IComparer</b> interface and pass the class object to the <see cref="IImGearThumbnailCtl.SortComparer"/> property.
        /// </remarks>
        UserSort	    	= 3
    };

    /// <summary>
    /// Selects which aspects of an item a refresh should redo.
    /// </summary>
    internal enum ItemUpdateOptions
    {
        /// <summary>
        /// The values are plain choices, not flags.
        /// </summary>
        ColorsOnly			= 0,
        LayoutOnly			= 1,
        /// <summary>
        /// ColorsAndLayout is its own value 2, not LayoutOnly | ColorsOnly, which would give 1.
        /// This differs from ImGearDragDropOptions, where DragDrop 3 equals Drag 1 | Drop 2.
        /// </summary>
        ColorsAndLayout		= 2,
    };
    #endregion //Supporting data structures

    #region Delegate Declarations
    /// <summary>
    /// Represents the method that will handle thumbnail item events.
    /// </summary>
    public delegate void ImGearThumbnailItemEventHandler (object sender, ImGearThumbnailItemEventArgs e);

    /// <summary>
    /// Represents the method that will handle the ImGearThumbnailCtl.BeforeLoad event. 
    /// </summary>
    public delegate void ImGearThumbnailBeforeLoadEventHandler (object sender, ImGearThumbnailBeforeLoadEventArgs e);

    /// <summary>
    /// Represents the method that will handle the ImGearThumbnailCtl.AfterLoad event. 
    /// </summary>
    public delegate void ImGearThumbnailAfterLoadEventHandler (object sender, ImGearThumbnailAfterLoadEventArgs e);
    #endregion //Delegate Declarations

    #region Abstructions
    /// <summary>
    /// This interface defines specific methods of ImGearThumbnailCtl.
    /// </summary>
    /// <remarks>
    /// <para> 
    /// Members defined in the IImGearThumbnailCtl interface are separated into two functional groups:
    /// </para>
    /// <para>
    /// Thumbnail property members:
    /// <see cref="BorderStyle"/>, <see cref="ItemWidth"/> , <see cref="ItemHeight"/>, 
    /// <see cref="XSpacing"/>, <see cref="YSpacing"/>, <see cref="BorderWidth"/>,
    /// <see cref="TitleHeight"/>,<see cref="ShadowWidth"/>, <see cref="Flat"/>, 
    /// <see cref="ShowTitles"/>, <see cref="AllPages"/>, <see cref="ShowMagnify"/>,
    /// <see cref="Count"/>, <see cref="Font"/>, <see cref="ZoomFactor"/>, 
    /// <see cref="MultiSelect"/>, <see cref="Interior"/>, <see cref="DragDropOptions"/>, 
    /// <see cref="HighlightBackColor"/>, <see cref="HighlightForeColor"/>, 
    /// <see cref="SelectionBackColor"/>, <see cref="SelectionForeColor"/>,
    /// <see cref="AutoScroll"/>, <see cref="LeftMargin"/>, <see cref="TopMargin"/>, <see cref="AutoFocus"/>,
    /// <see cref="SortComparer"/>, <see cref="Sort"/>.
    /// </para>
    /// <para>
    /// Thumbnail function members:
    /// <see cref="FileAppend"/>, <see cref="DirectoryAppend"/>, <see cref="DeleteAllItems"/>, <see cref="DeleteItem"/>, <see cref="ReloadAll"/>, <see cref="Item"/>,
    /// <see cref="ReloadItem"/>, <see cref="PageAppend"/>, <see cref="DocumentAppend"/>.
    /// </para>
    /// </remarks> 
    public interface IImGearThumbnailCtl
    {
        //Thumbnail properties group.
        /// <summary>
        /// This property determines the type of border surrounding a ImGearThumbnailCtl.
        /// </summary>
        BorderStyle BorderStyle { get; set; }

        /// <summary>
        /// This property sets width of a ImGearThumbnailCtl box in pixels.
        /// </summary>
        int ItemWidth { get; set; }

        /// <summary>
        /// This property sets height of a ImGearThumbnailCtl box in pixels.
        /// </summary>
        int ItemHeight { get; set;}

        /// <summary>
        /// This property sets intervals among adjacent thumbnail boxes horizontally.
        /// </summary>
        int XSpacing { get; set;}

        /// <summary>
        /// This property sets intervals among adjacent thumbnail boxes vertically.
        /// </summary>
        int YSpacing { get; set;}

        /// <summary>
        /// This property determines width of a thumbnail box border.
        /// </summary>
        int BorderWidth { get; set;}

        /// <summary>
        /// This property sets height of a ImGearThumbnailCtl box titles.
        /// </summary>
        int TitleHeight { get; set;}

        /// <summary>
        /// This property sets width of a ImGearThumbnailCtl box shadow.
        /// </summary>
        int ShadowWidth { get; set;}

        /// <summary>
        /// This property marks a Thumbnail item up or down.
        /// </summary>
        bool Flat { get; set;}

        /// <summary>
        /// This property determines whether items are displayed with titles. 
        /// </summary>
        bool ShowTitles { get; set;}

        /// <summary>
        /// This property determines what to display - one page or all pages of  multi-page document. 
        /// </summary>
        bool AllPages { get; set;}

        /// <summary>
        /// This property returns number of thumbnail items. 
        /// </summary>
        int Count { get;}

        /// <summary>
        /// This property determines some magnification of a thumbnail box.
        /// </summary>
        bool ShowMagnify { get; set;}

        /// <summary>
        /// This property determines a font to display image titles. 
        /// </summary>
        Font Font { get; set;}

        /// <summary>
        /// This property sets how much to display a thumbnail against the box.
        /// </summary>
        float ZoomFactor { get; set;}

        /// <summary>
        /// This property determine whether user is to select single ImGearThumbnailItem or several ImGearThumbnailItems.
        /// </summary>
        bool MultiSelect { get; set;}

        /// <summary>
        /// This property defines background color of a selected item.
        /// </summary>
        Color SelectionBackColor { get; set;}

        /// <summary>
        /// This property defines forecolor of a selected item.
        /// </summary>
        Color SelectionForeColor { get; set;}

        /// <summary>
        /// This property determines the interior setting of thumbnail boxes.
        /// </summary>
        int Interior { get; set;}

        /// <summary>
        /// This property determines the drag and drop behavior of the control.
        /// </summary>
        ImGearDragDropOptions DragDropOptions { get; set;}

        /// <summary>
        /// This property defines background color of a highlighted item.
        /// </summary>
        Color HighlightBackColor { get; set;}

        /// <summary>
        /// This property defines forecolor of a highlighted item.
        /// </summary>
        Color HighlightForeColor { get; set;}

        /// <summary>
        /// This property determines whether the control scrolls automatically.
        /// </summary>
        bool AutoScroll { get; set;}

        /// <summary>
        /// This property sets the left margin inside the surface of a ImGearThumbnailCtl availible for items to be placed.
        /// </summary>
        int LeftMargin { get; set;}

        /// <summary>
        /// This property sets the top margin inside the surface of a ImGearThumbnailCtl availible for items to be placed.
        /// </summary>
        int TopMargin { get; set;}

        /// <summary>
        /// This property allows automatically focus items with mouse moves over them.
        /// </summary>
        bool AutoFocus { get; set;}

        /// <summary>
        /// This property sets the IComparer used to order items for a user-defined sort.
        /// </summary>
        IComparer SortComparer { get; set;}

        /// <summary>
        /// This property defines new order of a sequence.
        /// </summary>
        ImGearSortOptions Sort { get; set;}

        /// <summary>
        /// Method appends a file with images to the end of the sequence. 
        /// </summary>
        /// <remarks>
        /// This method takes a single parameter specifying the file with images.
        ///</remarks> 
        void FileAppend(ImGearLoadingSelection loadSelection);

        /// <summary>
        /// Method appends a directory with image files to the end of the sequence. 
        /// </summary>
        /// <remarks>
        /// This method takes two parameters: the name of directory to display and the filters to filter files inside this directory. 
        ///</remarks> 
        void DirectoryAppend(string directory, string filters);

        /// <summary>
        /// Method deletes all items from the sequence. 
        /// </summary>
        void DeleteAllItems();

        /// <summary>
        /// Method deletes individual items from the sequence.
        /// </summary>
        /// <remarks>
        /// This method takes a single parameter specifying the item to be deleted.
        ///</remarks> 
        void DeleteItem(ImGearThumbnailItem item);

        /// <summary>
        /// Method reloads the entire sequence.
        /// </summary>
        void ReloadAll();

        /// <summary>
        /// Method reloads a single item from the sequence.
        /// </summary>
        /// <remarks>
        /// This method takes a single parameter specifying the item to be reloaded.
        ///</remarks> 
        void ReloadItem(ImGearThumbnailItem item);

        /// <summary>
        /// Method accesses individual items from the sequence.
        /// </summary>
        /// <remarks>
        /// This method takes a single parameter specifying the index of the item to be accessed.
        ///</remarks> 
        ImGearThumbnailItem Item(int index);

        /// <summary>
        /// Method appends a new item with a page to be displayed at the end of the thumbnail sequence.
        /// </summary>
        /// <remarks>
        /// This method takes two parameters: the page to be appended and the name of a new item.
        ///</remarks>
        void PageAppend(ImGearPage pageToAppend, string name);

        /// <summary>
        /// Method appends a new item with a document to be displayed at the end of the thumbnail sequence.
        /// </summary>
        /// <remarks>
        /// This method takes two parameters: the document to be appended and the name of a new item.
        ///</remarks>
        void DocumentAppend(ImGearDocument documentToAppend, string name);
    }
    #endregion //Abstructions
}
