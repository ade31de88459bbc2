/*
 * Reads, writes, inserts and removes text in named text boxes, combo boxes, list boxes and list
 * views, and edits, saves and loads tree views. Each control is found by name through GetControl
 * and handled by a switch on its runtime type name, where most standard class names are matched
 * alongside an underscored variant. Out-of-range indexes and a missing selection are mostly
 * reported through the shared VCWerror field, while unsupported control types or unknown keywords
 * throw. Tree methods use the tree's SelectedNode as a cursor: appending, inserting and moving
 * leave the new node selected, and loading selects each node as it is added. LoadTree and SaveTree
 * share a text format with one line per node, holding text, level, flags, image index, selected
 * image index and data separated by '|'.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.IO.IsolatedStorage;

namespace Quabeto.VisualClearWin
{
    public partial class Dialog
    {
        /// <summary>
        /// Returns the text a control shows. For a tree view this is the selected node's text, for
        /// a single-select list view the selected item's text, and for any other control
        /// Control.Text. When GetControl returns null for the name, GetObject supplies the object
        /// and its type name instead, and only status bar panels and menu items are read; any other
        /// type throws. A tree or list view with nothing selected gives "" with VCWerror = 1.
        /// </summary>
        public string GetText(string name)
        {
            VCWerror = 0;
            Control control = GetControl(name, true);
            if (control == null)
            {
                object[] objArray;
                objArray = new object[1] { "" };
                string typeName;
                GetObject(name, "GetText", out typeName, out objArray[0]);

                switch (typeName)
                {
                    case "StatusBarPanel":
                        StatusBarPanel statusBarPanel = (StatusBarPanel)objArray[0];
                        return statusBarPanel.Text;

                    case "MenuItem":
                        MenuItem menuItem = (MenuItem)objArray[0];
                        return menuItem.Text;

                    default:
                        throw new Exception("GetText cannot find " + name + ".");
                }
            }

            switch (control.GetType().Name)
            {
                case "TreeView":
                case "Tree_View":
                    TreeView treeView = (TreeView)control;
                    TreeNode treeNode = treeView.SelectedNode;
                    if (treeNode != null)
                        return treeNode.Text;
                    break;

                case "ListView":
                case "List_View":
                    ListView listView = (ListView)control;
                    // The test is on the MultiSelect setting, not on how many items are selected,
                    // so such a list throws even when only one item is selected. A single-select
                    // list with nothing selected falls through to VCWerror = 1.
                    if (listView.MultiSelect)
                        throw new Exception("GetText cannot be used with a MultiSelect ListView.");
                    if (listView.SelectedIndices.Count == 1)
                    {
                        int n = listView.SelectedIndices[0];
                        ListViewItem listViewItem = listView.Items[n];
                        return listViewItem.Text;
                    }
                    break;

                default:
                    return control.Text;
            }
            // Only the tree view and list view cases reach this point, when nothing is selected;
            // every other path returns or throws earlier.
            VCWerror = 1;
            return "";
        }

        /// <summary>
        /// Returns one entry by position. For a text box or rich text box this is line index, for a
        /// combo, list or checked list box item index through ToString, for a list view the text of
        /// item index, and for a Tree_View the text of the node NodeFromIndex returns. An index at
        /// or past the end gives "" with VCWerror = 1, and a plain TreeView is not in the switch
        /// and throws. Example: a text box holding "a\r\nb" has two lines, so index 1 gives "b" and
        /// index 2 gives "" with VCWerror = 1.
        /// </summary>
        public string GetText(string name, int index)
        {
            VCWerror = 0;
            Control control = GetControl(name);
            string typeName = control.GetType().Name;

            switch (typeName)
            {
                case "TextBox":
                case "Text_Box":
                    TextBox textBox = (TextBox)control;
                    if (index < textBox.Lines.Length)
                        return textBox.Lines[index];
                    break;

                case "RichTextBox":
                case "RichText_Box":
                    RichTextBox richTextBox = (RichTextBox)control;
                    if (index < richTextBox.Lines.Length)
                        return richTextBox.Lines[index];
                    break;

                case "ComboBox":
                case "Combo_Box":
                    ComboBox comboBox = (ComboBox)control;
                    if (index < comboBox.Items.Count)
                        return comboBox.Items[index].ToString();
                    break;

                case "ListBox":
                case "List_Box":
                    ListBox listBox = (ListBox)control;
                    if (index < listBox.Items.Count)
                        return listBox.Items[index].ToString();
                    break;

                case "CheckedListBox":
                case "CheckedList_Box":
                    CheckedListBox checkedListBox = (CheckedListBox)control;
                    if (index < checkedListBox.Items.Count)
                        return checkedListBox.Items[index].ToString();
                    break;

                case "ListView":
                case "List_View":
                    ListView listView = (ListView)control;
                    if (index < listView.Items.Count)
                        return listView.Items[index].Text;
                    break;

                case "Tree_View":
                    Tree_View tree_view = (Tree_View)control;
                    TreeNode tn = tree_view.NodeFromIndex(tree_view.Nodes, index);
                    if (tn != null)
                        return tn.Text;
                    break;

                default:
                    throw new Exception("The class " + typeName + " is not supported in GetText with index.");
            }
            VCWerror = 1;
            return "";
        }

        /// <summary>
        /// Reads one cell of a ListView. Column 0 is the item text. VCWerror is 1 for a row out of
        /// range and 2 for a column out of range, of the list or of the row's cells, and the result
        /// is then "".
        /// </summary>
        public string GetText(string name, int row, int column)
        {
            VCWerror = 0;
            Control control = GetControl(name);
            string typeName = control.GetType().Name;

            switch (typeName)
            {
                case "ListView":
                case "List_View":
                    ListView listView = (ListView)control;
                    // Example: with three columns and a row whose SubItems.Count is 2 (item text
                    // plus one subitem), column 1 is read while column 2 gives "" with VCWerror =
                    // 2.
                    if (row >= listView.Items.Count)
                    {
                        VCWerror = 1;
                    }
                    else if (column >= listView.Columns.Count || column >= listView.Items[row].SubItems.Count)
                    {
                        VCWerror = 2;
                    }
                    if (VCWerror == 0)
                        return listView.Items[row].SubItems[column].Text;
                    return "";

                default:
                    throw new Exception("The class " + typeName + " is not supported in GetText with row and column.");
            }
        }

        /// <summary>
        /// Shared body of AppendText and AppendLine. IsPlainText finds the control: a true result
        /// means it is used as a TextBox, false means a RichTextBox. The caller must set
        /// callingFunction before this runs because it is passed to IsPlainText, and it is set back
        /// to null once the text is appended.
        /// </summary>
        void AppendTxt(string name, string text)
        {
            Control control;
            if (IsPlainText(name, callingFunction, out control))
            {
                TextBox textBox = (TextBox)control;
                textBox.AppendText(text);
            }
            else
            {
                RichTextBox richTextBox = (RichTextBox)control;
                richTextBox.AppendText(text);
            }
            callingFunction = null;
        }

        public void AppendText(string name, string text)
        {
            callingFunction = "AppendText";
            AppendTxt(name, text);
        }

        public void AppendLine(string name, string text)
        {
            callingFunction = "AppendLine";
            // The CR LF pair goes after the text, so the next append starts on a new line.
            AppendTxt(name, text + "\r\n");
        }
        
        /// <summary>
        /// Sets the images used for nodes made by NewTreeNode and for list view items made by
        /// Insert. A negative index makes those come out with no image. This one-argument form uses
        /// the same image for the selected state.
        /// </summary>
        public void ImageIndex(int index)
        {
            imageIndex = index;
            selectedImageIndex = index;
        }

        public void ImageIndex(int index, int selectedIndex)
        {
            imageIndex = index;
            selectedImageIndex = selectedIndex;
        }

        /// <summary>
        /// Parses text as a 32-bit integer. Any parse failure returns 0 with VCWerror = 1, for
        /// example "", "12a", null, or "3000000000", which overflows. The method is static and
        /// writes VCWerror, and each call first resets it to 0, so only the outcome of the last
        /// call is kept.
        /// </summary>
        public static int ToInteger(string text)
        {
            VCWerror = 0;
            int i = 0;
            try
            {
                i = Int32.Parse(text);
            }
            catch
            {
                VCWerror = 1;
                i = 0;
            }
            return i;
        }

        /// <summary>
        /// A caseSensitive of -1 skips both duplicate searches, so this form inserts every time.
        /// </summary>
        public int Insert(string name, string text, int index)
        {
            return Insert(name, text, index, -1);
        }

        /// <summary>
        /// Adds text at index to a combo box, list box, checked list box or list view and returns
        /// the position where the entry ends up; an index below 0 or past the end appends. For
        /// combo and list boxes, a caseSensitive below zero always inserts, zero reuses an entry
        /// equal to text ignoring case, and above zero reuses only an exact match. A reused entry
        /// is not added again, and its position is returned. Example: with a combo box holding
        /// "Red" and caseSensitive 0, inserting "red" adds nothing and returns 0.
        /// </summary>
        public int Insert(string name, string text, int index, int caseSensitive)
        {
            int i = -1;
            int found = -1;
            int next = -1;
            Control control = GetControl(name);
            string typeName = control.GetType().Name;
            bool add = true;

            switch (typeName)
            {
                case "ComboBox":
                case "Combo_Box":
                    ComboBox comboBox = (ComboBox)control;
                    if (index < 0 || index > comboBox.Items.Count)
                        index = comboBox.Items.Count;

                    // In a sorted list, this walks the entries that already match text;
                    // FindStringExact searches from after i and wraps, and the walk stops when it
                    // wraps back. i ends on the last match before the insert, so the search after
                    // inserting returns the new entry.
                    if (comboBox.Sorted)
                    {
                        // Example: with sorted items "a", "b", "b", "c" and text "b", the walk
                        // sets i to 1 and then 2; the next search wraps back to 1, so i stays at
                        // 2.
                        while (found < comboBox.Items.Count - 1)
                        {
                            found = comboBox.FindStringExact(text, i);
                            if (found == -1 || found <= i)
                                break;
                            i = found;
                        }
                    }

                    // Math.Sign maps any caseSensitive value to -1, 0 or 1, so callers may pass
                    // any negative or positive number.
                    switch (Math.Sign(caseSensitive))
                    {
                        case -1:
                            break;

                        case 0:
                            // The first match ignoring case wins, and index takes its position so
                            // the return value reports the existing entry.
                            found = comboBox.FindStringExact(text);
                            if (found >= 0)
                            {
                                index = found;
                                add = false;
                            }
                            break;

                        case 1:
                            found = comboBox.FindStringExact(text);
                            // FindStringExact ignores case, so each hit is checked for an exact
                            // match. The search stops once it wraps back or reaches the last item.
                            while (found >= 0)
                            {
                                // Example: with items "Apple" and "APPLE" and text "apple",
                                // neither passes the exact test, and the loop stops at the last
                                // item, so "apple" is inserted.
                                if (comboBox.Items[found].ToString() == text)
                                {
                                    index = found;
                                    add = false;
                                    break;
                                }
                                if (found == comboBox.Items.Count - 1)
                                    break;
                                next = comboBox.FindStringExact(text, found);
                                if (next <= found)
                                    break;
                                found = next;
                            }
                            break;
                    }
                    // When add is false nothing is inserted and the reused index is returned. For
                    // a sorted list the control places the entry in its own order, so the new
                    // position is found by searching after i instead of being taken from index.
                    if (add)
                        comboBox.Items.Insert(index, text);
                    if (comboBox.Sorted && add)
                        next = comboBox.FindStringExact(text, i);
                    else
                        next = index;
                    break;

                case "ListBox":
                case "List_Box":
                    // Same steps as the combo box branch, applied to a ListBox.
                    ListBox listBox = (ListBox)control;
                    if (index < 0 || index > listBox.Items.Count)
                        index = listBox.Items.Count;

                    if (listBox.Sorted)
                    {
                        while (found < listBox.Items.Count - 1)
                        {
                            found = listBox.FindStringExact(text, i);
                            if (found == -1 || found <= i)
                                break;
                            i = found;
                        }
                    }

                    switch (Math.Sign(caseSensitive))
                    {
                        case -1:
                            break;

                        case 0:
                            found = listBox.FindStringExact(text);
                            if (found >= 0)
                            {
                                index = found;
                                add = false;
                            }
                            break;

                        case 1:
                            found = listBox.FindStringExact(text);
                            while (found >= 0)
                            {
                                if (listBox.Items[found].ToString() == text)
                                {
                                    index = found;
                                    add = false;
                                    break;
                                }
                                if (found == listBox.Items.Count - 1)
                                    break;
                                next = listBox.FindStringExact(text, found);
                                if (next <= found)
                                    break;
                                found = next;
                            }
                            break;
                    }
                    if (add)
                        listBox.Items.Insert(index, text);
                    if (listBox.Sorted && add)
                        next = listBox.FindStringExact(text, i);
                    else
                        next = index;
                    break;

                case "CheckedListBox":
                case "CheckedList_Box":
                    CheckedListBox checkedlistBox = (CheckedListBox)control;
                    if (index < 0 || index > checkedlistBox.Items.Count)
                        index = checkedlistBox.Items.Count;

                    // The CheckedListBox branch has no duplicate check and always inserts. It
                    // loops until FindStringExact returns -1 or wraps back to i or before it.
                    if (checkedlistBox.Sorted)
                    {
                        while (true)
                        {
                            found = checkedlistBox.FindStringExact(text, i);
                            if (found == -1 || found <= i)
                                break;
                            i = found;
                        }
                    }
                    checkedlistBox.Items.Insert(index, text);

                    // The return value follows the combo box rule: a search after i when sorted,
                    // index otherwise.
                    if (checkedlistBox.Sorted)
                        next = checkedlistBox.FindStringExact(text, i);
                    else
                        next = index;
                    break;

                case "ListView":
                case "List_View":
                    ListView listView = (ListView)control;
                    if (index < 0 || index > listView.Items.Count)
                        index = listView.Items.Count;

                    string[] ary;
                    ListViewItem lvi;
                    // ListView text is split on '|' into the item text and then one subitem each,
                    // with at most Columns.Count pieces, or one piece when there are no columns.
                    // Extra '|' characters stay in the last piece. Example: "a|b|c" with 2
                    // columns gives "a" and "b|c".
                    ary = text.Split(new char[1] { '|' }, Math.Max(listView.Columns.Count, 1));
                    // A negative imageIndex, as set through ImageIndex, inserts the item with no
                    // image.
                    if (imageIndex < 0)
                        lvi = listView.Items.Insert(index, ary[0]);
                    else
                        lvi = listView.Items.Insert(index, ary[0], imageIndex);
                    // Each remaining piece becomes a subitem through SetText with column -1, which
                    // appends to the row's subitems. Example: "a|b|c" with three columns gives
                    // item text "a" and subitems "b" and "c".
                    for (i = 1; i < ary.Length; i++)
                        SetText(name, ary[i], index, -1);
                    next = lvi.Index;
                    break;

                default:
                    throw new Exception("The class " + typeName + " is not supported in Insert.");
            }
            return next;
        }

        /// <summary>
        /// Resolves name to a tree view; method only appears in the exception text. Only the exact
        /// type names TreeView and Tree_View pass, so any other type, including other TreeView
        /// subclasses, throws. With reset true, a Tree_View gets Reset() first. The callers that
        /// add, remove, move or load nodes pass true, and the others pass false.
        /// </summary>
        TreeView GetTreeView(string method, string name, bool reset)
        {
            Control control = GetControl(name);
            string typeName = control.GetType().Name;
            Tree_View tree_view = control as Tree_View;

            switch (typeName)
            {
                case "TreeView":
                    break;

                case "Tree_View":
                    if (reset)
                        tree_view.Reset();
                    break;

                default:
                    throw new Exception("The class " + typeName + " is not supported in " + method);
            }
            return (TreeView)control;
        }

        /// <summary>
        /// Moves the selection up to the selected node's parent. On a root node, or with nothing
        /// selected, the selection becomes null.
        /// </summary>
        public void SelectParentNode(string name)
        {
            TreeView treeView = GetTreeView("SelectParentNode", name, false);
            TreeNode tn = treeView.SelectedNode;
            if (tn != null)
                tn = tn.Parent;
            treeView.SelectedNode = tn;
        }

        /// <summary>
        /// Builds a node with the image pair set by ImageIndex, or with no images when imageIndex
        /// is negative.
        /// </summary>
        TreeNode NewTreeNode(string text)
        {
            TreeNode newTreeNode;
            if (imageIndex < 0)
                newTreeNode = new TreeNode(text);
            else
                newTreeNode = new TreeNode(text, imageIndex, selectedImageIndex);
            return newTreeNode;
        }

        /// <summary>
        /// Adds text as the last child of the selected node, or as the last root when nothing is
        /// selected, and then selects the new node. Because of this, repeated calls nest: appending
        /// "A" and then "B" to an empty tree makes B a child of A. SelectParentNode steps back out
        /// to add siblings.
        /// </summary>
        public void AppendNode(string name, string text)
        {
            TreeView treeView = GetTreeView("Append", name, true);
            TreeNode tn = treeView.SelectedNode;
            TreeNode selected = NewTreeNode(text);
            if (tn == null)
                treeView.Nodes.Add(selected);
            else
                tn.Nodes.Add(selected);
            treeView.SelectedNode = selected;
        }

        /// <summary>
        /// Places the new node directly before the selected node at the same level, or appends it
        /// to the roots when nothing is selected, and then selects it. Example: with roots X, Y, Z
        /// and Y selected, inserting "N" gives X, N, Y, Z with N selected.
        /// </summary>
        public void InsertNode(string name, string text)
        {
            TreeView treeView = GetTreeView("Insert", name, true);
            TreeNode tn = treeView.SelectedNode;
            TreeNode newTn = NewTreeNode(text);
            if (tn == null)
                treeView.Nodes.Add(newTn);
            else if (tn.Parent != null)
                tn.Parent.Nodes.Insert(tn.Index, newTn);
            else
                treeView.Nodes.Insert(tn.Index, newTn);

            treeView.SelectedNode = newTn;
        }

        public void RemoveNode(string name)
        {
            // VCWerror stays 1 when no node is selected; the removal and the Link call happen only
            // when a node is selected.
            VCWerror = 1;
            TreeView treeView = GetTreeView("Remove", name, true);
            TreeNode tn = treeView.SelectedNode;
            if (tn != null)
            {
                tn.Remove();
                // The link follows the selection that the removal leaves.
                Tree_View tree_view = treeView as Tree_View;
                if (tree_view != null) tree_view.Link();
                VCWerror = 0;
            }
        }

        /// <summary>
        /// Moves the selected node and its subtree by inserting a clone at the target position and
        /// then removing the original. TreeNode.Clone copies the whole subtree, and the clone
        /// becomes the selected node, so a TreeNode reference held from before no longer points
        /// into the tree. A move that cannot happen, such as Up on a first child, returns with
        /// VCWerror = 0; VCWerror is 1 only when nothing is selected.
        /// </summary>
        public void MoveNode(string name, string direction)
        {
            VCWerror = 1;
            TreeView treeView = GetTreeView("MoveNode", name, true);
            TreeNode tn = treeView.SelectedNode;
            if (tn == null)
                return;
            VCWerror = 0;

            TreeNode parent = tn.Parent;
            bool hasParent = (parent != null);
            int pos = 0;
            int maxItems;
            TreeNode newTn;

            switch (direction)
            {
                case "Down":
                    // The clone is inserted while the original is still in place, so it goes two
                    // places down. Example: with four siblings and the node at index 1, the clone
                    // goes in at 3, and removing the original leaves the clone at index 2. The
                    // last sibling gives pos = Count + 1 and returns without moving.
                    pos = tn.Index + 2;
                    if (hasParent)
                        maxItems = parent.Nodes.Count;
                    else
                        maxItems = treeView.Nodes.Count;
                    if (pos > maxItems)
                        return;
                    break;

                case "Up":
                    // Inserting before the previous sibling pushes the original down by one before
                    // it is removed. Example: a node at index 2 is cloned into index 1, the
                    // original shifts to 3, and it is then removed.
                    pos = tn.Index - 1;
                    if (pos < 0)
                        return;
                    break;

                case "Right":
                    // Right makes the node the last child of its previous sibling; a first child
                    // has no previous sibling and stays put.
                    if (tn.Index == 0)
                        return;
                    parent = tn.PrevNode;
                    pos = parent.Nodes.Count;
                    hasParent = true;
                    break;

                case "Left":
                    // Left makes the node the sibling that directly follows its current parent,
                    // among the grandparent's children or among the roots. Example: a child of a
                    // root R at index 0 becomes the root at index 1, right after R.
                    if (!hasParent)
                        return;
                    pos = parent.Index + 1;
                    parent = parent.Parent;
                    if (parent == null)
                        hasParent = false;
                    break;

                default:
                    throw new Exception("MoveNode does not recongise the direction " + direction);
            }
            newTn = (TreeNode)tn.Clone();
            if (hasParent)
                parent.Nodes.Insert(pos, newTn);
            else
                treeView.Nodes.Insert(pos, newTn);
            tn.Remove();
            treeView.SelectedNode = newTn;
        }

        /// <summary>
        /// Returns the string held in the node's TreeNodeData tag. VCWerror is 1 for a null node, 2
        /// for a node with no tag, and 0 otherwise. A null Data also gives "" with VCWerror = 0. A
        /// tag is expected to be a TreeNodeData holding a string, as SetNodeData stores it.
        /// </summary>
        string GetNodeData(TreeNode tn)
        {
            VCWerror = 1;
            if (tn == null)
                return "";
            VCWerror = 2;
            if (tn.Tag == null)
                return "";
            VCWerror = 0;
            Object data = ((TreeNodeData)tn.Tag).Data;
            return data == null ? "" : (string)data;
        }

        public string GetNodeData(string name)
        {
            TreeView treeView = GetTreeView("GetNodeData", name, false);
            return GetNodeData(treeView.SelectedNode);
        }

        /// <summary>
        /// Creates the TreeNodeData tag the first time a node gets data and reuses it afterwards,
        /// so later calls replace the value. The node must not be null; both callers ensure that.
        /// </summary>
        void SetNodeData(TreeNode tn, string data)
        {
            TreeNodeData tnd = null;
            if (tn.Tag == null)
            {
                tnd = new TreeNodeData();
                tn.Tag = tnd;
            }
            else
                tnd = (TreeNodeData)tn.Tag;
            tnd.Data = data;
        }

        public void SetNodeData(string name, string data)
        {
            VCWerror = 1;
            TreeView treeView = GetTreeView("SetNodeData", name, false);
            TreeNode tn = treeView.SelectedNode;
            if (tn == null)
                return;
            VCWerror = 0;
            SetNodeData(tn, data);
        }

        /// <summary>
        /// Reports the selected node's image pair, or -1 and -1 when nothing is selected.
        /// </summary>
        public void GetNodeImageIndex(string name, out int imageIndex, out int selectedImageIndex)
        {
            imageIndex = -1;
            selectedImageIndex = -1;
            TreeView treeView = GetTreeView("GetNodeImageIndex", name, false);
            TreeNode tn = treeView.SelectedNode;
            if (tn != null)
            {
                imageIndex = tn.ImageIndex;
                selectedImageIndex = tn.SelectedImageIndex;
                if (treeView.GetType().Name == "Tree_View")
                {
                    Tree_View tree_view = (Tree_View)treeView;
                    // A Tree_View with ChangeImageOnExpand shows an expanded node with children
                    // one image higher. The stored values are lowered by one to give the caller the
                    // collapsed image. SetNodeImageIndex and SaveNodes apply the same shift.
                    if (tree_view.ChangeImageOnExpand && tn.IsExpanded && tn.Nodes.Count > 0)
                    {
                        // Example: stored values 5 and 6 on an expanded parent are reported as 4
                        // and 5.
                        imageIndex--;
                        selectedImageIndex--;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the selected node's image pair, given as the collapsed images. When nothing is
        /// selected nothing changes and VCWerror is left as it was. For an expanded Tree_View
        /// parent with ChangeImageOnExpand, the values are raised by one, the reverse of
        /// GetNodeImageIndex, so reading them back returns what was set.
        /// </summary>
        public void SetNodeImageIndex(string name, int imageIndex, int selectedImageIndex)
        {
            TreeView treeView = GetTreeView("SetNodeImageIndex", name, false);
            TreeNode tn = treeView.SelectedNode;
            if (tn != null)
            {
                if (treeView.GetType().Name == "Tree_View")
                {
                    Tree_View tree_view = (Tree_View)treeView;
                    if (tree_view.ChangeImageOnExpand && tn.IsExpanded && tn.Nodes.Count > 0)
                    {
                        imageIndex++;
                        selectedImageIndex++;
                    }
                }
                tn.ImageIndex = imageIndex;
                tn.SelectedImageIndex = selectedImageIndex;
            }
        }

        /// <summary>
        /// Returns the selected node's TreeNode.FullPath, which joins the node texts from the root
        /// with the tree's PathSeparator. Gives "" with VCWerror = 1 when nothing is selected.
        /// </summary>
        public string GetNodeFullPath(string name)
        {
            VCWerror = 1;
            TreeView treeView = GetTreeView("GetNodeFullPath", name, false);
            TreeNode tn = treeView.SelectedNode;
            if (tn == null)
                return "";
            VCWerror = 0;
            return tn.FullPath;
        }

        /// <summary>
        /// Searches nodes depth first in display order and returns the first node whose FullPath
        /// equals fullPath, or null. Siblings with the same text share a FullPath, so the one that
        /// comes first in this order is found.
        /// </summary>
        static TreeNode NodeFromFullPath(TreeNodeCollection nodes, string fullPath)
        {
            foreach (TreeNode tn in nodes)
            {
                if (tn.FullPath == fullPath)
                    return tn;
                if (tn.Nodes != null)
                {
                    TreeNode found = NodeFromFullPath(tn.Nodes, fullPath);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects the node found by NodeFromFullPath; a path with no match clears the selection.
        /// </summary>
        public void SelectNode(string name, string fullPath)
        {
            TreeView treeView = GetTreeView("SelectNode", name, false);
            treeView.SelectedNode = NodeFromFullPath(treeView.Nodes, fullPath);
        }

        /// <summary>
        /// Reads one state of the selected node, chosen by keyword. With nothing selected it
        /// returns false with VCWerror = 1; an unknown keyword throws.
        /// </summary>
        public bool IsNodeState(string name, string state)
        {
            VCWerror = 1;
            TreeView treeView = GetTreeView("IsNodeState", name, false);
            TreeNode tn = treeView.SelectedNode;
            if (tn == null)
                return false;
            VCWerror = 0;
            bool trueFalse = false;
            switch (state)
            {
                case "Checked":
                    trueFalse = tn.Checked;
                    break;

                case "Editing":
                    trueFalse = tn.IsEditing;
                    break;

                case "Expanded":
                    trueFalse = tn.IsExpanded;
                    break;

                case "Selected":
                    trueFalse = tn.IsSelected;
                    break;

                case "Visible":
                    trueFalse = tn.IsVisible;
                    break;

                default:
                    throw new Exception("IsNodeState does not recognise the state " + state);
            }
            return trueFalse;
        }

        public void SetNodeState(string name, string state)
        {
            SetNodeState(name, state, true);
        }

        /// <summary>
        /// Changes one state of the selected node. Only Checked, Expanded and Visible are accepted
        /// here. Visible ignores isTrue and calls EnsureVisible, which expands the node's ancestors
        /// and scrolls it into view. With nothing selected, VCWerror is 1 and nothing changes.
        /// </summary>
        public void SetNodeState(string name, string state, bool isTrue)
        {
            VCWerror = 1;
            TreeView treeView = GetTreeView("SetNodeState", name, false);
            TreeNode tn = treeView.SelectedNode;
            if (tn == null)
                return;
            VCWerror = 0;
            switch (state)
            {
                case "Checked":
                    tn.Checked = isTrue;
                    break;

                case "Expanded":
                    if (isTrue)
                        tn.Expand();
                    else
                        tn.Collapse();
                    break;

                case "Visible":
                    tn.EnsureVisible();
                    break;

                default:
                    throw new Exception("SetNodeState does not recognise the state " + state);
            }
        }
        
        /// <summary>
        /// Adds the node described by line under the right ancestor of the previously added node
        /// and selects it. It returns the node only when the flags mark it as the one to select.
        /// The fields are text|level|flags|imageIndex|selectedImageIndex|data, and the split stops
        /// at six pieces so data may itself contain '|'. A line needs at least text and level: with
        /// no '|', ary[1] does not exist and the read throws, which LoadTree reports as VCWerror =
        /// 1.
        /// </summary>
        TreeNode LoadNode(TreeView treeView, string line, ref int level)
        {
            TreeNode tn = treeView.SelectedNode;            
            string[] ary;
            int nodeLevel;
            int flags;
            int pieces;
            TreeNode newTn;
            
            ary = line.Split(new char[1] {'|'}, 6);
            pieces = ary.Length;
            int imgIdx = -1;
            int selImgIdx = -1;
            // Missing image fields stay -1, which creates a node without images, and a missing or
            // negative selected image falls back to the normal image. Example: "A|0|0|3" gives
            // images 3 and 3.
            if (pieces > 4)
                selImgIdx = ToInteger(ary[4]);
            if (pieces > 3)
                imgIdx = ToInteger(ary[3]);
            if (selImgIdx < 0)
                selImgIdx = imgIdx;

            // level holds the depth of the previously added node, which is the selected node. The
            // loop climbs one parent per step until level drops below nodeLevel, leaving tn as the
            // parent for the new depth. Example: lines "A|0", "B|1", "C|1", "D|0" make A and D
            // roots and B and C children of A; for D the loop climbs from C to A and then to null.
            nodeLevel = ToInteger(ary[1]);
            while (level >= nodeLevel)
            {
                if (tn != null)
                    tn = tn.Parent;
                level--;
            }
            level = nodeLevel;
            if (imgIdx < 0)
                newTn = new TreeNode(ary[0]);
            else
                newTn = new TreeNode(ary[0], imgIdx, selImgIdx);
            if (pieces > 5)
                SetNodeData(newTn, ary[5]);
            if (tn == null)
                treeView.Nodes.Add(newTn);
            else
                tn.Nodes.Add(newTn);
            treeView.SelectedNode = newTn;
            // The flag bits match SaveNodes: 1 queues the node in tmpList for expansion after
            // loading, 2 checks it, and 4 marks it as the node to select at the end. Expansion is
            // deferred because LoadTree collapses the whole tree once all lines are read.
            flags = 0;
            if (pieces > 2)
                flags = ToInteger(ary[2]);
            if ((flags & 1) != 0)
                tmpList.Add(newTn);
            if ((flags & 2) != 0)
                newTn.Checked = true;
            if ((flags & 4) != 0)
                return newTn;
            return null;
        }
        
        /// <summary>
        /// Loads from the file name stored under "#FileName" through GetStringData, and throws when
        /// there is none.
        /// </summary>
        public void LoadTree(string name)
        {
            string fileName = GetStringData("#FileName");
            if (fileName == null)
                throw new Exception("LoadTree error:This Dialog does not have an associated file name.");
            LoadTree(name, fileName);
        }

        /// <summary>
        /// Replaces the tree's nodes with those read from fileName, one LoadNode call per line. It
        /// then collapses everything, expands the nodes flagged as expanded, and selects the last
        /// node flagged as selected. isLoaded is held false while loading and restored afterwards,
        /// also after a failure. Any exception from opening, reading or a malformed line is caught
        /// and sets VCWerror = 1.
        /// </summary>
        public void LoadTree(string name, string fileName)
        {
            VCWerror = 0;

            bool wasLoaded = isLoaded;
            isLoaded = false;
            string line;
            TreeNode tn;
            TreeNode selected = null;
            TreeView treeView = GetTreeView("LoadTree", name, true);
            StreamReader stream = null;
            try
            {
                stream = new StreamReader(fileName);
                // BeginUpdate follows a successful open, so a non-null stream in the catch also
                // means BeginUpdate was called, and EndUpdate is paired with it there.
                treeView.BeginUpdate();
                // The nodes are cleared inside the try, so an unreadable file leaves VCWerror = 1.
                // A failure after this point may leave the tree partly built; the catch then ends
                // the suspended updates and closes the file.
                treeView.Nodes.Clear();
                // Clearing the selection makes the first line's node a root, because LoadNode
                // starts from SelectedNode.
                treeView.SelectedNode = null;
                int level = 0;
                if (tmpList == null)
                    tmpList = new ArrayList();

                while (true)
                {
                    line = stream.ReadLine();
                    if (line == null)
                        break;
                    tn = LoadNode(treeView, line, ref level);
                    if (tn != null)
                        selected = tn;
                }
                // CollapseAll runs before the queued nodes are expanded, so only nodes saved as
                // expanded end up open. EnsureVisible then opens the selected node's ancestors if
                // needed.
                treeView.CollapseAll();
                foreach (TreeNode tnt in tmpList)
                    tnt.Expand();
                // Emptying tmpList lets the next load start without nodes from this one.
                tmpList.Clear();
                treeView.SelectedNode = selected;
                if (selected != null)
                    selected.EnsureVisible();

                treeView.EndUpdate();
                stream.Close();
            }
            catch
            {
                VCWerror = 1;
                if (stream != null)
                {
                    treeView.EndUpdate();
                    stream.Close();
                }
            }

            isLoaded = wasLoaded;
        }
        
        /// <summary>
        /// Writes each node in nodes followed by its subtree, depth first, one line per node in the
        /// format LoadNode reads. The level++ before each recursion pairs with the level-- at the
        /// end of each call, so siblings share a level and a leaf's nested call only undoes its
        /// increment. Example: in a plain TreeView, an expanded and selected node "Docs" at depth 1
        /// with images 2 and 3 and data "x" is written as "Docs|1|5|2|3|x".
        /// </summary>
        void SaveNodes(TreeNodeCollection nodes, StreamWriter stream, ref int level)
        {
            string line;
            string delim = "|";
            int flags;
            int selImgIdx;
            int imgIdx;

            foreach (TreeNode tn in nodes)
            {
                flags = 0;
                if (tn.IsExpanded)
                    flags = 1;
                if (tn.Checked)
                    flags |= 2;
                if (tn.IsSelected)
                    flags |= 4;
                imgIdx = tn.ImageIndex;
                selImgIdx = tn.SelectedImageIndex;
                if (tn.TreeView.GetType().Name == "Tree_View")
                {
                    Tree_View tree_view = (Tree_View)tn.TreeView;
                    if (tree_view.ChangeImageOnExpand && tn.IsExpanded && tn.Nodes.Count > 0)
                    {
                        imgIdx--;
                        selImgIdx--;
                    }
                }

                // The data goes last, matching LoadNode's six-piece split; a node without data
                // writes an empty last field.
                line = tn.Text + delim + level.ToString() + delim + flags.ToString() + delim + imgIdx.ToString()
                          + delim + selImgIdx.ToString() + delim + GetNodeData(tn);
                stream.WriteLine(line);

                if (tn.Nodes != null)
                {
                    level++;
                    SaveNodes(tn.Nodes, stream, ref level);
                }
            }
            level--;
        }

        /// <summary>
        /// Saves to the file name stored under "#FileName" through GetStringData, and throws when
        /// there is none.
        /// </summary>
        public void SaveTree(string name)
        {
            string fileName = GetStringData("#FileName");
            if (fileName == null)
                throw new Exception("SaveTree error:This Dialog does not have an associated file name.");
            SaveTree(name, fileName);
        }

        /// <summary>
        /// Writes the tree starting at depth 0. new StreamWriter(fileName) replaces any existing
        /// content of the file, and errors from opening or writing are not caught here.
        /// </summary>
        public void SaveTree(string name, string fileName)
        {
            TreeView treeView = GetTreeView("SaveTree", name, false);
            StreamWriter stream = new StreamWriter(fileName);
            int level = 0;
            SaveNodes(treeView.Nodes, stream, ref level);
            stream.Close();
        }
        
        public void ExpandAll(string name, bool expand)
        {
            TreeView treeView = GetTreeView("ExpandAll", name, false);
            if (expand)
                treeView.ExpandAll();
            else
                treeView.CollapseAll();
        }

        /// <summary>
        /// Replaces one entry by position. This is line index of a text box, item index of a combo,
        /// list or checked list box, the text of list view item index, or the text of the Tree_View
        /// node from NodeFromIndex. An index at or past the end sets VCWerror = 1 and changes
        /// nothing. Rich text boxes and plain tree views are not in the switch and throw.
        /// </summary>
        public void SetText(string name, string text, int index)
        {
            VCWerror = 0;
            Control control = GetControl(name);
            string typeName = control.GetType().Name;

            switch (typeName)
            {
                case "TextBox":
                case "Text_Box":
                    TextBox textBox = (TextBox)control;
                    if (index < textBox.Lines.Length)
                    {
                        // Lines returns the text as a separate array, so the changed array is
                        // assigned back to update the box.
                        string[] lines = textBox.Lines;
                        lines[index] = text;
                        textBox.Lines = lines;
                    }
                    else
                        VCWerror = 1;
                    break;

                case "ComboBox":
                case "Combo_Box":
                    ComboBox comboBox = (ComboBox)control;
                    if (index < comboBox.Items.Count)
                        comboBox.Items[index] = text;
                    else
                        VCWerror = 1;
                    break;

                case "ListBox":
                case "List_Box":
                    ListBox listBox = (ListBox)control;
                    if (index < listBox.Items.Count)
                        listBox.Items[index] = text;
                    else
                        VCWerror = 1;
                    break;

                case "CheckedListBox":
                case "CheckedList_Box":
                    CheckedListBox checkedListBox = (CheckedListBox)control;
                    if (index < checkedListBox.Items.Count)
                        checkedListBox.Items[index] = text;
                    else
                        VCWerror = 1;
                    break;

                case "ListView":
                case "List_View":
                    ListView listView = (ListView)control;
                    if (index < listView.Items.Count)
                        listView.Items[index].Text = text;
                    else
                        VCWerror = 1;
                    break;

                case "Tree_View":
                    Tree_View tree_view = (Tree_View)control;
                    TreeNode tn = tree_view.NodeFromIndex(tree_view.Nodes, index);
                    if (tn != null)
                        tn.Text = text;
                    else
                        VCWerror = 1;
                    break;

                default:
                    throw new Exception("The class " + typeName + " is not supported in SetText with index.");
            }
        }

        /// <summary>
        /// Writes one list view cell, where column 0 is the item text. VCWerror is 1 for a row past
        /// the end, 2 for a column beyond Columns.Count, and 3 for a column more than one past the
        /// row's last subitem. A column equal to the subitem count, or any negative column, appends
        /// a new subitem instead. Example: a row with item text and one subitem has two subitems,
        /// so column 1 overwrites, column 2 appends, and column 3 gives VCWerror = 3 when the list
        /// has at least three columns.
        /// </summary>
        public void SetText(string name, string text, int row, int column)
        {
            VCWerror = 0;
            Control control = GetControl(name);
            string typeName = control.GetType().Name;

            switch (typeName)
            {
                case "ListView":
                case "List_View":
                    ListView listView = (ListView)control;
                    // len is read only when the row exists, so an out-of-range row reaches the
                    // VCWerror = 1 branch instead of throwing.
                    int len = row < listView.Items.Count ? listView.Items[row].SubItems.Count : 0;
                    if (row >= listView.Items.Count)
                    {
                        VCWerror = 1;
                    }
                    else if (column > listView.Columns.Count)
                    {
                        VCWerror = 2;
                    }
                    else if (column > len)
                    {
                        VCWerror = 3;
                    }
                    else if (column == len)
                        column = -1;

                    if (VCWerror == 0)
                    {
                        if (column < 0)
                            listView.Items[row].SubItems.AddRange(new string[1] { text });
                        else
                            listView.Items[row].SubItems[column].Text = text;
                    }
                    break;

                default:
                    throw new Exception("The class " + typeName + " is not supported in SetText with row and column.");
            }
        }

        /// <summary>
        /// Empties the named control: the text of a text box or rich text box, the items of a
        /// combo, list or checked list box or list view, or all nodes of a tree view, whose
        /// selection is also cleared. Other types throw.
        /// </summary>
        public void Clear(string name)
        {
            Control control = GetControl(name);
            string typeName = control.GetType().Name;

            switch (typeName)
            {
                case "TextBox":
                case "Text_Box":
                    TextBox textBox = (TextBox)control;
                    textBox.Clear();
                    break;

                case "RichTextBox":
                case "RichText_Box":
                    RichTextBox richTextBox = (RichTextBox)control;
                    richTextBox.Clear();
                    break;

                case "ComboBox":
                case "Combo_Box":
                    ComboBox comboBox = (ComboBox)control;
                    comboBox.Items.Clear();
                    break;

                case "ListBox":
                case "List_Box":
                    ListBox listBox = (ListBox)control;
                    listBox.Items.Clear();
                    break;

                case "CheckedListBox":
                case "CheckedList_Box":
                    CheckedListBox checkedListBox = (CheckedListBox)control;
                    checkedListBox.Items.Clear();
                    break;

                case "ListView":
                case "List_View":
                    ListView listView = (ListView)control;
                    listView.Items.Clear();
                    break;

                case "TreeView":
                case "Tree_View":
                    TreeView treeView = (TreeView)control;
                    treeView.Nodes.Clear();
                    treeView.SelectedNode = null;
                    break;

                default:
                    throw new Exception("The class " + typeName + " is not supported in Clear.");
            }
        }

        /// <summary>
        /// Removes the item, or the Tree_View node from NodeFromIndex, at index. The control is
        /// looked up before the index is checked. A negative index then gives VCWerror = 2 and
        /// removes nothing, and an index at or past the end gives VCWerror = 1. Text boxes and
        /// plain tree views are not in the switch and throw.
        /// </summary>
        public void Remove(string name, int index)
        {
            Control control = GetControl(name);
            VCWerror = 2;
            if (index < 0)
                return;
            VCWerror = 0;
            string typeName = control.GetType().Name;

            switch (typeName)
            {
                case "ComboBox":
                case "Combo_Box":
                    ComboBox comboBox = (ComboBox)control;
                    if (index < comboBox.Items.Count)
                        comboBox.Items.RemoveAt(index);
                    else
                        VCWerror = 1;
                    break;

                case "ListBox":
                case "List_Box":
                    ListBox listBox = (ListBox)control;
                    if (index < listBox.Items.Count)
                        listBox.Items.RemoveAt(index);
                    else
                        VCWerror = 1;
                    break;

                case "CheckedListBox":
                case "CheckedList_Box":
                    CheckedListBox checkedListBox = (CheckedListBox)control;
                    if (index < checkedListBox.Items.Count)
                        checkedListBox.Items.RemoveAt(index);
                    else
                        VCWerror = 1;
                    break;

                case "ListView":
                case "List_View":
                    ListView listView = (ListView)control;
                    if (index < listView.Items.Count)
                        listView.Items.RemoveAt(index);
                    else
                        VCWerror = 1;
                    break;

                case "Tree_View":
                    Tree_View tree_view = (Tree_View)control;
                    TreeNode tn = tree_view.NodeFromIndex(tree_view.Nodes, index);
                    if (tn != null)
                        tn.Remove();
                    else
                        VCWerror = 1;
                    break;

                default:
                    throw new Exception("The class " + typeName + " is not supported in RemoveAt.");
            }
        }
    }
}
