/*
 * Carries the tree node passed to the constructor to event handlers, exposing it only through the
 * getter-only ActiveNode property.
 */
using System;
using System.Windows.Forms;

namespace SYREDOR.Framework.BusinessLogic
{
    public class ActiveNodeChangedEventArgs : EventArgs
    {
        private TreeNode _activeNode;

        public ActiveNodeChangedEventArgs(TreeNode activeNode)
        {
            _activeNode = activeNode;
        }

        public TreeNode ActiveNode => _activeNode;
    }

}
