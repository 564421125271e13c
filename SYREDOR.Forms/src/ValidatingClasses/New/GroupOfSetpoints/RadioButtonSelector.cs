/*
 * Lets a pair of radio buttons choose between two setpoint groups, with main as 0 and reserve as
 * 1. OnSelect is raised when the main button's checked state changes. The four-argument
 * constructor also wires a copy button whose caption follows the checked group. Its click raises
 * NeedCopyGroup, after a Yes/No confirmation unless the check flag was set.
 */
using System.Windows.Forms;

namespace SYREDOR.Forms.ValidatingClasses.New.GroupOfSetpoints
{
    public class RadioButtonSelector : ISetpointsSelector
    {
        private readonly RadioButton _reserve;
        private readonly RadioButton _main;
        private readonly Button _copyButton;
        /// <summary>
        /// When true, the copy button raises NeedCopyGroup at once, without the confirmation box.
        /// </summary>
        private bool _checkForMR5;

        public event System.Action OnSelect;
        public event System.Action NeedCopyGroup;

        /// <summary>
        /// This overload wires only the main button. With no copy button, the caption updates are
        /// skipped.
        /// </summary>
        public RadioButtonSelector(RadioButton main, RadioButton reserve)
        {
            _main = main;
            _reserve = reserve;

            main.CheckedChanged += main_CheckedChanged;
        }

        /// <summary>
        /// copyButton is dereferenced here, so this overload needs a non-null button.
        /// </summary>
        public RadioButtonSelector(RadioButton main, RadioButton reserve, Button copyButton, bool check = false)
        {
            _main = main;
            _reserve = reserve;
            _copyButton = copyButton;
            _checkForMR5 = check;
            main.CheckedChanged += main_CheckedChanged;
            reserve.CheckedChanged += reserve_CheckedChanged;
            _copyButton.Click += _copyButton_Click;
        }

        private void reserve_CheckedChanged(object sender, System.EventArgs e)
        {
            if (_reserve.Checked)
            {
                if (_copyButton != null)
                {
                    _copyButton.Text = "Резервные -> Основные";
                }
            }
        }

        private void _copyButton_Click(object sender, System.EventArgs e)
        {
            if (_checkForMR5)
            {
                this.NeedCopyGroup?.Invoke();
            }
            else
            {
                // The caption of the confirmation box is the button's current text, which was set
                // for the checked group.
                var res = MessageBox.Show("Вы уверены, что хотите копировать уставки?", this._copyButton.Text,
                    MessageBoxButtons.YesNo);
                if (res == DialogResult.Yes)
                {
                    this.NeedCopyGroup?.Invoke();
                }
            } 
        }

        private void main_CheckedChanged(object sender, System.EventArgs e)
        {
            if (_main.Checked)
            {
                if (_copyButton != null)
                {
                    _copyButton.Text = "Основные -> Резервные";
                }
            }
            // Raised when main is checked and when it is unchecked. If the two buttons toggle each
            // other, switching groups in either direction gives one OnSelect.
            this.OnSelect?.Invoke();
        }

        public int SelectedGroup
        {
            get
            {
                if (_main.Checked)
                    return 0;
                // Any state other than main being checked, including neither button checked,
                // counts as reserve.
                return 1;
            }
            set
            {
                // A value other than 0 or 1 unchecks both buttons. Changing main's state here
                // raises OnSelect.
                _main.Checked = (value == 0);
                _reserve.Checked = (value == 1);
            }
        }

        public int GroupCount
        {
            get { return 2; }
        }

        public string GetErrorMeessage(int number)
        {
            if (number == 0)
            {
                return "Обнаружены ошибки в основной группе уставок.";
            }
            else
            {
                // Any number other than 0 gets the reserve-group message.
                return "Обнаружены ошибки в резервной группе уставок.";
            }
        }
    }
}
