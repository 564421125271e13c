/*
 * Static helpers for a tree of checked CheckedListBox items, with one top-level node per box that
 * has checked items, named after its tab. A single static list, shared process-wide, stores which
 * top-level nodes were open. A caller runs StateNodes, then CreateTree, then ExpandCurrentTreeNode
 * and ExpandTreeNodes, because CreateTree clears the tree. DeleteNode unchecks one item or a whole
 * box after confirmation and leaves rebuilding to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SYREDOR.Forms.TreeViews
{
    public static class TreeViewVLS
    {
        /// <summary>
        /// Texts of the top-level nodes that were open before the last rebuild; the list is public
        /// and static, so any code can change it.
        /// </summary>
        public static List<string> expandedNodes = new List<string>();
        public static void StateNodes(TreeView treeViewForVLS)
        {
            // After the clear, the list holds each expanded top-level node's text exactly once.
            expandedNodes.Clear();
            for (int i = 0; i < treeViewForVLS.Nodes.Count; i++)
            {
                if (treeViewForVLS.Nodes[i].IsExpanded)
                {
                    if (!expandedNodes.Contains(treeViewForVLS.Nodes[i].Text))
                    {
                        expandedNodes.Add(treeViewForVLS.Nodes[i].Text);
                    }
                }
                else
                {
                    if (treeViewForVLS.Nodes.Count > 0)
                    {
                        if (expandedNodes.Contains(treeViewForVLS.Nodes[i].Text))
                        {
                            expandedNodes.Remove(treeViewForVLS.Nodes[i].Text);
                        }
                    }
                }
            }
        }

        public static void CreateTree(List<CheckedListBox> allVlsCheckedListBoxs, TabControl tabControl, TreeView treeViewForVLS)
        {
            treeViewForVLS.Nodes.Clear();
            var tabs = tabControl.TabPages;
            for (int i = 0; i < allVlsCheckedListBoxs.Count; i++)
            {
                if (allVlsCheckedListBoxs[i].CheckedItems.Count > 0)
                {
                    var checkedListBoxCount = allVlsCheckedListBoxs[i].CheckedItems.Count;
                    var checkedListBox = allVlsCheckedListBoxs[i].CheckedItems;
                    // Each Replace removes every occurrence of the character it names.
                    // ExpandCurrentTreeNode and DeleteNode strip text with the same chain, so
                    // their comparisons line up with these node names.
                    var newstr = tabs[i].Text.Replace(" ", "").Replace(" ", "").Replace(" ", "");
                    TreeNode parrentNode = new TreeNode(newstr);
                    // The node is attached before its children are created; only boxes with
                    // checked items get one.
                    treeViewForVLS.Nodes.Add(parrentNode);
                    for (int j = 0; j < checkedListBoxCount; j++)
                    {
                        TreeNode childNode = new TreeNode(checkedListBox[j].ToString());
                        parrentNode.Nodes.Add(childNode);
                    }
                }
            }
        }

        public static void ExpandTreeNodes(TreeView treeViewForVLS)
        {
            for (int i = 0; i < treeViewForVLS.Nodes.Count; i++)
            {
                if (expandedNodes.Count > 0)
                {
                    if (expandedNodes.Contains(treeViewForVLS.Nodes[i].Text))
                    {
                        treeViewForVLS.Nodes[i].Expand();
                    }
                }
            }
        }

        public static void ExpandCurrentTreeNode(TabControl tabControl, TreeView treeViewForVLS)
        {
            var currentTab = tabControl.SelectedTab;
            for (int i = 0; i < treeViewForVLS.Nodes.Count; i++)
            {
                if (currentTab.Text.Replace(" ", "").Replace(" ", "").Replace(" ", "") == treeViewForVLS.Nodes[i].Text)
                {
                    treeViewForVLS.Nodes[i].Expand();
                }
            }
        }

        public static void DeleteNode(object sender, TreeNodeMouseClickEventArgs e, ContextMenuStrip contextMenu, List<CheckedListBox> allVlsCheckedListBoxs)
        {
            if (e.Button == MouseButtons.Right)
            {
                // The context menu must not be null, because it is dereferenced directly.
                contextMenu.Items.Clear();
                var nodeText = e.Node.Text;
                if (nodeText.StartsWith("ВЛС"))
                {
                    DialogResult dr = MessageBox.Show("Удалить узел " + nodeText + "?", "Подтверждение действия", MessageBoxButtons.YesNo);
                    if (dr != DialogResult.Yes) return;
                }
                else
                {
                    DialogResult dr = MessageBox.Show("Удалить сигнал " + nodeText + "?", "Подтверждение действия", MessageBoxButtons.YesNo);
                    if (dr != DialogResult.Yes) return;
                }
                // Each box's parent control text, stripped the same way, is compared with the node
                // text. A match uncheck every item in that box and ends the loop.
                for (int i = 0; i < allVlsCheckedListBoxs.Count; i++)
                {
                    if (nodeText == allVlsCheckedListBoxs[i].Parent.Text.Replace(" ", "").Replace(" ", "").Replace(" ", ""))
                    {
                        for (int j = 0; j < allVlsCheckedListBoxs[i].Items.Count; j++)
                        {
                            allVlsCheckedListBoxs[i].SetItemChecked(j, false);
                        }
                        break;
                    }
                    else if (e.Node.Parent != null)
                    {
                        int index = int.Parse(new string(e.Node.Parent.Text.Where(c => char.IsDigit(c)).ToArray())) - 1;
                        for (int j = 0; j < allVlsCheckedListBoxs[index].Items.Count; j++)
                        {
                            if (nodeText == allVlsCheckedListBoxs[index].Items[j].ToString())
                            {
                                allVlsCheckedListBoxs[index].SetItemChecked(j, false);
                                break;
                            }
                        }
                    }
                    else continue;
                }
            }
        }
    }
}
