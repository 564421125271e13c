/*
 * Wraps a whole IValidator so it can sit among the control infos. CurrentControl returns the
 * validator itself rather than a control, and the type is VALIDATOR. Items and Rule are always
 * null, so callers cannot take a rule from these entries.
 */
using System.Collections.Generic;
using SYREDOR.Forms.ValidatingClasses.New.Validators;
using SYREDOR.Forms.ValidatingClasses.New.ColumnsInfos;

namespace SYREDOR.Forms.ValidatingClasses.New.ControlInfos
{
    public class ControlInfoValidator : IControlInfo, IDataInfo
    {
        private readonly IValidator _validator;

        public ControlInfoValidator(IValidator validator)
        {
            _validator = validator;
        }

        public object CurrentControl { get { return _validator; } }
        public ColumnsType ColumnType { get { return ColumnsType.VALIDATOR; } }
        public List<string> Items { get { return null; } }
        public IValidatingRule Rule { get { return null; } }
    }
}
