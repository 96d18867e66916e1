// Stand-in for ObjectListView (namespace Welbelix): a ListView in details view whose rows are
// objects; each OLVColumn shows the row object's property named by its AspectName, and the first
// column takes its image key from its ImageGetter (any other answer means no image).
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

namespace Welbelix
{
    public delegate object ImageGetterDelegate(object rowObject);

    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }

        public ImageGetterDelegate ImageGetter { get; set; }
    }

    public class OLVListItem : ListViewItem
    {
        public OLVListItem(object rowObject)
        {
            RowObject = rowObject;
        }

        public object RowObject { get; private set; }
    }

    public class ObjectListView : ListView
    {
        public ObjectListView()
        {
            View = View.Details;
            FullRowSelect = true;
        }

        public object SelectedObject
        {
            // With several rows selected this stub gives the first row's object, while
            // ObjectListView gives null.
            get { return SelectedItems.Count > 0 ? ((OLVListItem)SelectedItems[0]).RowObject : null; }
        }

        public void AddObject(object rowObject)
        {
            OLVListItem item = new OLVListItem(rowObject);
            foreach (OLVColumn column in Columns)
            {
                // An AspectName that names no public property makes GetProperty give null, so this
                // line throws, while ObjectListView shows an error text in the cell.
                object aspect = column.AspectName == null ? null : rowObject.GetType().GetProperty(column.AspectName).GetValue(rowObject, null);
                if (column.Index == 0)
                {
                    item.Text = Convert.ToString(aspect);
                    object image = column.ImageGetter == null ? null : column.ImageGetter(rowObject);
                    if (image is string)
                    {
                        item.ImageKey = (string)image;
                    }
                }
                else
                {
                    item.SubItems.Add(Convert.ToString(aspect));
                }
            }
            Items.Add(item);
        }

        public void AddObjects(ICollection rowObjects)
        {
            BeginUpdate();
            foreach (object rowObject in rowObjects)
            {
                AddObject(rowObject);
            }
            EndUpdate();
        }

        public void ClearObjects()
        {
            Items.Clear();
        }

        public void DeSelectAllItems()
        {
            SelectedItems.Clear();
        }

        public void Rebuild()
        {
            object[] rowObjects = Items.Cast<OLVListItem>().Select(item => item.RowObject).ToArray();
            Items.Clear();
            AddObjects(rowObjects);
        }
    }
}
