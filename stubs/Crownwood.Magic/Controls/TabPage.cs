// Stand-in for Crownwood.Magic.Controls.TabPage from the outside docking library (DotNetMagic), which
// no registry serves. Only what SchemeEditorSystem uses: a tab page with a Title and one content Control that
// fills it. It is a WinForms TabPage, so a host can put it into a System.Windows.Forms.TabControl.
using System.Windows.Forms;

namespace Crownwood.Magic.Controls
{
    public class TabPage : System.Windows.Forms.TabPage
    {
        protected string _title = string.Empty;
        private Control _control;

        /// <summary>
        /// Text shown on the tab.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                Text = value;
            }
        }

        /// <summary>
        /// The page's content; it replaces the previous one and is docked to fill the page.
        /// </summary>
        public Control Control
        {
            get { return _control; }
            set
            {
                if (_control != null) Controls.Remove(_control);
                _control = value;
                if (_control != null)
                {
                    _control.Dock = DockStyle.Fill;
                    Controls.Add(_control);
                }
            }
        }
    }
}
