/*
 * Shows stored properties as one block of text. The Load handler fills labelDetails from the
 * virtual Details, which FolderDetails overrides to show a folder in this same layout; label3 and
 * labelDetails are protected for that. Global.FileSelected must name a file before the form loads.
 */
using CybeRo;
using System;
using System.Data;
using System.Windows.Forms;

namespace ArmorGuard.Forms.dialog
{
    /// <summary>
    /// Properties of the file Global.FileSelected, read-only.
    /// </summary>
    public class FileDetails : Form
    {
        public FileDetails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Filling the text at Load rather than in the constructor means an override runs only
        /// after the derived constructor has set its title.
        /// </summary>
        private void FileDetails_Load(object sender, EventArgs e)
        {
            labelDetails.Text = Details();
        }

        protected virtual string Details()
        {
            // Rows[0] throws if no row matches, and getCipherType indexes CipherTypes, so
            // encryption_type must be 0, 1 or 2.
            DataRow file = new Database().GetFile(Global.FileSelected).Rows[0];
            return string.Format("Name: {0}.{1}\r\nSize: {2}\r\nEncoding: {3} {4}\r\nEncryption: {5}\r\nSub-blocks: {6} of {7} bytes\r\nUploaded on: {8}\r\nA-record: {9}",
                file["file_name"], file["file_type"], CommonFunctions.FileSizeFormat(Convert.ToInt64(file["file_size"])),
                file["block_length"], file["block_length_value"], Global.getCipherType(Convert.ToInt32(file["encryption_type"])),
                file["no_of_blocks"], file["block_size"], file["uploaded_on"], file["a_record"]);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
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
            this.labelDetails = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.label3.Location = new System.Drawing.Point(40, 30);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(200, 32);
            this.label3.TabIndex = 0;
            this.label3.Text = "File Properties";
            // 
            // labelDetails
            // 
            this.labelDetails.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.labelDetails.Location = new System.Drawing.Point(40, 80);
            this.labelDetails.Name = "labelDetails";
            this.labelDetails.Size = new System.Drawing.Size(640, 260);
            this.labelDetails.TabIndex = 1;
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.FromArgb(30, 150, 255);
            this.btnClose.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnClose.Location = new System.Drawing.Point(260, 360);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(200, 56);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // FileDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(22, 29, 49);
            this.ClientSize = new System.Drawing.Size(720, 440);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.labelDetails);
            this.Controls.Add(this.btnClose);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileDetails";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Properties";
            this.Load += new System.EventHandler(this.FileDetails_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected System.Windows.Forms.Label label3;
        protected System.Windows.Forms.Label labelDetails;
        private System.Windows.Forms.Button btnClose;
    }
}
