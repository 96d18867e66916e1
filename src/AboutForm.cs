/*
 * A fixed dialog that is filled through its setters before it is shown. The caller hands in the
 * licence, a message and a tree text, and the Load handler writes them, line by line, into one
 * read-only text box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PSTtoMBOXConverter
{
    // Shows the licence details, the licence text and the text it is handed.
    public class AboutForm : Form
    {
        private InitSetting initSetting;
        private string trvText;
        private Lisense lc;
        private string message;

        private TextBox txtDetails;
        private Button btnOK;

        public AboutForm()
        {
            InitializeComponent();
        }

        public void SetInitSetting(InitSetting setting)
        {
            initSetting = setting;
        }

        public void SetTrvText(string text)
        {
            trvText = text;
        }

        public void Set_Lisence(Lisense lisense)
        {
            lc = lisense;
        }

        public void MessageMove(string text)
        {
            message = text;
        }

        /// <summary>
        /// This runs when the form first loads, so a setter call only shows up if it comes before
        /// the form is shown. Set_Lisence is needed first, because every licence line reads a field
        /// of lc.
        /// </summary>
        private void AboutForm_Load(object sender, EventArgs e)
        {
            Text = "About " + Strings.appTitle;
            txtDetails.Lines = new[]
            {
                Strings.appTitle,
                "",
                "Product: " + lc.Product,
                "Plan: " + lc.Plan,
                "E-mail: " + lc.email_id,
                "Expires: " + lc.expire_date,
                "Status: " + lc.STATUS,
                "",
                message,
                trvText
            };
        }

        /// <summary>
        /// The single OK button is both the accept and the cancel button, so Enter and Esc both
        /// close the dialog with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtDetails = new TextBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            this.txtDetails.Location = new Point(12, 12);
            this.txtDetails.Multiline = true;
            this.txtDetails.ReadOnly = true;
            this.txtDetails.Size = new Size(376, 190);
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(313, 212);
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.Text = "OK";
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(400, 249);
            this.Controls.AddRange(new Control[] { this.btnOK, this.txtDetails });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.AboutForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
