/*
 * The owner may set lc before showing the dialog. Load turns lc into the state label. Activate
 * passes the trimmed key to the owner and then closes; the cast means the owner must be a Form1.
 * Cancel only closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PSTtoMBOXConverter
{
    // Shows the licence state and stores the licence key the user enters where
    // software_activation reads it; the caller checks the title again when this closes.
    public class ActivationForm : Form
    {
        public Lisense lc;

        private Label lblLicenseState;
        private Label lblLicenseKey;
        private TextBox txtLicenseKey;
        private Button btnActivate;
        private Button btnCancel;

        public ActivationForm()
        {
            InitializeComponent();
        }

        private void ActivationForm_Load(object sender, EventArgs e)
        {
            // A null licence, or one with a null STATUS, counts as not activated; otherwise
            // Product, Plan, expiry and status each go on their own line of the label.
            lblLicenseState.Text = lc == null || lc.STATUS == null
                ? "Not activated: trial version."
                : "Product: " + lc.Product + "\nPlan: " + lc.Plan + "\nExpires: " + lc.expire_date + "\nStatus: " + lc.STATUS;
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            ((Form1)Owner).SaveLicenseKey(txtLicenseKey.Text.Trim());
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.lblLicenseState = new Label();
            this.lblLicenseKey = new Label();
            this.txtLicenseKey = new TextBox();
            this.btnActivate = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblLicenseState.Location = new Point(12, 12);
            this.lblLicenseState.Size = new Size(416, 70);
            this.lblLicenseKey.AutoSize = true;
            this.lblLicenseKey.Location = new Point(12, 88);
            this.lblLicenseKey.Text = "Licence key:";
            this.txtLicenseKey.Location = new Point(12, 108);
            this.txtLicenseKey.Multiline = true;
            this.txtLicenseKey.ScrollBars = ScrollBars.Vertical;
            this.txtLicenseKey.Size = new Size(416, 90);
            this.btnActivate.Location = new Point(272, 208);
            this.btnActivate.Size = new Size(75, 25);
            this.btnActivate.Text = "Activate";
            this.btnActivate.Click += new EventHandler(this.btnActivate_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(353, 208);
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.AcceptButton = this.btnActivate;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(440, 245);
            this.Controls.AddRange(new Control[] { this.lblLicenseState, this.lblLicenseKey, this.txtLicenseKey, this.btnActivate, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Text = "Activate";
            this.Load += new EventHandler(this.ActivationForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
