/*
 * Static helpers that classify WinForms tree nodes by what their Tag holds and build nodes with a
 * matching image. A project node's Tag is a fixed marker string, a page node's Tag is a form Type,
 * and a device node's Tag is the Device itself. The shared Images table supplies the image
 * indexes. The node builders read that table together with the form-name and force-show tables in
 * DllLoader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Interfaces;

namespace SYREDOR.Framework.BusinessLogic
{
    public partial class NodeManager
    {
        #region Static members and methods

        /// <summary>
        /// Image-index table shared by all node builders; it must be assigned before
        /// CreateDeviceNode or CreateFormNodes is called.
        /// </summary>
        private static ImageIndexHash _images;

        public static ImageIndexHash Images
        {
            get
            {
                return _images;
            }
            set
            {
                _images = value;
            }
        }

        public static bool IsProjectNode(TreeNode node)
        {
            // A null Tag gives false rather than throwing.
            return (node.Tag != null) && ("Проект" == node.Tag.ToString());
        }

        public static bool IsPageNode(TreeNode node)
        {
            return node.Tag is Type;
        }

        public static bool IsDeviceNode(TreeNode node)
        {
            return (node?.Tag is Device);
        }

        public static bool IsDeletable(TreeNode node)
        {
            // A null node or a Tag that is not an INodeView gives false.
            return (node?.Tag is INodeView) && (node.Tag as INodeView).Deletable;
        }

        public static TreeNode CreateNode(string text, int imageIndex, object tag)
        {
            TreeNode node = new TreeNode(text);
            node.ImageIndex = imageIndex;
            node.SelectedImageIndex = imageIndex;
            node.Tag = tag;
            return node;
        }

        public static bool IsNodesEqual(INodeView view, TreeNode node)
        {
            // Two nodes match only when the view's name equals the node text and both report the
            // same ClassType.
            return (view != null) && (node.Tag is INodeView) && (view.NodeName == node.Text) && (view.ClassType == (node.Tag as INodeView).ClassType);
        }

        public static TreeNode CreateProjectNode()
        {
            return CreateNode("Новый проект", 0, "Проект");
        }

        public static TreeNode CreateDeviceNode(Device device)
        {
            // The image index is looked up by the device's runtime type.
            return CreateNode(DeviceNodeText(device), (int)((Hashtable)Images)[device.GetType()], device);
        }

        public static List<TreeNode> CreateFormNodes(Type[] formTypes)
        {
            // Images returns one index per form type, in the same order as formTypes, so
            // imageIndexes[iter] belongs to formTypes[iter].
            int[] imageIndexes = Images[formTypes];
            var nodes = new List<TreeNode>(formTypes.Length);
            for (int iter = 0; iter < formTypes.Length; iter++)
            {
                TreeNode node = CreateFormNode(formTypes[iter], imageIndexes[iter]);
                // Forms whose force-show entry is true get no tree node.
                if (!DllLoader.FormForceShowHash[formTypes[iter]])
                {
                    nodes.Add(node);
                }
            }
            Comparison<TreeNode> comp = new Comparison<TreeNode>(NodeComparer);
            // Sorting by node text puts the form nodes in alphabetical order, whatever order
            // formTypes had.
            nodes.Sort(comp);
            return nodes;
        }

        public static int NodeComparer(TreeNode n1, TreeNode n2)
        {
            return string.Compare(n1.Text, n2.Text);
        }

        public static TreeNode CreateFormNode(Type formType, int imageInd)
        {
            return CreateNode(DllLoader.FormNameHash[formType], imageInd, formType);
        }

        #endregion Static members and methods
    }
}
