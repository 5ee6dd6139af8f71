/*
 * Lets the user replace one entry of an extra-channel info array with either a spot colour from
 * the registered colour books or a colour typed as 8-bit components in RGB, Lab or CMYK. The
 * constructor reads the current entry, ticks the matching radio button, and pre-selects either its
 * book and colour or its colour space and component values. Every selection or text change goes to
 * DrawColorLabel, which builds a pixel, turns it into a screen colour through GetRGBColor and
 * paints the preview label. Save builds a new info object of the chosen kind, keeping the old
 * opacity and, for mask channels, the mask mode. It writes that object back into the caller's
 * array in place and refreshes the page view.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Windows.Forms;

namespace ImageGear.Windows.Forms
{
    /// <summary>
    /// This dialog enables to edit or create new extra channel info for the
    /// given channel info array and channel number.
    /// </summary>
    public class ImGearExtraChannelColorChoice : System.Windows.Forms.Form
    {
        /// <summary>
        /// The two radio buttons switch between book input and colour-space input; their
        /// CheckedChanged handlers enable one group, disable the other and repaint the preview.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonColorbook;
        private System.Windows.Forms.RadioButton radioButtonColorspace;
        private System.Windows.Forms.ComboBox comboBoxColorspace;
        private System.Windows.Forms.ComboBox comboBoxColorbook;
        /// <summary>
        /// Component boxes hold 8-bit values as text; the fourth is shown only for CMYK.
        /// </summary>
        private System.Windows.Forms.TextBox textColorComponent1;
        private System.Windows.Forms.TextBox textColorComponent2;
        private System.Windows.Forms.TextBox textColorComponent3;
        private System.Windows.Forms.TextBox textColorComponent4;
        private System.Windows.Forms.Label labelColorComponent1;
        private System.Windows.Forms.Label labelColorComponent2;
        private System.Windows.Forms.Label labelColorComponent3;
        private System.Windows.Forms.Label labelColorComponent4;
        /// <summary>
        /// Rows are owner-drawn, and a row's index is used directly as an index into the selected
        /// book's Colors, so rows must be added in that same order.
        /// </summary>
        private System.Windows.Forms.ListBox listBoxColors;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// The caller's array; buttonSave_Click replaces the element at m_ChannelNumber in place,
        /// so the caller sees the new info through its own reference.
        /// </summary>
        private ImGearExtraChannelInfo[] m_ChannelsInfo;
        /// <summary>
        /// Index into m_ChannelsInfo of the channel being edited; the constructor reads that
        /// element before anything else, so it must be in range.
        /// </summary>
        private int m_ChannelNumber;
        private Label labelColor;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        /// <summary>
        /// May be null; when set, it is refreshed after each save.
        /// </summary>
        private ImGearPageView m_PageView;
        /// <summary>
        /// Stays null here, so Dispose releases nothing through it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Creates new form
        /// </summary>
        public ImGearExtraChannelColorChoice(ImGearPageView pageView, ImGearExtraChannelInfo[] channelsInfo, int channelNumber)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Books are listed before the entry is read so the title lookup below can select a
            // matching item; later handlers pass the combo index to ImGearColorBooks.GetByIndex,
            // so they rely on GetAllBooks returning books in that same order.
            LoadColorBooksList();

            // Read before any field is set; an out-of-range channelNumber throws here.
            ImGearExtraChannelInfo channelInfo = channelsInfo[channelNumber];

            m_PageView     = pageView;
            m_ChannelsInfo = channelsInfo;
            m_ChannelNumber     = channelNumber;

            // For a spot entry, ticking the radio button fires its handler while the colour list
            // is still empty, so DrawColorLabel returns without painting until a colour is
            // selected below.
            if (channelInfo is ImGearSpotChannelInfo)
            {
                radioButtonColorbook.Checked = true;
                EnableColorbook(true);
                EnableColorspace(false);

                ImGearSpotColorVendorID vendorID = ((ImGearSpotChannelInfo) channelInfo).VendorID;
                long                    colorID  = ((ImGearSpotChannelInfo) channelInfo).ColorID;
                
                ImGearColorBook      book      = ImGearColorBooks.Get(vendorID);
                ImGearColorBookColor bookColor = null;

                // When the vendor has no book of its own, the first synonym vendor that has one is
                // used and the colour is looked up in that book; if no synonym has a book, both
                // book and bookColor stay null.
                if (book == null)
                {
                    // If the color book not found must search the book in synonyms
                    
                    ImGearSpotColorVendorID[] vendorsList = ImGearColorBooks.GetSynonyms(vendorID);
                    
                    foreach(ImGearSpotColorVendorID vendorSynonyms in vendorsList)
                    {
                        book = ImGearColorBooks.Get(vendorSynonyms);
                        if (book != null)
                        {
                            bookColor = book.Get(colorID);
                            break;
                        }
                    }
                }
                else
                {
                    bookColor = book.Get(colorID);
                }

                // Setting Text to a listed title selects that item, and its SelectedIndexChanged
                // fills listBoxColors, so the book must be chosen before the colour name is
                // matched. Without a found book the first listed book is shown instead.
                if (book == null)
                {
                    if (comboBoxColorbook.Items.Count > 0)
                        comboBoxColorbook.SelectedIndex = 0;
                }
                else
                    comboBoxColorbook.Text = book.Title;

                // With no matching colour the first row is selected; otherwise the name is matched
                // against the rows just filled.
                if (bookColor == null)
                {
                    if (listBoxColors.Items.Count > 0)
                        listBoxColors.SelectedIndex = 0;
                }
                else
                    listBoxColors.Text = bookColor.Name;

                // The colour-space combo also gets a selection, so switching to the other radio
                // button previews a real colour space rather than the black given for an
                // unselected one.
                if (comboBoxColorspace.Items.Count > 0)
                    comboBoxColorspace.SelectedIndex = 0;
            }
            else if (channelInfo is ImGearColorChannelInfo)
            {
                // For a colour entry, the combo index chosen below must follow the item order RGB,
                // LAB, CMYK, the same mapping that buttonSave_Click and DrawColorLabel use to turn
                // an index back into a colour space; any other space leaves the combo unselected.
                radioButtonColorspace.Checked = true;
                EnableColorbook(false);
                EnableColorspace(true);

                ImGearColorSpace colorSpace = ((ImGearColorChannelInfo) channelInfo).ColorSpace;
                switch (colorSpace.Value)
                {
                    case ImGearColorSpaceIDs.RGB:
                        comboBoxColorspace.SelectedIndex = 0;
                        break;
                    case ImGearColorSpaceIDs.Lab:
                        comboBoxColorspace.SelectedIndex = 1;
                        break;
                    case ImGearColorSpaceIDs.CMYK:
                        comboBoxColorspace.SelectedIndex = 2;
                        break;
                }

                // Components are shown as 8-bit values; each text assignment fires TextChanged and
                // repaints the preview.
                ImGearPixel pixel = ((ImGearColorChannelInfo) channelInfo).GetColorValueCopy8();
                textColorComponent1.Text = pixel[0].ToString();
                textColorComponent2.Text = pixel[1].ToString();
                textColorComponent3.Text = pixel[2].ToString();

                // Only CMYK has a fourth component; for RGB and Lab the fourth box keeps its text
                // and stays hidden.
                if (ImGearColorSpaceIDs.CMYK == colorSpace.Value)
                    textColorComponent4.Text = ((byte)pixel[3]).ToString();

                // The first book is pre-selected so the colour list is filled if the user switches
                // to book input.
                if (comboBoxColorbook.Items.Count > 0)
                    comboBoxColorbook.SelectedIndex = 0;
            }
            else
            {
                // some mistake
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Designer components are released only on explicit disposal; base.Dispose runs in
            // both cases.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        ///Called to initialize the component
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonColorbook = new System.Windows.Forms.RadioButton();
            this.radioButtonColorspace = new System.Windows.Forms.RadioButton();
            this.comboBoxColorspace = new System.Windows.Forms.ComboBox();
            this.comboBoxColorbook = new System.Windows.Forms.ComboBox();
            this.listBoxColors = new System.Windows.Forms.ListBox();
            this.textColorComponent1 = new System.Windows.Forms.TextBox();
            this.textColorComponent2 = new System.Windows.Forms.TextBox();
            this.textColorComponent3 = new System.Windows.Forms.TextBox();
            this.textColorComponent4 = new System.Windows.Forms.TextBox();
            this.labelColorComponent1 = new System.Windows.Forms.Label();
            this.labelColorComponent2 = new System.Windows.Forms.Label();
            this.labelColorComponent3 = new System.Windows.Forms.Label();
            this.labelColorComponent4 = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelColor = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButtonColorbook
            // 
            this.radioButtonColorbook.Location = new System.Drawing.Point(12, 12);
            this.radioButtonColorbook.Name = "radioButtonColorbook";
            this.radioButtonColorbook.Size = new System.Drawing.Size(184, 24);
            this.radioButtonColorbook.TabIndex = 0;
            this.radioButtonColorbook.Text = "Color from color books";
            this.radioButtonColorbook.CheckedChanged += new System.EventHandler(this.radioButtonColorbook_CheckedChanged);
            // 
            // radioButtonColorspace
            // 
            this.radioButtonColorspace.Location = new System.Drawing.Point(270, 12);
            this.radioButtonColorspace.Name = "radioButtonColorspace";
            this.radioButtonColorspace.Size = new System.Drawing.Size(153, 24);
            this.radioButtonColorspace.TabIndex = 1;
            this.radioButtonColorspace.Text = "Color from colorspace";
            this.radioButtonColorspace.CheckedChanged += new System.EventHandler(this.radioButtonColorspace_CheckedChanged);
            // 
            // comboBoxColorspace
            // 
            this.comboBoxColorspace.Items.AddRange(new object[] {
            "RGB",
            "LAB",
            "CMYK"});
            this.comboBoxColorspace.Location = new System.Drawing.Point(6, 33);
            this.comboBoxColorspace.Name = "comboBoxColorspace";
            this.comboBoxColorspace.Size = new System.Drawing.Size(131, 21);
            this.comboBoxColorspace.TabIndex = 2;
            this.comboBoxColorspace.SelectedIndexChanged += new System.EventHandler(this.comboBoxColorspace_SelectedIndexChanged);
            this.comboBoxColorspace.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBoxColorspace_KeyPress);
            this.comboBoxColorspace.TextChanged += new System.EventHandler(this.comboBoxColorspace_TextChanged);
            // 
            // comboBoxColorbook
            // 
            this.comboBoxColorbook.Location = new System.Drawing.Point(6, 17);
            this.comboBoxColorbook.Name = "comboBoxColorbook";
            this.comboBoxColorbook.Size = new System.Drawing.Size(226, 21);
            this.comboBoxColorbook.TabIndex = 3;
            this.comboBoxColorbook.SelectedIndexChanged += new System.EventHandler(this.comboBoxColorbook_SelectedIndexChanged);
            this.comboBoxColorbook.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBoxColorbook_KeyPress);
            // 
            // listBoxColors
            // 
            this.listBoxColors.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.listBoxColors.Location = new System.Drawing.Point(6, 44);
            this.listBoxColors.Name = "listBoxColors";
            this.listBoxColors.Size = new System.Drawing.Size(226, 82);
            this.listBoxColors.TabIndex = 4;
            this.listBoxColors.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBoxColors_DrawItem);
            this.listBoxColors.SelectedIndexChanged += new System.EventHandler(this.listBoxColors_SelectedIndexChanged);
            // 
            // textColorComponent1
            // 
            this.textColorComponent1.Location = new System.Drawing.Point(6, 92);
            this.textColorComponent1.MaxLength = 3;
            this.textColorComponent1.Name = "textColorComponent1";
            this.textColorComponent1.Size = new System.Drawing.Size(30, 20);
            this.textColorComponent1.TabIndex = 5;
            this.textColorComponent1.Text = "0";
            this.textColorComponent1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textColorComponent1_KeyPress);
            this.textColorComponent1.TextChanged += new System.EventHandler(this.textColorComponent1_TextChanged);
            // 
            // textColorComponent2
            // 
            this.textColorComponent2.Location = new System.Drawing.Point(42, 92);
            this.textColorComponent2.Name = "textColorComponent2";
            this.textColorComponent2.Size = new System.Drawing.Size(30, 20);
            this.textColorComponent2.TabIndex = 6;
            this.textColorComponent2.Text = "0";
            this.textColorComponent2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textColorComponent2_KeyPress);
            this.textColorComponent2.TextChanged += new System.EventHandler(this.textColorComponent2_TextChanged);
            // 
            // textColorComponent3
            // 
            this.textColorComponent3.Location = new System.Drawing.Point(78, 92);
            this.textColorComponent3.Name = "textColorComponent3";
            this.textColorComponent3.Size = new System.Drawing.Size(30, 20);
            this.textColorComponent3.TabIndex = 7;
            this.textColorComponent3.Text = "0";
            this.textColorComponent3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textColorComponent3_KeyPress);
            this.textColorComponent3.TextChanged += new System.EventHandler(this.textColorComponent3_TextChanged);
            // 
            // textColorComponent4
            // 
            this.textColorComponent4.Location = new System.Drawing.Point(114, 92);
            this.textColorComponent4.Name = "textColorComponent4";
            this.textColorComponent4.Size = new System.Drawing.Size(30, 20);
            this.textColorComponent4.TabIndex = 8;
            this.textColorComponent4.Text = "0";
            this.textColorComponent4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textColorComponent4_KeyPress);
            this.textColorComponent4.TextChanged += new System.EventHandler(this.textColorComponent4_TextChanged);
            // 
            // labelColorComponent1
            // 
            this.labelColorComponent1.Location = new System.Drawing.Point(6, 66);
            this.labelColorComponent1.Name = "labelColorComponent1";
            this.labelColorComponent1.Size = new System.Drawing.Size(16, 23);
            this.labelColorComponent1.TabIndex = 9;
            this.labelColorComponent1.Text = "C";
            // 
            // labelColorComponent2
            // 
            this.labelColorComponent2.Location = new System.Drawing.Point(39, 66);
            this.labelColorComponent2.Name = "labelColorComponent2";
            this.labelColorComponent2.Size = new System.Drawing.Size(16, 23);
            this.labelColorComponent2.TabIndex = 10;
            this.labelColorComponent2.Text = "M";
            // 
            // labelColorComponent3
            // 
            this.labelColorComponent3.Location = new System.Drawing.Point(75, 66);
            this.labelColorComponent3.Name = "labelColorComponent3";
            this.labelColorComponent3.Size = new System.Drawing.Size(16, 23);
            this.labelColorComponent3.TabIndex = 11;
            this.labelColorComponent3.Text = "Y";
            // 
            // labelColorComponent4
            // 
            this.labelColorComponent4.Location = new System.Drawing.Point(111, 66);
            this.labelColorComponent4.Name = "labelColorComponent4";
            this.labelColorComponent4.Size = new System.Drawing.Size(16, 23);
            this.labelColorComponent4.TabIndex = 12;
            this.labelColorComponent4.Text = "K";
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(94, 269);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(120, 23);
            this.buttonSave.TabIndex = 13;
            this.buttonSave.Text = "Update channel info";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(220, 269);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(120, 23);
            this.buttonCancel.TabIndex = 14;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelColor
            // 
            this.labelColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelColor.Location = new System.Drawing.Point(32, 24);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new System.Drawing.Size(144, 23);
            this.labelColor.TabIndex = 15;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelColor);
            this.groupBox1.Location = new System.Drawing.Point(113, 192);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(208, 56);
            this.groupBox1.TabIndex = 16;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Current color";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.listBoxColors);
            this.groupBox2.Controls.Add(this.comboBoxColorbook);
            this.groupBox2.Location = new System.Drawing.Point(12, 42);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(248, 132);
            this.groupBox2.TabIndex = 17;
            this.groupBox2.TabStop = false;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.textColorComponent3);
            this.groupBox3.Controls.Add(this.comboBoxColorspace);
            this.groupBox3.Controls.Add(this.textColorComponent1);
            this.groupBox3.Controls.Add(this.textColorComponent2);
            this.groupBox3.Controls.Add(this.textColorComponent4);
            this.groupBox3.Controls.Add(this.labelColorComponent4);
            this.groupBox3.Controls.Add(this.labelColorComponent3);
            this.groupBox3.Controls.Add(this.labelColorComponent1);
            this.groupBox3.Controls.Add(this.labelColorComponent2);
            this.groupBox3.Location = new System.Drawing.Point(270, 42);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(152, 131);
            this.groupBox3.TabIndex = 18;
            this.groupBox3.TabStop = false;
            // 
            // ImGearExtraChannelColorChoice
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(435, 304);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.radioButtonColorspace);
            this.Controls.Add(this.radioButtonColorbook);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ImGearExtraChannelColorChoice";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Extra Channel Color Choice";
            this.TextChanged += new System.EventHandler(this.textColorComponent2_TextChanged);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Relabels the component boxes; the cases compare against the item texts, so they must
        /// match the strings added in InitializeComponent exactly.
        /// </summary>
        private void comboBoxColorspace_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string colorSpace = this.comboBoxColorspace.Text;
            switch (colorSpace)
            {
                case "RGB":
                    SetRGBCaptions();
                    break;
                case "LAB":
                    SetLABCaptions();
                    break;
                case "CMYK":
                    SetCMYKCaptions();
                    break;
            }
        }

        /// <summary>
        /// RGB and Lab use three components, so the fourth label and box are hidden; the box keeps
        /// whatever it held.
        /// </summary>
        private void SetRGBCaptions()
        {
            this.labelColorComponent1.Text = "R";
            this.labelColorComponent2.Text = "G";
            this.labelColorComponent3.Text = "B";
            this.labelColorComponent4.Text = "";
            this.labelColorComponent4.Visible = false;
            this.textColorComponent4.Visible = false;

        }
 
        private void SetLABCaptions()
        {
            this.labelColorComponent1.Text = "L";
            this.labelColorComponent2.Text = "A";
            this.labelColorComponent3.Text = "B";
            this.labelColorComponent4.Text = "";
            this.labelColorComponent4.Visible = false;
            this.textColorComponent4.Visible = false;
        }

        /// <summary>
        /// CMYK shows the fourth box again for K.
        /// </summary>
        private void SetCMYKCaptions()
        {
            this.labelColorComponent1.Text = "C";
            this.labelColorComponent2.Text = "M";
            this.labelColorComponent3.Text = "Y";
            this.labelColorComponent4.Text = "K";
            this.labelColorComponent4.Visible = true;
            this.textColorComponent4.Visible = true;
        }

        /// <summary>
        /// Called together with EnableColorspace using the opposite flag, so exactly one input
        /// group is active.
        /// </summary>
        private void EnableColorbook(bool Enable)
        {
            this.comboBoxColorbook.Enabled = Enable;
            this.listBoxColors.Enabled = Enable;
        }

        /// <summary>
        /// Labels are disabled too, so the inactive group reads as greyed out.
        /// </summary>
        private void EnableColorspace(bool Enable)
        {
            this.comboBoxColorspace.Enabled = Enable;
            this.textColorComponent1.Enabled = Enable;
            this.textColorComponent2.Enabled = Enable;
            this.textColorComponent3.Enabled = Enable;
            this.textColorComponent4.Enabled = Enable;
            this.labelColorComponent1.Enabled = Enable;
            this.labelColorComponent2.Enabled = Enable;
            this.labelColorComponent3.Enabled = Enable;
            this.labelColorComponent4.Enabled = Enable;
        }

        /// <summary>
        /// Fires both when this button becomes checked and when it is cleared; each time, the
        /// groups follow its state and the preview is rebuilt from the input that is now active.
        /// </summary>
        private void radioButtonColorbook_CheckedChanged(object sender, System.EventArgs e)
        {
            EnableColorbook(this.radioButtonColorbook.Checked);
            EnableColorspace(!this.radioButtonColorbook.Checked);
            DrawColorLabel();
        }

        private void radioButtonColorspace_CheckedChanged(object sender, System.EventArgs e)
        {
            EnableColorbook(!this.radioButtonColorspace.Checked);
            EnableColorspace(this.radioButtonColorspace.Checked);
            DrawColorLabel();
        }

        /// <summary>
        /// Clearing first keeps repeated calls from duplicating titles; the combo then holds one
        /// title per book, in GetAllBooks order.
        /// </summary>
        private void LoadColorBooksList()
        {
            ImGearColorBook[] books = ImGearColorBooks.GetAllBooks();
            this.comboBoxColorbook.Items.Clear();
            foreach(ImGearColorBook book in books)
            {
                comboBoxColorbook.Items.Add(book.Title);
            }
        }


        /// <summary>
        /// Refills the colour rows from the chosen book and selects the first row, whose own
        /// SelectedIndexChanged also repaints. For a book with no colours the index stays -1 and
        /// DrawColorLabel returns early, leaving the label's previous colour.
        /// </summary>
        private void comboBoxColorbook_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ImGearColorBook book = ImGearColorBooks.GetByIndex(comboBoxColorbook.SelectedIndex);
            this.listBoxColors.Items.Clear();
            foreach(ImGearColorBookColor colorItem in book)
            {
                listBoxColors.Items.Add(colorItem.Name);
            }
            if (listBoxColors.Items.Count > 0)
                listBoxColors.SelectedIndex = 0;
            DrawColorLabel();
        }


        /// <summary>
        /// Paints each row filled with its own colour and outlined in black, with the name centred
        /// in black or white for contrast.
        /// </summary>
        private void listBoxColors_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            e.DrawBackground();
            int selectedIndex = e.Index;
            // An empty list is drawn with index -1, which names no colour.
            if (selectedIndex < 0) return;

            // Colour and space come from the selected book's Colors at the row index, which is the
            // row's position in listBoxColors.
            ImGearPixel     pixel      = ImGearColorBooks.GetByIndex(comboBoxColorbook.SelectedIndex).Colors[selectedIndex].GetColorValueCopy();
            ImGearColorSpace colorSpace = ImGearColorBooks.GetByIndex(comboBoxColorbook.SelectedIndex).Colors[selectedIndex].ColorSpace;
            Color rgbColor = GetRGBColor(pixel, colorSpace);

            SolidBrush backGroundBrush = new SolidBrush(rgbColor);
            e.Graphics.FillRectangle(backGroundBrush, e.Bounds);
            backGroundBrush.Dispose();
            Pen myPen = System.Drawing.Pens.Black;
            e.Graphics.DrawRectangle(myPen, e.Bounds);

            Brush Txt_Brush;
            // Text colour follows brightness: a sum of R+G+B above 382, about half of 765, gets
            // black text, otherwise white. For example, (200,200,0) sums to 400 and gets black,
            // while (0,0,255) sums to 255 and gets white.
            if(382 < (rgbColor.R+rgbColor.G+rgbColor.B))
                Txt_Brush = System.Drawing.Brushes.Black;
            else
                Txt_Brush = System.Drawing.Brushes.White;

            string itemText = listBoxColors.Items[selectedIndex].ToString();

            SizeF textSize = e.Graphics.MeasureString( itemText, this.listBoxColors.Font );
            int nTextWidth = (int) textSize.Width;
            // Centres the text horizontally: for a 226-pixel row and 100-pixel text the left edge
            // is Bounds.X + 63; text wider than the row gives a negative offset and starts left of
            // the row.
            Rectangle recItemText = new Rectangle( e.Bounds.X + ( e.Bounds.Width - nTextWidth ) / 2, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height );
 
            Font drawFont = null;

            // Draws with a clone of the event font and disposes only the clone, leaving the
            // event's font untouched.
            drawFont = (System.Drawing.Font)e.Font.Clone();

            e.Graphics.DrawString(itemText, drawFont, Txt_Brush, recItemText, StringFormat.GenericDefault);
            drawFont.Dispose();
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Maps a pixel in RGB, Lab or CMYK to a screen colour; any other space, including Invalid
        /// from an unselected combo, gives black. RGB components go straight to FromArgb, which
        /// throws outside 0..255, so the typed-value path clamps through ParseComponent first.
        /// </summary>
        private Color GetRGBColor(ImGearPixel pixel, ImGearColorSpace colorSpace)
        {
            Color rgbColor = System.Drawing.Color.Black;
            switch (colorSpace.Value)
            {
                case ImGearColorSpaceIDs.RGB:
                    rgbColor = System.Drawing.Color.FromArgb(pixel[0], pixel[1], pixel[2]);
                    break;
                case ImGearColorSpaceIDs.Lab:
                    rgbColor = LabToRGB(pixel);
                    break;
                case ImGearColorSpaceIDs.CMYK:
                    rgbColor = CMYKToRGB(pixel);
                    break;
            }
            return rgbColor;
        }

        /// <summary>
        /// Inverse of the piecewise Lab transfer function: values up to the threshold use the
        /// linear segment and larger values are cubed, so 1.0 gives 1.0.
        /// </summary>
        private static double InverseLabF( double color )
        {
            return color <= 0.206893034423 ? (color-4.0/29.0)/7.787 : color*color*color;
        }
        /// <summary>
        /// Clamps to 0..255 and then truncates by the byte cast, so callers add 0.5 to round. For
        /// example, -3 gives 0, 300 gives 255 and 12.7 gives 12.
        /// </summary>
        protected byte Enclose( double value )
        {
            return (byte) Math.Max( 0, Math.Min( 255, value ) );
        }
        /// <summary>
        /// Converts 8-bit Lab to RGB: L maps 0..255 onto 0..100, and a and b are centred on 128 and
        /// scaled by 256/255. Lab then goes to XYZ through InverseLabF and to RGB through a fixed
        /// matrix. Worked example: (255,128,128) gives L=100, a=b=0 and fY=1, so Y=1, X=0.951 and
        /// Z=1.089; R, G and B come out near 1.0 and each channel clamps or rounds to 255, giving
        /// white.
        /// </summary>
        private Color LabToRGB(ImGearPixel pixel)
        {
            double l, a, b;
            l = 100.0 * pixel[0] / 255;
            a = ( pixel[1] - 128 ) << 8;
            b = ( pixel[2] - 128 ) << 8;
            a /= 255;
            b /= 255;
            
            double fY = ( l + 16 ) / 116;
            double Y  = InverseLabF( fY );
            double X  = InverseLabF( a / 500.0 + fY ) * 0.951;
            double Z  = InverseLabF( fY - b / 200.0 ) * 1.089;

            double R = 3.063 * X - 1.393 * Y - 0.476 * Z;
            double G = -0.969 * X + 1.876 * Y + 0.0420 * Z;
            double B = 0.068 * X - 0.229 * Y + 1.069 * Z;

            byte r = Enclose( 255 * R + 0.5 );
            byte g = Enclose( 255 * G + 0.5 );
            byte bl = Enclose( 255 * B + 0.5 );

            return Color.FromArgb( r, g, bl );
        }

        /// <summary>
        /// Subtractive conversion with each channel scaled by k = 255 - K: channel = k - C*k/255,
        /// in integer arithmetic. For example, C=255 and M=Y=K=0 give k=255 and (0,255,255); K=128
        /// with C=M=Y=0 gives k=127 and grey (127,127,127).
        /// </summary>
        private Color CMYKToRGB(ImGearPixel pixel)
        {
            uint k = (uint) ( 255 - pixel[3] );
            byte r = Enclose( k - (long) pixel[0] * k / 255 );
            byte g = Enclose( k - (long) pixel[1] * k / 255 );
            byte b = Enclose( k - (long) pixel[2] * k / 255 );

            return Color.FromArgb( r, g, b );
        }

        /// <summary>
        /// Closes without touching the array.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Builds a new info object from the active input and stores it over the edited entry; the
        /// dialog stays open afterwards, so the user can save repeatedly.
        /// </summary>
        private void buttonSave_Click(object sender, System.EventArgs e)
        {
            ImGearExtraChannelInfo channelInfo = null;
            // Opacity is carried over from the old entry if it is a colour or spot info; for any
            // other type it stays 0.
            short opacity = 0;
            if (m_ChannelsInfo[m_ChannelNumber] is ImGearColorChannelInfo)
                opacity = (short)(m_ChannelsInfo[m_ChannelNumber] as ImGearColorChannelInfo).Opacity;
            else if (m_ChannelsInfo[m_ChannelNumber] is ImGearSpotChannelInfo)
                opacity = (short)(m_ChannelsInfo[m_ChannelNumber] as ImGearSpotChannelInfo).Opacity;

            if (radioButtonColorbook.Checked)
            {
                int bookIndex  = comboBoxColorbook.SelectedIndex;
                int colorIndex = listBoxColors.SelectedIndex;
                // Nothing is written when no book or no colour row is selected.
                if ((bookIndex == -1)||(colorIndex == -1))
                {
                    MessageBox.Show("Incorrect spot color is chosen.");
                    return;
                }

                ImGearSpotColorVendorID vendorID = ImGearColorBooks.GetByIndex(bookIndex).VendorID;
                long      colorID  = ImGearColorBooks.GetByIndex(bookIndex).Colors[colorIndex].ID;

                // A mask entry of either kind stays a mask entry with its mode, becoming a spot
                // mask here even if it was a colour mask before.
                if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskColorChannelInfo || m_ChannelsInfo[m_ChannelNumber] is ImGearMaskSpotChannelInfo)
                {
                    ImGearMaskChannelModes maskMode = ImGearMaskChannelModes.None;
                    if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskColorChannelInfo) 
                        maskMode = (m_ChannelsInfo[m_ChannelNumber] as ImGearMaskColorChannelInfo).Mode;
                    if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskSpotChannelInfo)
                        maskMode = (m_ChannelsInfo[m_ChannelNumber] as ImGearMaskSpotChannelInfo).Mode;

                    channelInfo = new ImGearMaskSpotChannelInfo(maskMode, vendorID, colorID);
                    (channelInfo as ImGearMaskSpotChannelInfo).Opacity = opacity;
                }
                else
                {
                    channelInfo = new ImGearSpotChannelInfo(vendorID, colorID);
                    (channelInfo as ImGearSpotChannelInfo).Opacity = opacity;
                }

                // Spot entries take the book colour's name; colour entries below keep the old
                // entry's name instead.
                channelInfo.Name = ImGearColorBooks.GetByIndex(bookIndex).Colors[colorIndex].Name;
            }
            else
            {
                // The combo index maps back to a space in the item order RGB, LAB, CMYK; with no
                // selection the space is Invalid and three components are still written.
                int dimension = 3;
                ImGearColorSpaceIDs colorSpaceID = ImGearColorSpaceIDs.Invalid;

                switch (comboBoxColorspace.SelectedIndex)
                {
                    case 0:
                        colorSpaceID = ImGearColorSpaceIDs.RGB;
                        break;
                    case 1:
                        colorSpaceID = ImGearColorSpaceIDs.Lab;
                        break;
                    case 2:
                        colorSpaceID     = ImGearColorSpaceIDs.CMYK;
                        dimension        = 4;
                        break;
                    default:
                        break;
                }
                ImGearColorSpace colorSpace = new ImGearColorSpace(colorSpaceID);

                // 16 bits per color component channel ( from 0 to 65535 )
                ImGearPixel pixel = new ImGearPixel( dimension, 16 );
                // convert 0-255 component values to 16 bits values
                pixel[0] = ( ParseComponent( textColorComponent1.Text ) * 65535 + 128 ) / 255;
                // Each 8-bit value is rescaled to 16 bits with rounding: 255 gives
                // (255*65535+128)/255 = 65535, 128 gives 8388608/255 = 32896, and 0 gives 0.
                pixel[1] = ( ParseComponent( textColorComponent2.Text ) * 65535 + 128 ) / 255;
                pixel[2] = ( ParseComponent( textColorComponent3.Text ) * 65535 + 128 ) / 255;
                // Only CMYK writes the fourth component, matching the dimension chosen above.
                if ( ImGearColorSpaceIDs.CMYK == colorSpaceID )
                    pixel[3] = ( ParseComponent( textColorComponent4.Text ) * 65535 + 128 ) / 255;

                // Same mask rule as the spot path: a mask entry of either kind becomes a colour
                // mask with its old mode.
                if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskColorChannelInfo || m_ChannelsInfo[m_ChannelNumber] is ImGearMaskSpotChannelInfo)
                {
                    ImGearMaskChannelModes maskMode = ImGearMaskChannelModes.None;
                    if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskColorChannelInfo) 
                        maskMode = (m_ChannelsInfo[m_ChannelNumber] as ImGearMaskColorChannelInfo).Mode;
                    if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskSpotChannelInfo)
                        maskMode = (m_ChannelsInfo[m_ChannelNumber] as ImGearMaskSpotChannelInfo).Mode;

                    channelInfo = new ImGearMaskColorChannelInfo(maskMode, colorSpace, pixel);
                    (channelInfo as ImGearMaskColorChannelInfo).Opacity = opacity;
                }
                else
                {
                    channelInfo = new ImGearColorChannelInfo( colorSpace, pixel );
                    (channelInfo as ImGearColorChannelInfo).Opacity = opacity;
                }

                channelInfo.Name = m_ChannelsInfo[m_ChannelNumber].Name;
            }
            // Replaces the element in the caller's array; the array no longer refers to the old
            // object.
            m_ChannelsInfo[m_ChannelNumber] = channelInfo;

            // Repaints the page so the new channel colour shows.
            if(m_PageView != null)
                m_PageView.Update();
        }

        /// <summary>
        /// Rebuilds the preview from whichever input is active and paints labelColor with it; when
        /// no colour row is selected, the label is left as it was.
        /// </summary>
        private void DrawColorLabel()
        {
            ImGearPixel     pixel = null;
            ImGearColorSpace colorSpace;

            if(this.radioButtonColorbook.Checked)
            {
                int selectedIndex = listBoxColors.SelectedIndex;
                if (selectedIndex < 0)
                    return;

                // Uses the combo's index into ImGearColorBooks and the row index into that book's
                // Colors.
                pixel      = ImGearColorBooks.GetByIndex(comboBoxColorbook.SelectedIndex).Colors[selectedIndex].GetColorValueCopy();
                colorSpace = ImGearColorBooks.GetByIndex(comboBoxColorbook.SelectedIndex).Colors[selectedIndex].ColorSpace;
            }
            else
            {
                ImGearColorSpaceIDs colorSpaceID = ImGearColorSpaceIDs.Invalid;
                int dimension = 3;
                switch (comboBoxColorspace.SelectedIndex)
                {
                    case 0:
                        colorSpaceID = ImGearColorSpaceIDs.RGB;
                        break;
                    case 1:
                        colorSpaceID  = ImGearColorSpaceIDs.Lab;
                        break;
                    case 2:
                        colorSpaceID  = ImGearColorSpaceIDs.CMYK;
                        dimension  = 4;
                        break;
                    default:
                        break;
                }
                colorSpace = new ImGearColorSpace( colorSpaceID );
                // Typed values stay 8-bit here, unlike the 16-bit pixel built on save, because
                // GetRGBColor expects components in 0..255.
                pixel      = new ImGearPixel( dimension, 8 );
                pixel[0]   = ParseComponent( textColorComponent1.Text );
                pixel[1]   = ParseComponent( textColorComponent2.Text );
                pixel[2]   = ParseComponent( textColorComponent3.Text );
                if ( ImGearColorSpaceIDs.CMYK == colorSpaceID )
                    pixel[3] = ParseComponent( textColorComponent4.Text );
            }

            Color rgbColor = GetRGBColor(pixel, colorSpace);
            labelColor.BackColor = rgbColor;
        }

        /// <summary>
        /// Turns a component box's text into a value that GetRGBColor and the save path can use
        /// directly.
        /// </summary>
        private static int ParseComponent(string text)
        {
            int value;
            // Empty or unparsable text, such as a cleared box, counts as 0, and values are kept
            // within 0..255, so neither the preview nor the save throws while the user is typing.
            return int.TryParse(text, out value) ? Math.Max(0, Math.Min(255, value)) : 0;
        }

        private void listBoxColors_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            DrawColorLabel();
        }

        /// <summary>
        /// Every component edit repaints the preview immediately, so the label tracks typing.
        /// </summary>
        private void textColorComponent1_TextChanged(object sender, System.EventArgs e)
        {
            DrawColorLabel();
        }

        private void textColorComponent2_TextChanged(object sender, System.EventArgs e)
        {
            DrawColorLabel();
        }

        private void textColorComponent3_TextChanged(object sender, System.EventArgs e)
        {
            DrawColorLabel();
        }

        private void textColorComponent4_TextChanged(object sender, System.EventArgs e)
        {
            DrawColorLabel();
        }

        /// <summary>
        /// Repaints when the colour-space combo's text changes, so the preview follows the newly
        /// chosen space.
        /// </summary>
        private void comboBoxColorspace_TextChanged(object sender, System.EventArgs e)
        {
            DrawColorLabel();
        }

        private void textColorComponent1_KeyPress(object sender, KeyPressEventArgs e)
        {
            CheckDigitKey(e);
        }

        /// <summary>
        /// Lets through only digits and Backspace; every other key is marked handled and dropped,
        /// so minus signs and letters never reach the boxes by typing.
        /// </summary>
        private void CheckDigitKey(KeyPressEventArgs e)
        {
            if((e.KeyChar > '9' || e.KeyChar < '0') && e.KeyChar != (Char)Keys.Back)
                e.Handled = true;
        }

        private void textColorComponent2_KeyPress(object sender, KeyPressEventArgs e)
        {
            CheckDigitKey(e);
        }

        private void textColorComponent3_KeyPress(object sender, KeyPressEventArgs e)
        {
            CheckDigitKey(e);
        }

        private void textColorComponent4_KeyPress(object sender, KeyPressEventArgs e)
        {
            CheckDigitKey(e);
        }

        /// <summary>
        /// Typing into the book combo is swallowed, so its text stays one of the listed titles.
        /// </summary>
        private void comboBoxColorbook_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Typing is swallowed here too, so the combo text always matches one of the strings that
        /// comboBoxColorspace_SelectedIndexChanged switches on.
        /// </summary>
        private void comboBoxColorspace_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }
    }
}
