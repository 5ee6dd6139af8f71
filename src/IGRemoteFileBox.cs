/*
 * A dialog that asks for the location and format of a remote image file and gathers the settings
 * into the public File object, which the caller reads afterwards. The format combo is filled from
 * the caller's array with the first entry selected. The Advanced button opens IGConnectionBox on
 * the same File, so its edits land there directly. Ok stays disabled until the path is non-empty,
 * and its click copies the path text into File.Path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	// remote file box
	internal class IGRemoteFileBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.GroupBox pathBox;
		private System.Windows.Forms.ComboBox formatsBox;
		private System.Windows.Forms.Button advanced;
		private System.Windows.Forms.TextBox path;
		private System.Windows.Forms.Label pathHead;
		private System.Windows.Forms.Label formatType;
		private System.Windows.Forms.Label advancedHead;

		// Required designer variable
		private System.ComponentModel.Container components = null;

		// public properties
		public readonly ImGearRemoteFile File = new ImGearRemoteFile();

		// constructor
		public IGRemoteFileBox(Array formatsList)
		{
			InitializeComponent();

			foreach(Object o in formatsList)
				formatsBox.Items.Add(o);
			// formatsList must hold at least one item, because selecting index 0 of an empty combo
			// throws ArgumentOutOfRangeException.
			formatsBox.SelectedIndex = 0;
			
			// This shows the path a new ImGearRemoteFile starts with. A non-empty value raises
			// PathChanged and enables Ok.
			path.Text = File.Path;

			// user can't select the format for multiformat image file
			if (formatsList is IGLoadingFormat[])
				formatsBox.Enabled = false;
		}

		public int FormatIndex
		{
			get { return formatsBox.SelectedIndex; }
			set { formatsBox.SelectedIndex = value; }
		}

		public string Title
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.okay = new System.Windows.Forms.Button();
			this.cancel = new System.Windows.Forms.Button();
			this.pathBox = new System.Windows.Forms.GroupBox();
			this.formatsBox = new System.Windows.Forms.ComboBox();
			this.advanced = new System.Windows.Forms.Button();
			this.path = new System.Windows.Forms.TextBox();
			this.pathHead = new System.Windows.Forms.Label();
			this.formatType = new System.Windows.Forms.Label();
			this.advancedHead = new System.Windows.Forms.Label();
			this.pathBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// okay
			// 
			this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okay.Enabled = false;
			this.okay.Location = new System.Drawing.Point(256, 144);
			this.okay.Name = "okay";
			this.okay.TabIndex = 1;
			this.okay.Text = "Ok";
			this.okay.Click += new System.EventHandler(this.OnOkay);
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(344, 144);
			this.cancel.Name = "cancel";
			this.cancel.TabIndex = 2;
			this.cancel.Text = "Cancel";
			// 
			// pathBox
			// 
			this.pathBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.formatsBox,
																				  this.advanced,
																				  this.path,
																				  this.pathHead,
																				  this.formatType,
																				  this.advancedHead});
			this.pathBox.Location = new System.Drawing.Point(8, 8);
			this.pathBox.Name = "pathBox";
			this.pathBox.Size = new System.Drawing.Size(408, 128);
			this.pathBox.TabIndex = 0;
			this.pathBox.TabStop = false;
			this.pathBox.Text = "Type URL or path to a file on the Internet, local computer or network.";
			// 
			// formatsBox
			// 
			this.formatsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.formatsBox.Location = new System.Drawing.Point(176, 56);
			this.formatsBox.Name = "formatsBox";
			this.formatsBox.Size = new System.Drawing.Size(216, 21);
			this.formatsBox.TabIndex = 3;
			// 
			// advanced
			// 
			this.advanced.Location = new System.Drawing.Point(304, 88);
			this.advanced.Name = "advanced";
			this.advanced.Size = new System.Drawing.Size(88, 23);
			this.advanced.TabIndex = 5;
			this.advanced.Text = "&Advanced ...";
			this.advanced.Click += new System.EventHandler(this.EditAdvancedAttribs);
			// 
			// path
			// 
			this.path.Location = new System.Drawing.Point(72, 24);
			this.path.Name = "path";
			this.path.Size = new System.Drawing.Size(320, 20);
			this.path.TabIndex = 1;
			this.path.Text = "";
			this.path.TextChanged += new System.EventHandler(this.PathChanged);
			// 
			// pathHead
			// 
			this.pathHead.Location = new System.Drawing.Point(16, 24);
			this.pathHead.Name = "pathHead";
			this.pathHead.Size = new System.Drawing.Size(56, 16);
			this.pathHead.TabIndex = 0;
			this.pathHead.Text = "&URL:";
			// 
			// formatType
			// 
			this.formatType.Location = new System.Drawing.Point(16, 56);
			this.formatType.Name = "formatType";
			this.formatType.Size = new System.Drawing.Size(160, 16);
			this.formatType.TabIndex = 2;
			this.formatType.Text = "&Type of file being selected:";
			
			// 
			// advancedHead
			// 
			this.advancedHead.Location = new System.Drawing.Point(16, 88);
			this.advancedHead.Name = "advancedHead";
			this.advancedHead.Size = new System.Drawing.Size(288, 32);
			this.advancedHead.TabIndex = 4;
			this.advancedHead.Text = "To setup credential attributes like user name, password and domain or to use proxy" +
				" server, click the button.";
			// 
			// IGRemoteFileBox
			// 
			this.AcceptButton = this.okay;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(426, 175);
			this.Controls.Add(this.pathBox);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.okay);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGRemoteFileBox";
			this.ShowInTaskbar = false;
			this.Text = "File Location";
			this.pathBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		// private methods
		private void EditAdvancedAttribs(Object sender, EventArgs args)
		{
			// Settings confirmed in the connection dialog go straight into File, even if this
			// dialog is later cancelled.
			using(IGConnectionBox conn = new IGConnectionBox(File))
				conn.ShowDialog(this);
		}

		private void PathChanged(Object sender, EventArgs args)
		{
			okay.Enabled = 0 < path.Text.Length;
		}

		private void OnOkay(Object sender, EventArgs args)
		{
			// set the path from input text
			File.Path = path.Text;
		}
	} // class IGRemoteFileBox
}
