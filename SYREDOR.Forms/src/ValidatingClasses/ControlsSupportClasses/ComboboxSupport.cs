/*
 * Attaches validation behaviour to a WinForms combo box. It remembers the text when the box gains
 * focus and passes typed characters through the control info's rule. On losing focus it either
 * snaps the text to the matching item or restores the remembered text with an error tooltip.
 * PreviewKeyDown and KeyPress share a flag so that Ctrl+Z, X, C and V reach the control without
 * going through the rule.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SYREDOR.Forms.ValidatingClasses.Rules.ComboBox;
using SYREDOR.Forms.ValidatingClasses.New.ControlInfos;

namespace SYREDOR.Forms.ValidatingClasses.ControlsSupportClasses
{
    public class ComboboxSupport
    {
        private ComboBox _comboBox;
        private ToolTip _toolTip;
        private IControlInfo _controlInfo;
        /// <summary>
        /// Text captured when the box gains focus. It is restored in LostFocus when the typed text
        /// matches no item or when setting the text fails.
        /// </summary>
        private string _oldValue;
        /// <summary>
        /// Set by PreviewKeyDown for Ctrl+Z, X, C or V and cleared by the next KeyPress, which then
        /// skips the rule check. PreviewKeyDown runs before KeyPress for the same key.
        /// </summary>
        private bool _comandFlag;

        public ComboboxSupport(ComboBox comboBox, IControlInfo controlinfo, ToolTip toolTip)
        {
            this._toolTip = toolTip;
            this._comboBox = comboBox;
            this._controlInfo = controlinfo;
            this._comboBox.DropDown += new System.EventHandler(this._comboBox_DropDown);
            this._comboBox.KeyPress += new KeyPressEventHandler(this.combobox_KeyPress);
            this._comboBox.PreviewKeyDown += new PreviewKeyDownEventHandler(this.combobox_PreviewKeyDown);
            this._comboBox.GotFocus += new System.EventHandler(this._combobox_GotFocus);
            this._comboBox.LostFocus += new System.EventHandler(this._combobox_LostFocus);
            this._comboBox.KeyUp += new KeyEventHandler(this.combobox_KeyUp);
        }

        private void _combobox_LostFocus(object sender, System.EventArgs e)
        {
            // The cast assumes the control info carries a ComboBoxValidateRule. IsValid returns an
            // index into Items, or -1 when nothing matches.
            ComboBoxValidateRule rule = this._controlInfo.Rule as ComboBoxValidateRule;
            int index = rule.IsValid(_comboBox.Text,this._controlInfo.Items);
            try
            {
                if (index == -1)
                {
                    // Shows the rule's message just below the box for 1000 ms, then puts back the
                    // text the box had when it gained focus.
                    this._toolTip.Show(this._controlInfo.Rule.ErrorMessage, this._comboBox, 0, this._comboBox.Height, 1000);
                    this._comboBox.Text = this._oldValue;
                }
                else
                {
                    // Replaces the typed text with the stored item at that index, so the box ends
                    // with the item's exact spelling.
                    this._comboBox.Text = this._controlInfo.Items[index];
                }
            }
            catch
            {
                this._comboBox.Text = this._oldValue;
            }
            
        }

        private void _combobox_GotFocus(object sender, System.EventArgs e)
        {
            this._oldValue = this._comboBox.Text;
        }

        private void _comboBox_DropDown(object sender, System.EventArgs e)
        {
            this._toolTip.Hide(this._comboBox);
            // A literal "XXXXX" entry is removed when the list opens, and the first remaining item
            // becomes selected.
            if (this._comboBox.Items.Contains("XXXXX"))
            {
                this._comboBox.Items.Remove("XXXXX");
                this._comboBox.SelectedIndex = 0;
            }
        }

        private void combobox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.Control && (e.KeyCode == Keys.Z || e.KeyCode == Keys.X || e.KeyCode == Keys.C || e.KeyCode == Keys.V))
            {
                _comandFlag = true;
            }
            else
            {
                _comandFlag = false;
            }
        }

        private void combobox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_comandFlag)
            {
                _comandFlag = false;
                return;
            }
            // Setting Handled to true suppresses the character, so the result of IsValidKey
            // decides whether it is dropped. The dropdown is then closed after every keypress that
            // is not one of the flagged shortcuts.
            e.Handled = this._controlInfo.Rule.IsValidKey(e.KeyChar);
            this._comboBox.DroppedDown = false;
        }

        private void combobox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
            }
        }
    }
}
