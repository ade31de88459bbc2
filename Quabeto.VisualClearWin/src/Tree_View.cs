/*
 * Extends the Windows Forms tree view so that each node carries a number, assigned depth-first in
 * display order and kept in its TreeNodeData tag. It keeps a host integer, reached through pValue,
 * equal to the selected node's number. Numbering is lazy: Reset marks it stale, and the next Load,
 * NodeFromIndex or Val call renumbers the whole tree. Selection changes, whether from the user or
 * through Val, flow into Link, which writes the number and notifies Dlg. Expanding and collapsing
 * a node can also move its image indexes by one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quabeto.VisualClearWin
{
    [ToolboxBitmap(typeof(TreeView))]
    public class Tree_View : TreeView
    {
        internal bool autoRefresh=false;
        private Container components = null;
        internal Dialog Dlg = null;
        private Pivot pivoted=Pivot.None;
        private bool changeImageOnExpand=true;
        /// <summary>
        /// A value of -1 means the numbers are stale; after Load it holds how many nodes were
        /// numbered.
        /// </summary>
        private int count=-1;
        internal unsafe int* pValue=null;
        public Tree_View()
        {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(ControlAfterSelect);
            this.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(ControlAfterCollapse);
            this.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(ControlAfterExpand);
        }
        internal void Reset()
        {
            count = -1;
        }
        internal void Load()
        {
            // Load does nothing while count is 0 or more, so after nodes are added, removed or
            // moved, Reset must run first or the old numbers stay in use.
            if (count < 0)
            {
                count = 0;
                AddIndexes(this.Nodes);
            }
        }
        private void AddIndexes(TreeNodeCollection nodes)
        {
            foreach (TreeNode nd in nodes)
            {
                if (nd.Tag == null) nd.Tag = new TreeNodeData();
                TreeNodeData td = (TreeNodeData)nd.Tag;
                // Numbering is pre-order, so a parent gets its number before its children. For
                // roots A (with children B and C) and D, this gives A=0, B=1, C=2, D=3, and count
                // ends at 4.
                td.Index = count++;
                if (nd.Nodes != null) AddIndexes(nd.Nodes);
            }
        }
        internal TreeNode NodeFromIndex(TreeNodeCollection nodes, int index)
        {
            Load();
            if (index < 0) return null;
            foreach (TreeNode nd in nodes)
            {
                // The cast relies on Load having given every node a TreeNodeData tag; a tag of any
                // other type throws here.
                if (((TreeNodeData)nd.Tag).Index == index) return nd;
                if (nd.Nodes != null)
                {
                    TreeNode nd2 = NodeFromIndex(nd.Nodes, index);
                    if (nd2 != null) return nd2;
                }
            }
            return null;
        }
        private void ControlAfterSelect(object sender, TreeViewEventArgs e)
        {
            Link();
        }
        /// <summary>
        /// Copies the selection into the host's integer, with -1 for none, then tells the dialog
        /// that the value changed. The tree is numbered anew first, because the selection may be
        /// a node that was just added (AppendNode, InsertNode, MoveNode, LoadTree) and has no
        /// number yet.
        /// </summary>
        internal unsafe void Link()
        {
            if (pValue != null)
            {
                Reset();
                *pValue = Val;
                // Dlg is used without a check, so it must be set whenever pValue is.
                Dlg.RefreshInteger(pValue);
            }
        }
        private void ControlAfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (changeImageOnExpand)
            {
                // Collapsing undoes the step taken on expand, so a node drawn with image 4 shows 5
                // while open and 4 again once closed.
                e.Node.ImageIndex--;
                e.Node.SelectedImageIndex--;
            }
        }
        private void ControlAfterExpand(object sender, TreeViewEventArgs e)
        {
            if (changeImageOnExpand)
            {
                e.Node.ImageIndex++;
                e.Node.SelectedImageIndex++;
            }
        }
        internal int Val
        {
            get
            {
                this.Load();
                return this.SelectedNode == null ? -1 : ((TreeNodeData)(this.SelectedNode.Tag)).Index;
            }
            set
            {
                this.Load();
                // With four nodes, a value of 4 or -1 clears the selection and 2 selects the third
                // node in pre-order; Link then refreshes the host value either way.
                if (value >= count || value < 0) SelectedNode = null; else SelectedNode = NodeFromIndex(Nodes, value);
                Link();
            }
        }
        [Category("Data"), Description("Set to Full, Horizontal or Vertical for automatic resizing when the parent is resized."), DefaultValue(Pivot.None)]
        public Pivot Pivoting
        {
            set
            {
                this.pivoted = value;
            }
            get
            {
                return this.pivoted;
            }
        }
        [Category("Data"), DefaultValue(true), Description("Automatically advances the image index when expanding a node.")]
        public bool ChangeImageOnExpand
        {
            get
            {
                return changeImageOnExpand;
            }
            set
            {
                changeImageOnExpand = value;
            }
        }
    }
}
