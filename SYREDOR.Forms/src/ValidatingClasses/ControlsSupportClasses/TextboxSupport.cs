/*
 * Attaches live validation to a MaskedTextBox. Each text change runs the control info's rule on
 * the text: on success the box turns white and the tooltip is hidden, on failure it turns red and
 * shows the rule's message below it. KeyPress filters characters through the rule, except the
 * Ctrl+Z, X, C and V shortcuts flagged by PreviewKeyDown. Losing focus hides the tooltip.
 */
using System.Drawing;
using System.Windows.Forms;
using SYREDOR.Forms.ValidatingClasses.New.Validators;
using SYREDOR.Forms.ValidatingClasses.New.ControlInfos;

namespace SYREDOR.Forms.ValidatingClasses.ControlsSupportClasses
{
    public class TextboxSupport
    {
        private readonly MaskedTextBox _textBox;
        private readonly IControlInfo _controlInfo;
        private readonly ToolTip _toolTip;
        /// <summary>
        /// Set for Ctrl+Z, X, C or V in PreviewKeyDown. The next KeyPress clears it and lets that
        /// character through without the rule check.
        /// </summary>
        private bool _comandFlag;


        public TextboxSupport(MaskedTextBox textBox, IControlInfo controlInfo, ToolTip toolTip)
        {
            this._textBox = textBox;
            this._controlInfo = controlInfo;
            this._toolTip = toolTip;
            _textBox.PreviewKeyDown += new PreviewKeyDownEventHandler(textBox_PreviewKeyDown);
            _textBox.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
            _textBox.TextChanged += new System.EventHandler(textBox_TextChanged);
            this._textBox.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            // The handlers are attached before this assignment, so if the minimum's text differs
            // from the current text, the TextChanged check runs at once.
            _textBox.Text = controlInfo.Rule.Min.ToString();
        }

        private void textBox_LostFocus(object sender, System.EventArgs e)
        {
            this._toolTip.Hide(this._textBox);
        }

        private void textBox_TextChanged(object sender, System.EventArgs e)
        {
            if (this._controlInfo.Rule.IsValid(_textBox.Text))
            {
                _textBox.BackColor = Color.White;
                this._toolTip.Hide(this._textBox);
            }
            else
            {
                _textBox.BackColor = Color.Red;
                this._toolTip.Show(string.Empty, this._textBox, 0);
                this._toolTip.Show(_controlInfo.Rule.ErrorMessage, _textBox, 0, _textBox.Height);
            }
        }

        private void textBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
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

        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (_comandFlag)
            {
                _comandFlag = false;
                return;
            }
            // A true result from IsValidKey marks the key handled, which stops the character from
            // reaching the box.
            e.Handled = this._controlInfo.Rule.IsValidKey(e.KeyChar);
        }

        /// <summary>
        /// Static, so every instance shares one value, and it starts as true.
        /// </summary>
        public static bool PassedValidation { get; set; } = true;
    }
}
