using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// <para>Info box that lists warnings with their codes and descriptions.</para>
	/// </summary>
	public class IGWarningInfoBox : Form
	{
		/// <overloads>
        /// Constructor IGWarningInfoBox 
        /// </overloads>
        /// <devdoc>
        /// <para>Creates an empty <see cref="IGWarningInfoBox"/>.</para>
        /// </devdoc>
		public IGWarningInfoBox() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Layout is applied once here, so the first display already uses the same formula as
			// later resizes.
			UpdateOnStretch();
		}	//IGWarningInfoBox

        /// <overloads>
        /// Method Dispose
        /// </overloads>
        /// <devdoc>
        /// <para>Free any resources associated with this form.</para>
        /// </devdoc>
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
		}	//Dispose

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listViewWarnings = new System.Windows.Forms.ListView();
			this.warningCode = new System.Windows.Forms.ColumnHeader();
			this.warningDescription = new System.Windows.Forms.ColumnHeader();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonClear = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listViewWarnings
			// 
			this.listViewWarnings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																												 this.warningCode,
																																												 this.warningDescription});
			this.listViewWarnings.FullRowSelect = true;
			this.listViewWarnings.Location = new System.Drawing.Point(8, 8);
			this.listViewWarnings.Name = "listViewWarnings";
			this.listViewWarnings.Size = new System.Drawing.Size(496, 192);
			this.listViewWarnings.TabIndex = 0;
			this.listViewWarnings.UseCompatibleStateImageBehavior = false;
			this.listViewWarnings.View = System.Windows.Forms.View.Details;
			// 
			// warningCode
			// 
			this.warningCode.Text = "Code";
			this.warningCode.Width = 126;
			// 
			// warningDescription
			// 
			this.warningDescription.Text = "Description";
			this.warningDescription.Width = 362;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonClose.Location = new System.Drawing.Point(425, 208);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 2;
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonClear
			// 
			this.buttonClear.Location = new System.Drawing.Point(344, 208);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(75, 23);
			this.buttonClear.TabIndex = 1;
			this.buttonClear.Text = "Clear";
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// IGWarningInfoBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(512, 238);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.listViewWarnings);
			this.MaximizeBox = false;
			this.Name = "IGWarningInfoBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Warning Information";
			this.Resize += new System.EventHandler(this.IGWarningInfoBox_Resize);
			this.ResumeLayout(false);

		}   //InitializeComponent
		#endregion

        /// <summary>
        /// The method buttonClose_Click closes the current form.
        /// </summary>
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			// Close() also closes the form when it is shown modelessly, where the button's
			// DialogResult alone would not.
			Close();
		}	//buttonClose_Click

        /// <summary>
        /// The method buttonClear_Click remove all warnings from current list.
        /// </summary>
		private void buttonClear_Click(object sender, System.EventArgs e)
		{
			ClearWarnings();
		}	//buttonClear_Click

        /// <summary>
        /// The method AddWarning adds new warning in list warnings.
        /// </summary>
		public void AddWarning(ImGearWarning warning)
		{
            // Column order is code first, then description, matching the headers.
            listViewWarnings.Items.Add(new ListViewItem(new string[] {warning.ErrorCode.ToString(), warning.Description}));
		}	//AddWarning
		
        /// <summary>
        /// The method ClearWarnings clears current warnings list
        /// </summary>
		public void ClearWarnings()
		{
			// Only the rows are held here, so clearing discards the warnings for good.
			listViewWarnings.Items.Clear();
		}	//ClearWarnings

        /// <summary>
        /// Applies the layout again once the form has loaded: Mono scales the form to its font and raises
        /// Resize before it scales the child controls, which leaves them stretched twice.
        /// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UpdateOnStretch();
		}	//OnLoad

        /// <summary>
        /// The method IGWarningInfoBox_Resize handles resizing of the form.
        /// </summary>
		private void IGWarningInfoBox_Resize(object sender, System.EventArgs e)
		{
			UpdateOnStretch();
		}	//IGWarningInfoBox_Resize

        /// <summary>
        /// <para>The method UpdateOnStretch resizes and repositions all child control most correctly.</para>
        /// </summary>
		private void UpdateOnStretch()
		{
			// The list view's designer position sets every margin, so moving it changes all the
			// spacing.
			int		left		= listViewWarnings.Left; 
			int		top			= listViewWarnings.Top;
			//----resize list view
			listViewWarnings.Width = ClientSize.Width - 2 * left;
			// The top margin is used three times: above the list, between the list and the
			// buttons, and below them. With a 512x238 client, margin 8 and 23-high buttons, the
			// list is 496x191.
			listViewWarnings.Height = ClientSize.Height - buttonClose.Height - 3 * top;
			//----move buttons
			buttonClose.Left = ClientSize.Width - buttonClose.Width - left;
			buttonClose.Top = ClientSize.Height - buttonClose.Height - top;
			buttonClear.Left = buttonClose.Left - buttonClear.Width - left;
			buttonClear.Top = ClientSize.Height - buttonClear.Height - top;
		}	//UpdateOnStretch

		private ListView listViewWarnings;
		private Button buttonClose;
		private Button buttonClear;
		private ColumnHeader warningCode;
		private ColumnHeader warningDescription;
		private System.ComponentModel.Container components = null;
	}	//IGWarningInfoBox
}   //ImageGear.Windows.Forms
