/*
 * Binds a MaskedTextBox to a text-column description with the given rule and no enabled flags.
 * CurrentControl returns that text box.
 */
using System.Windows.Forms;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses.New.ControlInfos
{
    public class ControlInfoText : ColumnInfoText, IControlInfo, IDataInfo
    {
        private Control _control;

        public ControlInfoText(MaskedTextBox control, IValidatingRule rule) : base(rule)
        {
            _control = control;
        }

        public object CurrentControl { get { return _control; } }
    }
}
