/*
 * Binds a combo box to the combo-column description. Either constructor passes the items to the
 * base, which uses the COMBO type and no enabled flags, and CurrentControl returns the box given.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses.New.ControlInfos
{
    public class ControlInfoCombo : ColumnInfoCombo, IControlInfo, IDataInfo
    {
        private readonly Control _control;

        public ControlInfoCombo(ComboBox control, List<string> items) : base(items)
        {
            this._control = control;
        }

        public ControlInfoCombo(ComboBox control, Dictionary<ushort,string> items) : base(items)
        {
            this._control = control;
        }

        public object CurrentControl { get { return _control; } }
    }
}
