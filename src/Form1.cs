/*
 * Runs the main window of a mail converter. It builds a folder tree from separator-delimited paths
 * and loads a selected folder's message headers into a list view, using a background worker when
 * they are not yet cached. It also checks a license stored in the current user's registry: the
 * value is decoded, decompressed from base64 with a 4-byte length prefix, parsed as XML, checked
 * against an uppercase MD5 signature and a date period, and the result picks the window title. The
 * selection handler and its worker share the searchResult field. The license check and
 * SaveLicenseKey share one registry key and value name.
 */
using Aspose.Email.Outlook;
using Microsoft.Win32;
using Welbelix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace PSTtoMBOXConverter
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Every string field starts as empty or as a fixed lookup value, and the lists start empty
        /// rather than null, so later code can compare and iterate them before anything is loaded.
        /// </summary>
        public Form1()
        {
            fileName = "";
            Text2 = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xC96);
            NujATcQadM = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xCA2);
            HSPAqRHKRl = "";
            trvPstFileNameSelectedNode = "";
            PToAMUGqbL = "";
            x5iAEhApsk = "";
            kDrA9EnLUX = "";
            QSHAO4ZAh8 = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xCB0);
            LkBAuyX7SY = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xCDE);
            // Holds the license fields that software_activation fills; it lives as long as the
            // form, so its STATUS carries over between checks.
            lc = new Lisense();
            smallImageList = new ImageList();
            largeImageList = new ImageList();
            initSetting = new InitSetting();
            folderList = new List<clsFolderList>();
            msgList = new List<MapiMessage>();
            msgListHeader = new List<clsMessageHeader>();
            InitializeComponent();
        }

        #region Events

        /// <summary>
        /// Runs the setup steps in order: init hook, navigator display, icon lists, status text,
        /// temp path, then the background license check, then the column image getters.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            form_loadInit("");
            // Invoke from the UI thread runs FormMain_Show synchronously before the image lists are
            // set up.
            mtvNavigator.Invoke(new MethodInvoker(FormMain_Show));
            // A failure anywhere in this block is swallowed, which leaves attachmentIcons
            // unassigned and the attachment list without icon lists.
            try
            {
                smallImageList.ColorDepth = ColorDepth.Depth32Bit;
                largeImageList.ColorDepth = ColorDepth.Depth32Bit;
                smallImageList.ImageSize = new Size(16, 16);
                largeImageList.ImageSize = new Size(16, 16);
                attachmentIcons = new IconListManager(smallImageList, largeImageList);
                lvAttachments.SmallImageList = smallImageList;
                lvAttachments.LargeImageList = largeImageList;
            }
            catch
            {
            }
            toolStrpLblMsg.Text = "";
            // Path.GetTempPath returns the path with a trailing separator, so a file name can be
            // appended directly.
            tempDirectory = System.IO.Path.GetTempPath();
            // Returns at once; the window title is set later, when the worker marshals back to the
            // UI thread.
            StartLicenseCheck();
            InitColumnImageGetters();
        }        

        /// <summary>
        /// The No column's image key and its getter's attachment result use the same lookup value,
        /// so both name the same image.
        /// </summary>
        void InitColumnImageGetters()
        {
            olvColumnNo.ImageKey = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x7C);
            olvColumnAtt.ImageKey = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x94);

            // A getter's return value is treated as an image key when it is a string, or as an
            // index when it is an int.
            olvColumnNo.ImageGetter = new ImageGetterDelegate(GetImgDefNDelFlag);
            olvColumnAtt.ImageGetter = new ImageGetterDelegate(GetImgDefNDelFlagNAttchmnt);
        }

        void ToggleSelectedItemsCheck()
        {
            foreach (OLVListItem item in lstvMailHeader.SelectedItems)
            {
                item.Checked = !item.Checked;
            }
        }

        /// <summary>
        /// Rows whose Att flag is set get the shared image key; other rows get index -1, which
        /// matches no image in the list.
        /// </summary>
        object GetImgDefNDelFlag(object row)
        {
            clsMessageHeader header = (clsMessageHeader)row;
            if (header.Att)
            {
                return T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x7C);
            }
            return -1;
        }

        /// <summary>
        /// Every row gets the same key whatever its header holds, but the cast still requires each
        /// row object to be a clsMessageHeader.
        /// </summary>
        object GetImgDefNDelFlagNAttchmnt(object row)
        {
            clsMessageHeader header = (clsMessageHeader)row;
            return T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xFE);
        }

        /// <summary>
        /// No completion handler is attached; the worker's only effect comes from what bw_DoWork
        /// marshals to the UI thread.
        /// </summary>
        void StartLicenseCheck()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerAsync();
        }

        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker runs on a pool thread, so InvokeRequired is true whenever it is started
            // by RunWorkerAsync. It then marshals Set_ProductTitle_Activation and returns. The code below runs only
            // when called on the UI thread, where setting Text is allowed. The tree is asked, as
            // Mono never marks a Form with the thread that created it.
            if (mtvNavigator.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(Set_ProductTitle_Activation));
                return;
            }
            // Each branch sets Text2 and the window title as a pair, so the two always reflect the
            // same activation result.
            if (software_activation())
            {
                try
                {
                    Text2 = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xD0E);
                    Text = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xD1A);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                try
                {
                    Text2 = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xC96);
                    Text = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xD96);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Each call builds a new dialog owned by this form and blocks until the user closes it.
        /// </summary>
        void ShowActivationForm()
        {
            ActivationForm actFrm = null;
            if (actFrm == null)
            {
                actFrm = new ActivationForm();
                actFrm.Owner = this;
                actFrm.StartPosition = FormStartPosition.CenterScreen;
                actFrm.ShowDialog();
            }
        }

        /// <summary>
        /// Reads a date hidden in a 38-character string: the 8-character blocks at offsets 0, 10,
        /// 20 and 30 are removed. This leaves the 6 characters at offsets 8-9, 18-19 and 28-29, as
        /// long as no block text also appears elsewhere. The result is parsed with the lookup
        /// format, and the number of days from that date to today decides the result.
        /// </summary>
        bool IsLicensePeriodOver(string sDate)
        {
            bool bRes = false;
            string result = "";
            int l = 0;
            // Any other length leaves result empty and the day count at 0.
            if (trvPstFileNameSelectedNode != "" && trvPstFileNameSelectedNode.Length == 38)
            {
                string sDates = trvPstFileNameSelectedNode;
                sDates = sDates.Replace(trvPstFileNameSelectedNode.Substring(0, 8), "");
                sDates = sDates.Replace(trvPstFileNameSelectedNode.Substring(10, 8), "");
                sDates = sDates.Replace(trvPstFileNameSelectedNode.Substring(20, 8), "");
                sDates = sDates.Replace(trvPstFileNameSelectedNode.Substring(30, 8), "");
                result = sDates;
            }
            if (result != "")
            {
                DateTime dtTime = DateTime.ParseExact(result, T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xE12), null);
                DateTime dt = System.DateTime.Now.Date;
                TimeSpan ts = dt - dtTime;
                // TotalDays goes through its string form, so Int32.Parse succeeds only on a whole
                // day count, as when both values are midnight dates.
                l = Int32.Parse(ts.TotalDays.ToString());
            }
            // The constructor sets NujATcQadM to this same lookup value, so this 15-day branch
            // applies unless the field is changed. For example, a date 20 days back gives 20 > 15,
            // so the period is over. The second value allows 365 days, and any third value counts
            // as over at once.
            if (NujATcQadM == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xCA2))
            {
                if (l > 15)
                {                   
                    bRes = true;
                }
            }
            else if (NujATcQadM == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xD0E))
            {
                if (l > 365)
                {                    
                    bRes = true;
                }
            }
            else
            {                
                bRes = true;
            }
            return bRes;
        }

        /// <summary>
        /// Any exception from the download leaves buf null and returns false. A completed download
        /// returns true even when it yields zero bytes.
        /// </summary>
        bool InternetConnectionCheck()
        {
            try
            {
                string url = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xE22);
                Byte[] buf = null;
                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        buf = wc.DownloadData(url);
                    }
                }
                catch { }
                if (buf != null)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }            
        }

        public bool software_activation()
        {
            string sVal = "";
            ManagementObjectSearcher mObject = new ManagementObjectSearcher(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xE52));
            foreach (ManagementObject mObj in mObject.Get())
            {
                mObj[T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xE90)].ToString();
            }
            string strval = LkBAuyX7SY;
            // Reads the same current-user key that SaveLicenseKey recreates; when it is absent,
            // activation fails at once.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(strval);
            if (key == null)
            {
                return false;
            }
            string[] valueNames = key.GetValueNames();
            // Value names within a key are unique, so at most one match is found. If the value is
            // absent, PToAMUGqbL keeps whatever it held before.
            foreach (string valueName in valueNames)
            {
                var value = key.GetValue(valueName);
                if (valueName == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xEAC))
                {
                    PToAMUGqbL = value.ToString();
                }
            }
            // sVal is assigned the raw registry text before decoding, so if Decode or
            // DecompressString throws, the raw text goes on to the XML parser and usually fails
            // there.
            try
            {
                sVal = PToAMUGqbL;
                sVal = DecompressString(Decode(sVal));
            }
            catch
            {
            }
            if (sVal != "")
            {
                if (sVal != null)
                {
                    try
                    {
                        // Any parse error, or any missing child element (its Value access throws),
                        // is swallowed. lc then keeps whatever fields were set before the failure,
                        // including STATUS from an earlier call.
                        XDocument doc = XDocument.Parse(sVal);
                        string result = "";
                        if (doc != null)
                        {
                            // Each matching element overwrites every lc field, so when there are
                            // several, the last one decides the result.
                            foreach (XElement xml in doc.Root.Elements(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xEBC)))
                            {
                                lc.Product = xml.Element(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xECE)).Value.ToString();
                                lc.Plan = xml.Element(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xEE0)).Value.ToString();
                                lc.email_id = xml.Element(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xEEC)).Value.ToString();
                                lc.machine_id = xml.Element(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF00)).Value.ToString();
                                lc.serial_no = xml.Element(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF18)).Value.ToString();
                                lc.start_date = xml.Element(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF2E)).Value.ToString();
                                lc.expire_date = xml.Element(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF46)).Value.ToString();
                                lc.STATUS = xml.Element(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF60)).Value.ToString();
                                lc.signature = xml.Element(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF70)).Value.ToString();

                                // The expected signature is the fixed text, then product, serial,
                                // start date and expiry date, then the fixed text again. It is
                                // lowercased, hashed to hex by ComputeMd5Hex and uppercased, so
                                // the comparison with the stored signature is case-sensitive
                                // against uppercase hex.
                                result = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF86) + lc.Product + lc.serial_no + lc.start_date + lc.expire_date + T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF86);
                                result = result.ToLower();
                                result = ComputeMd5Hex(result);
                                result = result.ToUpper();
                                DateTime start_date = DateTime.Parse(lc.start_date);
                                DateTime expire_date = DateTime.Parse(lc.expire_date);
                                DateTime dtNow = DateTime.Now;
                                // STATUS is rewritten only when it already holds the active value,
                                // the signature matches and the current time is outside the
                                // period.
                                if (lc.STATUS == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF8C))
                                {
                                    if (lc.signature == result)
                                    {
                                        if (!IsWithinPeriod(dtNow, start_date, expire_date))
                                        {
                                            lc.STATUS = T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF9C);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // The outcome depends only on lc.STATUS after parsing, which may still hold a
                // value from an earlier call.
                if (lc.STATUS == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xF8C))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET Core,
        /// so non-ASCII input can hash differently across runtimes. Each of the 16 hash bytes is
        /// appended using the lookup format string.
        /// </summary>
        string ComputeMd5Hex(string val)
        {
            System.Security.Cryptography.MD5 MD5 = System.Security.Cryptography.MD5.Create();
            byte[] md5hash = MD5.ComputeHash(System.Text.Encoding.Default.GetBytes(val));
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < md5hash.Length; i++)
            {
                sb.Append(md5hash[i].ToString(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xFAE)));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Produces the layout DecompressString reads: a 4-byte uncompressed length, then the gzip
        /// data, all base64-encoded. For "abc" the prefix is the length 3, in the machine's byte
        /// order because BitConverter is used.
        /// </summary>
        string CompressString(string str)
        {
            var binToCompress = Encoding.UTF8.GetBytes(str);
            MemoryStream retStream = new MemoryStream();
            // leaveOpen is true because disposing the GZipStream flushes the final compressed
            // block, and retStream must stay readable after that.
            using (var targetStream = new GZipStream(retStream, CompressionMode.Compress, true))
            {
                targetStream.Write(binToCompress, 0, binToCompress.Length);
            }
            retStream.Position = 0;
            byte[] bt = new byte[retStream.Length];
            retStream.Read(bt, 0, bt.Length);
            byte[] gzBuffer = new byte[bt.Length + 4];
            System.Buffer.BlockCopy(bt, 0, gzBuffer, 4, bt.Length);
            System.Buffer.BlockCopy(BitConverter.GetBytes(binToCompress.Length), 0, gzBuffer, 0, 4);
            return Convert.ToBase64String(gzBuffer);
        }

        /// <summary>
        /// Deletes the key (false means no error if it is missing), then recreates it and writes
        /// the string. software_activation later reads this value through Decode and
        /// DecompressString.
        /// </summary>
        internal void SaveLicenseKey(string key)
        {
            Registry.CurrentUser.DeleteSubKey(LkBAuyX7SY, false);
            string strval = LkBAuyX7SY;
            RegistryKey Regkey = Registry.CurrentUser.CreateSubKey(strval);
            Regkey.SetValue(T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xEAC), key, RegistryValueKind.String);
        }

        /// <summary>
        /// Both ends are inclusive. An expiry date parsed without a time is midnight, so on the
        /// expiry day itself any later time is already outside the period.
        /// </summary>
        bool IsWithinPeriod(DateTime today, DateTime start_date, DateTime expire_date)
        {
            return start_date <= today && today <= expire_date;
        }

        /// <summary>
        /// The buffer is sized from the 4-byte prefix; a prefix of 3 allocates 3 bytes, and only
        /// what a single Read returns is filled.
        /// </summary>
        private static string DecompressString(string base64EncodedData)
        {
            var gzBuffer = Convert.FromBase64String(base64EncodedData);
            using (var ms = new MemoryStream())
            {
                var msgLength = BitConverter.ToInt32(gzBuffer, 0);
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);
                var buffer = new byte[msgLength];
                ms.Position = 0;
                using (var zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    zip.Read(buffer, 0, buffer.Length);
                }
                return Encoding.UTF8.GetString(buffer);
            }
        }

        /// <summary>
        /// Has no body, so the call in Form1_Load has no effect.
        /// </summary>
        void form_loadInit(string value)
        {
        }

        private void lstvMailHeader_SelectionChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each node's key is the joined path so far plus a trailing separator. For "Top\Inbox"
        /// with '\\' the keys are "Top\" and "Top\Inbox\", so paths sharing a prefix reuse the
        /// nodes found by the deep Find. Known segment names pick fixed image indexes, and unknown
        /// ones get 10. An empty path adds one node with empty text.
        /// </summary>
        private void createTree(TreeView treeView, string path, char pathSeparator)
        {
            TreeNode lastNode = null;
            int index = 0;
            string subPathAgg = string.Empty;
            foreach (string subPath in path.Split(pathSeparator))
            {
                subPathAgg += subPath + pathSeparator;
                // Find searches the whole tree, so a key that already exists anywhere is reused
                // rather than added again.
                TreeNode[] nodes = treeView.Nodes.Find(subPathAgg, true);
                if (nodes.Length == 0)
                {                    
                    if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0xFB6))
                    {
                        index = 0;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x1002))
                    {
                        index = 3;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x1010))
                    {
                        index = 10;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x101C))
                    {
                        index = 9;                        
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x1048))
                    {
                        index = 7;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x105C))
                    {
                        index = 5;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x106A))
                    {
                        index = 10;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x1080))
                    {
                        index = 4;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x1090))
                    {
                        index = 2;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x10A4))
                    {
                        index = 1;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x10B8))
                    {
                        index = 10;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x10C2))
                    {
                        index = 9;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x10D2))
                    {
                        index = 9;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x10E4))
                    {
                        index = 10;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x10F8))
                    {
                        index = 10;
                    }
                    else if (subPath == T4Z5gNh0mLbRJkEKyW.P8b2KaMNcyT0a3a8R9.RRcHySuDrN(0x1110))
                    {
                        index = 10;
                    }
                    else
                    {
                        index = 10;
                    }
                    if (lastNode == null)
                    {
                        lastNode = treeView.Nodes.Add(subPathAgg, subPath, index, index);
                    }
                    else
                    {
                        lastNode = lastNode.Nodes.Add(subPathAgg, subPath, index, index);
                    }
                }
                else
                {
                    lastNode = nodes[0];
                }
            }
        }

        /// <summary>
        /// Setting a child's Checked raises AfterCheck again for that child, so this handler runs
        /// once per descendant, and deeper nodes are set more than once.
        /// </summary>
        private void mtvNavigator_AfterCheck(object sender, TreeViewEventArgs e)
        {
            mtvNavigator.Invoke(new MethodInvoker(treeView1_Begin));
            if (e.Node.Checked)
            {
                CheckAllChildNodes(e.Node, true);
            }
            else
            {
                CheckAllChildNodes(e.Node, false);
            }
            mtvNavigator.Invoke(new MethodInvoker(treeView1_End));
        }

        /// <summary>
        /// Returns false on every path, so the loop visits the whole subtree depth-first and sets
        /// each node to isChecked.
        /// </summary>
        private bool CheckAllChildNodes(TreeNode n, bool isChecked)
        {
            if (n.Nodes.Count == 0)
            {
                return false;
            }
            foreach (TreeNode childNode in n.Nodes)
            {
                childNode.Checked = isChecked;

                if (CheckAllChildNodes(childNode, isChecked))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches the selected node against folderList by reference. The header list is cleared
        /// and the message lists are replaced. A folder whose MessageHeaderList is null is loaded
        /// in the background; otherwise its cached headers are shown at once. A null selection
        /// throws inside the try and is shown in a message box.
        /// </summary>
        private void mtvNavigator_AfterSelect(object sender, TreeViewEventArgs e)
        {          
            try
            {
                TreeNode tn = mtvNavigator.SelectedNode;
                kDrA9EnLUX = "";
                string path = tn.FullPath;
                searchResult = null;
                foreach (clsFolderList fi in folderList)
                {
                    if (fi.TreeNode == tn)
                    {
                        searchResult = fi;
                        break;
                    }
                }

                if (searchResult != null)
                {
                    lstvMailHeader.ClearObjects();
                    msgListHeader = new List<clsMessageHeader>();
                    msgList = new List<MapiMessage>();
                    if (searchResult.MessageHeaderList == null)
                    {
                        BackgroundWorker bw = new BackgroundWorker();
                        bw.DoWork += new DoWorkEventHandler(LoadFolderContentsWorker_DoWork);
                        // Disabled before the worker starts, so the selection cannot change
                        // before it reads searchResult.
                        mtvNavigator.Enabled = false;
                        bw.RunWorkerAsync();
                    }
                    else
                    {
                        mtvNavigator.Enabled = false;
                        // Cached headers are added synchronously, so disabling and re-enabling the
                        // tree around this call only covers the add itself.
                        lstvMailHeader.AddObjects(searchResult.MessageHeaderList);
                        mtvNavigator.Enabled = true;
                    }
                }
            }            
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs on a pool thread, so control changes are marshalled through Invoke. The else
        /// branches cover being called directly on the UI thread.
        /// </summary>
        private void LoadFolderContentsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (mtvNavigator.InvokeRequired)
            {
                mtvNavigator.Invoke(new MethodInvoker(delegate
                {
                    mtvNavigator.Enabled = false;
                }));
            }
            else
            {
                mtvNavigator.Enabled = false;
            }

            // LoadFolderContents receives the searchResult field set by the selection handler.
            LoadFolderContents(searchResult);

            // Re-enables the tree and resets the status label and progress bar only after
            // LoadFolderContents returns normally.
            if (mtvNavigator.InvokeRequired)
            {
                mtvNavigator.Invoke(new MethodInvoker(delegate
                {
                    mtvNavigator.Enabled = true;
                    toolStrpLblMsg.Text = "";
                    toolStripProgressBar1.Value = 0;
                }));
            }
            else
            {
                mtvNavigator.Enabled = true;
                toolStrpLblMsg.Text = "";
                toolStripProgressBar1.Value = 0;
            }
        }
        #endregion
    }
}
