/*
 * Binds several combo boxes to one multi-combo description that shares the given items.
 * CurrentControl returns the whole ComboBox array rather than a single control, so callers must
 * cast it to an array.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses.New.ControlInfos
{
    public class ControlInfoMultiCombo : ColumnInfoMultiCombo, IControlInfo, IDataInfo
    {
        private readonly ComboBox[] _controls;

        public ControlInfoMultiCombo(ComboBox[] controls, List<string> items) : base(items)
        {
            _controls = controls;
        }
        public object CurrentControl { get { return _controls; } }
    }
}
