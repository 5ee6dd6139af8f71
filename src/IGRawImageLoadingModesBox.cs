/*
 * Shows a fixed modal dialog that holds three radio buttons, one for each IGRawImageLoadingModes
 * value, in one group box, along with OK and Cancel buttons that set the form's DialogResult. The
 * constructor builds the controls and then writes the initial mode through Choice, which maps the
 * checked button to the enum and back. A caller reads Choice after the dialog closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
    /// <summary>
    /// Creates an IGRawImageLoadingModesBox dialog to let user choose the way how image must be loaded.
    /// </summary>
    internal class IGRawImageLoadingModesBox : System.Windows.Forms.Form
    {
        private System.Windows.Forms.GroupBox modesBox;
        private System.Windows.Forms.Label modesTitle;
        private System.Windows.Forms.RadioButton modeRegular;
        private System.Windows.Forms.RadioButton modeAdjust;
        private System.Windows.Forms.RadioButton modeRaw;
        private Button okay;
        private Button cancel;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Initializes a new IGRawImageLoadingModesBox dialog.
        /// </summary>
        /// <param name="initialChoice">initial way how image will be loaded.</param>
        public IGRawImageLoadingModesBox(IGRawImageLoadingModes initialChoice)
        {
            // This must run first, because the Choice setter writes to radio buttons that stay
            // null until InitializeComponent creates them.
            InitializeComponent();
            this.Choice = initialChoice;
        }

        /// <summary>
        /// The way how image must be loaded: as regular image, as image manually adjusted for white balance and tone or
        /// not processed (raw) image.
        /// </summary>
        public IGRawImageLoadingModes Choice
        {
            get
            {
                // Regular takes priority over Adjust, and Raw is returned whenever neither of the
                // first two buttons is checked.
                return (modeRegular.Checked) ? IGRawImageLoadingModes.Regular :
                    (modeAdjust.Checked) ? IGRawImageLoadingModes.Adjust :
                    IGRawImageLoadingModes.Raw;
            }
            set
            {
                // A value outside the three cases leaves the current selection unchanged, which
                // right after construction is the designer default, Regular.
                switch (value)
                {
                    case IGRawImageLoadingModes.Regular:
                        modeRegular.Checked = true;
                        break;
                    case IGRawImageLoadingModes.Adjust:
                        modeAdjust.Checked = true;
                        break;
                    case IGRawImageLoadingModes.Raw:
                        modeRaw.Checked = true;
                        break;
                }
            }
        }
		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private void InitializeComponent()
        {
            this.modesBox = new System.Windows.Forms.GroupBox();
            this.modeRegular = new System.Windows.Forms.RadioButton();
            this.modesTitle = new System.Windows.Forms.Label();
            this.modeAdjust = new System.Windows.Forms.RadioButton();
            this.modeRaw = new System.Windows.Forms.RadioButton();
            this.cancel = new System.Windows.Forms.Button();
            this.okay = new System.Windows.Forms.Button();
            this.modesBox.SuspendLayout();
            this.SuspendLayout();

            this.modesBox.Controls.Add(this.modeRegular);
            this.modesBox.Controls.Add(this.modesTitle);
            this.modesBox.Controls.Add(this.modeAdjust);
            this.modesBox.Controls.Add(this.modeRaw);
            this.modesBox.Location = new Point(8, 8);
            this.modesBox.Name = "modesBox";
            this.modesBox.Size = new Size(384, 152);
            this.modesBox.TabIndex = 0;
            this.modesBox.TabStop = false;
            this.modesBox.Text = "Loading modes";

            this.modeRegular.Checked = true;
            this.modeRegular.Location = new Point(40, 48);
            this.modeRegular.Name = "modeRegular";
            this.modeRegular.Size = new Size(208, 24);
            this.modeRegular.TabIndex = 1;
            this.modeRegular.TabStop = true;
            this.modeRegular.Text = "&Regular.";

            this.modesTitle.Location = new Point(16, 24);
            this.modesTitle.Name = "modesTitle";
            this.modesTitle.Size = new Size(360, 24);
            this.modesTitle.TabIndex = 0;
            this.modesTitle.Text = "Select the way how image must be loaded from following alternatives.";

            this.modeAdjust.Location = new Point(40, 80);
            this.modeAdjust.Name = "modeAdjust";
            this.modeAdjust.Size = new Size(312, 24);
            this.modeAdjust.TabIndex = 2;
            this.modeAdjust.Text = "Let manually &adjust white balance and tone parameters.";

            this.modeRaw.Location = new Point(40, 112);
            this.modeRaw.Name = "modeRaw";
            this.modeRaw.Size = new Size(208, 24);
            this.modeRaw.TabIndex = 3;
            this.modeRaw.Text = "Load &unprocessed (raw) image.";

            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Location = new Point(304, 176);
            this.cancel.Name = "cancel";
            this.cancel.Size = new Size(75, 23);
            this.cancel.TabIndex = 2;
            this.cancel.Text = "&Cancel";

            this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okay.Location = new Point(216, 176);
            this.okay.Name = "okay";
            this.okay.Size = new Size(75, 23);
            this.okay.TabIndex = 1;
            this.okay.Text = "&OK";
            this.okay.Click += new System.EventHandler(this.okay_Click);

            this.AcceptButton = this.okay;
            this.AutoScaleBaseSize = new Size(5, 13);
            this.CancelButton = this.cancel;
            this.ClientSize = new Size(402, 207);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.modesBox);
            this.Controls.Add(this.okay);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IGRawImageLoadingModesBox";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Raw Image Loading Modes";
            this.modesBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void okay_Click(object sender, System.EventArgs e)
        {

        }
    }
}
