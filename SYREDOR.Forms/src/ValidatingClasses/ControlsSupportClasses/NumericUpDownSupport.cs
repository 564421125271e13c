/*
 * Attaches live validation to a NumericUpDown. Every text change checks the current Value against
 * the control info's rule: a failing value turns the box red and shows the rule's message, and a
 * passing value turns it white and hides the tooltip. Typed characters are filtered by the rule,
 * except Ctrl+Z, X, C and V, which the flag lets through. Losing focus hides the tooltip.
 */
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Forms.ValidatingClasses.New.ControlInfos;

namespace SYREDOR.Forms.ValidatingClasses.ControlsSupportClasses
{
    public class NumericUpDownSupport
    {
        private NumericUpDown _numericUpDown;
        private IControlInfo _controlInfo;
        private ToolTip _toolTip;
        /// <summary>
        /// Raised in PreviewKeyDown for the clipboard and undo shortcuts and cleared by the next
        /// KeyPress, which then skips the rule.
        /// </summary>
        private bool _comandFlag;

        public NumericUpDownSupport(NumericUpDown numericUpDown, IControlInfo controlInfo, ToolTip toolTip)
        {
            this._numericUpDown = numericUpDown;
            this._controlInfo = controlInfo;
            this._toolTip = toolTip;
            _numericUpDown.PreviewKeyDown += new PreviewKeyDownEventHandler(numericUpDown_PreviewKeyDown);
            _numericUpDown.KeyPress += new KeyPressEventHandler(numericUpDown_KeyPress);
            _numericUpDown.TextChanged += new System.EventHandler(numericUpDown_TextChanged);
            this._numericUpDown.LostFocus += new System.EventHandler(this.numericUpDown_LostFocus);
            // The minimum is turned into text and parsed as a decimal using the current culture,
            // so a Min whose string form is not numeric throws here.
            _numericUpDown.Value = decimal.Parse(controlInfo.Rule.Min.ToString());
        }

        private void numericUpDown_LostFocus(object sender, System.EventArgs e)
        {
            this._toolTip.Hide(this._numericUpDown);
        }

        private void numericUpDown_TextChanged(object sender, System.EventArgs e)
        {
            // The rule is checked against Value converted to a string, not against the raw text
            // being typed.
            if (this._controlInfo.Rule.IsValid(this._numericUpDown.Value.ToString()))
            {
                _numericUpDown.BackColor = Color.White;
                this._toolTip.Hide(this._numericUpDown);
            }
            else
            {
                _numericUpDown.BackColor = Color.Red;
                // The empty-text call at offset 0 comes before the call that places the rule's
                // message just below the control with no timeout.
                this._toolTip.Show(string.Empty, this._numericUpDown, 0);
                this._toolTip.Show(_controlInfo.Rule.ErrorMessage, _numericUpDown, 0, _numericUpDown.Height);
            }
        }

        private void numericUpDown_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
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

        private void numericUpDown_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_comandFlag)
            {
                _comandFlag = false;
                return;
            }
            // Setting Handled to true suppresses the character, so the result of IsValidKey
            // decides whether it is dropped.
            e.Handled = this._controlInfo.Rule.IsValidKey(e.KeyChar);
        }
    }
}
