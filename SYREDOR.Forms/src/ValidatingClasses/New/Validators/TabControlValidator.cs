/*
 * Declares a validator type for StructBase records whose constructor takes a tab control, a row
 * count, a tool tip and column descriptions.
 */
using System.Windows.Forms;
using SYREDOR.Devices.Structures;

namespace SYREDOR.Forms.ValidatingClasses.New.Validators
{
    public class TabControlValidator<T> where T : StructBase
    {
        #region [Private fields]
        private T _currenStruct;
        #endregion [Private fields]

        public TabControlValidator(TabControl tabControl, int rows, ToolTip toolTip, params IDataInfo[] columnInfos)
        {
           
        }
    }
}
