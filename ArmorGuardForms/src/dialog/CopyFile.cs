/*
 * Shows which file is about to be copied into the current folder, and queues that copy once the
 * user picks which encryption settings it should keep. The Load handler fills dtFileInfo,
 * dtFolderInfo and dtBreadcrumb from Database, then writes a three-line summary into label1. Both
 * buttons reuse the first rows of dtFileInfo and dtFolderInfo that Load filled, so Load must run
 * before either click. Each button builds a "Pending" FileQueue entry with the file id,
 * Global.CurrentFolder as target and the literal 2, adds it through AddFileInQueue, sets
 * DialogResult to OK and closes. The buttons differ only in whether the block length and
 * encryption type come from the file row or the folder row.
 */
using CybeRo;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ArmorGuard.Forms.dialog
{
    /// <summary>
    /// Confirmation dialog for copying the file returned by Global.getCopyFile() into
    /// Global.CurrentFolder. It queues a pending job and closes.
    /// </summary>
    public class CopyFile : Form
    {
        /// <summary>
        /// Until Load runs this is an empty table with no rows.
        /// </summary>
        DataTable dtFileInfo = new DataTable();
        /// <summary>
        /// Supplies the folder's block length and encryption type for the label and for the "Copy
        /// new folder settings" button.
        /// </summary>
        DataTable dtFolderInfo = new DataTable();
        /// <summary>
        /// Used only in Load, where the folder_name values are joined in row order.
        /// </summary>
        DataTable dtBreadcrumb = new DataTable();

        public CopyFile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rows[0] is read from both the file and the folder table, so each lookup must return a
        /// row.
        /// </summary>
        private void CopyFile_Load(object sender, EventArgs e)
        {
            Database db = new Database();
            dtFileInfo = db.GetFile(Global.getCopyFile());
            dtFolderInfo = db.GetFolder(Global.CurrentFolder);
            dtBreadcrumb = db.GetBreadcrumbs(Global.CurrentFolder);

            string breadCrumb = "";

            // Builds the target path, with " > " placed only between names. Accounts and Tax give
            // "Accounts > Tax", and no rows give "".
            int last = dtBreadcrumb.Rows.Count - 1;
            for (int i = 0; i <= last; i++)
            {
                if (i < last)
                {
                    breadCrumb += dtBreadcrumb.Rows[i]["folder_name"].ToString() + " > ";
                }

                // With a single row, last is 0, so only this branch runs and the result is just
                // that folder's name with no separator.
                if (i == last)
                {
                    breadCrumb += dtBreadcrumb.Rows[i]["folder_name"].ToString();
                }
            }
            // The \r\n breaks give three lines: the file, the word "to", and the target path. The
            // shown block length is the text column block_length. Global.getCipherType turns the
            // integer encryption_type into display text.
            label1.Text = string.Format("{0}.{1} ({2} - {3}) \r\nto\r\n {4} ({5} - {6})"
                , dtFileInfo.Rows[0]["file_name"].ToString(),
               dtFileInfo.Rows[0]["file_type"].ToString(),
                dtFileInfo.Rows[0]["block_length"].ToString(),
                Global.getCipherType(Convert.ToInt32(dtFileInfo.Rows[0]["encryption_type"]))
                , breadCrumb, dtFolderInfo.Rows[0]["block_length"].ToString()
                , Global.getCipherType(Convert.ToInt32(dtFolderInfo.Rows[0]["encryption_type"])));
        }

        /// <summary>
        /// Keeps the file's own block length and encryption type in the queued job.
        /// </summary>
        private void btnApplySameEncryption_Click(object sender, EventArgs e)
        {
            Database db = new Database();
            // The job name combines name and type with a dot, such as "resume.pdf".
            var fq = new CybeRo.Models.FileQueue(0, Convert.ToInt32(dtFileInfo.Rows[0]["file_id"]),
                      Global.CurrentFolder, 2, 0, "", dtFileInfo.Rows[0]["file_name"].ToString()
                       + "." + dtFileInfo.Rows[0]["file_type"].ToString(),
                       dtFileInfo.Rows[0]["block_length"].ToString(),
                        Convert.ToInt32(dtFileInfo.Rows[0]["block_length_value"]),
                       Convert.ToInt32(dtFileInfo.Rows[0]["encryption_type"]), "Pending",0, "");
            // No file is copied here; the dialog only adds the queue record with status "Pending".
            db.AddFileInQueue(fq);
            // A caller using ShowDialog can test for OK to tell a queued copy from closing the
            // window, which returns Cancel.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Takes the block length and encryption type from the target folder rather than from the
        /// file.
        /// </summary>
        private void btnApplyOtherEncryption_Click(object sender, EventArgs e)
        {
            Database db = new Database();
            // Same arguments as the other button except the block length text, block_length_value
            // and encryption_type, which come from dtFolderInfo; the file id and name still come
            // from the file row.
            var fq = new CybeRo.Models.FileQueue(0, Convert.ToInt32(dtFileInfo.Rows[0]["file_id"]),
                     Global.CurrentFolder, 2, 0, "", dtFileInfo.Rows[0]["file_name"].ToString()
                      + "." + dtFileInfo.Rows[0]["file_type"].ToString(),
                      dtFolderInfo.Rows[0]["block_length"].ToString(),
                       Convert.ToInt32(dtFolderInfo.Rows[0]["block_length_value"]),
                      Convert.ToInt32(dtFolderInfo.Rows[0]["encryption_type"]), "Pending",0, "");
            db.AddFileInQueue(fq);
            this.DialogResult = DialogResult.OK;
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

        /// <summary>
        /// Hooks Load to CopyFile_Load. That handler fills the tables the two click handlers read.
        /// </summary>
        private void InitializeComponent()
        {
            this.label3 = new System.Windows.Forms.Label();
            this.btnApplySameEncryption = new System.Windows.Forms.Button();
            this.btnApplyOtherEncryption = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            this.label3.Location = new System.Drawing.Point(318, 53);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(343, 32);
            this.label3.TabIndex = 10;
            this.label3.Text = "You are about to copy file!";
            // 
            // btnApplySameEncryption
            // 
            this.btnApplySameEncryption.BackColor = System.Drawing.Color.FromArgb(30, 150, 255);
            this.btnApplySameEncryption.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.btnApplySameEncryption.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnApplySameEncryption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.btnApplySameEncryption.Location = new System.Drawing.Point(158, 243);
            this.btnApplySameEncryption.Name = "btnApplySameEncryption";
            this.btnApplySameEncryption.Size = new System.Drawing.Size(325, 56);
            this.btnApplySameEncryption.TabIndex = 15;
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
            this.btnApplyOtherEncryption.Location = new System.Drawing.Point(525, 243);
            this.btnApplyOtherEncryption.Name = "btnApplyOtherEncryption";
            this.btnApplyOtherEncryption.Size = new System.Drawing.Size(325, 56);
            this.btnApplyOtherEncryption.TabIndex = 16;
            this.btnApplyOtherEncryption.Text = "Copy new folder settings";
            this.btnApplyOtherEncryption.UseVisualStyleBackColor = false;
            this.btnApplyOtherEncryption.Click += new System.EventHandler(this.btnApplyOtherEncryption_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label1.Location = new System.Drawing.Point(45, 102);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(889, 117);
            this.label1.TabIndex = 17;
            this.label1.Text = "You are about to copy file!";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CopyFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(22, 29, 49);
            this.ClientSize = new System.Drawing.Size(984, 356);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnApplyOtherEncryption);
            this.Controls.Add(this.btnApplySameEncryption);
            this.Controls.Add(this.label3);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CopyFile";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Copy Files";
            this.Load += new System.EventHandler(this.CopyFile_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnApplySameEncryption;
        private System.Windows.Forms.Button btnApplyOtherEncryption;
        private System.Windows.Forms.Label label1;
    }
}
