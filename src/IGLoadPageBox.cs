/*
 * Collects what is needed to load one page of an image: a file, a zero-based page index and
 * optional load options. The file comes from a local or a remote picker dialog, chosen by the
 * radio buttons. Its path is copied into a read-only box, and a non-empty path is what enables OK.
 * OK's handler copies the page field and the option controls into numberOfPage and the options
 * object. Callers then read the results through File, PageNumber and Options.
 */
namespace ImageGear.Windows.Forms {

    using System;
    using System.Windows.Forms;
    using System.ComponentModel;

    using ImageGear.Formats;
    
    internal class IGLoadPageBox : Form {

        public IGLoadPageBox() {
            InitializeComponent();

            // The upper bound is lifted so that any number can be typed; the OK handler later
            // clamps it to the int range.
            pageNumber.Maximum = Decimal.MaxValue;
            IGControlHelper.FillWithEnumValues(formatsBox, typeof(ImGearFormats));

            IGLoadingFormat[] loadingFormats = IGLoadingFormat.GetAvailable();

            localFileBox = new IGLocalFileBox(loadingFormats);
            remoteFileBox = new IGRemoteFileBox(loadingFormats);

            // Runs after InitializeComponent, so both pickers take the dialog's caption as their
            // title.
            this.localFileBox.Title = this.remoteFileBox.Title = this.Text;
            // initialDir is static, so local browsing resumes in the folder of the last local file
            // picked by any instance.
            this.localFileBox.InitialDirectory = IGLoadPageBox.initialDir;
        }

        /// <summary>
        /// The radio buttons are read at call time, so switching store type changes which picker's
        /// file is returned.
        /// </summary>
        public ImGearFile File {
            get {
                if (localType.Checked)
                    return localFileBox.File;

                return remoteFileBox.File;
            }
        }

        public int PageNumber {
            get {
                return numberOfPage;
            }
        }

        public ImGearLoadOptions Options {
            get {
                // The same options object is filled on every OK, but callers get it only while the
                // checkbox is ticked; otherwise they get null.
                return enableOptions.Checked ? options : null;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.fileHead = new System.Windows.Forms.Label();
            this.filePath = new System.Windows.Forms.TextBox();
            this.browse = new System.Windows.Forms.Button();
            this.generalBox = new System.Windows.Forms.GroupBox();
            this.pageNumberHead = new System.Windows.Forms.Label();
            this.storeTypeTitle = new System.Windows.Forms.Label();
            this.localType = new System.Windows.Forms.RadioButton();
            this.remoteType = new System.Windows.Forms.RadioButton();
            this.fileTitle = new System.Windows.Forms.Label();
            this.pageNumberTitle = new System.Windows.Forms.Label();
            this.pageNumber = new System.Windows.Forms.NumericUpDown();
            this.optionsBox = new System.Windows.Forms.GroupBox();
            this.loadThumbnail = new System.Windows.Forms.CheckBox();
            this.formatsBox = new System.Windows.Forms.ComboBox();
            this.formatHead = new System.Windows.Forms.Label();
            this.cancel = new System.Windows.Forms.Button();
            this.okay = new System.Windows.Forms.Button();
            this.enableOptions = new System.Windows.Forms.CheckBox();

            this.generalBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pageNumber)).BeginInit();
            this.optionsBox.SuspendLayout();
            this.SuspendLayout();

            // fileHead
            this.fileHead.Location = new System.Drawing.Point(24, 144);
            this.fileHead.Name = "fileHead";
            this.fileHead.Size = new System.Drawing.Size(40, 16);
            this.fileHead.TabIndex = 4;
            this.fileHead.Text = "&File:";

            // filePath
            this.filePath.Location = new System.Drawing.Point(64, 144);
            this.filePath.Name = "filePath";
            this.filePath.ReadOnly = true;
            this.filePath.Size = new System.Drawing.Size(208, 20);
            this.filePath.TabIndex = 5;
            this.filePath.Text = "";
            this.filePath.TextChanged += new System.EventHandler(this.FilePathChanged);

            // browse
            this.browse.Location = new System.Drawing.Point(280, 144);
            this.browse.Name = "browse";
            this.browse.Size = new System.Drawing.Size(64, 22);
            this.browse.TabIndex = 6;
            this.browse.Text = "B&rowse ...";
            this.browse.Click += new System.EventHandler(this.BrowseForFile);

            // generalBox
            this.generalBox.Controls.Add(this.pageNumberHead);
            this.generalBox.Controls.Add(this.storeTypeTitle);
            this.generalBox.Controls.Add(this.localType);
            this.generalBox.Controls.Add(this.remoteType);
            this.generalBox.Controls.Add(this.fileTitle);
            this.generalBox.Controls.Add(this.fileHead);
            this.generalBox.Controls.Add(this.filePath);
            this.generalBox.Controls.Add(this.browse);
            this.generalBox.Controls.Add(this.pageNumberTitle);
            this.generalBox.Controls.Add(this.pageNumber);
            this.generalBox.Location = new System.Drawing.Point(8, 8);
            this.generalBox.Name = "generalBox";
            this.generalBox.Size = new System.Drawing.Size(368, 264);
            this.generalBox.TabIndex = 0;
            this.generalBox.TabStop = false;
            this.generalBox.Text = "General";

            // pageNumberHead
            this.pageNumberHead.Location = new System.Drawing.Point(24, 224);
            this.pageNumberHead.Name = "pageNumberHead";
            this.pageNumberHead.Size = new System.Drawing.Size(256, 16);
            this.pageNumberHead.TabIndex = 8;
            this.pageNumberHead.Text = "Zero-based &number (index) of page to be loaded:";

            // storeTypeTitle
            this.storeTypeTitle.Location = new System.Drawing.Point(16, 16);
            this.storeTypeTitle.Name = "storeTypeTitle";
            this.storeTypeTitle.Size = new System.Drawing.Size(344, 32);
            this.storeTypeTitle.TabIndex = 0;
            this.storeTypeTitle.Text = "Choose type of location where selected file resides. This will affect how the selected file will be loaded (locally or from remote store).";

            // localType
            this.localType.Checked = true;
            this.localType.Location = new System.Drawing.Point(24, 48);
            this.localType.Name = "localType";
            this.localType.Size = new System.Drawing.Size(264, 16);
            this.localType.TabIndex = 1;
            this.localType.TabStop = true;
            this.localType.Text = "&Local file system";
            this.localType.CheckedChanged += new System.EventHandler(this.FileTypeChanged);

            // remoteType
            this.remoteType.Location = new System.Drawing.Point(24, 64);
            this.remoteType.Name = "remoteType";
            this.remoteType.Size = new System.Drawing.Size(264, 16);
            this.remoteType.TabIndex = 2;
            this.remoteType.Text = "R&emote (Internet, Network and etc.)";
            this.remoteType.CheckedChanged += new System.EventHandler(this.FileTypeChanged);

            // fileTitle
            this.fileTitle.Location = new System.Drawing.Point(16, 88);
            this.fileTitle.Name = "fileTitle";
            this.fileTitle.Size = new System.Drawing.Size(344, 56);
            this.fileTitle.TabIndex = 3;
            this.fileTitle.Text = "Click Browse button to select file. Depending on the type of selected store, you will be prompted to select local file using standard file dialog or to type location of remote resource with ability to specify access options.";

            // pageNumberTitle
            this.pageNumberTitle.Location = new System.Drawing.Point(16, 176);
            this.pageNumberTitle.Name = "pageNumberTitle";
            this.pageNumberTitle.Size = new System.Drawing.Size(344, 48);
            this.pageNumberTitle.TabIndex = 7;
            this.pageNumberTitle.Text = "Select number of page to be loaded. This allows access to single (particular) page for multiframe images without loading entire image data. Leave it as is in other cases.";

            // pageNumber
            this.pageNumber.Location = new System.Drawing.Point(280, 224);
            this.pageNumber.Name = "pageNumber";
            this.pageNumber.Size = new System.Drawing.Size(64, 20);
            this.pageNumber.TabIndex = 9;

            // optionsBox
            this.optionsBox.Controls.Add(this.loadThumbnail);
            this.optionsBox.Controls.Add(this.formatsBox);
            this.optionsBox.Controls.Add(this.formatHead);
            this.optionsBox.Enabled = false;
            this.optionsBox.Location = new System.Drawing.Point(8, 280);
            this.optionsBox.Name = "optionsBox";
            this.optionsBox.Size = new System.Drawing.Size(368, 88);
            this.optionsBox.TabIndex = 2;
            this.optionsBox.TabStop = false;
            this.optionsBox.Text = "    _";

            // loadThumbnail
            this.loadThumbnail.Location = new System.Drawing.Point(16, 56);
            this.loadThumbnail.Name = "loadThumbnail";
            this.loadThumbnail.Size = new System.Drawing.Size(336, 16);
            this.loadThumbnail.TabIndex = 2;
            this.loadThumbnail.Text = "Load th&umbnail instead of image (if exists).";

            // formatsBox
            this.formatsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.formatsBox.Location = new System.Drawing.Point(192, 24);
            this.formatsBox.Name = "formatsBox";
            this.formatsBox.Size = new System.Drawing.Size(160, 21);
            this.formatsBox.TabIndex = 1;

            // formatHead
            this.formatHead.Location = new System.Drawing.Point(16, 24);
            this.formatHead.Name = "formatHead";
            this.formatHead.Size = new System.Drawing.Size(176, 16);
            this.formatHead.TabIndex = 0;
            this.formatHead.Text = "Force to use following file &format:";

            // cancel
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(300, 380);
            this.cancel.Name = "cancel";
            this.cancel.TabIndex = 5;
            this.cancel.Text = "Cancel";

            // okay
            this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okay.Enabled = false;
            this.okay.Location = new System.Drawing.Point(212, 380);
            this.okay.Name = "okay";
            this.okay.TabIndex = 4;
            this.okay.Text = "Ok";
            this.okay.Click += new EventHandler(OnOkay);

            // enableOptions
            this.enableOptions.Location = new System.Drawing.Point(24, 276);
            this.enableOptions.Name = "enableOptions";
            this.enableOptions.Size = new System.Drawing.Size(136, 20);
            this.enableOptions.TabIndex = 1;
            this.enableOptions.Text = "Use loading &options";
            this.enableOptions.CheckedChanged += new System.EventHandler(this.EnableAdvancedOptions);

            // IGLoadPageBox
            this.AcceptButton = this.okay;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(386, 415);
            this.Controls.Add(this.enableOptions);
            this.Controls.Add(this.okay);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.optionsBox);
            this.Controls.Add(this.generalBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IGLoadPageBox";
            this.ShowInTaskbar = false;
            this.Text = "Load Page";

            this.generalBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pageNumber)).EndInit();
            this.optionsBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs before the dialog closes with OK. Text is parsed rather than read from Value, and
        /// an empty field counts as page 0; a number past the int range stops at int.MaxValue. The
        /// cast requires a format to be selected.
        /// </summary>
        private void OnOkay(object sender, EventArgs args) {
            numberOfPage = 0 < pageNumber.Text.Length ? (int)Math.Min(decimal.Parse(pageNumber.Text), int.MaxValue) : 0;
            options.Format = (ImGearFormats)formatsBox.SelectedItem;
            options.ThumbnailLoading = loadThumbnail.Checked;
        }

        private void FilePathChanged(object sender, EventArgs args) {
            // Any path text turns OK on, including text set by FileTypeChanged; an empty box turns
            // it off.
            okay.Enabled = 0 < filePath.Text.Length;
        }

        private void BrowseForFile(object sender, EventArgs args) {

            if (localType.Checked) {

                if (DialogResult.OK == localFileBox.ShowDialog(this)) {

                    filePath.Text = localFileBox.File.Path;
                    // Keeps the folder part with its trailing backslash, e.g. dir\a.tif gives
                    // dir\; a name without a backslash leaves the remembered folder unchanged.
                    int last_backslash = filePath.Text.LastIndexOf('\\');
                    if (-1 != last_backslash)
                        IGLoadPageBox.initialDir = this.filePath.Text.Substring(0, last_backslash) + '\\';
                }
            } else {
                if (DialogResult.OK == remoteFileBox.ShowDialog(this))
                    filePath.Text = remoteFileBox.File.Path;
            }
        }

        private void EnableAdvancedOptions(object sender, EventArgs e) {
            this.optionsBox.Enabled = this.enableOptions.Checked;
        }

        private void FileTypeChanged(object sender, EventArgs e) {
            // Both radio buttons raise this on a switch, and File already follows the new choice,
            // so the box shows that picker's file path.
            filePath.Text = File.Path;
        }

        private static string initialDir = "";

        private Button browse;
        private GroupBox optionsBox;
        private TextBox filePath;
        private Label formatHead;
        private ComboBox formatsBox;
        private Button cancel;
        private Button okay;
        private Label storeTypeTitle;
        private RadioButton localType;
        private RadioButton remoteType;
        private CheckBox loadThumbnail;
        private Label fileHead;
        private GroupBox generalBox;
        private Label fileTitle;
        private Label pageNumberTitle;
        private NumericUpDown pageNumber;
        private Label pageNumberHead;
        private CheckBox enableOptions;
        private Container components = null;
        private ImGearLoadOptions options = new ImGearLoadOptions();
        private IGLocalFileBox localFileBox = null;
        private IGRemoteFileBox remoteFileBox = null;

        public int numberOfPage = 0;
    }
}
