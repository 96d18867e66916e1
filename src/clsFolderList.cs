using System.Collections.Generic;
using System.Windows.Forms;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;

namespace PSTtoMBOXConverter
{
    // A folder of the opened store, its node in the tree, and its messages once loaded.
    public class clsFolderList
    {
        public FolderInfo folderInfo;
        public TreeNode TreeNode;
        public List<MapiMessage> MessageList;
        public List<clsMessageHeader> MessageHeaderList;
    }
}
