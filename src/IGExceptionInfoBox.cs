/*
 * A read-only dialog that shows an exception's type, message and source, and splits its stack
 * trace into rows of a three-column list. The constructor fills the text boxes. When the exception
 * is an ImGearException, it appends the error code in parentheses. It then passes the StackTrace
 * string to FillTableWithStackTrace, which walks the string by searching for each "   at " prefix
 * and cuts every frame into method, file and line parts.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	// exception info box
	internal class IGExceptionInfoBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.Label exTypeHead;
		private System.Windows.Forms.GroupBox exDetailsBox;
		private System.Windows.Forms.TextBox exType;
		private System.Windows.Forms.ListView stackTable;
		private System.Windows.Forms.ColumnHeader stackEntryHead;
		private System.Windows.Forms.ColumnHeader stackFileHead;
		private System.Windows.Forms.ColumnHeader stackLineHead;
		private System.Windows.Forms.TextBox exSource;
		private System.Windows.Forms.Label exSourceHead;
		private System.Windows.Forms.GroupBox stackBox;
		private System.Windows.Forms.Label exMessageHead;
		private System.Windows.Forms.TextBox exMessage;

		// Required designer variable
		private System.ComponentModel.Container components = null;

		// constructor
		public IGExceptionInfoBox(Exception exception)
		{
			InitializeComponent();

			// show exception infrormations
			exMessage.Text = exception.Message;
			exSource.Text = exception.Source;
			exType.Text = exception.GetType().FullName;
			if(exception is ImGearException)
			{
				exType.Text += " (";
				exType.Text += ((ImGearException)exception).ErrorCode;
				exType.Text += ")";
			}

			// show each stack trace entry
			FillTableWithStackTrace(exception.StackTrace);
		}
	
		private void FillTableWithStackTrace(String stackTrace)
		{
			// check correctness of argument
			if(null == stackTrace) return;

			// set start position just after "   at " TO trimmed text
			int beginPos = 0;
			while(-1 != (beginPos = stackTrace.IndexOf("   at ", beginPos)))
			{				
				// set end position
				int endPos;
				// beginPos moves past "   at " here, so the next loop search starts after the
				// current prefix and cannot match the same frame twice.
				if(-1 == (endPos = stackTrace.IndexOf("\r\n", beginPos += "   at ".Length)))
					endPos = stackTrace.Length;

				// test next entry is in form
				// at NAMESPACE.CLASS.METHOD(TYPE_LIST) in FILE:line LINE
				// or in form
				// at NAMESPACE.CLASS.METHOD(TYPE_LIST)
				int splitPos = stackTrace.IndexOf(" in ", beginPos, endPos-beginPos);
				String entryStr = String.Empty;
				String fileStr = String.Empty;
				String lineStr = String.Empty;
				if(-1 == splitPos)
					entryStr = stackTrace.Substring(beginPos, endPos - beginPos);
				else
				{
					// append entry string from start to split posiotn
					entryStr = stackTrace.Substring(beginPos, splitPos - beginPos);

					// set position after split string
					splitPos += " in ".Length;

					// test if ":line" string is presented
					int split2Pos = stackTrace.IndexOf(":line ", splitPos, endPos-splitPos);
					// Without ":line ", everything after " in " becomes the file cell and the line
					// cell stays empty.
					if(-1 == split2Pos)
						fileStr = stackTrace.Substring(splitPos, endPos-splitPos);
					else
					{
						// append file and line strings to string
						fileStr = stackTrace.Substring(splitPos, split2Pos - splitPos);
						split2Pos += ":line ".Length;
						lineStr = stackTrace.Substring(split2Pos, endPos-split2Pos);
					}
				}

				// create new table row
				stackTable.Items.Add(new ListViewItem(new String[3] { entryStr, fileStr, lineStr }));
			}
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
			this.exTypeHead = new System.Windows.Forms.Label();
			this.exDetailsBox = new System.Windows.Forms.GroupBox();
			this.exType = new System.Windows.Forms.TextBox();
			this.exMessageHead = new System.Windows.Forms.Label();
			this.exMessage = new System.Windows.Forms.TextBox();
			this.exSourceHead = new System.Windows.Forms.Label();
			this.exSource = new System.Windows.Forms.TextBox();
			this.stackBox = new System.Windows.Forms.GroupBox();
			this.stackTable = new System.Windows.Forms.ListView();
			this.stackEntryHead = new System.Windows.Forms.ColumnHeader();
			this.stackFileHead = new System.Windows.Forms.ColumnHeader();
			this.stackLineHead = new System.Windows.Forms.ColumnHeader();
			this.close = new System.Windows.Forms.Button();
			this.exDetailsBox.SuspendLayout();
			this.stackBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// exTypeHead
			// 
			this.exTypeHead.Location = new System.Drawing.Point(16, 24);
			this.exTypeHead.Name = "exTypeHead";
			this.exTypeHead.Size = new System.Drawing.Size(80, 16);
			this.exTypeHead.TabIndex = 0;
			this.exTypeHead.Text = "Type:";
			// 
			// exDetailsBox
			// 
			this.exDetailsBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.exTypeHead,
																					   this.exType,
																					   this.exMessageHead,
																					   this.exMessage,
																					   this.exSourceHead,
																					   this.exSource});
			this.exDetailsBox.Location = new System.Drawing.Point(8, 8);
			this.exDetailsBox.Name = "exDetailsBox";
			this.exDetailsBox.Size = new System.Drawing.Size(512, 80);
			this.exDetailsBox.TabIndex = 1;
			this.exDetailsBox.TabStop = false;
			this.exDetailsBox.Text = "Details";
			// 
			// exType
			// 
			this.exType.AcceptsTab = true;
			this.exType.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.exType.Location = new System.Drawing.Point(96, 24);
			this.exType.Name = "exType";
			this.exType.ReadOnly = true;
			this.exType.Size = new System.Drawing.Size(400, 13);
			this.exType.TabIndex = 1;
			this.exType.Text = "";
			// 
			// exMessageHead
			// 
			this.exMessageHead.Location = new System.Drawing.Point(16, 40);
			this.exMessageHead.Name = "exMessageHead";
			this.exMessageHead.Size = new System.Drawing.Size(80, 16);
			this.exMessageHead.TabIndex = 2;
			this.exMessageHead.Text = "Message:";
			// 
			// exMessage
			// 
			this.exMessage.AcceptsTab = true;
			this.exMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.exMessage.Location = new System.Drawing.Point(96, 40);
			this.exMessage.Name = "exMessage";
			this.exMessage.ReadOnly = true;
			this.exMessage.Size = new System.Drawing.Size(400, 13);
			this.exMessage.TabIndex = 3;
			this.exMessage.Text = "";
			// 
			// exSourceHead
			// 
			this.exSourceHead.Location = new System.Drawing.Point(16, 56);
			this.exSourceHead.Name = "exSourceHead";
			this.exSourceHead.Size = new System.Drawing.Size(80, 16);
			this.exSourceHead.TabIndex = 4;
			this.exSourceHead.Text = "Source:";
			// 
			// exSource
			// 
			this.exSource.AcceptsTab = true;
			this.exSource.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.exSource.Location = new System.Drawing.Point(96, 56);
			this.exSource.Name = "exSource";
			this.exSource.ReadOnly = true;
			this.exSource.Size = new System.Drawing.Size(400, 13);
			this.exSource.TabIndex = 5;
			this.exSource.Text = "";
			// 
			// stackBox
			// 
			this.stackBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.stackTable});
			this.stackBox.Location = new System.Drawing.Point(8, 96);
			this.stackBox.Name = "stackBox";
			this.stackBox.Size = new System.Drawing.Size(512, 208);
			this.stackBox.TabIndex = 2;
			this.stackBox.TabStop = false;
			this.stackBox.Text = "Stack";
			// 
			// stackTable
			// 
			this.stackTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.stackEntryHead,
																						 this.stackFileHead,
																						 this.stackLineHead});
			this.stackTable.FullRowSelect = true;
			this.stackTable.Location = new System.Drawing.Point(16, 24);
			this.stackTable.Name = "stackTable";
			this.stackTable.Size = new System.Drawing.Size(480, 168);
			this.stackTable.TabIndex = 0;
			this.stackTable.View = System.Windows.Forms.View.Details;
			// 
			// stackEntryHead
			// 
			this.stackEntryHead.Text = "Entry";
			this.stackEntryHead.Width = 306;
			// 
			// stackFileHead
			// 
			this.stackFileHead.Text = "Source File";
			this.stackFileHead.Width = 106;
			// 
			// stackLineHead
			// 
			this.stackLineHead.Text = "Line";
			this.stackLineHead.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.stackLineHead.Width = 45;
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(446, 312);
			this.close.Name = "close";
			this.close.TabIndex = 0;
			this.close.Text = "Close";
			// 
			// IGExceptionInfoBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.close;
			this.ClientSize = new System.Drawing.Size(528, 343);
			this.Controls.Add(this.stackBox);
			this.Controls.Add(this.exDetailsBox);
			this.Controls.Add(this.close);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGExceptionInfoBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Error Information";
			this.exDetailsBox.ResumeLayout(false);
			this.stackBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
