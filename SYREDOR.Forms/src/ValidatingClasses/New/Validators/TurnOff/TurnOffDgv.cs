/*
 * Enables and disables DataGridView cells by turn-off rules: each rule watches one source column
 * and, when IsNeedTurnOff holds for its value, disables its target columns in the same row.
 * Validating applies the rule for an edited column, Prepare applies every rule to every row, and
 * AsseptRow does the work, recursing when a re-enabled target is itself a rule source.
 * IsEnabledCell answers the same question from a record's properties instead of the grid.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices.Structures;

namespace SYREDOR.Forms.ValidatingClasses.New.Validators.TurnOff
{
    public class TurnOffDgv
    {
        private DataGridView _dataGridView;
        private ITurnOffRule[] _rules;

        public TurnOffDgv(DataGridView dataGridView, params ITurnOffRule[] rules)
        {
            this._dataGridView = dataGridView;
            this._rules = rules;
        }

        public DataGridView DataGridView => this._dataGridView;

        public bool IsEnabledCell<T>(int column, int row, T data) where T : StructBase
        {
            var rul = this._rules.Where(o => o.Indexes.Any(o1 => o1 == column));
            bool isEnabled = true;
            foreach (var f in rul)
            {
                var kvp = data.Properties;
                // Property positions are one less than grid columns: a rule watching column 3
                // reads the property at position 2.
                object val = kvp.ElementAt(f.Column - 1).Value.GetValue(data, null);
                isEnabled &= !f.IsNeedTurnOff(val);
            }
            return isEnabled;
        }

        public void Validating(int column, int row, object value)
        {
            // Only the first rule for the column is applied.
            var rul = this._rules.FirstOrDefault(o => o.Column == column);
            if (rul == null)
                return;
            this.AsseptRow(rul, row, !rul.IsNeedTurnOff(value));
        }

        private void AsseptRow(ITurnOffRule rule, int row, bool flag)
        {
            var newRules = this._rules.Where(o => o != rule);
            for (int i = 0; i < rule.Indexes.Length; i++)
            {
                // When a main rule re-enables cells, a target also listed by another rule is left
                // untouched, and a target that is itself a rule source re-applies that rule from
                // its current cell value before being enabled.
                if (rule.Main)
                {
                    if (flag)
                    {
                        if (newRules.Any(o => o.Indexes.Contains(rule.Indexes[i])))
                            continue;
                        var r = this._rules.FirstOrDefault(o => o.Column == rule.Indexes[i]);
                        if (r != null)
                        {
                            bool newBool = !r.IsNeedTurnOff(this.DataGridView[rule.Indexes[i], row].Value);
                            this.AsseptRow(r, row, newBool);
                        }
                    }
                }
                Validator.CellEnabled(this.DataGridView[rule.Indexes[i], row], flag);
            }
        }

        public void Prepare()
        {
            // Main rules run after all the others, so their outcome is applied last.
            var main = this._rules.Where(o => o.Main);
            var rul = this._rules.Where(o => !o.Main);
            foreach (var r in rul)
            {
                for (int i = 0; i < this.DataGridView.Rows.Count; i++)
                {
                    bool k = !r.IsNeedTurnOff(this.DataGridView[r.Column, i].Value);
                    this.AsseptRow(r, i, k);
                }
            }
            foreach (var r in main)
            {
                for (int i = 0; i < this.DataGridView.Rows.Count; i++)
                {
                    bool k = !r.IsNeedTurnOff(this.DataGridView[r.Column, i].Value);
                    this.AsseptRow(r, i, k);
                }
            }
        }
    }
}
