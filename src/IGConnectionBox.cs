/*
 * A modal dialog that edits the connection settings of an ImGearRemoteFile handed in by the
 * caller. The constructor copies credentials, proxy settings and the download method from the file
 * into the controls. The Ok click handler writes them back, so closing with Cancel leaves the file
 * as it was. Unchecking the proxy box disables the proxy group, and the port field is refiltered
 * on every text change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	// connection box
	internal class IGConnectionBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label userHead;
		private System.Windows.Forms.Label passwordHead;
		private System.Windows.Forms.GroupBox proxyBox;
		private System.Windows.Forms.Label proxyAddressHead;
		private System.Windows.Forms.Label proxyPortHead;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.CheckBox useProxy;
		private System.Windows.Forms.TextBox userName;
		private System.Windows.Forms.TextBox password;
		private System.Windows.Forms.TextBox proxyAddress;
		private System.Windows.Forms.TextBox proxyPort;
		private System.Windows.Forms.Label domainHead;
		private System.Windows.Forms.TextBox domain;
		private System.Windows.Forms.GroupBox credentialsBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton useWebResponseStream;
		private System.Windows.Forms.RadioButton useImGearWebStream;

		// Required designer variable
		private System.ComponentModel.Container components = null;

		// remote file being edited
		private ImGearRemoteFile remoteFile;

		// constructor
		public IGConnectionBox(ImGearRemoteFile file)
		{
			InitializeComponent();

			remoteFile = file;

			userName.Text = remoteFile.UserName;
			password.Text = remoteFile.Password;
			domain.Text = remoteFile.Domain;

			useProxy.Checked = remoteFile.UseProxy;
			proxyBox.Enabled = remoteFile.UseProxy;
			proxyAddress.Text = remoteFile.ProxyAddress;
			// A port of zero or less leaves the field empty instead of showing the number.
			if(0<remoteFile.ProxyPort)
			{
				proxyPort.Text = remoteFile.ProxyPort.ToString();
			}
			useImGearWebStream.Checked = remoteFile.UseImGearWebStream;
			// Both radio buttons are set, because the designer checks useImGearWebStream by
			// default.
			useWebResponseStream.Checked = !remoteFile.UseImGearWebStream;
		}

		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.useProxy = new System.Windows.Forms.CheckBox();
			this.credentialsBox = new System.Windows.Forms.GroupBox();
			this.userName = new System.Windows.Forms.TextBox();
			this.userHead = new System.Windows.Forms.Label();
			this.password = new System.Windows.Forms.TextBox();
			this.passwordHead = new System.Windows.Forms.Label();
			this.domainHead = new System.Windows.Forms.Label();
			this.domain = new System.Windows.Forms.TextBox();
			this.proxyBox = new System.Windows.Forms.GroupBox();
			this.proxyAddress = new System.Windows.Forms.TextBox();
			this.proxyAddressHead = new System.Windows.Forms.Label();
			this.proxyPort = new System.Windows.Forms.TextBox();
			this.proxyPortHead = new System.Windows.Forms.Label();
			this.cancel = new System.Windows.Forms.Button();
			this.okay = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.useWebResponseStream = new System.Windows.Forms.RadioButton();
			this.useImGearWebStream = new System.Windows.Forms.RadioButton();
			this.credentialsBox.SuspendLayout();
			this.proxyBox.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// useProxy
			// 
			this.useProxy.Location = new System.Drawing.Point(24, 134);
			this.useProxy.Name = "useProxy";
			this.useProxy.Size = new System.Drawing.Size(138, 28);
			this.useProxy.TabIndex = 1;
			this.useProxy.Text = "Use proxy server";
			this.useProxy.CheckedChanged += new System.EventHandler(this.UpdateProxyUse);
			// 
			// credentialsBox
			// 
			this.credentialsBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.userName,
																						 this.userHead,
																						 this.password,
																						 this.passwordHead,
																						 this.domainHead,
																						 this.domain});
			this.credentialsBox.Location = new System.Drawing.Point(10, 9);
			this.credentialsBox.Name = "credentialsBox";
			this.credentialsBox.Size = new System.Drawing.Size(412, 125);
			this.credentialsBox.TabIndex = 0;
			this.credentialsBox.TabStop = false;
			this.credentialsBox.Text = "Credentials";
			// 
			// userName
			// 
			this.userName.Location = new System.Drawing.Point(154, 28);
			this.userName.Name = "userName";
			this.userName.Size = new System.Drawing.Size(182, 22);
			this.userName.TabIndex = 1;
			this.userName.Text = "";
			// 
			// userHead
			// 
			this.userHead.Location = new System.Drawing.Point(48, 28);
			this.userHead.Name = "userHead";
			this.userHead.Size = new System.Drawing.Size(106, 18);
			this.userHead.TabIndex = 0;
			this.userHead.Text = "User Name:";
			// 
			// password
			// 
			this.password.Location = new System.Drawing.Point(154, 55);
			this.password.Name = "password";
			this.password.PasswordChar = '*';
			this.password.Size = new System.Drawing.Size(182, 22);
			this.password.TabIndex = 3;
			this.password.Text = "";
			// 
			// passwordHead
			// 
			this.passwordHead.Location = new System.Drawing.Point(48, 55);
			this.passwordHead.Name = "passwordHead";
			this.passwordHead.Size = new System.Drawing.Size(106, 19);
			this.passwordHead.TabIndex = 2;
			this.passwordHead.Text = "Password:";
			// 
			// domainHead
			// 
			this.domainHead.Location = new System.Drawing.Point(48, 83);
			this.domainHead.Name = "domainHead";
			this.domainHead.Size = new System.Drawing.Size(106, 19);
			this.domainHead.TabIndex = 4;
			this.domainHead.Text = "Domain:";
			// 
			// domain
			// 
			this.domain.Location = new System.Drawing.Point(154, 83);
			this.domain.Name = "domain";
			this.domain.Size = new System.Drawing.Size(182, 22);
			this.domain.TabIndex = 5;
			this.domain.Text = "";
			// 
			// proxyBox
			// 
			this.proxyBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.proxyAddress,
																				   this.proxyAddressHead,
																				   this.proxyPort,
																				   this.proxyPortHead});
			this.proxyBox.Location = new System.Drawing.Point(10, 138);
			this.proxyBox.Name = "proxyBox";
			this.proxyBox.Size = new System.Drawing.Size(412, 65);
			this.proxyBox.TabIndex = 2;
			this.proxyBox.TabStop = false;
			this.proxyBox.Text = "    _";
			// 
			// proxyAddress
			// 
			this.proxyAddress.Location = new System.Drawing.Point(86, 28);
			this.proxyAddress.Name = "proxyAddress";
			this.proxyAddress.Size = new System.Drawing.Size(173, 22);
			this.proxyAddress.TabIndex = 1;
			this.proxyAddress.Text = "";
			// 
			// proxyAddressHead
			// 
			this.proxyAddressHead.Location = new System.Drawing.Point(19, 28);
			this.proxyAddressHead.Name = "proxyAddressHead";
			this.proxyAddressHead.Size = new System.Drawing.Size(67, 18);
			this.proxyAddressHead.TabIndex = 0;
			this.proxyAddressHead.Text = "Address:";
			// 
			// proxyPort
			// 
			this.proxyPort.Location = new System.Drawing.Point(326, 28);
			this.proxyPort.MaxLength = 5;
			this.proxyPort.Name = "proxyPort";
			this.proxyPort.Size = new System.Drawing.Size(68, 22);
			this.proxyPort.TabIndex = 3;
			this.proxyPort.Text = "";
			this.proxyPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.proxyPort.TextChanged += new System.EventHandler(this.FilterProxyPort);
			// 
			// proxyPortHead
			// 
			this.proxyPortHead.Location = new System.Drawing.Point(278, 28);
			this.proxyPortHead.Name = "proxyPortHead";
			this.proxyPortHead.Size = new System.Drawing.Size(48, 18);
			this.proxyPortHead.TabIndex = 2;
			this.proxyPortHead.Text = "Port:";
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(334, 344);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(90, 27);
			this.cancel.TabIndex = 4;
			this.cancel.Text = "Cancel";
			// 
			// okay
			// 
			this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okay.Location = new System.Drawing.Point(230, 344);
			this.okay.Name = "okay";
			this.okay.Size = new System.Drawing.Size(90, 27);
			this.okay.TabIndex = 3;
			this.okay.Text = "Ok";
			this.okay.Click += new System.EventHandler(this.OnOkay);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.useWebResponseStream,
																					this.useImGearWebStream});
			this.groupBox1.Location = new System.Drawing.Point(8, 216);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(416, 112);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Download method";
			// 
			// useWebResponseStream
			// 
			this.useWebResponseStream.Location = new System.Drawing.Point(16, 72);
			this.useWebResponseStream.Name = "useWebResponseStream";
			this.useWebResponseStream.Size = new System.Drawing.Size(336, 24);
			this.useWebResponseStream.TabIndex = 1;
			this.useWebResponseStream.Text = "Load directly from Web Response Stream";
			// 
			// useImGearWebStream
			// 
			this.useImGearWebStream.Checked = true;
			this.useImGearWebStream.Location = new System.Drawing.Point(16, 24);
			this.useImGearWebStream.Name = "useImGearWebStream";
			this.useImGearWebStream.Size = new System.Drawing.Size(368, 40);
			this.useImGearWebStream.TabIndex = 0;
			this.useImGearWebStream.TabStop = true;
			this.useImGearWebStream.Text = "Use ImGearWebStream (preferred for loading of multipage images)";
			// 
			// IGConnectionBox
			// 
			this.AcceptButton = this.okay;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(432, 386);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.useProxy);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.credentialsBox);
			this.Controls.Add(this.proxyBox);
			this.Controls.Add(this.okay);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGConnectionBox";
			this.ShowInTaskbar = false;
			this.Text = "Connection Settings";
			this.credentialsBox.ResumeLayout(false);
			this.proxyBox.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		// private methods
		private void UpdateProxyUse(Object sender, EventArgs e)
		{
			proxyBox.Enabled = useProxy.Checked;
		}

		private void OnOkay(Object sender, EventArgs e)
		{
			remoteFile.UserName = userName.Text;
			remoteFile.Password = password.Text;
			remoteFile.Domain = domain.Text;
			remoteFile.UseProxy = useProxy.Checked;
			remoteFile.ProxyAddress = proxyAddress.Text;
			// An empty port field keeps the file's existing port. Otherwise the text is whatever
			// FilterProxyPort left in the field, and MaxLength caps it at five characters.
			if(0<proxyPort.Text.Length)
				remoteFile.ProxyPort = int.Parse(proxyPort.Text);
			remoteFile.UseImGearWebStream = useImGearWebStream.Checked;
		}

		private void FilterProxyPort(Object sender, EventArgs args)
		{
			// Setting Text raises TextChanged again when the value differs, so this handler runs
			// once more on the filtered text.
			proxyPort.Text = IGControlHelper.FilterDigits(proxyPort.Text);
		}
	}
}
