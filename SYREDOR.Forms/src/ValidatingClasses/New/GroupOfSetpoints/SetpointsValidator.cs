/*
 * Keeps several setpoint groups in one container of type T, whose Setpoints array holds one T1 per
 * group, while a single inner validator edits only the group chosen by the selector. On each
 * selection change, the editor's contents are saved into the previously shown group and then the
 * newly chosen group is loaded, so _oldGroup must always name the group currently in the editor.
 * Get, Check, CopySetpoint and Reset all work on that array and write it back through the
 * Setpoints setter after changes.
 */
using System;
using System.Windows.Forms;
using SYREDOR.Devices.Structures;
using SYREDOR.Forms.ValidatingClasses.New.Validators;

namespace SYREDOR.Forms.ValidatingClasses.New.GroupOfSetpoints
{
    public class SetpointsValidator<T, T1> : IValidator 
        where T : StructBase, ISetpointContainer<T1> 
        where T1 : StructBase
    {
        private readonly ISetpointsSelector _selector;
        /// <summary>
        /// Starts as a T built with its parameterless constructor until Set supplies real data.
        /// </summary>
        private T _data;
        private readonly IValidator _validator;
        /// <summary>
        /// Group whose values the inner validator currently shows. It is updated only after a
        /// switch has both saved and loaded.
        /// </summary>
        private int _oldGroup;

        public SetpointsValidator(ISetpointsSelector selector, IValidator validator)
        {
            _selector = selector;
            _data = Activator.CreateInstance<T>();
            _validator = validator;
            _oldGroup = _selector.SelectedGroup;
            _selector.OnSelect += _selector_OnSelect;
            _selector.NeedCopyGroup += selector_NeedCopyGroup;
        }

        private void selector_NeedCopyGroup()
        {
            CopySetpoint();
        }

        private void _selector_OnSelect()
        {
            int now = _selector.SelectedGroup;
            T1[] setpoints = _data.Setpoints;
            // Saving into the old slot has to happen before ShowSetpoint overwrites the editor
            // with the new group.
            setpoints[_oldGroup] = (T1) _validator.Get();
            _data.Setpoints = setpoints;
            ShowSetpoint();
            _oldGroup = now;
        }

        private void ShowSetpoint()
        {
            int now = _selector.SelectedGroup;
            T1[] setpoints = _data.Setpoints;
            _validator.Set(setpoints[now]);
        }

        public void CopySetpoint()
        {
            try
            {
                // The editor is pulled into the shown group first, so the copy uses what is on
                // screen.
                Get();
                T1[] setpoints = _data.Setpoints;
                int now = _selector.SelectedGroup;
                // Mirror index. With 2 groups, now 0 gives 1 and now 1 gives 0. With 3 groups, now
                // 0 gives 2 and now 1 gives 1, which copies that group onto itself.
                int other = _selector.GroupCount - 1 - now;
                // Clone keeps the two groups from sharing one T1 instance.
                setpoints[other] = setpoints[now].Clone<T1>();
                _data.Setpoints = setpoints;
            }
            catch (Exception)
            {
                ShowErrorMessage("CopySetpoint");
            }
        }

        public object Get()
        {
            int now = _selector.SelectedGroup;
            T1[] setpoints = _data.Setpoints;
            setpoints[now] = (T1) _validator.Get();
            _data.Setpoints = setpoints;
            // Returns the stored container itself after updating the shown group.
            return _data;
        }

        public void Set(object data)
        {
            try
            {
                // A data object of the wrong type makes the cast throw, and the catch shows a
                // message box instead of letting the exception propagate.
                _data = (T) data;
                ShowSetpoint();
            }
            catch (Exception)
            {
                ShowErrorMessage("Set");
            }
            
        }

        private void ShowErrorMessage(string methodName)
        {
            // The message names the failing method and the first generic argument, T.
            MessageBox.Show($"Ошибка в SetpointsValidator<T,T1>.{methodName}() для класса {GetType().GetGenericArguments()[0]}");
        }

        public void Reset()
        {
            try
            {
                _validator.Reset();
                // After Reset, the editor holds default values, and each group receives its own
                // clone of them.
                T1 setpoint = (T1)_validator.Get();
                T1[] setpoints = _data.Setpoints;
                for (int i = 0; i < _selector.GroupCount; i++)
                {
                    setpoints[i] = setpoint.Clone<T1>();
                }
                _data.Setpoints = setpoints;
            }
            catch (Exception)
            {
                ShowErrorMessage("Reset");
            }
        }

        public bool Check(out string message, bool write)
        {
            message = null;
            try
            {
                // The editor's contents are pulled into the shown group first.
                Get();
                for (int i = 0; i < _selector.GroupCount; i++)
                {
                    // The last argument tells the inner validator whether group i is the one on
                    // screen.
                    if (!_validator.CheckStruct(_data.Setpoints[i], write, _selector.SelectedGroup == i))
                    {
                        message = _selector.GetErrorMeessage(i);
                        // Changing the selection can raise OnSelect, which saves the editor into
                        // the old group. ShowSetpoint then makes sure the failing group is
                        // displayed.
                        _selector.SelectedGroup = i;
                        ShowSetpoint();
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                ShowErrorMessage("Check");
                return false;
            }
        }

        public bool CheckStruct(object data, bool write,bool visible)
        {
            // Only whole-container checks through Check are supported here. Checking a passed-in
            // struct always throws.
            throw new NotSupportedException();
        }
    }
}
