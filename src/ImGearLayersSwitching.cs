/*
 * A dialog that lists the layers of the layered page in a page view and lets the user toggle their
 * visibility, edit properties, delete, add or flatten layers. List item positions match indices in
 * the page's Layers collection. Delete, properties and new each update both the list and the
 * collection at the same index so the two stay aligned. Visibility changes are written straight to
 * the layer, while flatten also refreshes the view. A new layer comes from a file the user picks,
 * and its first page is wrapped in an image layer.
 */
using System;
using System.Windows.Forms;
using Drawing = System.Drawing;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Processing.Layers;

namespace ImageGear.Windows.Forms {
	/// <summary>
	/// Summary description for LayersSwitching.
	/// </summary>
	public class ImGearLayersSwitching : System.Windows.Forms.Form {
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.CheckedListBox checkedListBoxLayers;
    private System.Windows.Forms.GroupBox groupBox1;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Button buttonMerge;
    private ImGearPageView _PageView = null;
    private ImGearLayeredPage _Page = null;
    private System.Windows.Forms.Button buttonProperties;
    private System.Windows.Forms.Button buttonDelete;
    private System.Windows.Forms.Button buttonNew;

	public ImGearLayersSwitching(ImGearPageView pageView) {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
       
      _PageView = pageView;
      // A null page view returns before the list is filled, so the dialog opens empty.
      if(_PageView == null)
        return;
      if(_PageView.Page is ImGearLayeredPage)
        _Page = _PageView.Page as ImGearLayeredPage;
      if(_Page == null)
        throw new ArgumentException("Specified PageView does not contain an ImGearLayeredPage.", "pageView");
      // A null entry still gets a list item, named Unknown and unchecked, so list indices keep
      // matching layer indices.
      for(int i = 0; i < _Page.Layers.Count; i++){
        ImGearLayer layer = _Page.Layers[i];
        CheckState cstate = CheckState.Unchecked;
        string layerName = "Unknown";
        if(layer!= null && layer.Visible)
          cstate = CheckState.Checked;
        if(layer != null)
          layerName = layer.Name;
        checkedListBoxLayers.Items.Add(layerName, cstate);
      }
    }

	  /// <summary> 
	  /// Clean up any resources being used.
	  /// </summary>
	  protected override void Dispose( bool disposing ) {
      if( disposing ) {
        if(components != null) {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
	  /// <summary>
	  /// Required method for Designer support - do not modify
	  /// the contents of this method with the code editor.
	  /// </summary>
	  private void InitializeComponent() {
      this.btnOK = new System.Windows.Forms.Button();
      this.checkedListBoxLayers = new System.Windows.Forms.CheckedListBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.buttonNew = new System.Windows.Forms.Button();
      this.buttonProperties = new System.Windows.Forms.Button();
      this.buttonDelete = new System.Windows.Forms.Button();
      this.buttonMerge = new System.Windows.Forms.Button();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnOK
      // 
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Location = new System.Drawing.Point(265, 343);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(70, 23);
      this.btnOK.TabIndex = 6;
      this.btnOK.Text = "OK";
      // 
      // checkedListBoxLayers
      // 
      this.checkedListBoxLayers.Font = new System.Drawing.Font("Arial Unicode MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.checkedListBoxLayers.Location = new System.Drawing.Point(6, 19);
      this.checkedListBoxLayers.Name = "checkedListBoxLayers";
      this.checkedListBoxLayers.Size = new System.Drawing.Size(324, 244);
      this.checkedListBoxLayers.TabIndex = 0;
      this.checkedListBoxLayers.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxLayers_ItemCheck);
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.buttonNew);
      this.groupBox1.Controls.Add(this.buttonProperties);
      this.groupBox1.Controls.Add(this.buttonDelete);
      this.groupBox1.Controls.Add(this.buttonMerge);
      this.groupBox1.Controls.Add(this.checkedListBoxLayers);
      this.groupBox1.Location = new System.Drawing.Point(5, 12);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(336, 303);
      this.groupBox1.TabIndex = 5;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Turn ON/OFF for display";
      // 
      // buttonNew
      // 
      this.buttonNew.Location = new System.Drawing.Point(7, 273);
      this.buttonNew.Name = "buttonNew";
      this.buttonNew.Size = new System.Drawing.Size(60, 23);
      this.buttonNew.TabIndex = 9;
      this.buttonNew.Text = "New";
      this.buttonNew.UseVisualStyleBackColor = true;
      this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
      // 
      // buttonProperties
      // 
      this.buttonProperties.Location = new System.Drawing.Point(139, 273);
      this.buttonProperties.Name = "buttonProperties";
      this.buttonProperties.Size = new System.Drawing.Size(70, 23);
      this.buttonProperties.TabIndex = 8;
      this.buttonProperties.Text = "Properties";
      this.buttonProperties.Click += new System.EventHandler(this.buttonProperties_Click);
      // 
      // buttonDelete
      // 
      this.buttonDelete.Location = new System.Drawing.Point(73, 273);
      this.buttonDelete.Name = "buttonDelete";
      this.buttonDelete.Size = new System.Drawing.Size(60, 23);
      this.buttonDelete.TabIndex = 1;
      this.buttonDelete.Text = "Delete";
      this.buttonDelete.UseVisualStyleBackColor = true;
      this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
      // 
      // buttonMerge
      // 
      this.buttonMerge.Location = new System.Drawing.Point(260, 273);
      this.buttonMerge.Name = "buttonMerge";
      this.buttonMerge.Size = new System.Drawing.Size(70, 23);
      this.buttonMerge.TabIndex = 7;
      this.buttonMerge.Text = "Flatten";
      this.buttonMerge.Click += new System.EventHandler(this.buttonMerge_Click);
      // 
      // LayersSwitching
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(344, 378);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.groupBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.Name = "ImGearLayersSwitching";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Layers";
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    private void checkedListBoxLayers_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e) {
      if(_PageView == null || _Page == null)
        return;
      // e.NewValue is used because ItemCheck fires before the list updates its own state. The
      // layer is written only when its visibility actually differs.
      bool newvalue = (e.NewValue == CheckState.Checked);
      ImGearLayer layer = _Page.Layers[e.Index];
      if( layer != null && layer.Visible != newvalue ) {
        layer.Visible = newvalue;
      }
    }

    private void buttonProperties_Click(object sender, EventArgs e) {
      int ind = checkedListBoxLayers.SelectedIndex;

      if( ind >= 0 ) {
        using (LayerPropertiesBox layerProperties = new LayerPropertiesBox(_Page, _Page.Layers[ind])) {
          layerProperties.ShowDialog();
          // The item is removed and reinserted to show a possibly changed name. Its check state is
          // saved first and restored afterward, because reinsertion would lose it.
          CheckState cstate = checkedListBoxLayers.GetItemCheckState(ind);
          checkedListBoxLayers.Items.RemoveAt(ind);
          checkedListBoxLayers.Items.Insert(ind, _Page.Layers[ind].Name);
          checkedListBoxLayers.SetItemCheckState(ind, cstate);
        }
      }
    }


    private void buttonMerge_Click(object sender, EventArgs e) {
      if(_PageView == null || _Page == null)
        return;
      _Page.Flatten();
      _PageView.Update();
    }

    private void buttonDelete_Click(object sender, EventArgs e) {
      int ind = checkedListBoxLayers.SelectedIndex;
      if( ind < 0 )
        return;

      // Removing at the same index in both the page and the list keeps them aligned.
      _Page.Layers.RemoveAt(ind);
      checkedListBoxLayers.Items.RemoveAt(ind);
    }

    private void buttonNew_Click(object sender, EventArgs e) {
      ImGearLoadingSelection loadSelection =
        ImGearWinForms.SelectLocalFileToLoad(this, "Select File");

      if(null != loadSelection) {
        using(System.IO.FileStream stream = ((ImGearLocalFile)loadSelection.File).OpenToRead()) {
          ImGearPage newPage = ImGearFileFormats.LoadPage(stream, 0);
          // Add returns the new layer's index and the label counts from one, so index 2 gives New
          // Layer 3.
          int layerIndex = _Page.Layers.Add(new ImGearImageLayer(newPage));
          checkedListBoxLayers.Items.Add("New Layer " + (layerIndex + 1).ToString(), CheckState.Checked);
        }
      }
    }

  }
}
