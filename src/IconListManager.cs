/*
 * Icons are cached by extension, compared without case. Each new icon is added to both lists, and
 * the index comes from the small list, so it names the same icon in the large list only while both
 * lists hold the same number of images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PSTtoMBOXConverter
{
    // Adds the icon that the system associates with a file to both image lists, once per file
    // extension, and gives its index.
    public class IconListManager
    {
        private readonly Dictionary<string, int> _extensionIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly ImageList _smallImageList;
        private readonly ImageList _largeImageList;

        public IconListManager(ImageList smallImageList, ImageList largeImageList)
        {
            _smallImageList = smallImageList;
            _largeImageList = largeImageList;
        }

        public int AddFileIcon(string filePath)
        {
            // Files without an extension share the empty key, so the first such file's icon stands
            // for all of them.
            string extension = Path.GetExtension(filePath);
            int index;
            if (!_extensionIndex.TryGetValue(extension, out index))
            {
                // ExtractAssociatedIcon reads the real file on disk, so the path must point to an
                // existing file.
                Icon icon = Icon.ExtractAssociatedIcon(filePath);
                _smallImageList.Images.Add(icon);
                _largeImageList.Images.Add(icon);
                index = _smallImageList.Images.Count - 1;
                _extensionIndex.Add(extension, index);
            }
            return index;
        }
    }
}
