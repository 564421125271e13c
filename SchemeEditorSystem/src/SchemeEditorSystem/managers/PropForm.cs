/*
 * Base modal dialog for editing a BlockDesc: the descriptor is stored before ShowDialog so the
 * form can read it.
 */
using System.Windows.Forms;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.managers
{
    public class PropForm : Form
    {
        protected bool okClicked;
        protected BlockDesc PropFormDescriptor;

        public virtual void OpenWithDesc(BlockDesc inpPropFormDescriptor)
        {
            PropFormDescriptor = inpPropFormDescriptor;
            this.ShowDialog();
        }

        /// <summary>
        /// Returns okClicked, which nothing in this class sets, so it stays false unless a derived
        /// form sets it.
        /// </summary>
        public bool Open(BlockDesc inpPropFormDescriptor)
        {
            PropFormDescriptor = inpPropFormDescriptor;
            this.ShowDialog();
            return okClicked;
        }

        public void SetPropDesc(BlockDesc desc)
        {
            PropFormDescriptor = desc;
        }
    }
}
