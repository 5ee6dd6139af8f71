/*
 * Wraps an imaging library for Windows Forms use: local and remote file descriptors, format lists
 * for file dialogs, a dialog for editing filter control parameters, thumbnail rendering, small
 * conversions, and a registry key opener. A remote file is either copied whole into memory by
 * Download or sent from a stream by Upload as an HTTP-style PUT, and both go through CreateRequest
 * for credentials and proxy. The parameters dialog builds its tree once in its constructor, and
 * selecting a node fills the attribute boxes. Typing enables Update, which parses the text back
 * into the selected parameter, and Reset restores the parameter's default. The loading and saving
 * format lists sort an UNKNOWN entry first and the rest by filter text, so they can feed a file
 * dialog in that order.
 */
using System;
using System.IO;
using System.Net;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.ART;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

namespace ImageGear.Windows.Forms
{
	#region class ImGearFile
	/// <summary>
	/// Summary description for ImGearFile.
	/// </summary>
	public class ImGearFile
	{
		/// <summary>
		/// Holds a local file system path for ImGearLocalFile and a URL for ImGearRemoteFile; it is
		/// a public field, so callers may change it after construction.
		/// </summary>
		public string Path;
		/// <summary>
		/// Protected, so only subclasses create instances.
		/// </summary>
		protected ImGearFile(string path) { Path = path; }
	}

	/// <summary>
	/// Summary description for ImGearLocalFile.
	/// </summary>
	public class ImGearLocalFile : ImGearFile
	{
		/// <summary>
		/// Leaves Path empty; the caller must set Path before opening, because FileStream rejects
		/// an empty path.
		/// </summary>
		public ImGearLocalFile(): this(String.Empty) {}
		public ImGearLocalFile(string path): base(path) {}

		// for read
		public FileStream OpenToRead()
		{
			// Opens an existing file read-only and lets other readers share it; it throws if the
			// file does not exist.
			return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		// for create or change
		public FileStream OpenToWrite()
		{
			// OpenOrCreate does not truncate, so writing fewer bytes than the file holds leaves
			// the old tail unless the caller calls SetLength; FileShare.None locks the file while
			// the stream is open.
			return new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
		}
	}
	#endregion

	#region class ImGearRemoteFile
	/// <summary>
	/// Summary description for ImGearRemoteFile.
	/// </summary>
	public class ImGearRemoteFile : ImGearFile
	{
		/// <summary>
		/// Chunk size in bytes for both the download and the upload copy loops.
		/// </summary>
		static readonly int transferBlockSize = 8192;

		/// <summary>
		/// These three values go into a NetworkCredential in both CreateRequest and
		/// CreateWebStream, unchanged, even when they are null or empty.
		/// </summary>
		public string  UserName;
		public string  Password;
		public string  Domain;
		/// <summary>
		/// When false, ProxyAddress and ProxyPort are ignored and the request keeps its default
		/// proxy.
		/// </summary>
		public bool    UseProxy = false;
		public string  ProxyAddress;
		/// <summary>
		/// A value of zero or less selects the WebProxy(address) form, so any port must then come
		/// from ProxyAddress itself.
		/// </summary>
		public int     ProxyPort;
		public bool    UseImGearWebStream = true;

		public ImGearRemoteFile(): this(String.Empty) {}
		public ImGearRemoteFile(string url): base(url) {}

		// for read (source stream not seekable)
		public MemoryStream Download()
		{
			// Create WebRequest for remote file
			WebRequest request = CreateRequest();

			// The using blocks close the response and its stream even if reading throws.
			using (WebResponse response = request.GetResponse())
			{
				using (Stream readStream = response.GetResponseStream())
				{
					// we simulate file by memory stream
					// read all bytes into the memory
					byte[] transferBuffer = new byte[transferBlockSize];
					int bytesRead;
					MemoryStream content = new MemoryStream();
					// Reads until Read returns 0; for example, a 20000-byte body arrives as reads
					// of up to 8192, 8192 and 3616 bytes, and a final zero read ends the loop.
					while (0 != (bytesRead = readStream.Read(transferBuffer, 0, transferBlockSize)))
					{
						content.Write(transferBuffer, 0, bytesRead);
					}
					// Rewinds the stream so the caller reads from the start; the whole body stays
					// in memory, and the caller owns the returned MemoryStream.
					content.Position = 0;
					return content;
				}
			}
		}

		// for create or change (written stream not seekable)
		public void Upload(Stream localContent)
		{
			// Create WebRequest for remote file
			WebRequest request = CreateRequest();

			// Sends the body to Path with the PUT method.
			request.Method = "PUT";
			// Counts only the bytes left from the current position, for example Length 1000 at
			// Position 200 gives 800; this matches the copy loop below, which also starts at the
			// current position, and it needs a stream whose Length is available.
			request.ContentLength = localContent.Length - localContent.Position;
			using (Stream writeStream = request.GetRequestStream())
			{
				byte[] transferBuffer = new byte[transferBlockSize];
				int bytesRead;

				while (0 != (bytesRead = localContent.Read(transferBuffer, 0, transferBlockSize)))
				{
					writeStream.Write(transferBuffer, 0, bytesRead);
				}
			}
			// The PUT completes (and answers a credentials challenge) only when the response is read.
			request.GetResponse().Close();
		}

		/// <summary>
		/// WebRequest.Create picks the request class from the scheme in Path; credentials are
		/// attached on every call, even when UserName is empty.
		/// </summary>
		public WebRequest CreateRequest()
		{
			// Create WebRequest for remote file
			WebRequest request = WebRequest.Create(Path);
			request.Credentials = new NetworkCredential(UserName, Password, Domain);
			if (UseProxy)
			{
				// Builds the proxy from ProxyAddress alone when ProxyPort is zero or less,
				// otherwise from the address and port.
				request.Proxy = 0 < ProxyPort ? new WebProxy(ProxyAddress, ProxyPort) : new WebProxy(ProxyAddress);
			}
			return request;
		}

		/// <summary>
		/// Builds the same credentials and proxy choice as CreateRequest and passes them with Path
		/// to ImGearWebStream instead of a WebRequest.
		/// </summary>
		public Stream CreateWebStream()
		{
			NetworkCredential credentials = new NetworkCredential(UserName, Password, Domain);
			// Stays null when UseProxy is false.
			IWebProxy proxy = null;
			if (UseProxy)
			{
				proxy = 0 < ProxyPort ? new WebProxy(ProxyAddress, ProxyPort) : new WebProxy(ProxyAddress);
			}
			return new ImGearWebStream(Path, credentials, proxy);
		}
	}
	#endregion

	#region class ImGearSavingSelection
	/// <summary>
	/// Summary description for ImGearSavingSelection.
	/// </summary>
	public class ImGearSavingSelection
	{
		public readonly ImGearFile File;
		public readonly ImGearSavingFormats Format;

		/// <summary>
		/// Internal, so only this assembly pairs a file with a saving format; both fields are
		/// readonly once built.
		/// </summary>
		internal ImGearSavingSelection(ImGearFile file, ImGearSavingFormats format)
		{
			File = file;
			Format = format;
		}
	}
	#endregion

	#region class ImGearARTSavingSelection
	/// <summary>
	/// Summary description for ImGearARTSavingSelection.
	/// </summary>
	public class ImGearARTSavingSelection
	{
		public readonly ImGearFile File;
		public readonly ImGearARTSaveType Format;

		/// <summary>
		/// Same pairing as ImGearSavingSelection, with an ART save type in place of a raster saving
		/// format.
		/// </summary>
		internal ImGearARTSavingSelection(ImGearFile file, ImGearARTSaveType format)
		{
			File = file;
			Format = format;
		}
	}
	#endregion

	#region class ImGearARTLoadingSelection
	/// <summary>
	/// Summary description for ImGearARTLoadingSelection.
	/// </summary>
	public class ImGearARTLoadingSelection
	{
		public readonly ImGearFile File;
		public readonly ImGearARTSaveType Format;

		/// <summary>
		/// Same shape as the ART saving selection, used for the loading side.
		/// </summary>
		internal ImGearARTLoadingSelection(ImGearFile file, ImGearARTSaveType format)
		{
			File = file;
			Format = format;
		}
	}
	#endregion

	#region class IGControlParamsBox
	/// <summary>
	/// Summary description for ImGearControlParamsBox.
	/// </summary>
	/// <exclude/>
	internal class IGControlParamsBox : System.Windows.Forms.Form
	{
		#region Private Codes
		private System.Windows.Forms.GroupBox attributesBox;
		private System.Windows.Forms.Label paramDefaultValueHead;
		private System.Windows.Forms.Label paramValueHead;
		private System.Windows.Forms.TextBox paramDefaultValue;
		private System.Windows.Forms.TextBox paramValue;
		private System.Windows.Forms.Label paramSystemTypeHead;
		private System.Windows.Forms.TextBox paramSystemType;
		private System.Windows.Forms.Button update;
		private System.Windows.Forms.Button reset;
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.Label caution;
		/// <summary>
		/// Holds a root "Filters" node, one child per filter, and under each filter one node per
		/// control parameter, whose Tag is the parameter.
		/// </summary>
		private System.Windows.Forms.TreeView paramsTree;
		#endregion

		#region Private Members
		/// <summary>
		/// Dispose disposes it only when it is non-null.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		/// <summary>
		/// selectedFormat chooses which filter node is selected first; the tree can be filled only
		/// after InitializeComponent has created the controls.
		/// </summary>
		public IGControlParamsBox(ImGearFormats selectedFormat)
		{
			#region Require
			#endregion

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Setting SelectedNode inside FillParametersTree raises AfterSelect, so
			// UpdateAttributesView fills the attribute boxes while the dialog is still being
			// constructed.
			FillParametersTree(selectedFormat);
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.attributesBox = new System.Windows.Forms.GroupBox();
			this.reset = new System.Windows.Forms.Button();
			this.update = new System.Windows.Forms.Button();
			this.paramSystemType = new System.Windows.Forms.TextBox();
			this.paramDefaultValue = new System.Windows.Forms.TextBox();
			this.paramDefaultValueHead = new System.Windows.Forms.Label();
			this.paramValueHead = new System.Windows.Forms.Label();
			this.paramValue = new System.Windows.Forms.TextBox();
			this.paramSystemTypeHead = new System.Windows.Forms.Label();
			this.caution = new System.Windows.Forms.Label();
			this.paramsTree = new System.Windows.Forms.TreeView();
			this.close = new System.Windows.Forms.Button();
			this.attributesBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// attributesBox
			// 
			this.attributesBox.Controls.Add(this.reset);
			this.attributesBox.Controls.Add(this.update);
			this.attributesBox.Controls.Add(this.paramSystemType);
			this.attributesBox.Controls.Add(this.paramDefaultValue);
			this.attributesBox.Controls.Add(this.paramDefaultValueHead);
			this.attributesBox.Controls.Add(this.paramValueHead);
			this.attributesBox.Controls.Add(this.paramValue);
			this.attributesBox.Controls.Add(this.paramSystemTypeHead);
			this.attributesBox.Controls.Add(this.caution);
			this.attributesBox.Location = new System.Drawing.Point(272, 8);
			this.attributesBox.Name = "attributesBox";
			this.attributesBox.Size = new System.Drawing.Size(272, 320);
			this.attributesBox.TabIndex = 1;
			this.attributesBox.TabStop = false;
			this.attributesBox.Text = "Attributes";
			// 
			// reset
			// 
			this.reset.Location = new System.Drawing.Point(184, 248);
			this.reset.Name = "reset";
			this.reset.Size = new System.Drawing.Size(72, 23);
			this.reset.TabIndex = 8;
			this.reset.Text = "&Reset";
			this.reset.Click += new System.EventHandler(this.ResetValue);
			this.reset.TextChanged += new System.EventHandler(this.ResetValue);
			// 
			// update
			// 
			this.update.Location = new System.Drawing.Point(184, 216);
			this.update.Name = "update";
			this.update.Size = new System.Drawing.Size(72, 23);
			this.update.TabIndex = 7;
			this.update.Text = "&Update";
			this.update.Click += new System.EventHandler(this.UpdateValue);
			this.update.TextChanged += new System.EventHandler(this.UpdateValue);
			// 
			// paramSystemType
			// 
			this.paramSystemType.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.paramSystemType.Location = new System.Drawing.Point(96, 24);
			this.paramSystemType.Name = "paramSystemType";
			this.paramSystemType.ReadOnly = true;
			this.paramSystemType.Size = new System.Drawing.Size(160, 13);
			this.paramSystemType.TabIndex = 1;
			this.paramSystemType.Text = "";
			this.paramSystemType.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// paramDefaultValue
			// 
			this.paramDefaultValue.Location = new System.Drawing.Point(16, 72);
			this.paramDefaultValue.Multiline = true;
			this.paramDefaultValue.Name = "paramDefaultValue";
			this.paramDefaultValue.ReadOnly = true;
			this.paramDefaultValue.Size = new System.Drawing.Size(240, 48);
			this.paramDefaultValue.TabIndex = 3;
			this.paramDefaultValue.Text = "";
			// 
			// paramDefaultValueHead
			// 
			this.paramDefaultValueHead.Location = new System.Drawing.Point(16, 56);
			this.paramDefaultValueHead.Name = "paramDefaultValueHead";
			this.paramDefaultValueHead.Size = new System.Drawing.Size(240, 16);
			this.paramDefaultValueHead.TabIndex = 2;
			this.paramDefaultValueHead.Text = "&Default Value:";
			// 
			// paramValueHead
			// 
			this.paramValueHead.Location = new System.Drawing.Point(16, 136);
			this.paramValueHead.Name = "paramValueHead";
			this.paramValueHead.Size = new System.Drawing.Size(240, 16);
			this.paramValueHead.TabIndex = 4;
			this.paramValueHead.Text = "&Value:";
			// 
			// paramValue
			// 
			this.paramValue.Location = new System.Drawing.Point(16, 152);
			this.paramValue.Multiline = true;
			this.paramValue.Name = "paramValue";
			this.paramValue.Size = new System.Drawing.Size(240, 48);
			this.paramValue.TabIndex = 5;
			this.paramValue.Text = "";
			this.paramValue.TextChanged += new System.EventHandler(this.ValueChanged);
			// 
			// paramSystemTypeHead
			// 
			this.paramSystemTypeHead.Location = new System.Drawing.Point(16, 24);
			this.paramSystemTypeHead.Name = "paramSystemTypeHead";
			this.paramSystemTypeHead.Size = new System.Drawing.Size(80, 16);
			this.paramSystemTypeHead.TabIndex = 0;
			this.paramSystemTypeHead.Text = "System Type:";
			// 
			// caution
			// 
			this.caution.Location = new System.Drawing.Point(16, 216);
			this.caution.Name = "caution";
			this.caution.Size = new System.Drawing.Size(168, 40);
			this.caution.TabIndex = 6;
			this.caution.Text = "Note: editing control parameters causes global changes in filter.";
			// 
			// paramsTree
			// 
			this.paramsTree.HideSelection = false;
			this.paramsTree.ImageIndex = -1;
			this.paramsTree.Location = new System.Drawing.Point(8, 8);
			this.paramsTree.Name = "paramsTree";
			this.paramsTree.SelectedImageIndex = -1;
			this.paramsTree.Size = new System.Drawing.Size(256, 320);
			this.paramsTree.TabIndex = 0;
			this.paramsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.UpdateAttributesView);
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(464, 336);
			this.close.Name = "close";
			this.close.Size = new System.Drawing.Size(80, 23);
			this.close.TabIndex = 2;
			this.close.Text = "Close";
			// 
			// IGControlParamsBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.close;
			this.ClientSize = new System.Drawing.Size(552, 367);
			this.Controls.Add(this.attributesBox);
			this.Controls.Add(this.paramsTree);
			this.Controls.Add(this.close);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGControlParamsBox";
			this.ShowInTaskbar = false;
			this.Text = "Filters Control Parameters";
			this.attributesBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Events implementation
		/// <summary>
		/// Orders filter nodes alphabetically by gathering the names, sorting them, and then, for
		/// each sorted name, scanning the filters again to find the matching one, which takes names
		/// × filters comparisons.
		/// </summary>
		private void FillParametersTree(ImGearFormats selectedFormat)
		{
			#region Require
			#endregion

			TreeNode selectedNode = null;
			TreeNode filtersNode = new TreeNode("Filters");
			paramsTree.Nodes.Add(filtersNode);

			ArrayList filtersNames = new ArrayList();
			foreach (IImGearFormat filter in ImGearFileFormats.Filters)
			{
				// Filters whose ID is UNKNOWN get no node.
				if (ImGearFormats.UNKNOWN != filter.ID) filtersNames.Add(filter.FullName);
			}
			filtersNames.Sort();

			for (int j = 0; j < filtersNames.Count; j++)
			{
				foreach (IImGearFormat filter in ImGearFileFormats.Filters)
				{
					if (filter.FullName == (string)filtersNames[j])
					{
						TreeNode filterNode = new TreeNode(filter.FullName);
						filtersNode.Nodes.Add(filterNode);
						// If selectedFormat matches a filter, that filter's node becomes the
						// initial selection.
						if (selectedFormat == filter.ID) selectedNode = filterNode;

						foreach (ImGearControlParameter parameter in filter.Parameters)
						{
							TreeNode parameterNode = new TreeNode(parameter.Name);
							// Only parameter nodes carry a Tag; the root and filter nodes keep a
							// null Tag, which UpdateAttributesView uses to tell them apart.
							parameterNode.Tag = parameter;
							filterNode.Nodes.Add(parameterNode);
						}
					}
				}
			}
			// When no filter matches, for example for UNKNOWN, the root "Filters" node is selected
			// and the attributes box is disabled.
			paramsTree.SelectedNode = (null != selectedNode) ? selectedNode : paramsTree.Nodes[0];
		}

		private void UpdateAttributesView(object sender, System.Windows.Forms.TreeViewEventArgs args)
		{
			#region Require
			#endregion

			// Assigns and tests at once: the box is enabled exactly when the node carries a
			// parameter, and that same result decides which branch runs.
			if (attributesBox.Enabled = (null != args.Node.Tag))
			{
				ImGearControlParameter parameter = (ImGearControlParameter)args.Node.Tag;
				object defaultValue = parameter.GetDefaultValue();
				object value = parameter.Value;

				// The type shown is taken from the default value, and UpdateValue parses against
				// this same type.
				paramSystemType.Text = defaultValue.GetType().FullName;
				if (defaultValue.GetType().IsArray)
				{
					// The default value is shown in bracketed form, while the current value below
					// is space-separated; for double[]{1.5, 2} these read "[1.5, 2]" and "1.5 2 ",
					// and the space form is what UpdateValue splits.
					paramDefaultValue.Text = IGConverter.ArrayToString((Array)defaultValue);
				}
				else
				{
					paramDefaultValue.Text = defaultValue.ToString();
				}
				if (value.GetType().IsArray)
				{
					// Each assignment to paramValue.Text raises ValueChanged and enables Update,
					// which is why Update is switched off again only after the text is filled.
					paramValue.Text = "";
					Array valueArray = (Array)value;
					for (int i = 0; i < valueArray.Length; ++i)
					{
						paramValue.Text += valueArray.GetValue(i).ToString() + " ";
					}
				}
				else
				{
					paramValue.Text = value.ToString();
				}
				// For array values Object.Equals compares references, so an array with equal
				// contents but a different instance counts as changed.
				reset.Enabled = !Object.Equals(value, defaultValue);
				update.Enabled = false;
			}
			else
			{
				// Clearing paramValue also raises ValueChanged, but its buttons are inside the box
				// that was just disabled.
				paramDefaultValue.Text =
				paramValue.Text = 
				paramSystemType.Text = string.Empty;
			}
		}

		private void ValueChanged(object sender, System.EventArgs args)
		{
			#region Require
			#endregion

			// Runs on every text change, including ones made by code, so callers that set the text
			// themselves reset Update afterwards.
			update.Enabled = true;
		}

		/// <summary>
		/// Restores the parameter's default and copies the default text into the value box; that
		/// copy raises ValueChanged, so both buttons are disabled after it.
		/// </summary>
		private void ResetValue(object sender, System.EventArgs e)
		{
			#region Require
			#endregion

			((ImGearControlParameter)paramsTree.SelectedNode.Tag).SetToDefault();
			paramValue.Text = paramDefaultValue.Text;
			update.Enabled = reset.Enabled = false;
		}

		private void UpdateValue(object sender, System.EventArgs e)
		{
			#region Require
			#endregion

			// Assumes a parameter node is selected; the buttons can be used only while the
			// attributes box is enabled, which happens only for parameter nodes.
			ImGearControlParameter parameter = (ImGearControlParameter)paramsTree.SelectedNode.Tag;
			System.Type systemType = parameter.GetDefaultValue().GetType();

			if (systemType.IsEnum)
			{
				// Enum.Parse accepts a member name or a numeric string and throws
				// ArgumentException for unknown text.
				parameter.Value = Enum.Parse(systemType, paramValue.Text);
			}
			else if (systemType.IsArray)
			{
				// Only double arrays are accepted, matched by the type's name text.
				if (systemType.ToString() == "System.Double[]")
				{
					// Splits on spaces and drops empty entries, so the trailing space of the
					// displayed form is ignored; "1.5  2 " gives {"1.5", "2"}, and empty text
					// gives a zero-length array.
					string[] values = paramValue.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					// The parameter gets the new array only once every value has parsed.
					double[] parsedValues = new double[values.Length];
					try
					{
						for (int i = 0; i < values.Length; ++i)
						{
							parsedValues[i] = Convert.ToDouble(values[i]);
						}
					}
					catch (System.FormatException)
					{
						// Reports bad entries through ImGearException.ThrowError as a type
						// mismatch.
						ImGearException.ThrowError(ImGearErrorCodes.TYPE_MISMATCH, "Invalid parameter value.");
					}
					parameter.Value = parsedValues;
				}
				else 
				{
					ImGearException.ThrowError(ImGearErrorCodes.INAPPROPRIATE_MODE, "This type of parameter is not supported.");
				}
			}
			else
			{
				// Converts the text with the current culture, for example "12" to Int32 gives 12;
				// a FormatException from bad text leaves this handler unhandled.
				parameter.Value = Convert.ChangeType(paramValue.Text, systemType);
			}
			// Recomputes whether Reset is worthwhile after the new value has been stored.
			reset.Enabled = !object.Equals(parameter.Value, parameter.GetDefaultValue());
			update.Enabled = false;
		}
		#endregion
	}
	#endregion

	#region class IGLoadingFormat
	/// <summary>
	/// Summary description for IGLoadingFormat.
	/// </summary>
	/// <exclude/>
	internal class IGLoadingFormat : IComparable
	{
		public readonly ImGearFormats ID;
		public readonly string Name;
		/// <summary>
		/// A file-dialog filter entry of the form description|pattern, which CompareTo uses for
		/// ordering.
		/// </summary>
		public readonly string Filter;

		#region IComparable Members
		/// <summary>
		/// The argument is cast without a check, so comparing with another type throws
		/// InvalidCastException; two entries with the same ID skip the UNKNOWN rule and are
		/// compared by filter text.
		/// </summary>
		public int CompareTo(Object obj)
		{
			#region Require
			#endregion

			// The UNKNOWN entry, "All Files", sorts before anything, on either side of the
			// comparison. The rest are ordered by filter text.
			if (ID != ((IGLoadingFormat)obj).ID && (ImGearFormats.UNKNOWN == ID || ImGearFormats.UNKNOWN == ((IGLoadingFormat)obj).ID))
			{
				return ImGearFormats.UNKNOWN == ID ? -1 : 1;
			}
			return Filter.CompareTo(((IGLoadingFormat)obj).Filter);
		}
		#endregion

		/// <summary>
		/// Lets list and combo controls show the display name.
		/// </summary>
		public override string ToString()
		{
			#region Require
			#endregion

			return Name;
		}

		/// <summary>
		/// Adds the "All Files" entry first, then an entry for every registered filter, and the
		/// sort moves UNKNOWN entries to the front.
		/// </summary>
		static public IGLoadingFormat[] GetAvailable()
		{
			ArrayList loadingFormats = new ArrayList();

			loadingFormats.Add(new IGLoadingFormat(null));
			foreach (IImGearFormat format in ImGearFileFormats.Filters)
			{
				loadingFormats.Add(new IGLoadingFormat(format));
			}
			loadingFormats.Sort();

			return (IGLoadingFormat[])loadingFormats.ToArray(typeof(IGLoadingFormat));
		}

		/// <summary>
		/// For a format whose FullName is F and DefaultExtension is E, this builds the filter "F
		/// (E)|E" and uses F as the Name.
		/// </summary>
		private IGLoadingFormat(IImGearFormat format)
		{
			if (null == format)
			{
				ID = ImGearFormats.UNKNOWN;
				Name = "All Files (*.*)";
				// Gives "All Files (*.*)|*.*".
				Filter = Name + "|*.*";
			}
			else
			{
				System.Text.StringBuilder filterBuilder = new System.Text.StringBuilder();
				filterBuilder.Append(format.FullName);
				filterBuilder.Append(" (");
				filterBuilder.Append(format.DefaultExtension);
				filterBuilder.Append(")|");
				filterBuilder.Append(format.DefaultExtension);
				ID = format.ID;
				Name = format.FullName;
				Filter = filterBuilder.ToString();
			}
		}
	}
	#endregion

	#region class IGSavingFormat
	/// <summary>
	/// Summary description for IGSavingFormat.
	/// </summary>
	/// <exclude/>
	internal class IGSavingFormat : IComparable
	{
		public readonly ImGearSavingFormats ID;
		public readonly string Name;
		public readonly string Filter;

		#region IComparable Members
		public int CompareTo(Object obj)
		{
			#region Require
			#endregion

			// An UNKNOWN entry sorts before every other entry, on either side of the comparison,
			// and the rest are ordered by filter text.
			if (ID != ((IGSavingFormat)obj).ID && (ImGearSavingFormats.UNKNOWN == ID || ImGearSavingFormats.UNKNOWN == ((IGSavingFormat)obj).ID))
			{
				return ImGearSavingFormats.UNKNOWN == ID ? -1 : 1;
			}
			return Filter.CompareTo(((IGSavingFormat)obj).Filter);
		}
		#endregion

		public override string ToString()
		{
			#region Require
			#endregion

			return Name;
		}

		/// <summary>
		/// Asks the library which saving formats fit this page under the given raster conversion
		/// mode, drops UNKNOWN unless addUnknown is set, and sorts with UNKNOWN first.
		/// </summary>
		static public IGSavingFormat[] GetAvailable(ImGearPage page, bool addUnknown, ImGearRasterConversionModes rasterConversionMode)
		{
			ArrayList savingFormats = new ArrayList();

			foreach (ImGearSavingFormats format in ImGearFileFormats.GetSavingFormats(page, rasterConversionMode))
			{
				if (addUnknown || format != ImGearSavingFormats.UNKNOWN) savingFormats.Add(new IGSavingFormat(format));
			}
			savingFormats.Sort();

			return (IGSavingFormat[])savingFormats.ToArray(typeof(IGSavingFormat));
		}

		/// <summary>
		/// Offers document-level formats: PDF documents get ICFF and CPDF, and XPS documents get
		/// MSXPS, each only if its filter is registered; any other document yields only the
		/// optional UNKNOWN entry or nothing.
		/// </summary>
		static public IGSavingFormat[] GetAvailable(ImGearDocument doc, bool addUnknown)
		{
			ArrayList savingFormats = new ArrayList();

			if (addUnknown) savingFormats.Add(new IGSavingFormat(ImGearSavingFormats.UNKNOWN));
			if (doc is ImGearPDFDocument)
			{
				foreach (IImGearFormat format in ImGearFileFormats.Filters)
				{
					if (format.ID == ImGearFormats.ICFF) savingFormats.Add(new IGSavingFormat(ImGearSavingFormats.ICFF));
					if (format.ID == ImGearFormats.CPDF) savingFormats.Add(new IGSavingFormat(ImGearSavingFormats.CPDF));
				}
			}
			// Matches by type name text, so any class whose name contains "ImGearXPSDocument"
			// qualifies.
			string type = doc.GetType().Name;
			if (-1 != type.IndexOf("ImGearXPSDocument"))
			{
				foreach (IImGearFormat format in ImGearFileFormats.Filters)
				{
					if (format.ID == ImGearFormats.MSXPS) savingFormats.Add(new IGSavingFormat(ImGearSavingFormats.MSXPS));
				}
			}
			savingFormats.Sort();

			return (IGSavingFormat[])savingFormats.ToArray(typeof(IGSavingFormat));
		}

		/// <summary>
		/// The Name is the text before the first '|'; "Desc|*.x" gives "Desc", and a filter without
		/// a bar is used whole.
		/// </summary>
		private IGSavingFormat(ImGearSavingFormats id)
		{
			ID = id;
			Filter = ImGearFileFormats.GetSavingFilter(ID);
			int index = Filter.IndexOf('|');
			Name = (-1 == index) ? Filter : Filter.Substring(0, index);
		}
	}
	#endregion

	#region class IGThumbnail
	/// <summary>
	/// Summary description for IGThumbnail.
	/// </summary>
	/// <exclude/>
	internal sealed class IGThumbnail
	{
		static public Bitmap Create(ImGearPage page, int width, int height, Color backColor, int ppmX, int ppmY)
		{
			#region Require
			#endregion

			// Uses the library's default interpolation options.
			return Create(page, width, height, backColor, ppmX, ppmY, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.DEFAULT));
		}

		static public Bitmap Create(ImGearPage page, int width, int height, Color backColor, int ppmX, int ppmY, ImGearInterpolationOptions interpolation)
		{
			#region Require
			#endregion
			
			int srcRectWidth = page.DIB.Width;
			int srcRectHeight = page.DIB.Height;
			// Source-to-thumbnail ratios; for example, a page 2550 pixels wide shrunk to 200 gives
			// 12.75.
			double wdivW = (double)srcRectWidth / (double)width;
			double hdivH = (double)srcRectHeight / (double)height;

			if (page is ImGearVectorPage)
			{
				// page is not rasterized
				if (page is ImGearPDFPage)
				{
					// Rasterizes the PDF at 72 divided by the ratio, close to rounded up; a ratio
					// of 12.75 gives 5.647 + 0.99 = 6.637, which becomes 6.
					page = ((ImGearPDFPage)page).Rasterize(
						page.DIB.BitDepth, 
						(int)(72.0 / wdivW + 0.99), 
						(int)(72.0 / hdivH + 0.99));
				}
				else page = ((ImGearVectorPage)page).Rasterize();
				// Recomputes the ratios from the rasterized size, because the raster differs from
				// the vector page's DIB.
				srcRectWidth = page.DIB.Width;
				srcRectHeight = page.DIB.Height;
				wdivW = (double)srcRectWidth / (double)width;
				hdivH = (double)srcRectHeight / (double)height;
			}
			// Pages that are still not raster after this step return null, so callers must handle
			// a null bitmap.
			if (page is ImGearRasterPage == false) return null;

			ImGearRectangle srcRect = new ImGearRectangle(srcRectWidth, srcRectHeight);
			// Dividing by the ratio gives back roughly width and height; truncation can leave the
			// result one pixel short.
			ImGearRectangle destRect = new ImGearRectangle((int)(srcRectWidth / wdivW), (int)(srcRectHeight / hdivH));
			// Only the red, green and blue channels of backColor are passed on; alpha is dropped.
			ImGearRGBQuad color = new ImGearRGBQuad(backColor.R, backColor.G, backColor.B);

			return ImGearRasterProcessing.Export((ImGearRasterPage)page, srcRect, destRect, destRect, interpolation, color, ppmX, ppmY);
		}
	}
	#endregion

	#region class IGControlHelper
	/// <summary>
	/// Summary description for IGControlHelper.
	/// </summary>
	/// <exclude/>
	internal sealed class IGControlHelper
	{
		/// <summary>
		/// Keeps characters for which char.IsDigit is true, which includes other Unicode decimal
		/// digits; "12a3" gives "123", and a null string throws.
		/// </summary>
		public static string FilterDigits(string sourceText)
		{
			#region Require
			#endregion

			System.Text.StringBuilder resultBuilder = new System.Text.StringBuilder();
			foreach(char ch in sourceText) if (char.IsDigit(ch)) resultBuilder.Append(ch);
			return resultBuilder.ToString();
		}

		/// <summary>
		/// Adds the enum's values in the order Enum.GetValues returns and selects the first; an
		/// enum with no members makes SelectedIndex = 0 throw.
		/// </summary>
		public static void FillWithEnumValues(ComboBox comboBox, Type enumType)
		{
			#region Require
			#endregion

			comboBox.Items.Clear();
			foreach (object enumValue in Enum.GetValues(enumType))
			{
				comboBox.Items.Add(enumValue);
			}
			comboBox.SelectedIndex = 0;
		}
	}
	#endregion

	#region class IGConverter
	/// <summary>
	/// Summary description for IGConverter.
	/// </summary>
	/// <exclude/>
	internal sealed class IGConverter
	{
		/// <summary>
		/// A separator is added whenever the builder holds more than the opening bracket; {1, 2, 3}
		/// gives "[1, 2, 3]", an empty array gives "[]", and a null element throws.
		/// </summary>
		public static string ArrayToString(Array array)
		{
			#region Require
			#endregion

			System.Text.StringBuilder resultBuilder = new System.Text.StringBuilder();
			resultBuilder.Append("[");
			foreach (object entity in array)
			{
				if (1 < resultBuilder.Length) resultBuilder.Append(", ");
				resultBuilder.Append(entity.ToString());
			}
			resultBuilder.Append("]");
			return resultBuilder.ToString();
		}

		/// <summary>
		/// Text passes through unchanged unless dataType is an ImGearNativeDataTypes value; numeric
		/// cases use the current culture, and CHAR needs exactly one character.
		/// </summary>
		public static object TextToData(string text, object dataType)
		{
			#region Require
			#endregion

			if (dataType is ImGearNativeDataTypes)
			{
				switch ((ImGearNativeDataTypes)dataType)
				{
					case ImGearNativeDataTypes.STRING:
						return text;
					case ImGearNativeDataTypes.CHAR:
						return Convert.ToChar(text);
					case ImGearNativeDataTypes.UCHAR:
						return Convert.ToByte(text);
					case ImGearNativeDataTypes.SHORT:
						return Convert.ToInt16(text);
					case ImGearNativeDataTypes.USHORT:
						return Convert.ToUInt16(text);
					case ImGearNativeDataTypes.INT:
						return Convert.ToInt32(text);
					case ImGearNativeDataTypes.UINT:
						return Convert.ToUInt32(text);
					case ImGearNativeDataTypes.BOOL:
						return Convert.ToBoolean(text);
					case ImGearNativeDataTypes.UCOLOR:
						return text;
					case ImGearNativeDataTypes.RAT_U32:
						return ImGearRationalInt.FromString(text);
					case ImGearNativeDataTypes.FLOAT:
						return Convert.ToSingle(text);
					case ImGearNativeDataTypes.DOUBLE:
						return Convert.ToDouble(text);
					case ImGearNativeDataTypes.BYTE:
						return Convert.ToByte(text);
					case ImGearNativeDataTypes.INT64:
						return Convert.ToInt64(text);
					case ImGearNativeDataTypes.UINT64:
						return Convert.ToUInt64(text);
					default:
						return text;
				}
			}
			return text;
		}

		/// <summary>
		/// Little-endian bytes 01 02 03 04 give 0x04030201, while big-endian gives 0x01020304; a
		/// high byte of 0x80 or more gives a negative result.
		/// </summary>
		static public int ToInt32(byte[] buffer, int offset, IGByteOrder byteOrder)
		{
			#region Require
			#endregion

			if (0 > offset)	ImGearException.ThrowError(ImGearErrorCodes.TYPE_MISMATCH, "Incorrect offset.", offset);
			// Requires four bytes from offset onward; a buffer of 6 bytes with offset 3 fails this
			// check.
			if (buffer.Length - offset < 4)	ImGearException.ThrowError(ImGearErrorCodes.TYPE_MISMATCH, "End of buffer is reached.");

			return (byteOrder == IGByteOrder.LittleEndian) ? 
				(buffer[offset + 3] << 24) |
				(buffer[offset + 2] << 16) |
				(buffer[offset + 1] <<  8) |
				buffer[offset] :
				(buffer[offset] << 24)     |
				(buffer[offset + 1] << 16) |
				(buffer[offset + 2] <<  8) |
				buffer[offset + 3];
		}

		static public uint ToUInt32(byte[] buffer, int offset, IGByteOrder byteOrder)
		{
			#region Require
			#endregion

			// In the default unchecked context the cast keeps the same 32 bits, so -1 read as an
			// int becomes 4294967295.
			return (uint)ToInt32(buffer, offset, byteOrder);
		}
	}
	#endregion

	#region class IGRegistryAccess
	/// <summary>
	/// Summary description for IGRegistryAccess.
	/// </summary>
	internal class IGRegistryAccess
	{
		/// <summary>
		/// The GetRegistryKey method opens a key path in the registry, creating missing subkeys.
		/// </summary>
		/// <remarks>
		/// Note: 'forWrite' argument is applied to the last subkey only.
		/// </remarks>
		public static Microsoft.Win32.RegistryKey GetRegistryKey(Microsoft.Win32.RegistryKey rootKey, string keyPath, string keyName, bool forWrite)
		{
			// keyMain is the parent of keyOld, keyOld is the key being walked, and keyNew is the
			// child just opened; they move down one level per segment.
			Microsoft.Win32.RegistryKey keyMain = null;
			Microsoft.Win32.RegistryKey keyOld = null;
			Microsoft.Win32.RegistryKey keyNew = null;
			bool creating = false;
			Microsoft.Win32.RegistryKey returnKey = null;

			try
			{
				// "A\B\C" splits into three segments; keyName is used only in the error messages.
				string[] pathNames = keyPath.Split('\\');
				keyOld = rootKey;
				for (int i = 0; i < pathNames.Length; ++i)
				{
					// After the first missing segment, each remaining one is created under the
					// previous one, and each parent is closed as the walk moves down.
					if (creating)
					{
						keyNew = keyOld.CreateSubKey(pathNames[i]);
						if (null == keyNew)
							ImGearException.ThrowError(
								ImGearErrorCodes.REGISTRY_ERROR, 
								String.Format(
								"Failure to get {0}\\{1} registry value.",
								keyPath,
								keyName));
						keyOld.Close();
						keyOld = keyNew;
						keyNew = null;
					}
					else
					{
						// Intermediate segments are opened read-only, and only the last one uses
						// forWrite.
						bool openForWrite = (i == pathNames.Length - 1) ? forWrite : false;
						keyNew = keyOld.OpenSubKey(pathNames[i], openForWrite);
						if (null == keyNew)
						{
							// A missing first segment is created directly under rootKey, and
							// keyOld, which is rootKey at this point, is then closed.
							if (0 == i)
							{
								//keyOld is rootKey
								keyNew = keyOld.CreateSubKey(pathNames[0]);
								if (null == keyNew)
									ImGearException.ThrowError(
										ImGearErrorCodes.REGISTRY_ERROR, 
										String.Format(
										"Failure to get {0}\\{1} registry value.",
										keyPath,
										keyName));
								keyOld.Close();
								keyOld = keyNew;
								keyNew = null;
							}
							else
							{
								// The read-only parent cannot create subkeys, so it is reopened
								// writable from keyMain; for "A\B\C" with C missing, B is closed,
								// reopened writable from A, A is closed, and C is created under B.
								keyOld.Close();
								keyOld = null;
								keyNew = keyMain.OpenSubKey(pathNames[i - 1], true);
								if (null == keyNew)
									ImGearException.ThrowError(
										ImGearErrorCodes.REGISTRY_ERROR, 
										String.Format(
										"Failure to get {0}\\{1} registry value.",
										keyPath,
										keyName));
								keyMain.Close();
								keyMain = null;
								keyOld = keyNew.CreateSubKey(pathNames[i]);
								if (null == keyOld)
									ImGearException.ThrowError(
										ImGearErrorCodes.REGISTRY_ERROR, 
										String.Format(
										"Failure to get {0}\\{1} registry value.",
										keyPath,
										keyName));
								keyNew.Close();
								keyNew = null;
							}
							// From here on, keys come from CreateSubKey, which returns writable
							// keys, so the result is writable whatever forWrite was.
							creating = true;
						}
						else
						{
							if (i == pathNames.Length - 1)
							{
								if (0 != i)
								{
									keyMain.Close();
									keyMain = null;
								}
								// The existing last segment is returned as opened with forWrite,
								// and its parent is closed.
								returnKey = keyNew;
								keyOld.Close();
							}
							else
							{
								if (null != keyMain) keyMain.Close();
								// Moves the handles down one level; the old grandparent was closed
								// just above.
								keyMain = keyOld;
								keyOld = keyNew;
								keyNew = null;
							}
						}
					}
				}
				// Once a segment was created, keyOld is the last one created, and the result.
				if (creating) returnKey = keyOld;
			}
			catch(Exception e)
			{
				// Closes any handles still open and reports the failure as REGISTRY_ERROR,
				// carrying the original message.
				if (null != keyMain) keyMain.Close();
				if (null != keyOld)  keyOld.Close();
				if (null != keyNew)  keyNew.Close();
				ImGearException.ThrowError(ImGearErrorCodes.REGISTRY_ERROR, e.Message);
			}

			// The caller owns the returned key and must close it.
			return returnKey;
		}
	}
	#endregion
}
