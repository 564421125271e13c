/*
 * Builds a two-level tree that summarises several DataGridViews, one top-level node per tab and
 * one child per row whose second cell is not "НЕТ" in any letter case, and keeps it in step with
 * edits. Each finished cell edit and each non-left click on a node rebuilds the whole tree from
 * the grids. Before every rebuild StateNodes records which top-level nodes are open, and
 * ExpandTreeNodes reopens them afterwards by matching node text. A non-left click can also mark
 * one grid row, or every row of a grid, as "Нет" once the user confirms, which removes those
 * entries on the rebuild that follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace SYREDOR.Forms.TreeViews
{
    public class TreeLs
    {
        /// <summary>
        /// Texts of the top-level nodes that were open before the last rebuild; StateNodes fills it
        /// and ExpandTreeNodes reads it, because UpdateTree discards every node along with its
        /// expansion state.
        /// </summary>
        private readonly List<string> _expandedNodes;
        private readonly TabControl _tabControl;
        /// <summary>
        /// Grid j is paired with tab page j by position: UpdateTree names grid j's node after tab
        /// j's text, and DeleteNode turns the digits of that text back into a grid index.
        /// </summary>
        private readonly List<DataGridView> _dataGridViews;
        private readonly TreeView _treeView;
        private readonly ContextMenuStrip _contextMenuStrip;
        private readonly Button _button;

        /// <summary>
        /// The context menu and the button may be null; without a button there is no
        /// collapse/expand toggle. Handlers are attached here, so each instance subscribes on its
        /// own.
        /// </summary>
        public TreeLs(TabControl tabControl, List<DataGridView> dataGridViews, TreeView treeView, ContextMenuStrip contextMenuStrip = null, Button button = null)
        {
            _expandedNodes = new List<string>();
            _tabControl = tabControl;
            _dataGridViews = dataGridViews;
            _treeView = treeView;
            _contextMenuStrip = contextMenuStrip;
            _button = button;
            SubscribeToEvents();

        }

        private void SubscribeToEvents()
        {
            foreach (var vlsGridView in _dataGridViews)
            {
                vlsGridView.CellEndEdit += DataGridView_CellEndEdit;
            }
            _treeView.NodeMouseClick += TreeView_NodeMouseClick;
            if (_button != null) _button.Click += Button_Click;
        }

        private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // State must be captured before UpdateTree clears the nodes; the node of the selected
            // tab is then opened, followed by every node that was open before.
            StateNodes();
            UpdateTree();
            ExpandCurrentTreeNode();
            ExpandTreeNodes();
        }

        private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only left clicks are ignored, so a right or middle click goes on to the delete
            // prompt.
            if (e.Button == MouseButtons.Left) return;
            DeleteNode(e, _dataGridViews.Count());
            StateNodes();
            UpdateTree();
            ExpandTreeNodes();
        }

        private void Button_Click(object sender, EventArgs e)
        {
            // The caption doubles as the toggle state: while it reads "Свернуть" a click collapses
            // everything and switches the caption to "Развернуть", and the next click does the
            // reverse.
            if (_button.Text == "Свернуть")
            {
                _treeView.CollapseAll();
                _button.Text = "Развернуть";
            }
            else
            {
                _treeView.ExpandAll();
                _button.Text = "Свернуть";
            }
        }

        public void UpdateTree()
        {
            _treeView.Nodes.Clear();
            var tabs = _tabControl.TabPages;
            for (int j = 0; j < _dataGridViews.Count; j++)
            {
                int counter = 0;
                TreeNode parrentNode = new TreeNode(tabs[j].Text);
                for (int i = 0; i < _dataGridViews[j].RowCount; i++)
                {
                    // ToUpper makes the exclusion case-insensitive, so "Нет" and "нет" are skipped
                    // too. Cells 0 and 1 of every row must hold a value, because ToString is
                    // called on both.
                    if (_dataGridViews[j].Rows[i].Cells[1].Value.ToString().ToUpper() != "НЕТ")
                    {
                        counter++;
                        // The tab node is attached only when its first kept row is found, so a tab
                        // whose rows are all "НЕТ" gets no node at all.
                        if (counter == 1)
                        {
                            _treeView.Nodes.Add(parrentNode);
                        }
                        TreeNode childNode = new TreeNode(_dataGridViews[j].Rows[i].Cells[0].Value + " (" + _dataGridViews[j].Rows[i].Cells[1].Value + ")");
                        // Name keeps the bare cell 0 text without the " (value)" suffix, and
                        // DeleteNode matches grid rows against it.
                        childNode.Name = _dataGridViews[j].Rows[i].Cells[0].Value.ToString();
                        parrentNode.Nodes.Add(childNode);
                    }
                }
            }
        }

        private void ExpandCurrentTreeNode()
        {
            var currentTab = _tabControl.SelectedTab;
            for (int i = 0; i < _treeView.Nodes.Count; i++)
            {
                // Matching is by exact text, which works because UpdateTree uses the tab text
                // unchanged for node names.
                if (currentTab.Text == _treeView.Nodes[i].Text)
                {
                    _treeView.Nodes[i].Expand();
                }
            }
        }

        private void ExpandTreeNodes()
        {
            for (int i = 0; i < _treeView.Nodes.Count; i++)
            {
                if (_expandedNodes.Count > 0)
                {
                    if (_expandedNodes.Contains(_treeView.Nodes[i].Text))
                    {
                        _treeView.Nodes[i].Expand();
                    }
                }
            }
        }

        private void StateNodes()
        {
            // After the clear, the list holds the text of each expanded top-level node exactly
            // once.
            _expandedNodes.Clear();
            for (int i = 0; i < _treeView.Nodes.Count; i++)
            {
                if (_treeView.Nodes[i].IsExpanded)
                {
                    if (!_expandedNodes.Contains(_treeView.Nodes[i].Text))
                    {
                        _expandedNodes.Add(_treeView.Nodes[i].Text);
                    }
                }
                else
                {
                    if (_treeView.Nodes.Count > 0)
                    {
                        if (_expandedNodes.Contains(_treeView.Nodes[i].Text))
                        {
                            _expandedNodes.Remove(_treeView.Nodes[i].Text);
                        }
                    }
                }
            }
        }

        public void DeleteNode(TreeNodeMouseClickEventArgs e, int tabCount)
        {
            _contextMenuStrip?.Items.Clear();
            string textBox = e.Node.Text;
            string nodeName = e.Node.Name;
            if (textBox.StartsWith("ЛС"))
            {
                DialogResult dr = MessageBox.Show("Удалить узел " + textBox + "?", "Подтверждение действия", MessageBoxButtons.YesNo);
                if (dr != DialogResult.Yes) return;
                // All digits in the node text are joined and reduced by one, so a node reading "ЛС
                // 3" gives index 2 and "ЛС 12" gives 11. Text with no digits makes int.Parse
                // throw.
                int index = int.Parse(new string(e.Node.Text.Where(c => char.IsDigit(c)).ToArray())) - 1;
                // With four grids, numbers 5 to 8 fold back onto 0 to 3, e.g. "ЛС 6" gives 5, then
                // 1. Otherwise anything above 7 drops by eight, e.g. "ЛС 10" gives 9, then 1.
                if (tabCount == 4)
                {
                    if (index > 3) index -= 4;
                }
                else
                {
                    if (index > 7) index -= 8;
                }
                // A tab node clears its whole grid; the click handler rebuilds the tree after this
                // returns.
                for (int i = 0; i < _dataGridViews[index].RowCount; i++)
                {
                    _dataGridViews[index].Rows[i].Cells[1].Value = "Нет";
                }
            }
            else
            {
                DialogResult dr = MessageBox.Show("Удалить сигнал " + textBox + "?", "Подтверждение действия", MessageBoxButtons.YesNo);
                if (dr != DialogResult.Yes) return;
                // A signal node belongs to its parent tab node, so the grid index comes from the
                // parent's text and goes through the same fold.
                int index = int.Parse(new string(e.Node.Parent.Text.Where(c => char.IsDigit(c)).ToArray())) - 1;
                if (tabCount == 4)
                {
                    if (index > 3) index -= 4;
                }
                else
                {
                    if (index > 7) index -= 8;
                }
                for (int i = 0; i < _dataGridViews[index].RowCount; i++)
                {
                    // Whitespace is stripped from both the stored node name and the grid text.
                    if (Regex.Replace(nodeName, @"\s", "") == Regex.Replace(_dataGridViews[index].Rows[i].Cells[0].Value.ToString(), @"\s", ""))
                    {
                        // Only the first matching row is marked, and the break stops the search
                        // there.
                        _dataGridViews[index].Rows[i].Cells[1].Value = "Нет";
                        break;
                    }
                }
            }
        }
    }
}
