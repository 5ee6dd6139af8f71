/*
 * A fixed dialog that lists a page's extra channels in a checked list and switches their display
 * visibility on the given page view. The constructor fills the list from the DIB's extra channel
 * info and checks each item whose display channel is visible. Ticking an item writes its new state
 * to the matching display channel and refreshes the view. The color button opens a color-choice
 * dialog for the selected channel, then rewrites that list entry from the channel's current name.
 */
using System;

using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms {

	/// <summary>
	/// Summary description for ExtraChannelsSwitching.
	/// </summary>
	public class ImGearExtraChannelsSwitching : System.Windows.Forms.Form {
    private System.Windows.Forms.CheckedListBox checkedListBoxExtraChannels;
    private System.Windows.Forms.Button buttonChooseColor;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Button btnOK;
    private ImGearPageView m_PageView;
    private System.ComponentModel.Container components = null;

    public ImGearExtraChannelsSwitching(ImGearPageView pageView) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
      buttonChooseColor.Enabled = false;

			m_PageView = pageView;

			int nStartIndex = m_PageView.Page.DIB.ColorSpace.ExtraStartIndex;
  		int cnt         = (m_PageView.Page.DIB.ExtraChannelInfo == null? 0 : m_PageView.Page.DIB.ExtraChannelInfo.GetLength(0) );

  		// List item i maps to display channel ExtraStartIndex + i, so with a start index of 3,
  		// item 0 is channel 3. A start index of 0 or less, or a null info array (count 0), leaves
  		// the list empty.
  		for(int i=0; i<cnt && nStartIndex > 0; ++i) {
  			ImGearExtraChannelInfo chinfo = m_PageView.Page.DIB.ExtraChannelInfo[i];

  			System.Windows.Forms.CheckState state = System.Windows.Forms.CheckState.Unchecked;
        if(m_PageView.Display.Channels[nStartIndex+i].Visible)
				  state = System.Windows.Forms.CheckState.Checked;
  			checkedListBoxExtraChannels.Items.Add(chinfo.Name, state);
  		}
    }

    #region Windows Form Designer generated code
	  /// <summary> 
	  /// Clean up any resources being used.
	  /// </summary>
	  protected override void Dispose( bool disposing ) {
      if( disposing ) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

	  /// <summary>
	  /// Required method for Designer support - do not modify
	  /// the contents of this method with the code editor.
	  /// </summary>
    private void InitializeComponent()
    {
        this.checkedListBoxExtraChannels = new System.Windows.Forms.CheckedListBox();
        this.buttonChooseColor = new System.Windows.Forms.Button();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.btnOK = new System.Windows.Forms.Button();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        // 
        // checkedListBoxExtraChannels
        // 
        this.checkedListBoxExtraChannels.Location = new System.Drawing.Point(6, 20);
        this.checkedListBoxExtraChannels.Name = "checkedListBoxExtraChannels";
        this.checkedListBoxExtraChannels.Size = new System.Drawing.Size(343, 169);
        this.checkedListBoxExtraChannels.TabIndex = 0;
        this.checkedListBoxExtraChannels.SelectedIndexChanged += new System.EventHandler(this.checkedListBoxExtraChannels_SelectedIndexChanged);
        this.checkedListBoxExtraChannels.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxExtraChannels_ItemCheck);
        // 
        // buttonChooseColor
        // 
        this.buttonChooseColor.Location = new System.Drawing.Point(8, 227);
        this.buttonChooseColor.Name = "buttonChooseColor";
        this.buttonChooseColor.Size = new System.Drawing.Size(106, 23);
        this.buttonChooseColor.TabIndex = 1;
        this.buttonChooseColor.Text = "Choose Color ...";
        this.buttonChooseColor.Click += new System.EventHandler(this.buttonChooseColor_Click);
        // 
        // groupBox1
        // 
        this.groupBox1.Controls.Add(this.checkedListBoxExtraChannels);
        this.groupBox1.Location = new System.Drawing.Point(12, 12);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(355, 208);
        this.groupBox1.TabIndex = 2;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = "Turn ON/OFF for display";
        // 
        // btnOK
        // 
        this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnOK.Location = new System.Drawing.Point(303, 226);
        this.btnOK.Name = "btnOK";
        this.btnOK.Size = new System.Drawing.Size(64, 24);
        this.btnOK.TabIndex = 3;
        this.btnOK.Text = "OK";
        // 
        // ExtraChannelsSwitching
        // 
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.ClientSize = new System.Drawing.Size(379, 262);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.buttonChooseColor);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.Name = "ImGearExtraChannelsSwitching";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Extra Channels";
        this.groupBox1.ResumeLayout(false);
        this.ResumeLayout(false);

    }
    #endregion

    private void checkedListBoxExtraChannels_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e) {

      int nStartIndex = m_PageView.Page.DIB.ColorSpace.ExtraStartIndex;
			// This uses the same offset as the constructor. ItemCheck fires before the list
			// changes its own state, so e.NewValue is what gets written.
			m_PageView.Display.Channels[nStartIndex + e.Index].Visible =
				e.NewValue == System.Windows.Forms.CheckState.Checked;

      if(m_PageView != null)
		    m_PageView.Update();
    }

    private void buttonChooseColor_Click(object sender, System.EventArgs e) {
      if(checkedListBoxExtraChannels.SelectedItem != null)
      {
        int index = checkedListBoxExtraChannels.SelectedIndex;
        ImGearExtraChannelInfo chinfo = m_PageView.Page.DIB.ExtraChannelInfo[index];
        if(chinfo != null) {
          if(chinfo.Type != ImGearExtraChannelType.Unknown) {
            using(ImGearExtraChannelColorChoice channelcolorChoice =
              new ImGearExtraChannelColorChoice(m_PageView, m_PageView.Page.DIB.ExtraChannelInfo, checkedListBoxExtraChannels.SelectedIndex))
              channelcolorChoice.ShowDialog();
            // The dialog receives the whole info array and may change this entry, so the list text
            // is re-read from it after the dialog closes.
            checkedListBoxExtraChannels.Items[index] = m_PageView.Page.DIB.ExtraChannelInfo[index].Name;
          }
          else
            System.Windows.Forms.MessageBox.Show("Unable to choose color for unknown extra channel.");
        }
      }
    }

    private void checkedListBoxExtraChannels_SelectedIndexChanged(object sender, System.EventArgs e) {
      buttonChooseColor.Enabled = true;
    }
  }
}
