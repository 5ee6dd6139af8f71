/*
 * Lists the titles of the color books held by ImGearColorBooks and lets the user add .acb files,
 * delete selected books and open a properties dialog for one book. When the form is disposed, it
 * writes the book list to the INI file through IGSpotColorProfiler.SaveColorBooks, keyed on the
 * remember checkbox. The static InitializeColorBooks loads the saved file names back into
 * ImGearColorBooks. CheckForSpotColors looks up each spot channel of a page in those books and
 * reports the ones it cannot find. List positions double as book indexes, because the list is
 * rebuilt in GetAllBooks order and Properties and Delete pass the list index straight to
 * ImGearColorBooks.
 */
namespace ImageGear.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using ImageGear.Core;
	
	public class ImGearColorBookSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox listBoxColorBooks;
		private System.Windows.Forms.Button buttonBrowse;
		private ImGearPageView m_PageView;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Button buttonDone;
		private System.Windows.Forms.CheckBox chkRememberColorBooks;
		private System.Windows.Forms.Button buttonColorBookProperties;
	    /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
        /// <summary>
        /// Pairs a vendor with a color ID; CheckForSpotColors collects one for each spot channel
        /// whose color is not found and hands the list to ImGearSpotColorsMissingBox.
        /// </summary>
        internal struct SpotColor
        {
            public ImGearSpotColorVendorID VendorID;
            public long ColorID;

            public SpotColor(ImGearSpotColorVendorID vendorID, long colorID)
            {
                ColorID = colorID;
                VendorID = vendorID;
            }
        };

        public ImGearColorBookSettings(ImGearPageView pageView)
        {
            InitializeComponent();
            // Properties stays off until exactly one book is selected (see
            // listBoxColorBooks_SelectedIndexChanged).
            buttonColorBookProperties.Enabled = false;
            m_PageView = pageView;
            UpdateColorBookList();
        }
	
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Saving happens here, so the INI section is rewritten whenever the form is disposed,
            // whichever button closed it; with the box unchecked the section is removed, and the
            // ignore setting goes with it.
            if( disposing )
            {
                //Save current state!
                IGSpotColorProfiler.SaveColorBooks(chkRememberColorBooks.Checked);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.listBoxColorBooks = new System.Windows.Forms.ListBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.buttonColorBookProperties = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkRememberColorBooks = new System.Windows.Forms.CheckBox();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonDone = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// listBoxColorBooks
			// 
			this.listBoxColorBooks.Location = new System.Drawing.Point(8, 24);
			this.listBoxColorBooks.Name = "listBoxColorBooks";
			this.listBoxColorBooks.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxColorBooks.Size = new System.Drawing.Size(361, 147);
			this.listBoxColorBooks.TabIndex = 0;
			this.listBoxColorBooks.SelectedIndexChanged += new System.EventHandler(this.listBoxColorBooks_SelectedIndexChanged);
			this.listBoxColorBooks.DoubleClick += new System.EventHandler(this.listBoxColorBooks_DoubleClick);
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.Location = new System.Drawing.Point(179, 232);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(64, 24);
			this.buttonBrowse.TabIndex = 2;
			this.buttonBrowse.Text = "Add ...";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// buttonColorBookProperties
			// 
			this.buttonColorBookProperties.Location = new System.Drawing.Point(12, 232);
			this.buttonColorBookProperties.Name = "buttonColorBookProperties";
			this.buttonColorBookProperties.Size = new System.Drawing.Size(92, 24);
			this.buttonColorBookProperties.TabIndex = 1;
			this.buttonColorBookProperties.Text = "Properties ...";
			this.buttonColorBookProperties.Click += new System.EventHandler(this.buttonColorBookProperties_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkRememberColorBooks);
			this.groupBox1.Controls.Add(this.listBoxColorBooks);
			this.groupBox1.Location = new System.Drawing.Point(12, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(375, 216);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Available Color Books";
			// 
			// chkRememberColorBooks
			// 
			this.chkRememberColorBooks.Checked = true;
			this.chkRememberColorBooks.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkRememberColorBooks.Location = new System.Drawing.Point(8, 176);
			this.chkRememberColorBooks.Name = "chkRememberColorBooks";
			this.chkRememberColorBooks.Size = new System.Drawing.Size(328, 34);
			this.chkRememberColorBooks.TabIndex = 6;
			this.chkRememberColorBooks.Text = "Remember spot color and color books settings for next session.";
			// 
			// buttonDelete
			// 
			this.buttonDelete.Location = new System.Drawing.Point(251, 232);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(64, 24);
			this.buttonDelete.TabIndex = 3;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonDone
			// 
			this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonDone.Location = new System.Drawing.Point(323, 232);
			this.buttonDone.Name = "buttonDone";
			this.buttonDone.Size = new System.Drawing.Size(64, 24);
			this.buttonDone.TabIndex = 5;
			this.buttonDone.Text = "Done";
			// 
			// ImGearColorBookSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(399, 264);
			this.Controls.Add(this.buttonDone);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonColorBookProperties);
			this.Controls.Add(this.buttonBrowse);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ImGearColorBookSettings";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Color Books";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Rebuilding the list leaves nothing selected, so both selection-dependent buttons are
        /// disabled directly to match.
        /// </summary>
        private void UpdateColorBookList()
		{
			ImGearColorBook[] books = ImGearColorBooks.GetAllBooks();

			//reset the list
			listBoxColorBooks.Items.Clear();

			foreach(ImGearColorBook book in books)
			{	
				//the color book title
				listBoxColorBooks.Items.Add(book.Title);
			}

            buttonColorBookProperties.Enabled = false;
			buttonDelete.Enabled = false;
		}

		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog fileDlg = new OpenFileDialog();

			fileDlg.Filter = "Color Books (*.acb)|*.acb|All files (*.*)|*.*";
			fileDlg.FilterIndex = 0;
			fileDlg.Multiselect = true;

			if(fileDlg.ShowDialog() == DialogResult.OK)
			{
				String strOutput = String.Empty;
				String strMessageBoxCaption = "Color book adding";
				
				foreach(String strFileName in fileDlg.FileNames)
				{
				// Only a status of -2 is treated as a failure; every other code is reported as
				// added.
				int colorBookFileStatusCode = ImGearColorBooks.AddBookFromFile(strFileName);  

                if (colorBookFileStatusCode != -2)
                {
                    strOutput += strFileName + " The specified color book has been added.\n";
                }
                else 
                {
                    strOutput += strFileName + " Error during color book adding. Please make sure you have selected correct file.\n";
                }
				}

				// One message lists each chosen file with its outcome; for example, two files give
				// two lines.
				MessageBox.Show(strOutput, strMessageBoxCaption, MessageBoxButtons.OK);
				UpdateColorBookList();
				// The page view is redrawn only when one was passed to the constructor, so pages
				// can pick up the new books.
				if (m_PageView != null) m_PageView.Update();
			}
			fileDlg.Dispose();
		}

		private void buttonColorBookProperties_Click(object sender, System.EventArgs e)
		{
			if(listBoxColorBooks.SelectedItem != null)
			{
				// The list index is used as the book index, which holds because
				// UpdateColorBookList adds titles in GetAllBooks order.
				ImGearColorBook curBook = ImGearColorBooks.GetByIndex(listBoxColorBooks.SelectedIndex);
				if(curBook != null)
				{
					using (ImGearColorBookProperties cbp = new ImGearColorBookProperties(curBook))
					{
						cbp.ShowDialog(this);
					}
				}
			}
		}

		private void listBoxColorBooks_DoubleClick(object sender, System.EventArgs e)
		{
			//show the properties dialog for the selected book
			buttonColorBookProperties_Click(sender, e);
		}

		private void listBoxColorBooks_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The list allows extended multi-select: Properties needs exactly one selected book,
			// and Delete needs at least one.
			buttonColorBookProperties.Enabled = (listBoxColorBooks.SelectedItems.Count == 1);
			buttonDelete.Enabled = (listBoxColorBooks.SelectedItems.Count > 0);
		}

		/// <summary>
		/// Reads the File0..File{Count-1} names that SaveColorBooks wrote and gives them to
		/// ImGearColorBooks; this must run before CheckForSpotColors so that the saved books are
		/// known.
		/// </summary>
		public static void InitializeColorBooks()
		{
			String [] strBooks = IGSpotColorProfiler.ReadColorBooks();
			ImGearColorBooks.Initialize(strBooks);
		}

		/// <summary>
		/// Returns at once when the INI file says to ignore unknown spot colors or when the page
		/// has no extra channels; otherwise it shows one dialog listing every spot channel without
		/// a matching book color.
		/// </summary>
		public static void CheckForSpotColors(ImGearPage page)
		{
			//if already ignoring unknown spot colors this check is useless
			if (IGSpotColorProfiler.IgnoreUnknownSpotColors()) return;

			ImGearExtraChannelInfo[] extraChannels = page.DIB.ExtraChannelInfo;

			if(extraChannels == null)
				return;	//no spot colors, no problems

			ArrayList arrayMissingColors = new ArrayList();

			foreach(ImGearExtraChannelInfo channel  in extraChannels)
			{
				//if it's a spot color
				if(channel is ImGearSpotChannelInfo)
				{	
					ImGearSpotColorVendorID vendor = ((ImGearSpotChannelInfo)channel).VendorID;
					long colorID = ((ImGearSpotChannelInfo)channel).ColorID;
				
					//get the book from the manager
					ImGearColorBook book = ImGearColorBooks.Get(vendor);
					ImGearSpotColorVendorID[] synonyms;
					
					ImGearColorBookColor color = null;

					// With no book for the vendor, synonyms are tried in order and the first one
					// that has a book decides; a color missing from that book is final, and later
					// synonyms are not tried.
					if (book == null)
					{
						synonyms = ImGearColorBooks.GetSynonyms(vendor);
						foreach (ImGearSpotColorVendorID id in synonyms)
						{
							book = ImGearColorBooks.Get(id);
							if (book != null)
							{
								color = book.Get(colorID);
								break;
							}
						}
					}else{
						color = book.Get(colorID);
					}

					//the color was not found
					if(color == null)
						arrayMissingColors.Add(new ImGearColorBookSettings.SpotColor(vendor, colorID));
				}
			}

			if(arrayMissingColors.Count>0)
			{
				using (ImGearSpotColorsMissingBox scmb = new ImGearSpotColorsMissingBox(arrayMissingColors))
				{
					scmb.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Indices are removed from highest to lowest so that each removal does not shift the ones
		/// still pending; with {1,3} selected, removing 3 first leaves book 1 where it was.
		/// </summary>
		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			//delete selected items
			for(int nSelectedIndex = listBoxColorBooks.SelectedIndices.Count -1; nSelectedIndex >= 0; nSelectedIndex--)
				ImGearColorBooks.RemoveAt(listBoxColorBooks.SelectedIndices[nSelectedIndex]);

			//update if we deleted something
			if(listBoxColorBooks.SelectedItems.Count > 0)
				UpdateColorBookList();
		}
		}	
}
