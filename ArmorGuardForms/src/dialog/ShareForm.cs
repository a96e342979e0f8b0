/*
 * Lets the user pick contacts from one contact group and queue a share of the file in
 * Global.FileSelected with them. On load, the group combo box gets a "Select Group" row plus the
 * groups, and the right-hand panel lists the contacts that already have the file. Picking a real
 * group replaces the left panel with that group's contacts, and Select All ticks or clears them.
 * Send gathers the Tag ids of ticked contacts, joins them with commas, and adds a "Pending"
 * FileQueue entry with the literal 3 and folder 0. It then shows a message and closes. The single
 * Database field serves every handler.
 */
using ArmorGuard.customcontrols;
using CybeRo;
using CybeRo.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Contact = ArmorGuard.customcontrols.Contact;

namespace ArmorGuard.Forms.dialog
{
    /// <summary>
    /// Lets the user share the selected file with contacts picked from one group. The right panel
    /// lists the contacts the file is already shared with.
    /// </summary>
    public class ShareForm : Form
    {
        /// <summary>
        /// Created with the form and shared by the load, group-change and send handlers.
        /// </summary>
        readonly Database db = new Database();

        public ShareForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The placeholder row is set by column position, so the group table's first two columns
        /// must be the id and the name. Inserting it at index 0 makes index 0 mean "no group".
        /// </summary>
        private void ShareForm_Load(object sender, EventArgs e)
        {
            DataTable dt = db.GetContactGroups();
            DataRow row = dt.NewRow();
            row[0] = "0";
            row[1] = "Select Group";
            dt.Rows.InsertAt(row, 0);

            // Binding the data source can raise SelectedIndexChanged before the members are set.
            // The handler's index > 0 guard keeps it from reading a value at that point.
            cbContactGroup.DataSource = dt;
            cbContactGroup.DisplayMember = "contact_group_name";
            cbContactGroup.ValueMember = "contact_group_id";

            // Read once at load. The right panel is not refreshed later in this form.
            DataTable dt2 = db.GetSharedWithContacts(Global.FileSelected);

            // With no rows, the panel holds only its "People with access" heading.
            if (dt2.Rows.Count > 0)
            {
                foreach (DataRow drs in dt2.Rows)
                {
                    Contact oCon = new Contact();
                    oCon.ContactName = drs["contact_name"].ToString();
                    oCon.ContactEmail = drs["email"].ToString();
                    // The contact id is kept in Tag as a string. Send reads only the left panel,
                    // not this one.
                    oCon.Tag = drs["contact_id"].ToString();
                    oCon.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                    oCon.ContactBtnDeleteVisible = false;
                    // A width of 593 keeps each row inside the 600-pixel panel.
                    oCon.Width = 593;
                    flowLayoutSelectedContacts.Controls.Add(oCon);
                }
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnShareFile_Click(object sender, EventArgs e)
        {
            List<string> ListSelect = new List<string>();
            
            if (flowLayoutContacts.Controls.Count > 0)
            {
                // The foreach casts every child to Contact, so this panel must hold only Contact
                // controls.
                foreach (Contact ctrl in flowLayoutContacts.Controls)
                {
                    if (ctrl.GetType() == typeof(Contact))
                    {
                        // Writes each contact's id and tick state to the console. This does not
                        // affect what is queued.
                        Console.WriteLine(ctrl.Tag?.ToString() + " - " + ctrl.ContactSelected.ToString());

                        if (ctrl.ContactSelected)
                        {
                            // Ids are collected as strings and joined with commas, so ids 4 and 9
                            // give "4,9".
                            ListSelect.Add(ctrl.Tag.ToString());
                        }
                    }
                }
            }

            // With no contact ticked, nothing is queued and the dialog stays open.
            if (ListSelect.Count > 0)
            {
                // Folder 0 is passed instead of a folder id, and the comma-joined contact ids go
                // in the sixth argument. The name is file_name alone, without the dot and
                // file_type. Block length and encryption type come from the file's own row.
                var row = db.GetFile(Global.FileSelected);
                var fq = new FileQueue(0, Convert.ToInt32(row.Rows[0]["file_id"]), 0, 3, 0,
                                   string.Join(",", ListSelect), row.Rows[0]["file_name"].ToString(),row.Rows[0]["block_length"].ToString(),
                                   Convert.ToInt32(row.Rows[0]["block_length_value"]),Convert.ToInt32(row.Rows[0]["encryption_type"]), "Pending",0, "");
                db.AddFileInQueue(fq);

                // MessageBox.Show blocks until the user dismisses it, so the form closes only
                // after that.
                MessageBox.Show("File shared successfully added to the queue.", "Notification", MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                this.Close();
            }
        }

        /// <summary>
        /// Sets every listed contact to match the box. With an empty list, nothing happens.
        /// </summary>
        private void checkBoxAll_CheckedChanged(object sender, EventArgs e)
        {
            if (flowLayoutContacts.Controls.Count > 0)
            {
                if (checkBoxAll.Checked == true)
                {

                    // Like the send loop, this casts every child of the panel to Contact.
                    foreach (Contact ctrl in flowLayoutContacts.Controls)
                    {
                        if (ctrl.GetType() == typeof(Contact))
                        {
                            ctrl.ContactSelected = true;
                        }
                    }

                }
                else
                {
                    foreach (Contact ctrl in flowLayoutContacts.Controls)
                    {
                        if (ctrl.GetType() == typeof(Contact))
                        {
                            ctrl.ContactSelected = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ValueMember is contact_group_id, so SelectedValue is the chosen group's id. The
        /// placeholder's "0" is never passed because index 0 is skipped.
        /// </summary>
        private void cbContactGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the "Select Group" placeholder and -1 is no selection. Neither loads
            // contacts.
            if (cbContactGroup.SelectedIndex > 0)
            {
                DataTable contacts = db.GetContacts(Convert.ToInt32(cbContactGroup.SelectedValue),
                    "true");
                // Rebuilding the list drops the ticks from the previous group, and Select All is
                // not reapplied to the new contacts. The previous group's controls are disposed.
                foreach (Control oldContact in this.flowLayoutContacts.Controls.Cast<Control>().ToList())
                {
                    oldContact.Dispose();
                }
                this.flowLayoutContacts.Controls.Clear();
                // If the group has no contacts, the panel stays empty and Send queues nothing.
                if (contacts.Rows.Count > 0)
                {
                    foreach (DataRow drs in contacts.Rows)
                    {
                        Contact oCon = new Contact();
                        oCon.ContactName = drs["contact_name"].ToString();
                        oCon.ContactEmail = drs["email"].ToString();
                        oCon.Tag = drs["contact_id"].ToString();
                        // Anchored right as well, so these rows stretch with the panel. The
                        // right-panel rows use a fixed width instead.
                        oCon.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
                        oCon.ContactBtnDeleteVisible = false;
                        this.flowLayoutContacts.Controls.Add(oCon);
                    }
                }
            }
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
        /// Hooks up the Load, SelectedIndexChanged, CheckedChanged and click handlers. label2 is
        /// placed inside flowLayoutSelectedContacts first, so contacts added at load follow that
        /// heading.
        /// </summary>
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.btnShareFile = new System.Windows.Forms.Button();
            this.cbContactGroup = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.flowLayoutSelectedContacts = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutContacts = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxAll = new System.Windows.Forms.CheckBox();
            this.flowLayoutSelectedContacts.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(4, 20);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(221, 29);
            this.label2.TabIndex = 3;
            this.label2.Text = "People with access";
            // 
            // btnShareFile
            // 
            this.btnShareFile.BackColor = System.Drawing.Color.FromArgb(199, 152, 54);
            this.btnShareFile.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnShareFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnShareFile.ForeColor = System.Drawing.Color.White;
            this.btnShareFile.Location = new System.Drawing.Point(36, 660);
            this.btnShareFile.Name = "btnShareFile";
            this.btnShareFile.Size = new System.Drawing.Size(166, 60);
            this.btnShareFile.TabIndex = 17;
            this.btnShareFile.Text = "Send";
            this.btnShareFile.UseVisualStyleBackColor = false;
            this.btnShareFile.Click += new System.EventHandler(this.btnShareFile_Click);
            // 
            // cbContactGroup
            // 
            this.cbContactGroup.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.cbContactGroup.FormattingEnabled = true;
            this.cbContactGroup.Location = new System.Drawing.Point(36, 82);
            this.cbContactGroup.Name = "cbContactGroup";
            this.cbContactGroup.Size = new System.Drawing.Size(501, 38);
            this.cbContactGroup.TabIndex = 22;
            this.cbContactGroup.SelectedIndexChanged += new System.EventHandler(this.cbContactGroup_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label7.ForeColor = System.Drawing.Color.White;
            this.label7.Location = new System.Drawing.Point(31, 36);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(154, 29);
            this.label7.TabIndex = 23;
            this.label7.Text = "Select Group";
            // 
            // flowLayoutSelectedContacts
            // 
            this.flowLayoutSelectedContacts.AutoScroll = true;
            this.flowLayoutSelectedContacts.BackColor = System.Drawing.Color.FromArgb(40, 48, 70);
            this.flowLayoutSelectedContacts.Controls.Add(this.label2);
            this.flowLayoutSelectedContacts.Dock = System.Windows.Forms.DockStyle.Right;
            this.flowLayoutSelectedContacts.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutSelectedContacts.Location = new System.Drawing.Point(578, 0);
            this.flowLayoutSelectedContacts.Name = "flowLayoutSelectedContacts";
            this.flowLayoutSelectedContacts.Padding = new System.Windows.Forms.Padding(0, 20, 0, 0);
            this.flowLayoutSelectedContacts.Size = new System.Drawing.Size(600, 744);
            this.flowLayoutSelectedContacts.TabIndex = 24;
            // 
            // flowLayoutContacts
            // 
            this.flowLayoutContacts.AutoScroll = true;
            this.flowLayoutContacts.Location = new System.Drawing.Point(36, 188);
            this.flowLayoutContacts.Name = "flowLayoutContacts";
            this.flowLayoutContacts.Size = new System.Drawing.Size(501, 450);
            this.flowLayoutContacts.TabIndex = 25;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(31, 152);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(180, 29);
            this.label1.TabIndex = 26;
            this.label1.Text = "Select Contacts";
            // 
            // checkBoxAll
            // 
            this.checkBoxAll.AutoSize = true;
            this.checkBoxAll.ForeColor = System.Drawing.Color.White;
            this.checkBoxAll.Location = new System.Drawing.Point(436, 152);
            this.checkBoxAll.Name = "checkBoxAll";
            this.checkBoxAll.Size = new System.Drawing.Size(101, 24);
            this.checkBoxAll.TabIndex = 27;
            this.checkBoxAll.Text = "Select All";
            this.checkBoxAll.UseVisualStyleBackColor = true;
            this.checkBoxAll.CheckedChanged += new System.EventHandler(this.checkBoxAll_CheckedChanged);
            // 
            // ShareForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(22, 29, 49);
            this.ClientSize = new System.Drawing.Size(1178, 744);
            this.Controls.Add(this.checkBoxAll);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.flowLayoutContacts);
            this.Controls.Add(this.flowLayoutSelectedContacts);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.cbContactGroup);
            this.Controls.Add(this.btnShareFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShareForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Share Files";
            this.Load += new System.EventHandler(this.ShareForm_Load);
            this.flowLayoutSelectedContacts.ResumeLayout(false);
            this.flowLayoutSelectedContacts.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnShareFile;
        private System.Windows.Forms.ComboBox cbContactGroup;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutSelectedContacts;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutContacts;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxAll;
    }
}
