/*
 * Binds a MaskedTextBox to a rule that is fetched from the delegate again on each read of Rule, so
 * the rule in force can change between checks. This class defines no Enabled flags. The type is
 * TEXT and Items is null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses.New.ControlInfos
{
    public class ControlInfoTextDependent : IControlInfo, IDataInfo
    {
        private MaskedTextBox _control;
        private Func<IValidatingRule> _getRule;


        public ControlInfoTextDependent(MaskedTextBox textBox, Func<IValidatingRule> getRule)
        {
            _control = textBox;
            _getRule = getRule;
        }



        public object CurrentControl { get { return _control; } }
        public ColumnsType ColumnType { get { return ColumnsType.TEXT; } }
        public List<string> Items { get { return null; } }
        public IValidatingRule Rule { get { return _getRule();} }
    }
}
