/*
 * Shows an About dialog. The constructor first builds the designer controls, then replaces their
 * placeholder texts with product data from ImGearVersion, the loaded core assembly's build date
 * and path, and the runtime and OS versions. Clicking the link label marks it visited and opens
 * the web site.
 */
namespace ImageGear.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.Reflection;
	using System.IO;
	using System.ComponentModel;
	using System.Windows.Forms;
	using ImageGear.Core;

	/// <summary>
	/// Summary description for IGAboutBox.
	/// </summary>
	internal class IGAboutBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox gearBox;
		private System.Windows.Forms.Label mainTitle;
		private System.Windows.Forms.Label sampleName;
		private System.Windows.Forms.Label copyrightInfo;
		private System.Windows.Forms.Label titleSeparator;
		private System.Windows.Forms.Label infoSeparator;
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.Label information;
		private System.Windows.Forms.LinkLabel webSiteLink;
		private System.Windows.Forms.Label frameworkInfo;
		private System.Windows.Forms.Label osInfo;
		private System.Windows.Forms.Label versionInfo;
		private System.Windows.Forms.Label lblBuildDate;
		private System.Windows.Forms.Label lblIGAssmPth;
		private Container components = null;

		private static readonly string webSiteUrl = "www.DrariVan.com";

		public IGAboutBox (string sampleName)
			: base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent ();

			// Update the fields that are info specific
			this.mainTitle.Text = ImGearVersion.ProductName;
			this.versionInfo.Text = "Version " + ImGearVersion.VersionString;
			this.copyrightInfo.Text = ImGearVersion.Copyright;
			this.sampleName.Text = sampleName;
			// Takes the first loaded assembly whose file path contains "ImageGear", the major
			// version number and ".Core". It uses that file's last write time as the build date,
			// formatted as abbreviated month, day and year. If none matches, both labels keep
			// their designer placeholder text.
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies)
			{
				// Let's find out the actual Build Date on the ImageGear.dll loaded for this sample
				if (assembly.Location.Contains("ImageGear" + ImGearVersion.Major.ToString() + ".Core"))
				{
					lblBuildDate.Text = "Build Date: " + System.IO.File.GetLastWriteTime(assembly.Location).ToString("MMM d yyyy");
					lblIGAssmPth.Text = assembly.Location;
					break;
				}
			}

			// These use += rather than =, so the designer prefixes ".NET Framework: v" and
			// "Operating System: " stay in front of the version strings.
			this.frameworkInfo.Text += System.Environment.Version.ToString();
			this.osInfo.Text += System.Environment.OSVersion.ToString();
			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose, not during finalization.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IGAboutBox));
			this.gearBox = new System.Windows.Forms.PictureBox();
			this.mainTitle = new System.Windows.Forms.Label();
			this.sampleName = new System.Windows.Forms.Label();
			this.copyrightInfo = new System.Windows.Forms.Label();
			this.titleSeparator = new System.Windows.Forms.Label();
			this.infoSeparator = new System.Windows.Forms.Label();
			this.information = new System.Windows.Forms.Label();
			this.webSiteLink = new System.Windows.Forms.LinkLabel();
			this.close = new Button();
			this.frameworkInfo = new System.Windows.Forms.Label();
			this.osInfo = new System.Windows.Forms.Label();
			this.versionInfo = new System.Windows.Forms.Label();
			this.lblBuildDate = new System.Windows.Forms.Label();
			this.lblIGAssmPth = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.gearBox)).BeginInit();
			this.SuspendLayout();
			// 
			// gearBox
			// 
			this.gearBox.Image = ((System.Drawing.Image)(resources.GetObject("gearBox.Image")));
			this.gearBox.Location = new System.Drawing.Point(8, 8);
			this.gearBox.Name = "gearBox";
			this.gearBox.Size = new System.Drawing.Size(88, 80);
			this.gearBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.gearBox.TabIndex = 0;
			this.gearBox.TabStop = false;
			// 
			// mainTitle
			// 
			this.mainTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.mainTitle.Location = new System.Drawing.Point(96, 8);
			this.mainTitle.Name = "mainTitle";
			this.mainTitle.Size = new System.Drawing.Size(344, 32);
			this.mainTitle.TabIndex = 0;
			this.mainTitle.Text = "ImageGear for .NET (dynamic)";
			// 
			// sampleName
			// 
			this.sampleName.Location = new System.Drawing.Point(96, 64);
			this.sampleName.Name = "sampleName";
			this.sampleName.Size = new System.Drawing.Size(344, 16);
			this.sampleName.TabIndex = 1;
			this.sampleName.Text = "Sample name (dynamic)";
			// 
			// copyrightInfo
			// 
			this.copyrightInfo.Location = new System.Drawing.Point(96, 80);
			this.copyrightInfo.Name = "copyrightInfo";
			this.copyrightInfo.Size = new System.Drawing.Size(344, 16);
			this.copyrightInfo.TabIndex = 2;
			this.copyrightInfo.Text = "Copyright © 2006 DrariVan Corporation (dynamic)";
			// 
			// titleSeparator
			// 
			this.titleSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.titleSeparator.Location = new System.Drawing.Point(96, 140);
			this.titleSeparator.Name = "titleSeparator";
			this.titleSeparator.Size = new System.Drawing.Size(344, 3);
			this.titleSeparator.TabIndex = 3;
			// 
			// infoSeparator
			// 
			this.infoSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.infoSeparator.Location = new System.Drawing.Point(96, 204);
			this.infoSeparator.Name = "infoSeparator";
			this.infoSeparator.Size = new System.Drawing.Size(344, 3);
			this.infoSeparator.TabIndex = 9;
			// 
			// information
			// 
			this.information.Location = new System.Drawing.Point(96, 148);
			this.information.Name = "information";
			this.information.Size = new System.Drawing.Size(136, 16);
			this.information.TabIndex = 4;
			this.information.Text = "For more information visit";
			// 
			// webSiteLink
			// 
			this.webSiteLink.Location = new System.Drawing.Point(229, 148);
			this.webSiteLink.Name = "webSiteLink";
			this.webSiteLink.Size = new System.Drawing.Size(100, 16);
			this.webSiteLink.TabIndex = 5;
			this.webSiteLink.TabStop = true;
			this.webSiteLink.Text = "corporate web site";
			this.webSiteLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(GotoWebSite);
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(368, 240);
			this.close.Name = "close";
			this.close.TabIndex = 0;
			this.close.Text = "Close";
			this.close.Size = new System.Drawing.Size(72, 24);
			// 
			// frameworkInfo
			// 
			this.frameworkInfo.Location = new System.Drawing.Point(96, 223);
			this.frameworkInfo.Name = "frameworkInfo";
			this.frameworkInfo.Size = new System.Drawing.Size(336, 16);
			this.frameworkInfo.TabIndex = 10;
			this.frameworkInfo.Text = ".NET Framework: v";
			// 
			// osInfo
			// 
			this.osInfo.Location = new System.Drawing.Point(96, 207);
			this.osInfo.Name = "osInfo";
			this.osInfo.Size = new System.Drawing.Size(336, 16);
			this.osInfo.TabIndex = 10;
			this.osInfo.Text = "Operating System: ";
			// 
			// versionInfo
			// 
			this.versionInfo.Location = new System.Drawing.Point(96, 40);
			this.versionInfo.Name = "versionInfo";
			this.versionInfo.Size = new System.Drawing.Size(344, 16);
			this.versionInfo.TabIndex = 11;
			this.versionInfo.Text = "Version x.x.x.x (dynamic)";
			//
			// lblBuildDate
			//
			this.lblBuildDate.AutoSize = true;
			this.lblBuildDate.Location = new System.Drawing.Point(97, 104);
			this.lblBuildDate.Name = "lblBuildDate";
			this.lblBuildDate.Size = new System.Drawing.Size(104, 13);
			this.lblBuildDate.TabIndex = 12;
			this.lblBuildDate.Text = "Build Date (dynamic)";
			//
			// lblIGAssmPth
			//
			this.lblIGAssmPth.AutoSize = true;
			this.lblIGAssmPth.Location = new System.Drawing.Point(97, 120);
			this.lblIGAssmPth.Name = "lblIGAssmPth";
			this.lblIGAssmPth.Size = new System.Drawing.Size(132, 13);
			this.lblIGAssmPth.TabIndex = 13;
			this.lblIGAssmPth.Text = "IGAssemblyPath (dynamic)";
			// 
			// IGAboutBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.close;
			this.ClientSize = new System.Drawing.Size(450, 271);
			this.Controls.Add(this.lblIGAssmPth);
			this.Controls.Add(this.lblBuildDate);
			this.Controls.Add(this.versionInfo);
			this.Controls.Add(this.copyrightInfo);
			this.Controls.Add(this.sampleName);
			this.Controls.Add(this.close);
			this.Controls.Add(this.webSiteLink);
			this.Controls.Add(this.information);
			this.Controls.Add(this.titleSeparator);
			this.Controls.Add(this.mainTitle);
			this.Controls.Add(this.gearBox);
			this.Controls.Add(this.infoSeparator);
			this.Controls.Add(this.frameworkInfo);
			this.Controls.Add(this.osInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGAboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About";
			((System.ComponentModel.ISupportInitialize)(this.gearBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void GotoWebSite(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs args) 
		{
			// Marks the clicked link as visited so it redraws in the visited colour before the
			// shell opens the URL.
			this.webSiteLink.Links[this.webSiteLink.Links.IndexOf(args.Link)].Visited = true;
			System.Diagnostics.Process.Start( webSiteUrl );
		}
	}
}
