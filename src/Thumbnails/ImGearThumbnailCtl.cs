using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Formats.DICOM;

namespace ImageGear.Windows.Forms.Thumbnails
{
	/// <summary>Thumbnail control.</summary>
	/// <remarks>
	/// <para>
	/// This control is designed to display of a list of thumbnail pictures.
	/// Items can be displayed all or some of them.
	/// It is possible to set divisor between items, control border and type, etc.
	/// Title below item picture can be visible or invisible.
	/// </para>
	/// <para>
	/// You can use single or multiselect mode.
	/// Also you can change background colors for selected and highlighted items.
	/// </para>
	/// <para>
	/// There are six thumbnail events - double click, click, before delete, after create, before load, after load.
	/// You can process each these events after captured.
	/// </para>
	/// </remarks>
	public class ImGearThumbnailCtl : System.Windows.Forms.UserControl, IImGearThumbnailCtl
	{
		private System.Drawing.Color selectionBackColor = System.Drawing.SystemColors.Highlight;
		private System.Drawing.Color selectionForeColor = System.Drawing.SystemColors.HighlightText;
		private System.Drawing.Color highlightBackColor = System.Drawing.SystemColors.Highlight;
		private System.Drawing.Color highlightForeColor = System.Drawing.SystemColors.HighlightText;
		private bool vertScrollBar;
        private bool autoFocus;
        private IComparer sortComparer;
	
		#region Events
	
			/// <summary> Event which raised when double click on item. </summary>
			[Category("Item")]
			public event ImGearThumbnailItemEventHandler ItemDoubleClicked
			{
				add { onItemDoubleClicked += value; }
				remove { onItemDoubleClicked -= value; }
			}
			/// <summary> Event which raised when click on item. </summary>
			[Category("Item")]
			public event ImGearThumbnailItemEventHandler ItemClicked
			{
				add { onItemClicked += value; }
				remove { onItemClicked -= value; }
			}
			/// <summary> Event which raised when before delete item. </summary>
			[Category("Item")]
			public event ImGearThumbnailItemEventHandler ItemBeforeDelete
			{
				add { onItemBeforeDelete += value; }
				remove { onItemBeforeDelete -= value; }
			}
			/// <summary> Event which raised when after created item. </summary>
			[Category("Item")]
			public event ImGearThumbnailItemEventHandler ItemAfterCreate
			{
				add { onItemAfterCreate += value; }
				remove { onItemAfterCreate -= value; }
			}
			/// <summary> Event which raised when before picture load to item. </summary>
			[Category("Item")]
			public event ImGearThumbnailBeforeLoadEventHandler ItemBeforeLoad
			{
				add { onItemBeforeLoad += value; }
				remove { onItemBeforeLoad -= value; }
			}
			/// <summary> Event which raised when after picture load to item. </summary>
			[Category("Item")]
			public event ImGearThumbnailAfterLoadEventHandler ItemAfterLoad
			{
				add { onItemAfterLoad += value; }
				remove { onItemAfterLoad -= value; }
			}
		
		#endregion

		#region Private Variables
			
			private System.ComponentModel.IContainer components = null;
			/// <summary> List of thumbnail items. </summary>
            private ArrayList items = new ArrayList();
			private Selection selection = new Selection();
			private DragDropItems dragDropItems = new DragDropItems();
            ThumbPanel listPanel;
			
			private int itemWidth = 100;
			private int itemHeight = 100;
			private int xSpacing = 20;
			private int ySpacing = 20;
			private int borderWidth = 3;
			private int titleHeight = 40;
			private int shadowWidth = 3;
			private bool flat = false;
			private bool showTitles = true;
			private bool allPages = true;
			private bool showMagnify = true;
			private float zoomFactor = 2.5f;
			private bool multiSelect = true;
			private int interior =1;
			private ImGearDragDropOptions dragDropOptions = ImGearDragDropOptions.Disable;
			private int leftMargin = 20;
			private int topMargin = 20;
			private ImGearSortOptions sort = ImGearSortOptions.NoSort;
		
		#endregion

		#region Constructors and Destructors
		
			public ImGearThumbnailCtl()
			{
				// This call is required by the Windows.Forms Designer.
				InitializeComponent();
			}

			protected override void Dispose( bool disposing )
			{
				if( disposing )
				{
					if( components != null )
						components.Dispose();
				}
				base.Dispose( disposing );
			}
		
		#endregion

		#region Component Designer generated code
		
			// NOTE: The following procedure is required by the Windows.Forms Designer.
			// It can be modified using the Windows.Forms Designer.  
			// Do not modify it using the code editor.
			private void InitializeComponent()
			{
                this.listPanel = new ThumbPanel();
                this.SuspendLayout();
                // 
                // listPanel
                // 
                listPanel.AutoScroll = true;
                listPanel.BackColor = System.Drawing.SystemColors.Window;
                listPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                listPanel.Dock = System.Windows.Forms.DockStyle.Fill;
                listPanel.Location = new System.Drawing.Point(0, 0);
                listPanel.Name = "listPanel";
                listPanel.Size = new System.Drawing.Size(358, 310);
                listPanel.TabIndex = 0;
                listPanel.SizeChanged += new System.EventHandler(listPanel_SizeChanged);
                listPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listPanel_MouseUp);
                listPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listPanel_MouseMove);
                listPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
                // 
                // ImGearThumbnailCtl
                // 
                this.AllowDrop = true;
                this.AutoScroll = true;
                this.Controls.Add(listPanel);
                this.Name = "ThumbnailCtl";
                this.Size = new System.Drawing.Size(358, 310);
                this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ThumbnailCtl_DragEnter);
                this.DragLeave += new System.EventHandler(this.ThumbnailCtl_DragLeave);
                this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ThumbnailCtl_DragDrop);
                this.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.ThumbnailCtl_QueryContinueDrag);
                this.DragOver += new System.Windows.Forms.DragEventHandler(this.ThumbnailCtl_DragOver);
                this.ResumeLayout(false);
		}
		
		#endregion

		#region Properties
			
			/// <summary>
			/// Gets/Sets the font of the text displayed by the control.
			/// </summary>
			/// <remarks>
			/// Gets/Sets the font of the text displayed by the control.
			/// </remarks>
			[Browsable(false)]
			public override System.Drawing.Font Font 
			{
				get
				{
					return base.Font;
				}
				set 
				{
					base.Font = value ;
				}
			}
			/// <seealso cref="Control.ForeColor" />
			[Browsable(false)]
			public override System.Drawing.Color ForeColor 
			{
				get
				{
					return base.ForeColor;
				}
				set 
				{
					base.ForeColor = value ;
				}
			}
			/// <seealso cref="Control.RightToLeft" />
			[Browsable(false)]
			public override System.Windows.Forms.RightToLeft RightToLeft 
			{
				get
				{
					return base.RightToLeft;
				}
				set 
				{
					base.RightToLeft = value ;
				}
			}
			/// <seealso cref="Control.BackColor" />
			[Category("Appearance")]
			[DefaultValue (typeof (Color), "Window")]
			public override Color BackColor 
			{
				get
				{
					return listPanel.BackColor;
				}
				set 
				{
					listPanel.BackColor = value;
					// The panel's color is the control's background, so items are only recolored,
					// not laid out again.
					UpdateAllItems(ItemUpdateOptions.ColorsOnly);						
				}
			}
			/// <summary>Get or set control border style.</summary>
			[Category("Appearance")]
			public System.Windows.Forms.BorderStyle BorderStyle
			{
				get
				{
					return listPanel.BorderStyle;
				}
				set
				{
					listPanel.BorderStyle = value;
				}
			}
			/// <summary>Get or set font for title.</summary>
            [Category("Appearance")]
			public Font TitleFont
			{
				get
				{
					return base.Font;
				}
				set
				{
					// Title text uses the control's Font. Font and TitleFont share one value.
					base.Font = value;
					UpdateAllItems(ItemUpdateOptions.ColorsOnly);						
				}
			}
            /// <summary>
			/// Set or get item width in pixels.
			/// </summary>
			[Category("Items"),Description("")]
			public int ItemWidth
			{
				get
				{
					return itemWidth;
				}
				set
				{
					// Resizes every existing item and then lays them all out again. New items take
					// their size from itemWidth.
					itemWidth = value;
					SetItemWidth();
				}
			}
			/// <summary>Set or get item hight in pixels.</summary>
			[Category("Items")]
			[Description("")]
			public int ItemHeight
			{
				get
				{
					return itemHeight;
				}
				set
				{
					itemHeight = value;
					SetItemHeight();
				}
			}
			/// <summary>Set or get horizontal divisor between items.</summary>
			[Category("Appearance")]
			[Description("")]
			public int XSpacing
			{
				get
				{
					return xSpacing;
				}
				set
				{
					xSpacing = value;
					SetItemLocation();
				}
			}
			/// <summary>Set or get vertical divisor between items.</summary>
			[Category("Appearance")]
			[Description("")]
			public int YSpacing
			{
				get
				{
					return ySpacing;
				}
				set
				{
					ySpacing = value;
					SetItemLocation();
				}
			}
			/// <summary>Get or set item border width in pixels.</summary>
			[Category("Items")]				
			[Description("")]
			public int BorderWidth
			{
				get
				{
					return borderWidth;
				}
				set
				{
					borderWidth = value;
					UpdateAllItems(ItemUpdateOptions.LayoutOnly);
				}
			}
			/// <summary>Get or set title height.</summary>
			[Category("Items")]
			[Description("")]
			public int TitleHeight
			{
				get
				{
					return titleHeight;
				}
				set
				{
					titleHeight = value;
					UpdateAllItems(ItemUpdateOptions.LayoutOnly);
				}
			}
			/// <summary>Get or set item shadow width in pixels.</summary>
			[Category("Items")]
			[Description("")]
			public int ShadowWidth
			{
				get
				{
					return shadowWidth;
				}
				set
				{
					shadowWidth = value;
					UpdateAllItems(ItemUpdateOptions.LayoutOnly);
				}
			}
			/// <summary>Get or set 'true' if item interior has flat style.</summary>
			[Category("Items")]
			[Description("")]
			public bool Flat
			{
				get
				{
					return flat;
				}
				set
				{
					flat = value;
					UpdateAllItems(ItemUpdateOptions.LayoutOnly);
				}
			}
			/// <summary>Get or set 'true' if title is visible over each item.</summary>
			[Category("Items")]
			[Description("")]
			public bool ShowTitles
			{
				get
				{
					return showTitles;
				}
				set
				{
					showTitles = value;
					UpdateAllItems(ItemUpdateOptions.LayoutOnly);
				}
			}
			/// <summary>Get or set 'true' for take item from all pages file.</summary>
			[Category("Items")]
			[Description("")]
			public bool AllPages
			{
				get
				{
					return allPages;
				}
				set
				{
					allPages = value;
				}
			}
			/// <summary>Get items count.</summary>
			[Browsable(false)]
			[Description("")]
			public int Count
			{
				get
				{
					return items.Count;
				}
			}
			/// <summary>True if show magnify when mouse move over image.</summary>
			[Category("Behavior")]
			[Description("")]
			public bool ShowMagnify
			{
				get
				{
					return showMagnify;
				}
				set
				{
					showMagnify = value;
				}
			}
			/// <summary>
			/// Set or get zoom factor for when show magnify.
			/// </summary>
			[Category("Behavior")]
			[Description("")]
			public float ZoomFactor
			{
				get
				{
					return zoomFactor;
				}
				set
				{
                    var newVal = value;
					// Values are clamped to the range 1 to 50, for example 0.5 becomes 1 and 80
					// becomes 50.
					if (value < (int)ImGearWinForms.Constants.IG_THUMBCTL_ZOOM_MIN) newVal = (int)ImGearWinForms.Constants.IG_THUMBCTL_ZOOM_MIN;
					if (value > (int)ImGearWinForms.Constants.IG_THUMBCTL_ZOOM_MAX) newVal = (int)ImGearWinForms.Constants.IG_THUMBCTL_ZOOM_MAX;
                    zoomFactor = newVal;
				}
			}
			/// <summary>
			/// True if can select several items.
			/// </summary>
			[Category("Behavior")]
			[Description("Determines whether the user can select multiple Thumbnail items at the same time.")]
			public bool MultiSelect
			{
				get
				{
					return multiSelect;
				}
				set
				{
					multiSelect = value;
				}
			}
			/// <summary>Set or get back color for selected items.</summary>
			[Category("Items")]
			[Description("Background color used for the Title of selected Thumbnail item.")]
			public System.Drawing.Color SelectionBackColor
			{
				get
				{
					return selectionBackColor;
				}
				set
				{
					selectionBackColor = value;
					UpdateAllItems(ItemUpdateOptions.ColorsOnly);
				}
			}
			/// <summary>Set or get fore color for selected items.</summary>
			[Category("Items")]
			[Description("Foreground color used for the Title of selected Thumbnail item.")]
			public System.Drawing.Color SelectionForeColor
			{
				get
				{
					return selectionForeColor;
				}
				set
				{
					selectionForeColor = value;
					UpdateAllItems(ItemUpdateOptions.ColorsOnly);
				}
			}
			/// <summary>
			/// Set or get space between borders and image in thumbnail item.
			/// </summary>
			[Category("Appearance")]
			[Description("")]
			public int Interior
			{
				get
				{
					return interior;
				}
				set
				{
					interior = value;
					UpdateAllItems(ItemUpdateOptions.LayoutOnly);
				}
			}
			/// <summary>Set or get dragdrop options.</summary>
			[Category("Behavior")]
			[Description("")]
			public ImGearDragDropOptions DragDropOptions
			{
				get
				{
					return dragDropOptions;
				}
				set
				{
					dragDropOptions = value;
				}
			}
			/// <summary>Set or get back color for highlight item.</summary>
			[Category("Items")]
			[Description("Background color used for the Title of highlighted Thumbnail item.")]
			public System.Drawing.Color HighlightBackColor
			{
				get
				{
					return highlightBackColor;
				}
				set
				{
					highlightBackColor = value;
					UpdateAllItems(ItemUpdateOptions.ColorsOnly);
				}
			}
			/// <summary>Set or get fore color for highlight item.</summary>
			[Category("Items")]
			[Description("Foreground color used for the Title of highlighted Thumbnail item.")]
			public System.Drawing.Color HighlightForeColor
			{
				get
				{
					return highlightForeColor;
				}
				set
				{
					highlightForeColor = value;
					UpdateAllItems(ItemUpdateOptions.ColorsOnly);
				}
			}
			/// <summary>
			/// Get or set display or scroll bar.
			/// </summary>
			[Category("Appearance")]
			[Description("")]
			public override bool AutoScroll
			{
				get
				{
					return vertScrollBar;
				}
				set
				{
					// The control's own AutoScroll is never switched on here. Only listPanel
					// scrolls, and vertScrollBar only mirrors the value for the getter.
					vertScrollBar = value;
                    listPanel.AutoScroll = value;
				}
			}
			/// <summary>Set or get left side control margin.</summary>
			[Category("Appearance")]
			[Description("")]
			public int LeftMargin
			{
				get
				{
					return leftMargin;
				}
				set
				{
					leftMargin = value;
					SetItemLocation();
				}
			}
			/// <summary>Set or get top control margin.</summary>
			[Category("Appearance")]
			[Description("")]
			public int TopMargin
			{
				get
				{
					return topMargin;
				}
				set
				{
					topMargin = value;
					SetItemLocation();
				}
			}
			/// <summary>
			/// True for auto focus on some action on thumbnail.
			/// </summary>
			[Category("Behavior")]
			[Description("")]
			public bool AutoFocus
			{
				get 
				{
					return autoFocus;
				}
				set
				{
					autoFocus = value;
				}
			}
			/// <summary>Get or set one of sort options.</summary>
			[Category("Items")]
			[Description("")]
			public ImGearSortOptions Sort
			{
				get
				{
					return sort;
				}
				set
				{
					// Sorting happens immediately, and the option is stored inside SortItems.
					SortItems(value);
				}
			}
			/// <summary>Get or set new sort comparer interface.</summary>
			[Browsable(false)]
			[Description("")]
			public IComparer SortComparer
			{
				get
				{
					return sortComparer;
				}
				set
				{
					sortComparer = value;
				}
			}
		
		#endregion

		#region Methods
	
			/// <remarks>
			/// Append a page(s) from a file into the control.
			/// </remarks>
			/// <summary>
			/// Append a page(s) from a file into the control.
			/// </summary>
            /// <exclude-doc-comment />
			[Description("")]
			public void FileAppend(ImGearLoadingSelection loadSelection) 
			{
                PrvFileAppend(loadSelection);
				SortItems(sort);
			}
			/// <remarks>
			/// Append a page(s) from a file into the control.
			/// </remarks>
			/// <summary>
			/// Append a page(s) from a file into the control.
			/// </summary>
            /// <exclude-doc-comment />
			[Description("")]
			private void PrvFileAppend(ImGearLoadingSelection loadSelection)
			{
				if (IsDisposed) return;

				try
				{
					// Appending is file-based only. loadSelection.File must be an ImGearLocalFile,
					// and any failure, including a failed cast, is swallowed by the catch below.
					using ( System.IO.FileStream fs = ((ImGearLocalFile)loadSelection.File).OpenToRead() )
					{
						int count = ImGearFileFormats.GetPageCount(fs, loadSelection.Format);
						
						ImGearThumbnailBeforeLoadEventArgs e = 
							new ImGearThumbnailBeforeLoadEventArgs(loadSelection, null, 0, false);
						OnItemBeforeLoad(this,e);

						// Skip in the before-load event drops the whole file, not single pages.
						if (e.Skip) return;

						for(int i = 0; i < count; i++)
						{
							// With AllPages false, only page 0 is appended.
							if (!AllPages && i > 0)
							{
								break;
							}

							ImGearThumbnailItem newItem = 
								new ImGearThumbnailItem(this, loadSelection, loadSelection.File.Path, i);

							// Single-page files keep the plain title. Pages are numbered from 0,
							// so the first page reads ", page 0".
							if (count != 1)
								newItem.Title = newItem.Title + ", page " + i.ToString();
					
							ImGearThumbnailAfterLoadEventArgs skip = new ImGearThumbnailAfterLoadEventArgs(null, false);
							OnItemAfterLoad(this,skip);
									
							// ItemAfterCreate is raised before the Skip flag from ItemAfterLoad is
							// checked, so handlers also see items that are then not added.
							OnItemAfterCreate(this, new ImGearThumbnailItemEventArgs(newItem));

							if (skip.Skip) 
							{
								continue;
							}
							else
							{
								PrvAddItem(newItem);
								// This runs on the directory worker thread too. Update is called
								// directly only when no marshalling is needed. PrvAddItem already
								// handles the cross-thread case.
								if(!listPanel.InvokeRequired && !newItem.InvokeRequired)
									newItem.Update();  
							}
						}
					}				
				}
				catch (System.Exception) { }
			}
			/// <remarks>
			/// Append one or multiple files from directory into the control.
			/// </remarks>
			/// <summary>Append one or multiple files from directory into the control.</summary>
            /// <exclude-doc-comment />
			[Description("")]
			public void DirectoryAppend(string directory,string filters)
			{
                // The directory scan runs on a thread-pool thread through delegate BeginInvoke.
                // Items are marshalled to the UI thread in PrvAddItem, and so is the final sort;
                // exceptions end the scan silently.
                var asyncMethod = new AppendDirDelegate(PrvDirectoryAppend);
                asyncMethod.BeginInvoke(directory, filters, null, null);		
            }

            private void PrvDirectoryAppend(string dir, string filters)
			{
				try
				{
					System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(dir);
					if (dirInfo != null && filters != null && filters.Length > 0)
					{
						// Filters accept either ';' or ',' as separators, for example
						// "*.tif;*.jpg". A file that matches two patterns is appended twice.
						char[] separators = {';', ','};
						string[] splitFilters = filters.Split(separators);

						for (int i=0; i < splitFilters.Length; i++)
						{
							// Checked before each pattern and each file so that the background
							// scan stops once the control is disposed.
							if (IsDisposed) break;
                            
							System.IO.FileInfo[] files = dirInfo.GetFiles(splitFilters[i]);
							if (files != null)
							{
								foreach (System.IO.FileInfo fileInfo in files)
								{
									if (IsDisposed) break;
									ImGearLoadingSelection selection = MakeSelection(fileInfo.FullName);
									if (selection != null)
                                    {
                                        PrvFileAppend(selection);
                                    }	
								}
							}
						}
						// Sorted once after the whole scan rather than per file. Sorting moves the
						// item controls, so it is marshalled to the UI thread, as PrvAddItem is.
						if (InvokeRequired)
							Invoke(new MethodInvoker(delegate { SortItems(sort); }));
						else
							SortItems(sort);
					}
				}
				catch {}
			}

			/// <summary>
			/// Returns null for files that cannot be opened, such as a folder, and for files whose
			/// format cannot be detected or is UNKNOWN. The file is opened only to detect the format
			/// and is closed before returning.
			/// </summary>
			private ImGearLoadingSelection MakeSelection(string fileName)
			{
				System.IO.FileStream opened;
				try
				{
					opened = new ImGearLocalFile(fileName).OpenToRead();
				}
				catch
				{
					return null;
				}
				using ( System.IO.FileStream fs = opened )
				{
					IImGearFormat detectedFormat = null;

					try
					{
						detectedFormat = ImGearFileFormats.Detect(fs);
					}
					catch
					{
						detectedFormat = null;
						return null;
					}

					// We can't read unknown formats
					if (detectedFormat != null && detectedFormat.ID != ImGearFormats.UNKNOWN)
					{
						return new ImGearLoadingSelection(
							new ImGearLocalFile(fileName), detectedFormat.ID);
					}
				}
				return null;
			}
			/// <remarks>
			/// Delete all items with removing items from the control.
			/// </remarks>
			/// <summary>
			/// Delete all items with removing items from the control.
			/// </summary>
			[Description("")]
			public void DeleteAllItems()
			{
				// Each item gets ItemBeforeDelete before it is detached from the panel. The list
				// is cleared only after the loop, because it cannot change while being enumerated.
				foreach(ImGearThumbnailItem item in items)
				{
					OnItemBeforeDelete(this, new ImGearThumbnailItemEventArgs(item));
					item.Parent = null;
				}
				items.Clear();
				SetItemLocation();
			}
			/// <remarks>
			/// Delete item with removing it from the control.
			/// </remarks>
			/// <param name="item">Thumnail item to delete.</param>
			/// <summary>Delete item with removing it from the control.</summary>
			[Description("")]
			public void DeleteItem(ImGearThumbnailItem item)
			{
				// The event is raised before removal, so handlers still see the item attached.
				OnItemBeforeDelete(this, new ImGearThumbnailItemEventArgs(item));

				item.Parent = null;
				items.Remove(item);
				
				SetItemLocation();
			}
			/// <remarks>
			/// Update visual properties for all items.
			/// </remarks>
			/// <summary>Update visual properties for all items.</summary>
			[Description("")]
			private void UpdateAllItems(ItemUpdateOptions updateOptions)
			{
				foreach(ImGearThumbnailItem item in items)
					// A layout change resizes the picture area, so the picture is rebuilt to fit it.
					if (updateOptions == ItemUpdateOptions.LayoutOnly)
						item.Reload();
					else
						item.UpdateVisuals(updateOptions);
			}
			/// <remarks>
			/// Reload pages of all items.
			/// </remarks>
			/// <summary>Reload pages of all items.</summary>
			[Description("")]
			public void ReloadAll()
			{
				foreach(ImGearThumbnailItem item in items)
					item.Reload();
			}
			/// <remarks>
			/// Get the item at the given index, or null if the index is out of range.
			/// </remarks>
			/// <param name="index">Index of item.</param>
			/// <summary>
			/// Get the item at the given index.
			/// </summary>
			[Description("")]
			public ImGearThumbnailItem Item(int index)
			{
				// Out-of-range indexes return null instead of throwing.
				if (index < 0 || index >= items.Count) return null;
				return (ImGearThumbnailItem)items[index];
			}
			/// <remarks>
			/// Reload an item picture from the source.
			/// </remarks>
			/// <param name="item">Item.</param>
			/// <summary>
			/// Reload an item picture from the source.
			/// </summary>
			[Description("")]
			public void ReloadItem(ImGearThumbnailItem item)
			{
				item.Reload();
			}
			/// <remarks>
			/// Append the page.
			/// </remarks>
			/// <param name="pageToAppend">Page was appended.</param>
			/// <param name="name">Title was appended.</param>
			/// <summary>Append the page.</summary>
			[Description("")]
			public void PageAppend(ImageGear.Core.ImGearPage pageToAppend, string name) 
			{
				// A null page adds nothing, but the current sort is still reapplied.
				if (pageToAppend != null)
					PrvPageAppend(null, pageToAppend, name, -1, -1, ImGearFormats.UNKNOWN);
				SortItems(sort);
			}
			/// <remarks>
			/// Append the document.
			/// </remarks>
			/// <param name="documentToAppend">Document was appended.</param>
			/// <param name="name">Title was appended.</param>
			/// <summary>Append the document.</summary>
			[Description("")]
			public void DocumentAppend(ImageGear.Core.ImGearDocument documentToAppend, string name) 
			{
				for (int i=0; i<documentToAppend.Pages.Count; i++)
				{
					// Document pages are titled "name: page i", with i starting at 0.
					string pageName = name +": page "+ i.ToString();
					PrvPageAppend(null, documentToAppend.Pages[i], pageName, -1, -1, ImGearFormats.UNKNOWN);
				}
				SortItems(sort);
			}
			/// <summary>Set location for all items.</summary>
			private void SetItemLocation()
			{
				SetItemLocation(null);
			}
			/// <summary>
			/// if curItem is materialized sets its location or,
			/// all items.
			/// </summary>
			private void SetItemLocation(ImGearThumbnailItem curItem)
			{
				// initial row x and y position
                int x = leftMargin;
                // AutoScrollPosition.Y is zero or negative, so items are placed relative to the
                // scrolled content. A full relayout keeps the current scroll offset.
                int y = topMargin + listPanel.AutoScrollPosition.Y;
				
				foreach(ImGearThumbnailItem item in items)
				{
					// With curItem set, every item is still walked to find its slot, but only
					// curItem is moved. PrvAddItem relies on this to place a newly appended item
					// after the existing ones.
					if (item == curItem || curItem == null)
                        item.Location = new System.Drawing.Point(x, y);

                    // A visible vertical scroll bar takes part of listPanel.Width, so it is
                    // reserved before deciding whether another column fits.
                    var sbarWidth = listPanel.VScroll ? SystemInformation.VerticalScrollBarWidth : 0;

					// if sufficient horizontal position remains, keep going right, otherwise start 
					// new row
                    if (x + item.Size.Width * 2 + xSpacing + sbarWidth + shadowWidth < listPanel.Width)
						x += (item.Size.Width + xSpacing);
					else
					{
						x = leftMargin;
                        y += item.Size.Height + ySpacing;
					}
				}
			}
			/// <summary>Set item width for all item.</summary>
			private void SetItemWidth()
			{
				foreach(ImGearThumbnailItem item in items)
					item.Width = itemWidth;			
				SetItemLocation();
			}
	
			private void SetItemHeight()
			{
				foreach(ImGearThumbnailItem item in items)
					item.Height = itemHeight;			
				SetItemLocation();
			}
			/// <remarks>
			/// Append the page.
			/// </remarks>
			/// <param name="source">Appending item selection.</param>
			/// <param name="pageToAppend">Page was appended.</param>
			/// <param name="name">Name was appended.</param>
			/// <param name="pageIndex">Page index of item.</param>
			/// <param name="index">Page index in the ImGearPagesCollection of the ImGearDocument object.</param>
			/// <param name="format">File format of the page.</param>
			/// <summary>
			/// Append the page.
			/// </summary>
            /// <exclude-doc-comment />
            [Obsolete("PrvPageAppend is an internal method which will be removed from the public API in a future release.")]
			protected void PrvPageAppend(ImGearLoadingSelection source, ImageGear.Core.ImGearPage pageToAppend, string name, int pageIndex, int index, ImGearFormats format)
			{
				// Skip before load drops the page before an item is created. Skip after load drops
				// it after ItemAfterCreate has already fired.
				ImGearThumbnailBeforeLoadEventArgs before = 
					new ImGearThumbnailBeforeLoadEventArgs(source, pageToAppend, pageIndex, false);
				OnItemBeforeLoad(this, before);

				if (before.Skip) return;

				ImGearThumbnailItem item = new 
					ImGearThumbnailItem(this, pageToAppend, name, pageIndex, format);

				ImGearThumbnailAfterLoadEventArgs skip = new ImGearThumbnailAfterLoadEventArgs(pageToAppend, false);
				OnItemAfterLoad(this, skip);
						
				OnItemAfterCreate(this, new ImGearThumbnailItemEventArgs(item));

				if (skip.Skip) 
					return;

				PrvAddItem(item);
			}

			private void PrvAddItem(ImGearThumbnailItem item)
			{
				// Items may arrive from the directory worker thread. The call is marshalled
				// synchronously to the UI thread, because items and listPanel.Controls must only
				// change there.
				if( !InvokeRequired )
				{
					item.MouseDown += new System.Windows.Forms.MouseEventHandler(item_MouseDown);
					item.MouseMove += new System.Windows.Forms.MouseEventHandler(this.item_MouseMove);                    
					item.DoubleClick += new System.EventHandler(this.item_DoubleClick);
					item.Click += new System.EventHandler(this.item_Click); 					
					// The item is added to items before SetItemLocation(item), so its position is
					// computed after all earlier items.
					items.Add(item);

					SetItemLocation(item);
                    listPanel.Controls.Add(item);
					item.Update();
				}
				else
				{
					AddItemDelegate addDel = new AddItemDelegate(PrvAddItem);
					Invoke(addDel,item);	
				}
			}

            delegate void AddItemDelegate(ImGearThumbnailItem item);

			/// <summary>
			/// The chosen option is stored even for NoSort. Later appends then re-sort with the
			/// same option, and NoSort leaves the current order untouched.
			/// </summary>
			private void SortItems(ImGearSortOptions sort)
			{
				this.sort = sort;
		
				if (items != null && sort != ImGearSortOptions.NoSort)
				{
					Array itemsArray = items.ToArray(typeof(ImGearThumbnailItem));
					// UserSort falls back to ItemsComparer when no comparer is set. ItemsComparer
					// returns 0 for UserSort, so nothing is ordered, but the reorder still runs
					// through Array.Sort.
					if (sort == ImGearSortOptions.UserSort && sortComparer != null)
						Array.Sort(itemsArray, sortComparer);
					else 
						Array.Sort(itemsArray, new ItemsComparer(sort));

					// The contents are replaced rather than the list, because Selection keeps a
					// reference to this same ArrayList.
					items.Clear();
					items.AddRange(itemsArray);
					SetItemLocation();
				}
			}

			ArrayList GetSelectedItems()
			{
				ArrayList selectedItems = new ArrayList();
				foreach(ImGearThumbnailItem item in items)
				{
					if (item.Selected)
						selectedItems.Add(item);
				}	
				return selectedItems;
			}
		
		#endregion

		#region Event Handlers

			private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
			{
				selection.Begin(items, e);						
			}
			
			private void item_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
			{
				// Pressing an already selected item keeps the whole selection, so several items
				// can be dragged. Ctrl adds to the selection only when MultiSelect is on.
				selection.SelectItem(GetSelectedItems(), ((ImGearThumbnailItem)sender), 
					(Control.ModifierKeys & Keys.Control) != 0 && multiSelect);
				dragDropItems.BeginDrag();
			}

			private void item_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
			{
				if (autoFocus)
					((ImGearThumbnailItem)sender).Focus();
				// Every dragged item goes into the data object. If the drop results in Move, Drag
				// removes the items from the list, and the grid is relaid out.
				if (dragDropItems.Drag(this, items, GetSelectedItems()))
					SetItemLocation();
			}

			private void item_DoubleClick(object sender, System.EventArgs e)
			{
				OnItemDoubleClicked(this, new ImGearThumbnailItemEventArgs((ImGearThumbnailItem)sender));
			}

			private void item_Click(object sender, System.EventArgs e)
			{
				OnItemClicked(this, new ImGearThumbnailItemEventArgs((ImGearThumbnailItem)sender));
			}

			private void listPanel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
			{
				selection.SelectItems(e, RectangleToScreen(this.ClientRectangle));
			}

			private void listPanel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
			{
				selection.End();
			}

			private void OnItemDoubleClicked(object sender, ImGearThumbnailItemEventArgs e)
			{ 
				if(onItemDoubleClicked != null) 
					onItemDoubleClicked(sender, e); 
			}

			private void OnItemClicked(object sender, ImGearThumbnailItemEventArgs e)
			{ 
				if(onItemClicked != null) 
					onItemClicked(sender, e); 
			}
			  
			private void OnItemBeforeDelete(object sender, ImGearThumbnailItemEventArgs e)
			{ 
				if(onItemBeforeDelete != null) 
					onItemBeforeDelete(sender, e); 
			}

			private void OnItemAfterCreate(object sender, ImGearThumbnailItemEventArgs e)
			{ 
				if(onItemAfterCreate != null) 
					onItemAfterCreate(sender, e); 
			}

			private void OnItemBeforeLoad(object sender, ImGearThumbnailBeforeLoadEventArgs e)
			{ 
				if(onItemBeforeLoad != null) 
					onItemBeforeLoad(sender, e); 
			}

			private void OnItemAfterLoad(object sender, ImGearThumbnailAfterLoadEventArgs e)
			{ 
				if(onItemAfterLoad != null) 
					onItemAfterLoad(sender, e); 
			}
		
			ImGearThumbnailItemEventHandler onItemDoubleClicked;
			ImGearThumbnailItemEventHandler onItemClicked;
			ImGearThumbnailItemEventHandler onItemBeforeDelete;
			ImGearThumbnailItemEventHandler onItemAfterCreate;		
			ImGearThumbnailBeforeLoadEventHandler  onItemBeforeLoad;
			ImGearThumbnailAfterLoadEventHandler onItemAfterLoad;
		
			private void ThumbnailCtl_QueryContinueDrag(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
			{
				// Cancels outgoing drags when this control is not allowed to act as a drag source.
				// The check is the same as DragEnter and DragOver use for drop.
				if (dragDropOptions == ImGearDragDropOptions.Disable || dragDropOptions == ImGearDragDropOptions.Drop)
					e.Action = System.Windows.Forms.DragAction.Cancel;
			}
			  
			private void ThumbnailCtl_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
			{
				// Drop is accepted only in modes other than Disable and Drag, which mirrors the
				// check in DragOver.
				if (dragDropOptions == ImGearDragDropOptions.Disable || dragDropOptions == ImGearDragDropOptions.Drag) return;
				if (dragDropItems.IsDrop)
				{
					e.Effect = System.Windows.Forms.DragDropEffects.None;
				}
				else
				{
					// An ArrayList payload means thumbnail items came from another control in this
					// process. Anything else is treated as a shell file drop below.
					ArrayList sourceItems = (ArrayList) e.Data.GetData(typeof(ArrayList));
					if (sourceItems != null)            
					{
						foreach(ImGearThumbnailItem sourceItem in sourceItems)
						{
							// Only Copy and Move create items. e.Effect here is the value last
							// chosen in DragOver.
							if (e.Effect == System.Windows.Forms.DragDropEffects.Copy || 
								e.Effect == System.Windows.Forms.DragDropEffects.Move)
							{
								ImGearThumbnailItem newItem;
								// File-backed items are rebuilt from their loading selection, and
								// in-memory items from their page. The new item belongs to this
								// control, not to the source control.
								if (sourceItem.Source != null)
									newItem = new ImGearThumbnailItem(this, sourceItem.Source,
										sourceItem.Title, sourceItem.PageNumber);
								else
									newItem = new ImGearThumbnailItem(this, sourceItem.Page, 
										sourceItem.Title, sourceItem.PageNumber, sourceItem.Format);
					
								// Copies the title after construction so that a title like ", page
								// n" added by the source survives. The constructor may derive its
								// own title.
								newItem.Title = sourceItem.Title;             
								PrvAddItem(newItem);
							}
						}
						SortItems(sort);
					}
					else
					{
						Array fileNames = (Array)e.Data.GetData(DataFormats.FileDrop);
						if (fileNames != null)
						{
							foreach(object o in fileNames)
							{
								string fileName = o.ToString();
								ImGearLoadingSelection selection = MakeSelection(fileName);
								if (selection != null)
									PrvFileAppend(selection);
							}
							SortItems(sort);
						}
					}
				}
			}
 
			private void ThumbnailCtl_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
			{
				if (dragDropOptions == ImGearDragDropOptions.Disable || dragDropOptions == ImGearDragDropOptions.Drag)
					e.Effect = DragDropEffects.None;
			}
			 
			private void ThumbnailCtl_DragLeave(object sender, System.EventArgs e)
			{
			}
			 
			private void ThumbnailCtl_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
			{ 	
				if (dragDropOptions == ImGearDragDropOptions.Disable || dragDropOptions == ImGearDragDropOptions.Drag)
				{
					e.Effect = DragDropEffects.None; 
					return;
				}

				// A drag from this control is refused here too: under Mono DragDrop comes only after
				// DoDragDrop has returned, when IsDrop is already false.
				if (dragDropItems.IsDrop)
				{
					e.Effect = DragDropEffects.None;
					return;
				}

				// If neither an item list nor a file list is present, e.Effect is left unchanged,
				// which refuses the drop.
				if (!e.Data.GetDataPresent(typeof(ArrayList)) 
					&& !e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
				{
					return;
				}

				// Bit 4 of KeyState is Shift, which asks for Move, and bit 8 is Ctrl, which asks
				// for Copy. With no modifier, Move is preferred when the source allows it.
				if ((e.KeyState & 4) == 4 && (e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move) 
				{
					e.Effect = DragDropEffects.Move;
				}			
				else if ((e.KeyState & 8) == 8 && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy) 
				{
					e.Effect = DragDropEffects.Copy;
				}
				else if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move) 
				{
					e.Effect = DragDropEffects.Move;
				}
				else 
					e.Effect = System.Windows.Forms.DragDropEffects.None;
			}


			private void listPanel_SizeChanged(object sender, System.EventArgs e)
			{
				// Resizing the panel changes how many columns fit, so all items are laid out
				// again.
				SetItemLocation();
			}
		#endregion

		#region Selection Class

			private class Selection
			{
				private System.Drawing.Point beginSelPoint = System.Drawing.Point.Empty;
				private System.Drawing.Point endFormPoint = System.Drawing.Point.Empty;
				private System.Drawing.Point beginFormPoint = System.Drawing.Point.Empty;
				private System.Windows.Forms.Form rectForm;
				private ArrayList items = new ArrayList();

				public Selection()
				{
				}

				/// <summary>
				/// Called on a press on empty panel space. It clears the whole selection and shows
				/// a borderless, semi-transparent, topmost form that draws the rubber band in
				/// screen coordinates.
				/// </summary>
				public void Begin(ArrayList items, System.Windows.Forms.MouseEventArgs e)
				{
					this.items = items;
					beginSelPoint = new System.Drawing.Point(e.X, e.Y);
					beginFormPoint = System.Windows.Forms.Control.MousePosition;

					foreach(ImGearThumbnailItem item in items)
					{
						if (item.Selected)
							item.Selected = false;
					}

					rectForm = new System.Windows.Forms.Form();
					rectForm.Bounds = System.Drawing.Rectangle.Empty; 
					rectForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None; 
					rectForm.Opacity = 0.3f;
					rectForm.BackColor = System.Drawing.SystemColors.Highlight;
					rectForm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;    						
					rectForm.Bounds = System.Drawing.Rectangle.Empty;    						
					rectForm.TopMost = true;
					rectForm.ShowInTaskbar = false;				
					rectForm.Show();
				}
			
				public void End()
				{				
					beginSelPoint = System.Drawing.Point.Empty;
					beginFormPoint = System.Drawing.Point.Empty;
					if (rectForm != null)
						rectForm.Close();
				}

				public void SelectItems(System.Windows.Forms.MouseEventArgs e, System.Drawing.Rectangle controlRect)
				{
					// Point.Empty marks that no band is active. A band begun exactly at panel
					// point (0,0) is therefore ignored until End.
					if (beginSelPoint != System.Drawing.Point.Empty)
					{
						System.Drawing.Point newPoint = new System.Drawing.Point(e.X, e.Y);

						System.Drawing.Rectangle r = 
							this.GetNormRect(beginSelPoint.X, beginSelPoint.Y, newPoint.X, newPoint.Y);
						// Only items lying fully inside the band become selected, and all others
						// are deselected on every move.
						foreach(ImGearThumbnailItem item in items)
							if (r.Contains(item.Bounds))
								item.Selected = true;
							else
								item.Selected = false;

						this.endFormPoint = System.Windows.Forms.Control.MousePosition;
						
						// The band form is clamped to the control's screen rectangle, so it never
						// extends outside the control.
						if (endFormPoint.X > controlRect.Right)
							endFormPoint.X = controlRect.Right;
						else if (endFormPoint.X < controlRect.Left)
							endFormPoint.X = controlRect.Left;
						if (endFormPoint.Y > controlRect.Bottom)
							endFormPoint.Y = controlRect.Bottom;
						else if (endFormPoint.Y < controlRect.Top)
							endFormPoint.Y = controlRect.Top;

						// The item test uses panel coordinates, and the drawn band uses screen
						// coordinates. The two are tracked by separate begin points.
						rectForm.Bounds = this.GetNormRect(beginFormPoint.X, beginFormPoint.Y, 
							endFormPoint.X, endFormPoint.Y);					
					}
				}

				public void SelectItem(ArrayList selectedItems, ImGearThumbnailItem item, bool multiSelect)
				{
					// Clicking a selected item changes nothing. Without multiSelect, the other
					// items are cleared first.
					if (!item.Selected)
					{
						if (!multiSelect)
						{
							foreach(ImGearThumbnailItem selItem in selectedItems)
							{
								selItem.Selected = false;
							}
						}
						item.Selected = true;
					}
				}

				/// <summary>
				/// Builds a rectangle with non-negative size from any two corners. For example,
				/// (50,40) and (10,90) give x=10, y=40, w=40, h=50.
				/// </summary>
				private System.Drawing.Rectangle GetNormRect(int x1, int y1, int x2, int y2)
				{
					int x = System.Math.Min(x1, x2);
					int y = System.Math.Min(y1, y2);
					int w = System.Math.Abs(x1 - x2);
					int h = System.Math.Abs(y1 - y2);
					return new System.Drawing.Rectangle(x, y, w, h);
				}
			}

		#endregion
		
		#region Drag Drop Items Class

			private class DragDropItems
			{
				private bool isDrag = false;
				private bool isDrop = false;

				public bool IsDrop
				{
					get { return isDrop; }
				}

				public void BeginDrag()
				{
					isDrag = true;
				}

				private System.Windows.Forms.IDataObject FilesToClipboard(bool cut, ArrayList itemsToDrag)
				{
					// Two passes are made: the first sizes the array exactly, so fileNames holds
					// no null slots for items without a source file.
					int selCount = 0;
					foreach(ImGearThumbnailItem item in itemsToDrag)
					{
						if (item != null && item.Source != null && item.Source.File != null)			
						{
							selCount++;
						}
					} 
						
					string[] fileNames = new string[selCount];
					int j=0;
					foreach(ImGearThumbnailItem item in itemsToDrag)
					{
						if (item != null && item.Source != null && item.Source.File != null)	
						{
							fileNames[j++] = item.Source.File.Path;
						}
					}
					// With no file-backed items, for example pages added through PageAppend or
					// DocumentAppend, null is returned and Drag does not start DoDragDrop at all.
					if (fileNames != null && fileNames.Length > 0)
					{
						System.Windows.Forms.IDataObject o = new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.FileDrop, fileNames);
						System.IO.MemoryStream dropEffect = new System.IO.MemoryStream(4);
						// Shell "Preferred DropEffect" value as a 4-byte little-endian DWORD. 2
						// requests a move, and 5 requests copy plus link. Drag always passes cut =
						// false, so 5 is what is sent.
						byte[] memText = new byte[4] { (byte)(cut ? 2 : 5), 0, 0, 0 };
						dropEffect.Write(memText, 0, memText.Length);
						o.SetData("Preferred DropEffect", dropEffect);

						return o;
					}
					else
						return null;
				}

				public bool Drag(System.Windows.Forms.Control control, ArrayList allItems, ArrayList itemsToDrag)
				{
					// Starts a drag only on the first move after a press on an item while the left
					// button is still down. isDrag is cleared at once, so each press can begin at
					// most one DoDragDrop.
					if (isDrag && System.Windows.Forms.Control.MouseButtons == MouseButtons.Left)
					{															
						isDrag = false;
						// isDrop stays true for the whole DoDragDrop call. A drop onto this same
						// control sees it in ThumbnailCtl_DragOver and ThumbnailCtl_DragDrop and
						// refuses, so a control never receives its own items.
						isDrop = true;
						System.Windows.Forms.IDataObject o = 
							FilesToClipboard(false, itemsToDrag);
						if (o != null)
						{
							System.Windows.Forms.DragDropEffects result = 
								control.DoDragDrop(o, System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move);
							isDrop = false;
							// After a Move, the dragged items are detached here, because the
							// target builds its own copies rather than taking these instances.
							// Returning true tells the caller to lay out the remaining items
							// again.
							if (result == System.Windows.Forms.DragDropEffects.Move)
							{
								foreach(ImGearThumbnailItem item in itemsToDrag)
								{
									item.Parent = null;
									allItems.Remove(item);
								}
								return true;
							}
						}
						else
							isDrop = false;

					}
					return false;
				}
			}

		#endregion

		#region Comparer Class

			/// <summary>Comparer class for sorting items by title.</summary>
			private class ItemsComparer : System.Collections.IComparer
			{
				private ImGearSortOptions sortOptions;

				public ItemsComparer(ImGearSortOptions sortOptions)
				{
					this.sortOptions = sortOptions;
				}

				/// <summary>
				/// Title ordering uses culture-sensitive String.Compare. Any other option returns 0
				/// and treats all items as equal. Array.Sort is unstable, so equal items may change
				/// order.
				/// </summary>
				public int Compare(object o1, object o2)
				{
					ImGearThumbnailItem item1 = (ImGearThumbnailItem) o1;
					ImGearThumbnailItem item2 = (ImGearThumbnailItem) o2;

					switch(sortOptions)
					{
						case ImGearSortOptions.TitleAscending:
							return String.Compare(item1.Title, item2.Title);
						case ImGearSortOptions.TitleDescending:
							// Negating Compare reverses the order. String.Compare returns a
							// sign-bearing value that is never int.MinValue in practice.
							return -String.Compare(item1.Title, item2.Title);
						default:
							return 0;
					}
				}
			}
        private delegate void AppendDirDelegate(string dir, string filters);
		#endregion
	}
}
