/*
 * Binds a checkbox to the check-column description. The base gets no enabled flags, and
 * CurrentControl returns the checkbox given.
 */
using System.Windows.Forms;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses.New.ControlInfos
{
    public class ControlInfoCheck : ColumnInfoCheck, IControlInfo, IDataInfo
    {
        private readonly Control _control;

        public ControlInfoCheck(CheckBox control) : base() { _control = control; }
        public object CurrentControl { get { return _control; } }
    }
}
