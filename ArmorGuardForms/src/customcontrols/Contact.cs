/*
 * A fixed 480 by 60 row whose public properties read and write the child controls directly, so the
 * labels, tick box and button hold the only copy of its state.
 */
using System.Windows.Forms;

namespace ArmorGuard.customcontrols
{
    /// <summary>
    /// One contact in a list: a tick box, the name and the email, and a delete button that can be
    /// hidden.
    /// </summary>
    public class Contact : UserControl
    {
        public Contact()
        {
            InitializeComponent();
        }

        public string ContactName
        {
            get { return labelName.Text; }
            set { labelName.Text = value; }
        }

        public string ContactEmail
        {
            get { return labelEmail.Text; }
            set { labelEmail.Text = value; }
        }

        public bool ContactSelected
        {
            get { return checkBoxSelected.Checked; }
            set { checkBoxSelected.Checked = value; }
        }

        /// <summary>
        /// Hiding the button leaves its area empty; the labels keep their 340-pixel width.
        /// </summary>
        public bool ContactBtnDeleteVisible
        {
            get { return btnDelete.Visible; }
            set { btnDelete.Visible = value; }
        }

        /// <summary>
        /// Children sit at fixed coordinates, with layout suspended until all four are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxSelected = new System.Windows.Forms.CheckBox();
            this.labelName = new System.Windows.Forms.Label();
            this.labelEmail = new System.Windows.Forms.Label();
            this.btnDelete = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxSelected
            // 
            this.checkBoxSelected.Location = new System.Drawing.Point(10, 18);
            this.checkBoxSelected.Name = "checkBoxSelected";
            this.checkBoxSelected.Size = new System.Drawing.Size(24, 24);
            this.checkBoxSelected.TabIndex = 0;
            // 
            // labelName
            // 
            this.labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F);
            this.labelName.ForeColor = System.Drawing.Color.White;
            this.labelName.Location = new System.Drawing.Point(40, 6);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(340, 24);
            this.labelName.TabIndex = 1;
            // 
            // labelEmail
            // 
            this.labelEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.labelEmail.ForeColor = System.Drawing.Color.Silver;
            this.labelEmail.Location = new System.Drawing.Point(40, 32);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new System.Drawing.Size(340, 20);
            this.labelEmail.TabIndex = 2;
            // 
            // btnDelete
            // 
            this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDelete.ForeColor = System.Drawing.Color.FromArgb(199, 152, 54);
            this.btnDelete.Location = new System.Drawing.Point(390, 14);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(80, 32);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.Text = "Delete";
            // 
            // Contact
            // 
            this.BackColor = System.Drawing.Color.FromArgb(32, 42, 69);
            this.Controls.Add(this.checkBoxSelected);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelEmail);
            this.Controls.Add(this.btnDelete);
            this.Name = "Contact";
            this.Size = new System.Drawing.Size(480, 60);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckBox checkBoxSelected;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelEmail;
        private System.Windows.Forms.Button btnDelete;
    }
}
