using CybeRo;
using System;
using System.Data;
using System.Windows.Forms;

namespace ArmorGuard.Forms.dialog
{
    /// <summary>
    /// Properties of the folder Global.FolderSelected, read-only, with the totals of the files in the
    /// folders that Database.GetAllUnderTreeFolders lists for it.
    /// </summary>
    public class FolderDetails : Form
    {
        public FolderDetails()
        {
            InitializeComponent();
        }

        private void FolderDetails_Load(object sender, EventArgs e)
        {
            Database db = new Database();
            DataRow folder = db.GetFolder(Global.FolderSelected).Rows[0];
            string folders = db.GetAllUnderTreeFolders(Global.FolderSelected).Rows[0]["folders"].ToString();
            DataRow totals = db.GetAllUnderTreeFoldersFiles(folders).Rows[0];
            labelDetails.Text = string.Format("Name: {0}\r\nCreated on: {1}\r\nEncoding: {2} {3}\r\nEncryption: {4}\r\nFiles: {5}\r\nSub-blocks: {6}\r\nSize: {7}",
                folder["folder_name"], folder["created_on"], folder["block_length"], folder["block_length_value"],
                Global.getCipherType(Convert.ToInt32(folder["encryption_type"])), totals["total_files"], totals["total_subblocks"],
                CommonFunctions.FileSizeFormat(Convert.ToInt64(totals["total_file_size"])));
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
            this.label3.Text = "Folder Properties";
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
            // FolderDetails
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
            this.Name = "FolderDetails";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Properties";
            this.Load += new System.EventHandler(this.FolderDetails_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelDetails;
        private System.Windows.Forms.Button btnClose;
    }
}
