/*
 * Shows the checked items of several CheckedListBoxes as a tree, with one top-level node per tab
 * that has checked items and that node's items as children. Every check change, and every non-left
 * click on a node, rebuilds the whole tree. StateNodes saves which top-level nodes are open before
 * a rebuild, and ExpandTreeNodes reopens them afterwards by node text. A right click lets the user
 * uncheck one item or a whole box after confirming, and the unchecks feed back through the
 * ItemCheck handler to trigger further rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace SYREDOR.Forms.TreeViews
{
    public class TreeVls
    {
        /// <summary>
        /// Texts of the top-level nodes that were open before the last rebuild; they are matched
        /// against the whitespace-free tab texts UpdateTree produces.
        /// </summary>
        private readonly List<string> _expandedNodes;
        private readonly TabControl _tabControl;
        /// <summary>
        /// Box i is paired with tab page i by position, both for naming nodes and for turning a
        /// node's digits back into a box index.
        /// </summary>
        private readonly List<CheckedListBox> _checkedListBoxes;
        private readonly TreeView _treeView;
        private readonly ContextMenuStrip _contextMenuStrip;
        private readonly Button _button;

        public TreeVls(TabControl tabControl, List<CheckedListBox> checkedListBoxes, TreeView treeView, ContextMenuStrip contextMenuStrip = null, Button button = null)
        {
            _expandedNodes = new List<string>();
            _tabControl = tabControl;
            _checkedListBoxes = checkedListBoxes;
            _treeView = treeView;
            _contextMenuStrip = contextMenuStrip;
            _button = button;
            // Subscribes at construction; a null button only means there is no collapse/expand
            // toggle.
            SubscribeToEvents();
            
        }

        private void SubscribeToEvents()
        {
            foreach (var checkedListBox in _checkedListBoxes)
            {
                // ItemCheck is raised before the check state changes, so the rebuild is posted to
                // run after the new state has been applied.
                checkedListBox.ItemCheck += (s, args) =>
                {
                    // Without a window handle BeginInvoke cannot post, so a check change made
                    // before the box is shown does not rebuild the tree.
                    if (checkedListBox.IsHandleCreated)
                        checkedListBox.BeginInvoke(new Action(() => CheckedListBox_SelectedValueChanged(s, EventArgs.Empty)));
                };
            }
            _treeView.NodeMouseClick += TreeView_NodeMouseClick;
            if (_button != null) _button.Click += Button_Click;
        }

        private void CheckedListBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // Saving state must come before UpdateTree clears the nodes; the selected tab's node
            // is opened next, then every node that was open before.
            StateNodes();
            UpdateTree();
            ExpandCurrentTreeNode();
            ExpandTreeNodes();
        }

        private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Left clicks are ignored here, and DeleteNode itself acts only on right clicks, so a
            // middle click just rebuilds.
            if (e.Button == MouseButtons.Left) return;
            DeleteNode(e);
            StateNodes();
            UpdateTree();
            ExpandTreeNodes();
        }

        private void Button_Click(object sender, EventArgs e)
        {
            // The caption is the toggle state, switching between "Свернуть" (collapse all) and
            // "Развернуть" (expand all).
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

        private void StateNodes()
        {
            // After the clear, the list holds each expanded top-level node's text exactly once.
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

        public void UpdateTree()
        {
            _treeView.Nodes.Clear();
            var tabs = _tabControl.TabPages;
            for (int i = 0; i < _checkedListBoxes.Count; i++)
            {
                // Boxes with nothing checked get no node, so the tree can hold fewer nodes than
                // there are tabs.
                if (_checkedListBoxes[i].CheckedItems.Count > 0)
                {
                    var checkedListBoxCount = _checkedListBoxes[i].CheckedItems.Count;
                    var checkedListBox = _checkedListBoxes[i].CheckedItems;
                    // Whitespace is removed from the tab text, so a tab titled "ВЛС 2" becomes
                    // node "ВЛС2". ExpandCurrentTreeNode strips the selected tab's text the same
                    // way so the two compare equal.
                    var tabText = Regex.Replace(tabs[i].Text, @"\s", "");
                    TreeNode parrentNode = new TreeNode(tabText);
                    for (int j = 0; j < checkedListBoxCount; j++)
                    {
                        TreeNode childNode = new TreeNode(checkedListBox[j].ToString());
                        parrentNode.Nodes.Add(childNode);
                    }
                    _treeView.Nodes.Add(parrentNode);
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

        private void ExpandCurrentTreeNode()
        {
            var currentTab = _tabControl.SelectedTab;
            for (int i = 0; i < _treeView.Nodes.Count; i++)
            {
                if (Regex.Replace(currentTab.Text, @"\s", "") == _treeView.Nodes[i].Text)
                {
                    _treeView.Nodes[i].Expand();
                }
            }
        }

        private void DeleteNode(TreeNodeMouseClickEventArgs e)
        {
            // A non-right button reaching this method returns before any prompt.
            if (e.Button != MouseButtons.Right) return;
            _contextMenuStrip?.Items.Clear();
            var nodeText = e.Node.Text;
            if (nodeText.StartsWith("ВЛС"))
            {
                DialogResult dr = MessageBox.Show("Удалить узел " + nodeText + "?", "Подтверждение действия", MessageBoxButtons.YesNo);
                if (dr != DialogResult.Yes) return;
                // The digits in the node text, joined and reduced by one, give the box index, so
                // "ВЛС2" gives 1. No fold is applied, so the number must not exceed the box count.
                int index = int.Parse(new string(e.Node.Text.Where(c => char.IsDigit(c)).ToArray())) - 1;
                for (int i = 0; i < _checkedListBoxes[index].Items.Count; i++)
                {
                    // SetItemChecked raises ItemCheck on each state change, so every uncheck posts
                    // one more rebuild that runs after the handler's own rebuild.
                    _checkedListBoxes[index].SetItemChecked(i, false);
                }
            }
            else
            {
                DialogResult dr = MessageBox.Show("Удалить сигнал " + nodeText + "?", "Подтверждение действия", MessageBoxButtons.YesNo);
                if (dr != DialogResult.Yes) return;
                // A signal node takes its box index from its parent node's digits.
                int index = int.Parse(new string(e.Node.Parent.Text.Where(c => char.IsDigit(c)).ToArray())) - 1;
                for (int i = 0; i < _checkedListBoxes[index].Items.Count; i++)
                {
                    // Item text must equal the child node text exactly, which holds because
                    // UpdateTree builds children from the item's ToString.
                    if (nodeText == _checkedListBoxes[index].Items[i].ToString())
                    {
                        _checkedListBoxes[index].SetItemChecked(i, false);
                        break;
                    }
                }
            }
        }
    }
}
