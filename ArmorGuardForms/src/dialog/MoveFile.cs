/*
 * Shows a dialog for moving the copied file into the current folder and queues the move. On load
 * it reads the file row for Global.getCopyFile(), plus the current folder's row and breadcrumb
 * path, from Database. It then shows the file's block length and cipher next to the folder's. Each
 * button adds a "Pending" FileQueue entry through AddFileInQueue and closes the form. The two
 * buttons differ only in whose block length and encryption type the entry carries. Both handlers
 * read tables filled in MoveFile_Load, so that must run first.
 */
using ArmorGuard.customcontrols;
using ArmorGuard.Forms.dialog;
using CybeRo;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ArmorGuard.Forms.dialog
{
    public class MoveFile : Form
    {
        /// <summary>
        /// Filled once in MoveFile_Load and read at row 0 by both click handlers.
        /// </summary>
        DataTable dtFileInfo = new DataTable();
        DataTable dtFolderInfo = new DataTable();
        DataTable dtBreadcrumb = new DataTable();
        public MoveFile()
        {
            InitializeComponent();
        }

        private void MoveFile_Load(object sender, EventArgs e)
        {
            Database db = new Database();
            dtFileInfo = db.GetFile(Global.getCopyFile());
            dtFolderInfo = db.GetFolder(Global.CurrentFolder);
            dtBreadcrumb = db.GetBreadcrumbs(Global.CurrentFolder);

            string breadCrumb = "";

            // Joins folder names with " > ", for example rows Accounts and Tax give "Accounts >
            // Tax". With no rows, last is -1, the loop is skipped and breadCrumb stays "".
            int last = dtBreadcrumb.Rows.Count - 1;
            for (int i = 0; i <= last; i++)
            {
                if (i < last)
                {
                    breadCrumb += dtBreadcrumb.Rows[i]["folder_name"].ToString() + " > ";
                }

                if (i == last)
                {
                    breadCrumb += dtBreadcrumb.Rows[i]["folder_name"].ToString();
                }
            }
            // Uses row 0 of both the file table and the folder table, so each lookup must return
            // at least one row.
            labelInfo.Text = string.Format("{0}.{1} ({2} - {3}) \r\nto\r\n {4} ({5} - {6})"
                , dtFileInfo.Rows[0]["file_name"].ToString(),
               dtFileInfo.Rows[0]["file_type"].ToString(),
                dtFileInfo.Rows[0]["block_length"].ToString(),
                Global.getCipherType(Convert.ToInt32(dtFileInfo.Rows[0]["encryption_type"]))
                , breadCrumb, dtFolderInfo.Rows[0]["block_length"].ToString()
                , Global.getCipherType(Convert.ToInt32(dtFolderInfo.Rows[0]["encryption_type"])));
        }

        private void btnApplySameEncryption_Click(object sender, EventArgs e)
        {
            Database db = new Database();
            // The entry's name is file_name + "." + file_type, and its block length text, block
            // length value and encryption type come from the file's own row.
            var fq = new CybeRo.Models.FileQueue(0, Convert.ToInt32(dtFileInfo.Rows[0]["file_id"]),
                      Global.CurrentFolder, 2, 0, "", dtFileInfo.Rows[0]["file_name"].ToString()
                       + "." + dtFileInfo.Rows[0]["file_type"].ToString(),
                       dtFileInfo.Rows[0]["block_length"].ToString(),
                        Convert.ToInt32(dtFileInfo.Rows[0]["block_length_value"]),
                       Convert.ToInt32(dtFileInfo.Rows[0]["encryption_type"]), "Pending", 0, "");
            db.AddFileInQueue(fq);
            Close();
        }

        private void btnApplyOtherEncryption_Click(object sender, EventArgs e)
        {
            Database db = new Database();
            // Same entry as the other button, but block length and encryption type are taken from
            // the destination folder's row.
            var fq = new CybeRo.Models.FileQueue(0, Convert.ToInt32(dtFileInfo.Rows[0]["file_id"]),
                     Global.CurrentFolder, 2, 0, "", dtFileInfo.Rows[0]["file_name"].ToString()
                      + "." + dtFileInfo.Rows[0]["file_type"].ToString(),
                      dtFolderInfo.Rows[0]["block_length"].ToString(),
                       Convert.ToInt32(dtFolderInfo.Rows[0]["block_length_value"]),
                      Convert.ToInt32(dtFolderInfo.Rows[0]["encryption_type"]), "Pending", 0, "");
            db.AddFileInQueue(fq);
            Close();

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
            this.labelInfo = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnApplySameEncryption = new System.Windows.Forms.Button();
            this.btnApplyOtherEncryption = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelInfo
            // 
            this.labelInfo.Cursor = System.Windows.Forms.Cursors.Default;
            this.labelInfo.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.labelInfo.ForeColor = System.Drawing.Color.White;
            this.labelInfo.Location = new System.Drawing.Point(45, 102);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.labelInfo.Size = new System.Drawing.Size(889, 117);
            this.labelInfo.TabIndex = 19;
            this.labelInfo.Text = "resume.pdf to folder Accounts > Tax";
            this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(318, 53);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(352, 32);
            this.label3.TabIndex = 16;
            this.label3.Text = "You are about to move file!";
            // 
            // btnApplySameEncryption
            // 
            this.btnApplySameEncryption.BackColor = System.Drawing.Color.FromArgb(30, 150, 255);
            this.btnApplySameEncryption.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.btnApplySameEncryption.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnApplySameEncryption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnApplySameEncryption.ForeColor = System.Drawing.Color.White;
            this.btnApplySameEncryption.Location = new System.Drawing.Point(165, 253);
            this.btnApplySameEncryption.Name = "btnApplySameEncryption";
            this.btnApplySameEncryption.Size = new System.Drawing.Size(325, 56);
            this.btnApplySameEncryption.TabIndex = 20;
            this.btnApplySameEncryption.Text = "Keep same encryption";
            this.btnApplySameEncryption.UseVisualStyleBackColor = false;
            this.btnApplySameEncryption.Click += new System.EventHandler(this.btnApplySameEncryption_Click);
            // 
            // btnApplyOtherEncryption
            // 
            this.btnApplyOtherEncryption.BackColor = System.Drawing.Color.FromArgb(30, 150, 255);
            this.btnApplyOtherEncryption.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.btnApplyOtherEncryption.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnApplyOtherEncryption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnApplyOtherEncryption.ForeColor = System.Drawing.Color.White;
            this.btnApplyOtherEncryption.Location = new System.Drawing.Point(526, 253);
            this.btnApplyOtherEncryption.Name = "btnApplyOtherEncryption";
            this.btnApplyOtherEncryption.Size = new System.Drawing.Size(325, 56);
            this.btnApplyOtherEncryption.TabIndex = 21;
            this.btnApplyOtherEncryption.Text = "Copy new folder settings";
            this.btnApplyOtherEncryption.UseVisualStyleBackColor = false;
            this.btnApplyOtherEncryption.Click += new System.EventHandler(this.btnApplyOtherEncryption_Click);
            // 
            // MoveFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(22, 29, 49);
            this.ClientSize = new System.Drawing.Size(984, 356);
            this.Controls.Add(this.btnApplyOtherEncryption);
            this.Controls.Add(this.btnApplySameEncryption);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MoveFile";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MoveFile";
            this.Load += new System.EventHandler(this.MoveFile_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnApplySameEncryption;
        private System.Windows.Forms.Button btnApplyOtherEncryption;
    }
}
