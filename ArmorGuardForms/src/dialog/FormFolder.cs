/*
 * Collects a name and encoding settings for a new folder, checks them and inserts one folder row.
 * Load binds the block lengths from the database and the cipher names, then selects the first
 * entry of each; that fires the encoding handler, which enables the block list because Manual is
 * first. Create checks the name locally before asking the database for a sibling with the same
 * name.
 */
using CybeRo;
using System;
using System.Data;
using System.Windows.Forms;

namespace ArmorGuard.Forms.dialog
{
    /// <summary>
    /// New Folder: a name, an encoding type with, for Manual, a block size, and an encryption
    /// type. Create inserts the folder under Global.CurrentFolder (0 is "My Files") and closes.
    /// </summary>
    public class FormFolder : Form
    {
        public FormFolder()
        {
            InitializeComponent();
        }

        private void FormFolder_Load(object sender, EventArgs e)
        {
            Database db = new Database();
            cbBlockLength.DataSource = db.GetBlockLengths();
            cbBlockLength.DisplayMember = "block_length";
            cbBlockLength.ValueMember = "block_length";
            // Items follow the order of Global.CipherTypes, so SelectedIndex is the encryption
            // type number that is stored and later read back through getCipherType.
            cbEncryptionType.Items.AddRange(Global.CipherTypes);
            cbEncodingType.SelectedIndex = 0;
            cbEncryptionType.SelectedIndex = 0;
        }

        private void cbEncodingType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only Manual takes a block size; Automatic and Random grey the list out.
            cbBlockLength.Enabled = cbEncodingType.Text == "Manual";
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            string name = txtFolderName.Text.Trim();
            if (name == "")
            {
                MessageBox.Show("Folder name required.\nThe folder name cannot be blank", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // A name such as "my.docs" is rejected here for its dot.
            if (name.IndexOfAny(new char[] { '@', '.', ',', '!' }) != -1)
            {
                MessageBox.Show("Invalid folder name.\nThe invalid characters are: '@','.', ',', '!'", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Database db = new Database();
            // Any returned row means the name is already taken under the same parent.
            if (db.ValidateFolderName(Global.CurrentFolder, name).Rows.Count > 0)
            {
                MessageBox.Show("Folder name already exist within the same parent directory.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The bound block_length value is converted for Manual; the other encodings store 0.
            int blockLengthValue = cbEncodingType.Text == "Manual" ? Convert.ToInt32(cbBlockLength.SelectedValue) : 0;
            // The timestamp is local time as sortable text, and the new folder's parent is
            // Global.CurrentFolder.
            db.InsertFolder(new CybeRo.Models.Folder(0, name, cbEncodingType.Text, blockLengthValue, cbEncryptionType.SelectedIndex, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), Global.CurrentFolder));
            this.Close();
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtFolderName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbEncodingType = new System.Windows.Forms.ComboBox();
            this.cbBlockLength = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cbEncryptionType = new System.Windows.Forms.ComboBox();
            this.btnCreate = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.label3.Location = new System.Drawing.Point(40, 30);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(160, 32);
            this.label3.TabIndex = 0;
            this.label3.Text = "New Folder";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label1.Location = new System.Drawing.Point(40, 90);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(140, 29);
            this.label1.TabIndex = 1;
            this.label1.Text = "Folder name";
            // 
            // txtFolderName
            // 
            this.txtFolderName.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.txtFolderName.Location = new System.Drawing.Point(260, 88);
            this.txtFolderName.Name = "txtFolderName";
            this.txtFolderName.Size = new System.Drawing.Size(400, 37);
            this.txtFolderName.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label2.Location = new System.Drawing.Point(40, 150);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(170, 29);
            this.label2.TabIndex = 3;
            this.label2.Text = "Encoding type";
            // 
            // cbEncodingType
            // 
            this.cbEncodingType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEncodingType.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.cbEncodingType.Items.AddRange(new object[] { "Manual", "Automatic", "Random" });
            this.cbEncodingType.Location = new System.Drawing.Point(260, 148);
            this.cbEncodingType.Name = "cbEncodingType";
            this.cbEncodingType.Size = new System.Drawing.Size(190, 38);
            this.cbEncodingType.TabIndex = 4;
            this.cbEncodingType.SelectedIndexChanged += new System.EventHandler(this.cbEncodingType_SelectedIndexChanged);
            // 
            // cbBlockLength
            // 
            this.cbBlockLength.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBlockLength.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.cbBlockLength.Location = new System.Drawing.Point(470, 148);
            this.cbBlockLength.Name = "cbBlockLength";
            this.cbBlockLength.Size = new System.Drawing.Size(190, 38);
            this.cbBlockLength.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label4.Location = new System.Drawing.Point(40, 210);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(180, 29);
            this.label4.TabIndex = 6;
            this.label4.Text = "Encryption type";
            // 
            // cbEncryptionType
            // 
            this.cbEncryptionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEncryptionType.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.cbEncryptionType.Location = new System.Drawing.Point(260, 208);
            this.cbEncryptionType.Name = "cbEncryptionType";
            this.cbEncryptionType.Size = new System.Drawing.Size(400, 38);
            this.cbEncryptionType.TabIndex = 7;
            // 
            // btnCreate
            // 
            this.btnCreate.BackColor = System.Drawing.Color.FromArgb(30, 150, 255);
            this.btnCreate.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.btnCreate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCreate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnCreate.Location = new System.Drawing.Point(260, 280);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(200, 56);
            this.btnCreate.TabIndex = 8;
            this.btnCreate.Text = "Create";
            this.btnCreate.UseVisualStyleBackColor = false;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // FormFolder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(22, 29, 49);
            this.ClientSize = new System.Drawing.Size(720, 370);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtFolderName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbEncodingType);
            this.Controls.Add(this.cbBlockLength);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cbEncryptionType);
            this.Controls.Add(this.btnCreate);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFolder";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "New Folder";
            this.Load += new System.EventHandler(this.FormFolder_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtFolderName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbEncodingType;
        private System.Windows.Forms.ComboBox cbBlockLength;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cbEncryptionType;
        private System.Windows.Forms.Button btnCreate;
    }
}
