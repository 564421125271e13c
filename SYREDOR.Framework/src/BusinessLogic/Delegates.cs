/*
 * Declares delegate signatures for callbacks that find, replace, retext or re-image tree-view
 * nodes, taking a node and often its tag.
 */
namespace SYREDOR.Framework.BusinessLogic
{
    using System.Drawing;
    using System.Windows.Forms;

    public delegate TreeNode ChangeNodeHandler(object Tag, TreeNode node, TreeNode[] formNodes);
    public delegate TreeNode GetNodeHandler(object Tag, TreeNode node);
    public delegate void ReplaceImageHandler(TreeNode node, Image newImage, Image oldImage);
    public delegate void ReplaceTextHandler(TreeNode node, string newText);
}
