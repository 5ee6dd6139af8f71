/*
 * Asks a yes/no question about enabling ICC color management, with a check box to remember the
 * answer. The Yes and No buttons carry DialogResult values, so clicking one closes the modal
 * dialog with that result. Their handlers first copy the check box into RememberChoice for the
 * caller to read afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Asks whether ICC color management should be enabled for the current image.
	/// </summary>
	internal class ImGearColorProfileActivationCheck : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.Button btnNo;
		private System.Windows.Forms.CheckBox chkRemember;
		// required designer variable.
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// This stays false if the dialog closes without Yes or No, whatever the check box shows.
		/// </summary>
		public bool RememberChoice = false;

		public ImGearColorProfileActivationCheck()
		{
			// Required designer support
			InitializeComponent();
		}

		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code...
		private void InitializeComponent(){
			this.label1 = new System.Windows.Forms.Label();
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.chkRemember = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			//
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(512, 56);
			this.label1.TabIndex = 0;
			this.label1.Text = "Current image doesn\'t follow standard RGB color space, so it would look better" +
				" with ICC management enabled. It will slow down performance but will provide mo" +
				"re exact color match. Do you want to enable ICC support now?";
			// 
			// btnYes
			//
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnYes.Location = new System.Drawing.Point(160, 104);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(104, 32);
			this.btnYes.TabIndex = 1;
			this.btnYes.Text = "Yes";
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			// 
			// btnNo
			//
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNo.Location = new System.Drawing.Point(280, 104);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(104, 32);
			this.btnNo.TabIndex = 2;
			this.btnNo.Text = "No";
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			// 
			// chkRemember
			//
			this.chkRemember.Location = new System.Drawing.Point(16, 168);
			this.chkRemember.Name = "chkRemember";
			this.chkRemember.Size = new System.Drawing.Size(512, 40);
			this.chkRemember.TabIndex = 3;
			this.chkRemember.Text = "Remember this choice. You can reset it using Settings\\Color Profiles menu.";

			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(544, 224);
			this.Controls.Add(this.chkRemember);
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.label1);
			this.Name = "ImGearColorProfileActivationCheck";
			this.Text = "Color Profile Activation Check";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Yes and No record the check box in the same way. The answer itself comes only from the
		/// dialog result.
		/// </summary>
		private void btnYes_Click(object sender, System.EventArgs e)
		{
			RememberChoice = chkRemember.Checked;
		}
		private void btnNo_Click(object sender, System.EventArgs e)
		{
			RememberChoice = chkRemember.Checked;
		}
		
	}
}
