/*
 * Shows a metadata hierarchy in a tree view and lets the user inspect each node and edit a leaf's
 * type and data. Each tree node's Tag holds its metadata node, and selecting a node fills the
 * attribute and value fields. Any edit to the type or data enables Update, which writes the chosen
 * type and the parsed text back into the leaf. The type list holds strings of the form
 * EnumName.MemberName for two enums. They are built once in FillControls, matched when a leaf is
 * shown and split apart again on update.
 */
namespace ImageGear.Windows.Forms {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.Formats.DICOM;

    internal class IGMetadataBox : Form {

        public IGMetadataBox(ImGearMetadataHead metadata) {
            InitializeComponent();
            imGearMetadataHead = metadata;
            FillControls();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(IGMetadataBox));
            this.metadataTree = new System.Windows.Forms.TreeView();
            this.close = new System.Windows.Forms.Button();
            this.attributesBox = new System.Windows.Forms.GroupBox();
            this.ignoredOnSave = new System.Windows.Forms.TextBox();
            this.formatName = new System.Windows.Forms.TextBox();
            this.identifier = new System.Windows.Forms.TextBox();
            this.tagName = new System.Windows.Forms.TextBox();
            this.ignoredOnSaveHead = new System.Windows.Forms.Label();
            this.identifierHead = new System.Windows.Forms.Label();
            this.tagNameHead = new System.Windows.Forms.Label();
            this.formatNameHead = new System.Windows.Forms.Label();
            this.update = new System.Windows.Forms.Button();
            this.valueBox = new System.Windows.Forms.GroupBox();
            this.valueItemsCount = new System.Windows.Forms.TextBox();
            this.valueData = new System.Windows.Forms.TextBox();
            this.valueNativeTypes = new System.Windows.Forms.ComboBox();
            this.valueDataHead = new System.Windows.Forms.Label();
            this.valueNativeTypeHead = new System.Windows.Forms.Label();
            this.valueItemsCountHead = new System.Windows.Forms.Label();

            this.attributesBox.SuspendLayout();
            this.valueBox.SuspendLayout();
            this.SuspendLayout();

            // metadataTree
            this.metadataTree.HideSelection = false;
            this.metadataTree.ImageIndex = -1;
            this.metadataTree.Location = new System.Drawing.Point(10, 9);
            this.metadataTree.Name = "metadataTree";
            this.metadataTree.SelectedImageIndex = -1;
            this.metadataTree.Size = new System.Drawing.Size(288, 407);
            this.metadataTree.TabIndex = 0;
            this.metadataTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.UpdateNodeView);

            // close
            this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.close.Location = new System.Drawing.Point(552, 432);
            this.close.Name = "close";
            this.close.Size = new System.Drawing.Size(90, 27);
            this.close.TabIndex = 3;
            this.close.Text = "Close";

            // attributesBox
            this.attributesBox.Controls.Add(this.ignoredOnSave);
            this.attributesBox.Controls.Add(this.formatName);
            this.attributesBox.Controls.Add(this.identifier);
            this.attributesBox.Controls.Add(this.tagName);
            this.attributesBox.Controls.Add(this.ignoredOnSaveHead);
            this.attributesBox.Controls.Add(this.identifierHead);
            this.attributesBox.Controls.Add(this.tagNameHead);
            this.attributesBox.Controls.Add(this.formatNameHead);
            this.attributesBox.Location = new System.Drawing.Point(304, 8);
            this.attributesBox.Name = "attributesBox";
            this.attributesBox.Size = new System.Drawing.Size(400, 111);
            this.attributesBox.TabIndex = 1;
            this.attributesBox.TabStop = false;
            this.attributesBox.Text = "Attributes";

            // ignoredOnSave
            this.ignoredOnSave.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ignoredOnSave.Location = new System.Drawing.Point(240, 74);
            this.ignoredOnSave.Name = "ignoredOnSave";
            this.ignoredOnSave.ReadOnly = true;
            this.ignoredOnSave.Size = new System.Drawing.Size(144, 15);
            this.ignoredOnSave.TabIndex = 7;
            this.ignoredOnSave.Text = "";
            this.ignoredOnSave.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            // formatName
            this.formatName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.formatName.Location = new System.Drawing.Point(221, 37);
            this.formatName.Name = "formatName";
            this.formatName.ReadOnly = true;
            this.formatName.Size = new System.Drawing.Size(163, 15);
            this.formatName.TabIndex = 3;
            this.formatName.Text = "";
            this.formatName.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            // identifier
            this.identifier.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.identifier.Location = new System.Drawing.Point(152, 55);
            this.identifier.Name = "identifier";
            this.identifier.ReadOnly = true;
            this.identifier.Size = new System.Drawing.Size(232, 15);
            this.identifier.TabIndex = 5;
            this.identifier.Text = "";
            this.identifier.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            // tagName
            this.tagName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tagName.Location = new System.Drawing.Point(183, 18);
            this.tagName.Name = "tagName";
            this.tagName.ReadOnly = true;
            this.tagName.Size = new System.Drawing.Size(201, 15);
            this.tagName.TabIndex = 1;
            this.tagName.Text = "";
            this.tagName.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            // ignoredOnSaveHead
            this.ignoredOnSaveHead.Location = new System.Drawing.Point(16, 74);
            this.ignoredOnSaveHead.Name = "ignoredOnSaveHead";
            this.ignoredOnSaveHead.Size = new System.Drawing.Size(115, 18);
            this.ignoredOnSaveHead.TabIndex = 6;
            this.ignoredOnSaveHead.Text = "Ignored on save:";

            // identifierHead
            this.identifierHead.Location = new System.Drawing.Point(16, 55);
            this.identifierHead.Name = "identifierHead";
            this.identifierHead.Size = new System.Drawing.Size(67, 19);
            this.identifierHead.TabIndex = 4;
            this.identifierHead.Text = "Identifier:";

            // tagNameHead
            this.tagNameHead.Location = new System.Drawing.Point(16, 18);
            this.tagNameHead.Name = "tagNameHead";
            this.tagNameHead.Size = new System.Drawing.Size(58, 19);
            this.tagNameHead.TabIndex = 0;
            this.tagNameHead.Text = "Name:";

            // formatNameHead
            this.formatNameHead.Location = new System.Drawing.Point(16, 37);
            this.formatNameHead.Name = "formatNameHead";
            this.formatNameHead.Size = new System.Drawing.Size(96, 18);
            this.formatNameHead.TabIndex = 2;
            this.formatNameHead.Text = "Format name:";

            // update
            this.update.Enabled = false;
            this.update.Location = new System.Drawing.Point(240, 248);
            this.update.Name = "update";
            this.update.Size = new System.Drawing.Size(96, 26);
            this.update.TabIndex = 6;
            this.update.Text = "&Update";
            this.update.Click += new System.EventHandler(this.UpdateNodeValue);

            // valueBox
            this.valueBox.Controls.Add(this.valueItemsCount);
            this.valueBox.Controls.Add(this.valueData);
            this.valueBox.Controls.Add(this.valueNativeTypes);
            this.valueBox.Controls.Add(this.valueDataHead);
            this.valueBox.Controls.Add(this.valueNativeTypeHead);
            this.valueBox.Controls.Add(this.update);
            this.valueBox.Controls.Add(this.valueItemsCountHead);
            this.valueBox.Location = new System.Drawing.Point(304, 129);
            this.valueBox.Name = "valueBox";
            this.valueBox.Size = new System.Drawing.Size(400, 287);
            this.valueBox.TabIndex = 2;
            this.valueBox.TabStop = false;
            this.valueBox.Text = "Value";

            // valueItemsCount
            this.valueItemsCount.Location = new System.Drawing.Point(259, 104);
            this.valueItemsCount.Name = "valueItemsCount";
            this.valueItemsCount.ReadOnly = true;
            this.valueItemsCount.Size = new System.Drawing.Size(125, 22);
            this.valueItemsCount.TabIndex = 3;
            this.valueItemsCount.Text = "";
            this.valueItemsCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            // valueData
            this.valueData.Location = new System.Drawing.Point(16, 160);
            this.valueData.Multiline = true;
            this.valueData.Name = "valueData";
            this.valueData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.valueData.Size = new System.Drawing.Size(368, 74);
            this.valueData.TabIndex = 5;
            this.valueData.Text = "";
            this.valueData.TextChanged += new System.EventHandler(this.NodeValueChanged);

            // valueNativeTypes
            this.valueNativeTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.valueNativeTypes.ItemHeight = 16;
            this.valueNativeTypes.Location = new System.Drawing.Point(16, 56);
            this.valueNativeTypes.Name = "valueNativeTypes";
            this.valueNativeTypes.Size = new System.Drawing.Size(368, 24);
            this.valueNativeTypes.TabIndex = 1;
            this.valueNativeTypes.SelectedIndexChanged += new System.EventHandler(this.NodeValueChanged);

            // valueDataHead
            this.valueDataHead.Location = new System.Drawing.Point(16, 128);
            this.valueDataHead.Name = "valueDataHead";
            this.valueDataHead.Size = new System.Drawing.Size(259, 19);
            this.valueDataHead.TabIndex = 4;
            this.valueDataHead.Text = "&Data:";

            // valueNativeTypeHead
            this.valueNativeTypeHead.Location = new System.Drawing.Point(16, 24);
            this.valueNativeTypeHead.Name = "valueNativeTypeHead";
            this.valueNativeTypeHead.Size = new System.Drawing.Size(77, 18);
            this.valueNativeTypeHead.TabIndex = 0;
            this.valueNativeTypeHead.Text = "&Type:";

            // valueItemsCountHead
            this.valueItemsCountHead.Location = new System.Drawing.Point(16, 104);
            this.valueItemsCountHead.Name = "valueItemsCountHead";
            this.valueItemsCountHead.Size = new System.Drawing.Size(192, 18);
            this.valueItemsCountHead.TabIndex = 2;
            this.valueItemsCountHead.Text = "Items &count (in case of array):";

            // IGMetadataBox
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.CancelButton = this.close;
            this.ClientSize = new System.Drawing.Size(714, 474);
            this.Controls.Add(this.valueBox);
            this.Controls.Add(this.attributesBox);
            this.Controls.Add(this.close);
            this.Controls.Add(this.metadataTree);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IGMetadataBox";
            this.ShowInTaskbar = false;
            this.Text = "Metadata Tree";

            this.attributesBox.ResumeLayout(false);
            this.valueBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void FillControls() {

            // Both enums go into one list; the prefix keeps members with equal names apart and
            // later tells which enum to convert back to.
            string typeName = typeof(ImGearNativeDataTypes).Name;
            foreach (ImGearNativeDataTypes nativeType in System.Enum.GetValues(typeof(ImGearNativeDataTypes))) {
                valueNativeTypes.Items.Add(typeName + "." + nativeType.ToString());
            }

            typeName = typeof(ImGearDICOMValueRepresentations).Name;
            foreach (ImGearDICOMValueRepresentations vrType in System.Enum.GetValues(typeof(ImGearDICOMValueRepresentations))) {
                valueNativeTypes.Items.Add(typeName + "." + vrType.ToString());
            }

            if (null != imGearMetadataHead.Child) {
                FillControlWithMetadataTree(metadataTree.Nodes, imGearMetadataHead.Child);
            } else {
                // The placeholder has no Tag, so UpdateNodeView leaves the fields blank when it is
                // selected.
                metadataTree.Nodes.Add(new TreeNode("<Empty>"));
                attributesBox.Enabled = valueBox.Enabled = false;
            }

            // Selecting the first node raises AfterSelect, which fills the fields for it.
            metadataTree.SelectedNode = metadataTree.Nodes[0];
        }

        private void UpdateNodeView(object sender, TreeViewEventArgs args) {
            if (null != args.Node.Tag) {

                ImGearMetadataNode node = (ImGearMetadataNode)args.Node.Tag;

                tagName.Text = node.Name;
                formatName.Text = node.FormatName;
                // Shows the tag in decimal and as eight hex digits, e.g. 256 becomes 256
                // (0x00000100).
                identifier.Text = string.Format("{0} (0x{1})", node.Tag.ToString(), node.Tag.ToString("X8"));

                // Assigns and tests at once: the value group is enabled only for leaves.
                if (valueBox.Enabled = node is ImGearMetadataLeaf) {

                    ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)node;

                    // IndexOf gives -1 for a type that is not in the list, which clears the
                    // selection.
                    valueNativeTypes.SelectedIndex = 
                        valueNativeTypes.Items.IndexOf(leaf.NativeType.GetType().Name + '.' + leaf.NativeType.ToString());
                    this.ignoredOnSave.Text = leaf.IgnoredOnSave ? "Yes" : "No";

                    // Arrays are shown read-only as a comma-separated list and their type is
                    // locked; single values stay editable.
                    bool isArray = (leaf.Data is System.Array);
                    valueNativeTypes.Enabled = !isArray;
                    valueData.ReadOnly = isArray;
                    if (isArray) {
                        Array items = (Array)leaf.Data;
                        valueData.Text = ArrayToString(items);
                        valueItemsCount.Text = items.Length.ToString();
                    } else {
                        valueData.Text = leaf.Data.ToString();
                        valueItemsCount.Text = 1.ToString();
                    }

                    // Filling the fields above raised NodeValueChanged and turned Update on, so it
                    // is switched off once the view is loaded.
                    update.Enabled = false;
                } else {
                    // Clearing these fields also enables Update, but the button sits inside the
                    // disabled value group.
                    this.ignoredOnSave.Text = "N/A";
                    valueNativeTypes.SelectedIndex = -1;
                    valueData.Text = string.Empty;
                    valueItemsCount.Text = string.Empty;
                }
            }
        }

        private void UpdateNodeValue(object sender, EventArgs args) {

            if (null != metadataTree.SelectedNode &&
                null != metadataTree.SelectedNode.Tag &&
                metadataTree.SelectedNode.Tag is ImGearMetadataLeaf)
            {
                ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)metadataTree.SelectedNode.Tag;

                // A leaf whose type is not listed has nothing selected; its own type name is used.
                string currentType = null != valueNativeTypes.SelectedItem ? valueNativeTypes.SelectedItem.ToString()
                    : leaf.NativeType.GetType().Name + '.' + leaf.NativeType.ToString();

                // Splits at the first dot, e.g. ImGearNativeDataTypes.X gives the enum name
                // ImGearNativeDataTypes and the member name X.
                int splitter = currentType.IndexOf('.');
                string name = currentType.Substring(0, splitter);
                string value = currentType.Substring(splitter + 1);

                // The enum is looked up by name in the namespace and assembly of
                // ImGearNativeDataTypes; if no such type is found there, the leaf falls back to
                // that enum's default member.
                string extNameSpace = typeof(ImGearNativeDataTypes).Namespace;
                string extAssemblyName = typeof(ImGearNativeDataTypes).Assembly.ToString();

                // Native data types
                Type modifiedType = System.Type.GetType(extNameSpace + '.' + name + ',' + extAssemblyName);
                if (null != modifiedType) {
                    // The enum's type converter parses the member name into a value of that enum.
                    leaf.NativeType = System.ComponentModel.TypeDescriptor.GetConverter(modifiedType).ConvertFrom(value);
                } else
                    leaf.NativeType = default(ImGearNativeDataTypes);

                // If the text does not convert, leaf.Data keeps its old value; the message is
                // shown and the data field is cleared.
                try {
                    leaf.Data = IGConverter.TextToData(valueData.Text, leaf.NativeType);
                } catch (Exception exception) {
                    MessageBox.Show(exception.Message);
                    valueData.Text = string.Empty;
                }

                // Clearing the field on failure raised NodeValueChanged, so Update is turned off
                // after either outcome.
                update.Enabled = false;
            }
        }

        private void NodeValueChanged(object sender, EventArgs args) {
            update.Enabled = true;
        }

        /// <summary>
        /// Adds metaNode, and for tree nodes all their descendants, depth-first in their own order,
        /// each tagged with its metadata node.
        /// </summary>
        private static void FillControlWithMetadataTree(TreeNodeCollection nodes, ImGearMetadataNode metaNode) {
            TreeNode node = new TreeNode(metaNode.Name);
            node.Tag = metaNode;
            nodes.Add(node);

            if (metaNode is ImGearMetadataTree) {
                foreach (ImGearMetadataNode it in ((ImGearMetadataTree)metaNode).Children) {
                    FillControlWithMetadataTree(node.Nodes, it);
                }
            }
        }

        /// <summary>
        /// Joins items with a comma and a space, e.g. {1, 2, 3} gives 1, 2, 3; an empty array gives
        /// an empty string.
        /// </summary>
        private static string ArrayToString(Array items) {

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < items.Length; ++i) {
                if (0 != i)
                    builder.Append(", ");
                builder.Append(items.GetValue(i));
            }

            return builder.ToString();
        }

        private TreeView metadataTree;
        private TextBox ignoredOnSave;
        private TextBox formatName;
        private TextBox identifier;
        private TextBox tagName;
        private Label ignoredOnSaveHead;
        private Label identifierHead;
        private Label tagNameHead;
        private Label formatNameHead;
        private GroupBox valueBox;
        private TextBox valueData;
        private Label valueDataHead;
        private Label valueNativeTypeHead;
        private Button close;
        private GroupBox attributesBox;
        private Button update;
        private ComboBox valueNativeTypes;
        private TextBox valueItemsCount;
        private Label valueItemsCountHead;
        private ImGearMetadataHead imGearMetadataHead = null;
        private Container components = null;
    }
}
