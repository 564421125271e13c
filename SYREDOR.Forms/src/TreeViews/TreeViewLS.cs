/*
 * Static helpers that build, save and restore a tree of grid rows, for callers that keep their own
 * controls. Two static lists, expandedNodesOR and expandedNodesAND, store the open top-level node
 * texts of two separate trees, and each is shared by every caller in the process. A caller is
 * expected to run the matching StateNodes method, then CreateTree, then ExpandCurrentTreeNode and
 * the matching ExpandTreeNodes method, because CreateTree clears the tree's nodes. DeleteNode
 * marks grid rows as "Нет" after a confirmation but does not rebuild the tree itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SYREDOR.Forms.TreeViews
{
    public static class TreeViewLS
    {
        /// <summary>
        /// Open-node texts for the tree handled by StateNodesOR and ExpandTreeNodesOR; the list is
        /// static and public, so any code can change it.
        /// </summary>
        public static List<string> expandedNodesOR = new List<string>();
        /// <summary>
        /// Same role as expandedNodesOR, for the tree handled by StateNodesAND and
        /// ExpandTreeNodesAND.
        /// </summary>
        public static List<string> expandedNodesAND = new List<string>();
        public static void CreateTree(List<DataGridView> dataGridsView, TabControl tabControl, TreeView treeView)
        {
            treeView.Nodes.Clear();
            var tabs = tabControl.TabPages;
            for (int j = 0; j < dataGridsView.Count; j++)
            {
                int counter = 0;
                // Grid j is named after tab page j, so the tab control needs at least as many
                // pages as there are grids.
                TreeNode parrentNode = new TreeNode(tabs[j].Text);
                for (int i = 0; i < dataGridsView[j].RowCount; i++)
                {
                    // Only the exact spellings "Нет" and "НЕТ" are excluded, so other casings such
                    // as "нет" still appear. Cells 0 and 1 of every row must hold a value.
                    if (dataGridsView[j].Rows[i].Cells[1].Value.ToString() != "Нет" && dataGridsView[j].Rows[i].Cells[1].Value.ToString() != "НЕТ")
                    {
                        counter++;
                        // The tab node is added only on the first kept row, so a grid with nothing
                        // kept produces no node.
                        if (counter == 1)
                        {
                            treeView.Nodes.Add(parrentNode);
                        }
                        TreeNode childNode = new TreeNode(dataGridsView[j].Rows[i].Cells[0].Value + " (" + dataGridsView[j].Rows[i].Cells[1].Value + ")");
                        // Name keeps the bare cell 0 text for DeleteNode to match rows against.
                        childNode.Name = dataGridsView[j].Rows[i].Cells[0].Value.ToString();
                        parrentNode.Nodes.Add(childNode);
                    }
                }
            }
        }

        public static void ExpandCurrentTreeNode(TabControl tabControl, TreeView treeView)
        {
            var currentTab = tabControl.SelectedTab;
            for (int i = 0; i < treeView.Nodes.Count; i++)
            {
                if (currentTab.Text == treeView.Nodes[i].Text)
                {
                    treeView.Nodes[i].Expand();
                }
            }
        }

        public static void ExpandTreeNodesOR(TreeView treeView)
        {
            for (int i = 0; i < treeView.Nodes.Count; i++)
            {
                if (expandedNodesOR.Count > 0)
                {
                    if (expandedNodesOR.Contains(treeView.Nodes[i].Text))
                    {
                        treeView.Nodes[i].Expand();
                    }
                }
            }
        }

        public static void ExpandTreeNodesAND(TreeView treeView)
        {
            for (int i = 0; i < treeView.Nodes.Count; i++)
            {
                if (expandedNodesAND.Count > 0)
                {
                    if (expandedNodesAND.Contains(treeView.Nodes[i].Text))
                    {
                        treeView.Nodes[i].Expand();
                    }
                }
            }
        }

        public static void StateNodesOR(TreeView treeView)
        {
            // After the clear, the list holds each expanded top-level node's text exactly once.
            expandedNodesOR.Clear();
            for (int i = 0; i < treeView.Nodes.Count; i++)
            {
                if (treeView.Nodes[i].IsExpanded)
                {
                    if (!expandedNodesOR.Contains(treeView.Nodes[i].Text))
                    {
                        expandedNodesOR.Add(treeView.Nodes[i].Text);
                    }
                }
                else
                {
                    if (treeView.Nodes.Count > 0)
                    {
                        if (expandedNodesOR.Contains(treeView.Nodes[i].Text))
                        {
                            expandedNodesOR.Remove(treeView.Nodes[i].Text);
                        }
                    }
                }
            }
        }

        public static void StateNodesAND(TreeView treeView)
        {
            expandedNodesAND.Clear();
            for (int i = 0; i < treeView.Nodes.Count; i++)
            {
                if (treeView.Nodes[i].IsExpanded)
                {
                    if (!expandedNodesAND.Contains(treeView.Nodes[i].Text))
                    {
                        expandedNodesAND.Add(treeView.Nodes[i].Text);
                    }
                }
                else
                {
                    if (treeView.Nodes.Count > 0)
                    {
                        if (expandedNodesAND.Contains(treeView.Nodes[i].Text))
                        {
                            expandedNodesAND.Remove(treeView.Nodes[i].Text);
                        }
                    }
                }
            }
        }

        public static void DeleteNode(object sender, TreeNodeMouseClickEventArgs e, ContextMenuStrip contextMenu,  List<DataGridView> dataGridsView)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Unlike the instance classes, the context menu is dereferenced directly here, so
                // it must not be null.
                contextMenu.Items.Clear();
                string textBox = e.Node.Text;
                string nodeName = e.Node.Name;
                if (textBox.StartsWith("ЛС"))
                {
                    DialogResult dr = MessageBox.Show("Удалить узел " + textBox + "?", "Подтверждение действия", MessageBoxButtons.YesNo);
                    if (dr != DialogResult.Yes) return;
                    // All digits of the node text are joined and reduced by one, so "ЛС 3" gives
                    // 2. Above 7 the index drops by eight, so "ЛС 12" gives 11, then 3.
                    int index = int.Parse(new string(e.Node.Text.Where(c => char.IsDigit(c)).ToArray())) - 1;
                    if (index > 7) index -= 8;
                    for (int i = 0; i < dataGridsView[index].RowCount; i++)
                    {
                        dataGridsView[index].Rows[i].Cells[1].Value = "Нет";
                    }
                }
                else
                {
                    DialogResult dr = MessageBox.Show("Удалить сигнал " + textBox + "?", "Подтверждение действия", MessageBoxButtons.YesNo);
                    if (dr != DialogResult.Yes) return;
                    // A signal node takes its grid index from its parent node's text, using the
                    // same digit rule and fold.
                    int index = int.Parse(new string(e.Node.Parent.Text.Where(c => char.IsDigit(c)).ToArray())) - 1;
                    if (index > 7) index -= 8;
                    for (int i = 0; i < dataGridsView[index].RowCount; i++)
                    {
                        // Names are compared exactly, with no whitespace removal, and only the
                        // first matching row is marked.
                        if (nodeName == dataGridsView[index].Rows[i].Cells[0].Value.ToString())
                        {
                            dataGridsView[index].Rows[i].Cells[1].Value = "Нет";
                            break;
                        }
                    }
                }
            }
        }
    }
}
