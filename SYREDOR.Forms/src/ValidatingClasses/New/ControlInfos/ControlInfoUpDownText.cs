/*
 * Binds a NumericUpDown to a fixed validating rule, reporting the UPDOWNTEXT column type and no
 * item list. CurrentControl returns the up-down control. NumericUpDownSupport reads Min and
 * ErrorMessage from the Rule of the info it receives.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses.New.ControlInfos
{
    public class ControlInfoUpDownText : IControlInfo, IDataInfo
    {
        private Control _control;
        private IValidatingRule _rule;

        public ControlInfoUpDownText(NumericUpDown control, IValidatingRule rule)
        {
            this._control = control;
            this._rule = rule;
        }

        public object CurrentControl { get { return _control; } }
        public ColumnsType ColumnType { get { return ColumnsType.UPDOWNTEXT; } }
        public List<string> Items { get { return null; } }
        public IValidatingRule Rule { get { return _rule; } }
    }
}
