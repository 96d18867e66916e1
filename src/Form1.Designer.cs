using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;
using Welbelix;

namespace PSTtoMBOXConverter
{
    partial class Form1
    {
        private string fileName;
        private string storeName;
        private string tempDirectory;
        private string Text2;
        private string trvPstFileNameSelectedNode;
        private string NujATcQadM;
        private string HSPAqRHKRl;
        private string PToAMUGqbL;
        private string x5iAEhApsk;
        private string kDrA9EnLUX;
        private string QSHAO4ZAh8;
        private string LkBAuyX7SY;
        private Lisense lc;
        private InitSetting initSetting;
        private ImageList smallImageList;
        private ImageList largeImageList;
        private IconListManager attachmentIcons;
        private PersonalStorage _PersonalStoreage;
        private List<clsFolderList> folderList;
        private List<MapiMessage> msgList;
        private List<clsMessageHeader> msgListHeader;
        private clsFolderList searchResult;

        private MenuStrip menuStrip;
        private ToolStrip toolStrip;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel toolStrpLblMsg;
        private ToolStripProgressBar toolStripProgressBar1;
        private SplitContainer splitMain;
        private SplitContainer splitMessages;
        private TreeView mtvNavigator;
        private ImageList imageList1;
        private Label lblFilePath;
        private Label lblFileName;
        private ObjectListView lstvMailHeader;
        private OLVColumn olvColumnNo;
        private OLVColumn olvColumnAtt;
        private OLVColumn olvColumnFrom;
        private OLVColumn olvColumnSubject;
        private OLVColumn olvColumnDate;
        private TableLayoutPanel tblHeader;
        private TextBox txtFrom;
        private TextBox txtTo;
        private TextBox txtCc;
        private TextBox txtSubject;
        private TextBox txtDate;
        private ListView lvAttachments;
        private WebBrowser webBrowserPreview;

        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.toolStrip = new ToolStrip();
            this.statusStrip = new StatusStrip();
            this.toolStrpLblMsg = new ToolStripStatusLabel();
            this.toolStripProgressBar1 = new ToolStripProgressBar();
            this.splitMain = new SplitContainer();
            this.splitMessages = new SplitContainer();
            this.mtvNavigator = new TreeView();
            this.imageList1 = new ImageList();
            this.lblFilePath = new Label();
            this.lblFileName = new Label();
            this.lstvMailHeader = new ObjectListView();
            this.olvColumnNo = new OLVColumn();
            this.olvColumnAtt = new OLVColumn();
            this.olvColumnFrom = new OLVColumn();
            this.olvColumnSubject = new OLVColumn();
            this.olvColumnDate = new OLVColumn();
            this.tblHeader = new TableLayoutPanel();
            this.txtFrom = new TextBox();
            this.txtTo = new TextBox();
            this.txtCc = new TextBox();
            this.txtSubject = new TextBox();
            this.txtDate = new TextBox();
            this.lvAttachments = new ListView();
            this.webBrowserPreview = new WebBrowser();
            this.SuspendLayout();
            //
            // menuStrip
            //
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("&Open PST...", null, this.menuItem1_Click);
            fileMenu.DropDownItems.Add("&Export to MBOX...", null, this.menuItem2_Click);
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add("E&xit", null, this.Exit_Click);
            ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help");
            helpMenu.DropDownItems.Add("&Activate...", null, this.activateMenuItem_Click);
            helpMenu.DropDownItems.Add("&About...", null, this.aboutMenuItem_Click);
            helpMenu.DropDownItems.Add(new ToolStripSeparator());
            helpMenu.DropDownItems.Add("&Help", null, this.OpenHelpLink_Click);
            helpMenu.DropDownItems.Add("&Support", null, this.OpenSupportLink_Click);
            helpMenu.DropDownItems.Add("&Website", null, this.OpenWebsite_Click);
            helpMenu.DropDownItems.Add("&Facebook", null, this.menuItem3_Click);
            this.menuStrip.Items.AddRange(new ToolStripItem[] { fileMenu, helpMenu });
            //
            // toolStrip
            //
            this.toolStrip.Items.Add("Open", null, this.btnOpenEDB_Click);
            this.toolStrip.Items.Add("Export", null, this.ExportAllMail);
            this.toolStrip.Items.Add(new ToolStripSeparator());
            this.toolStrip.Items.Add("Activate", null, this.ActivateButton_Click);
            this.toolStrip.Items.Add("About", null, this.ShowAboutForm_Click);
            this.toolStrip.Items.Add("Facebook", null, this.button_FacebookVisit_Click);
            this.toolStrip.Items.Add(new ToolStripSeparator());
            this.toolStrip.Items.Add("Exit", null, this.button_Cancel_Click);
            //
            // statusStrip
            //
            this.toolStrpLblMsg.Spring = true;
            this.toolStrpLblMsg.TextAlign = ContentAlignment.MiddleLeft;
            this.toolStripProgressBar1.Size = new Size(200, 16);
            this.statusStrip.Items.AddRange(new ToolStripItem[] { this.toolStrpLblMsg, this.toolStripProgressBar1 });
            //
            // mtvNavigator and the labels the loader invokes on
            //
            for (int i = 0; i <= 10; i++)
            {
                this.imageList1.Images.Add(new Bitmap(16, 16));
            }
            this.mtvNavigator.CheckBoxes = true;
            this.mtvNavigator.Dock = DockStyle.Fill;
            this.mtvNavigator.HideSelection = false;
            this.mtvNavigator.AfterCheck += new TreeViewEventHandler(this.mtvNavigator_AfterCheck);
            this.mtvNavigator.AfterSelect += new TreeViewEventHandler(this.mtvNavigator_AfterSelect);
            this.lblFilePath.AutoSize = true;
            this.lblFilePath.Dock = DockStyle.Bottom;
            this.lblFileName.AutoSize = true;
            this.lblFileName.Dock = DockStyle.Bottom;
            this.splitMain.Dock = DockStyle.Fill;
            this.splitMain.Panel1.Controls.Add(this.mtvNavigator);
            this.splitMain.Panel1.Controls.Add(this.lblFilePath);
            this.splitMain.Panel1.Controls.Add(this.lblFileName);
            this.splitMain.Panel2.Controls.Add(this.splitMessages);
            //
            // lstvMailHeader
            //
            this.olvColumnNo.Text = "No";
            this.olvColumnNo.AspectName = "no";
            this.olvColumnNo.Width = 50;
            this.olvColumnAtt.Text = "Att";
            this.olvColumnAtt.AspectName = "Att";
            this.olvColumnAtt.Width = 45;
            this.olvColumnFrom.Text = "From";
            this.olvColumnFrom.AspectName = "From";
            this.olvColumnFrom.Width = 220;
            this.olvColumnSubject.Text = "Subject";
            this.olvColumnSubject.AspectName = "Subject";
            this.olvColumnSubject.Width = 300;
            this.olvColumnDate.Text = "Date";
            this.olvColumnDate.AspectName = "Date";
            this.olvColumnDate.Width = 150;
            this.lstvMailHeader.Columns.AddRange(new ColumnHeader[] { this.olvColumnNo, this.olvColumnAtt, this.olvColumnFrom, this.olvColumnSubject, this.olvColumnDate });
            this.lstvMailHeader.Dock = DockStyle.Fill;
            this.lstvMailHeader.HideSelection = false;
            this.lstvMailHeader.MultiSelect = false;
            this.lstvMailHeader.SelectedIndexChanged += new System.EventHandler(this.OnMessageSelected);
            //
            // preview: header boxes, attachments and body
            //
            this.tblHeader.ColumnCount = 2;
            this.tblHeader.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70F));
            this.tblHeader.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblHeader.Dock = DockStyle.Top;
            this.tblHeader.Height = 140;
            TextBox[] headerBoxes = { this.txtFrom, this.txtTo, this.txtCc, this.txtSubject, this.txtDate };
            string[] headerNames = { "From:", "To:", "Cc:", "Subject:", "Date:" };
            for (int i = 0; i < headerBoxes.Length; i++)
            {
                headerBoxes[i].ReadOnly = true;
                headerBoxes[i].Dock = DockStyle.Fill;
                this.tblHeader.Controls.Add(new Label { Text = headerNames[i], AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
                this.tblHeader.Controls.Add(headerBoxes[i], 1, i);
            }
            this.lvAttachments.Dock = DockStyle.Top;
            this.lvAttachments.Height = 48;
            this.lvAttachments.View = View.List;
            this.webBrowserPreview.Dock = DockStyle.Fill;
            this.splitMessages.Dock = DockStyle.Fill;
            this.splitMessages.Orientation = Orientation.Horizontal;
            this.splitMessages.Panel1.Controls.Add(this.lstvMailHeader);
            this.splitMessages.Panel2.Controls.Add(this.webBrowserPreview);
            this.splitMessages.Panel2.Controls.Add(this.lvAttachments);
            this.splitMessages.Panel2.Controls.Add(this.tblHeader);
            //
            // Form1
            //
            this.ClientSize = new Size(1000, 680);
            this.Controls.Add(this.splitMain);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "Form1";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
            this.splitMain.SplitterDistance = 260;
            this.splitMessages.SplitterDistance = 220;
        }
    }
}
