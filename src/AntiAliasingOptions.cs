/*
 * Lets the user change the black-and-white anti-aliasing, color anti-aliasing and resampling
 * settings of one page view while the view stays live. The constructor fills the three drop-down
 * lists with every value of the matching display enums and selects the view's current modes. After
 * that, every list change or track-bar scroll writes straight into the view's display settings and
 * calls Update so the view repaints. There is no apply step: the Close button is the cancel
 * button, its handler is empty, and nothing here restores earlier values.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Dialog for configuring anti-aliasing and resampling of a page view.
	/// </summary>
	public class AntiAliasingOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TrackBar threshold;
		private System.Windows.Forms.Label methodHead;
		private System.Windows.Forms.Label thresholdHead;
		private System.Windows.Forms.GroupBox parametersBox;
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.ComboBox method;
		private System.Windows.Forms.GroupBox colorAABox;
		private System.Windows.Forms.ComboBox colorAAmethod;
		private System.Windows.Forms.Label lblColorAA;
		private System.Windows.Forms.GroupBox resamplingBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox resamplingMethod;
		private ImGearPageView imGearPageView;
		
		private System.ComponentModel.IContainer components = null;

		public AntiAliasingOptions(ImGearPageView pageView)
		{
			InitializeComponent();
			
			imGearPageView = pageView;
			// SetupControls must run after imGearPageView is set. It reads the view's current
			// settings, and selecting list items raises the change handlers, which write back to
			// the view.
			SetupControls();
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

		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AntiAliasingOptions));
			this.close = new System.Windows.Forms.Button();
			this.method = new System.Windows.Forms.ComboBox();
			this.threshold = new System.Windows.Forms.TrackBar();
			this.methodHead = new System.Windows.Forms.Label();
			this.thresholdHead = new System.Windows.Forms.Label();
			this.parametersBox = new System.Windows.Forms.GroupBox();
			this.colorAABox = new System.Windows.Forms.GroupBox();
			this.colorAAmethod = new System.Windows.Forms.ComboBox();
			this.lblColorAA = new System.Windows.Forms.Label();
			this.resamplingBox = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.resamplingMethod = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.threshold)).BeginInit();
			this.parametersBox.SuspendLayout();
			this.colorAABox.SuspendLayout();
			this.resamplingBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(319, 299);
			this.close.Name = "close";
			this.close.Size = new System.Drawing.Size(81, 23);
			this.close.TabIndex = 1;
			this.close.Text = "Close";
			this.close.Click += new System.EventHandler(this.close_Click);
			// 
			// method
			// 
			this.method.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.method.Location = new System.Drawing.Point(184, 24);
			this.method.Name = "method";
			this.method.Size = new System.Drawing.Size(192, 21);
			this.method.TabIndex = 1;
			this.method.SelectedIndexChanged += new System.EventHandler(this.UpdateAttributes);
			// 
			// threshold
			// 
			this.threshold.LargeChange = 10;
			this.threshold.Location = new System.Drawing.Point(184, 72);
			this.threshold.Maximum = 100;
			this.threshold.Name = "threshold";
			this.threshold.Size = new System.Drawing.Size(192, 42);
			this.threshold.SmallChange = 5;
			this.threshold.TabIndex = 3;
			this.threshold.TickStyle = System.Windows.Forms.TickStyle.None;
			this.threshold.Value = 60;
			this.threshold.Scroll += new System.EventHandler(this.UpdateAttributes);
			// 
			// methodHead
			// 
			this.methodHead.Location = new System.Drawing.Point(16, 24);
			this.methodHead.Name = "methodHead";
			this.methodHead.Size = new System.Drawing.Size(168, 32);
			this.methodHead.TabIndex = 0;
			this.methodHead.Text = "Select antialiasing method from list of available types.";
			// 
			// thresholdHead
			// 
			this.thresholdHead.Location = new System.Drawing.Point(16, 72);
			this.thresholdHead.Name = "thresholdHead";
			this.thresholdHead.Size = new System.Drawing.Size(168, 32);
			this.thresholdHead.TabIndex = 2;
			this.thresholdHead.Text = "Configure selected method by modifing threshold value.";
			// 
			// parametersBox
			// 
			this.parametersBox.Controls.Add(this.threshold);
			this.parametersBox.Controls.Add(this.methodHead);
			this.parametersBox.Controls.Add(this.method);
			this.parametersBox.Controls.Add(this.thresholdHead);
			this.parametersBox.Location = new System.Drawing.Point(8, 8);
			this.parametersBox.Name = "parametersBox";
			this.parametersBox.Size = new System.Drawing.Size(392, 120);
			this.parametersBox.TabIndex = 0;
			this.parametersBox.TabStop = false;
			this.parametersBox.Text = "B/W Anti-aliasing";
			// 
			// colorAABox
			// 
			this.colorAABox.Controls.Add(this.colorAAmethod);
			this.colorAABox.Controls.Add(this.lblColorAA);
			this.colorAABox.Location = new System.Drawing.Point(8, 140);
			this.colorAABox.Name = "colorAABox";
			this.colorAABox.Size = new System.Drawing.Size(391, 68);
			this.colorAABox.TabIndex = 2;
			this.colorAABox.TabStop = false;
			this.colorAABox.Text = "Color Anti-aliasing";
			// 
			// colorAAmethod
			// 
			this.colorAAmethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.colorAAmethod.Location = new System.Drawing.Point(184, 24);
			this.colorAAmethod.Name = "colorAAmethod";
			this.colorAAmethod.Size = new System.Drawing.Size(191, 21);
			this.colorAAmethod.TabIndex = 1;
			this.colorAAmethod.SelectedIndexChanged += new System.EventHandler(this.colorAAmethod_SelectedIndexChanged);
			// 
			// lblColorAA
			// 
			this.lblColorAA.Location = new System.Drawing.Point(16, 24);
			this.lblColorAA.Name = "lblColorAA";
			this.lblColorAA.Size = new System.Drawing.Size(165, 28);
			this.lblColorAA.TabIndex = 0;
			this.lblColorAA.Text = "Select antialiasing method from list of available types.";
			// 
			// resamplingBox
			// 
			this.resamplingBox.Controls.Add(this.label1);
			this.resamplingBox.Controls.Add(this.resamplingMethod);
			this.resamplingBox.Location = new System.Drawing.Point(9, 221);
			this.resamplingBox.Name = "resamplingBox";
			this.resamplingBox.Size = new System.Drawing.Size(389, 62);
			this.resamplingBox.TabIndex = 3;
			this.resamplingBox.TabStop = false;
			this.resamplingBox.Text = "Resampling";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(18, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(161, 29);
			this.label1.TabIndex = 1;
			this.label1.Text = "Select resampling method from list of available types.";
			// 
			// resamplingMethod
			// 
			this.resamplingMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.resamplingMethod.Location = new System.Drawing.Point(183, 21);
			this.resamplingMethod.Name = "resamplingMethod";
			this.resamplingMethod.Size = new System.Drawing.Size(191, 21);
			this.resamplingMethod.TabIndex = 0;
			this.resamplingMethod.SelectedIndexChanged += new System.EventHandler(this.resamplingMethod_SelectedIndexChanged);
			// 
			// AntiAliasingOptions
			// 
			this.CancelButton = this.close;
			this.ClientSize = new System.Drawing.Size(410, 334);
			this.Controls.Add(this.resamplingBox);
			this.Controls.Add(this.colorAABox);
			this.Controls.Add(this.parametersBox);
			this.Controls.Add(this.close);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AntiAliasingOptions";
			this.ShowInTaskbar = false;
			this.Text = "Configure Antialiasing";
			((System.ComponentModel.ISupportInitialize)(this.threshold)).EndInit();
			this.parametersBox.ResumeLayout(false);
			this.parametersBox.PerformLayout();
			this.colorAABox.ResumeLayout(false);
			this.resamplingBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		private void SetupControls()
		{
			// The list holds the enum values themselves, so SelectedItem can be cast straight back
			// to the enum in the handlers.
			foreach(ImageGear.Display.ImGearAliasModes am in
				Enum.GetValues(typeof(ImageGear.Display.ImGearAliasModes)))
			{
				method.Items.Add(am);
			}

			// TrackBar accepts only 0 to 100 here, and the threshold is truncated to an int.
			// It is read first: selecting the method writes the track bar's value to the view.
			threshold.Value = 
				(int)imGearPageView.Display.AntiAliasing.Threshold;

			// IndexOf returns -1 when the view's mode is not among the listed values, which leaves
			// nothing selected. Otherwise this raises SelectedIndexChanged, so UpdateAttributes
			// writes the current method and threshold back once during setup.
			method.SelectedIndex = method.Items.IndexOf(
				imGearPageView.Display.AntiAliasing.Method
			);

			//ColorAA
			foreach(ImageGear.Display.ImGearColorAliasModes am in
				Enum.GetValues(typeof(ImageGear.Display.ImGearColorAliasModes)))
			{
				colorAAmethod.Items.Add(am);
			}

			// The same pattern as the black-and-white method: the view's current color mode is
			// selected, and the change handler fires and reapplies it.
			colorAAmethod.SelectedIndex = colorAAmethod.Items.IndexOf(
				imGearPageView.Display.ColorAntiAliasing.Method
			);


			//Resampling
			foreach(ImageGear.Display.ImGearResampleModes rm in
				Enum.GetValues(typeof(ImageGear.Display.ImGearResampleModes)))
			{
				resamplingMethod.Items.Add(rm);
			}

			// This selects the view's current resampling mode. The handler then writes it back and
			// updates the view.
			resamplingMethod.SelectedIndex = resamplingMethod.Items.IndexOf(
				imGearPageView.Display.Resampling.Method
			);
		}



		/// <summary>
		/// Both the method list and the threshold track bar use this handler. Either change writes
		/// both the threshold and the method, so the two settings are always sent together.
		/// </summary>
		private void UpdateAttributes(object sender, System.EventArgs e)
		{
			ImageGear.Display.ImGearAliasModes am = 
				(ImageGear.Display.ImGearAliasModes)method.SelectedItem;

			// The track bar's integer from 0 to 100 becomes the threshold directly. For example,
			// the default slider position 60 gives a threshold of 60.
			imGearPageView.Display.AntiAliasing.Threshold = threshold.Value;
			imGearPageView.Display.AntiAliasing.Method = am;
			imGearPageView.Update();
		}

		private void colorAAmethod_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ImageGear.Display.ImGearColorAliasModes am = 
				(ImageGear.Display.ImGearColorAliasModes)colorAAmethod.SelectedItem;

			imGearPageView.Display.ColorAntiAliasing.Method = am;
			imGearPageView.Update();
		}

		private void resamplingMethod_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ImageGear.Display.ImGearResampleModes rm = 
				(ImageGear.Display.ImGearResampleModes)resamplingMethod.SelectedItem;

			imGearPageView.Display.Resampling.Method = rm;
			imGearPageView.Update();
		}


		/// <summary>
		/// Closing relies on the button's Cancel DialogResult. The handler itself does nothing and
		/// rolls back none of the changes already applied.
		/// </summary>
		private void close_Click(object sender, System.EventArgs e)
		{
		}
		
	}
}
