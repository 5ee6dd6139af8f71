/*
 * Shows a PDF preflight report as a tree, with the window title naming the profile it was checked
 * against. The constructor builds the title, creates the controls, then calls fillTree, which adds
 * the report root and recurses through each Records collection. The Resize handler keeps the Close
 * button at the bottom-right and stretches the tree over the rest of the client area.
 */
namespace ImageGear.Windows.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	internal class IGPreflightReportBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnClose;
		/// <summary>
		/// Create the form based on the provided report.
		/// </summary>
		public IGPreflightReportBox(ImageGear.Formats.PDF.ImGearPDFPreflightProfile profile, ImageGear.Formats.PDF.ImGearPDFPreflightReport report)
		{
			string title = "Preflight Report";
			// Profiles not listed here keep the plain title.
			switch (profile)
			{
			case ImageGear.Formats.PDF.ImGearPDFPreflightProfile.PDF_A_1a : title += ": Compliance with PDF/A-1a"; break;
			case ImageGear.Formats.PDF.ImGearPDFPreflightProfile.PDF_A_1b : title += ": Compliance with PDF/A-1b"; break;
			case ImageGear.Formats.PDF.ImGearPDFPreflightProfile.PDF_X_3  : title += ": Compliance with PDF/X-3"; break;
			}

			InitializeComponent();
			// Set after InitializeComponent, which would otherwise overwrite it with the default
			// title.
			this.Text = title;
			fillTree(treeViewReport.Nodes,report,true);
		}

		private System.Windows.Forms.TreeView treeViewReport;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnClose = new System.Windows.Forms.Button();
			this.treeViewReport = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnClose.Location = new System.Drawing.Point(593, 415);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(64, 24);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// treeViewReport
			// 
			this.treeViewReport.Location = new System.Drawing.Point(12, 12);
			this.treeViewReport.Name = "treeViewReport";
			this.treeViewReport.Size = new System.Drawing.Size(645, 397);
			this.treeViewReport.TabIndex = 2;
			// 
			// IGPreflightReportBox
			// 
			this.ClientSize = new System.Drawing.Size(669, 451);
			this.Controls.Add(this.treeViewReport);
			this.Controls.Add(this.btnClose);
			this.Name = "IGPreflightReportBox";
			this.Text = "Preflight Report";
			this.Resize += new System.EventHandler(this.IGPreflightReportBox_Resize);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Fill the tree with the contents of the preflight report.
		/// </summary>
		private void fillTree(TreeNodeCollection nodes, ImageGear.Formats.PDF.ImGearPDFPreflightReport reportNode, bool expand)
		{
			if (reportNode == null)
				return;

			// Each tree node keeps its report node in Tag. Only the root is expanded; children are
			// added collapsed.
			TreeNode newTreeNode = new TreeNode(reportNode.Description);
			newTreeNode.Tag = reportNode;

			nodes.Add(newTreeNode);
			if (expand) newTreeNode.Expand();

			if (reportNode.Records == null)
				return;

			foreach (ImageGear.Formats.PDF.ImGearPDFPreflightReport childNode in reportNode.Records)
			{
				fillTree(newTreeNode.Nodes,childNode,false);
			}
		}

		private void IGPreflightReportBox_Resize(object sender, EventArgs e)
		{
			// These offsets reproduce the designer layout: for a 669x451 client area the button
			// lands at 593,415 and the tree is 645x397.
			this.btnClose.Left = this.ClientSize.Width - 76;
			this.btnClose.Top = this.ClientSize.Height - 36;

			this.treeViewReport.Width = this.ClientSize.Width - 24;
			this.treeViewReport.Height = this.btnClose.Top - 18;
		}
	}
}
