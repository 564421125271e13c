/*
 * Joins several validators into one record of type T, each validator owning one part of it. If T's
 * first property takes index parameters, validator i maps to that indexer at index i; otherwise
 * validator i maps to the i-th property in order. Get and Set move values between the nested
 * validators and the current record, Check rebuilds the record with Get and then checks each
 * validator's controls, and CheckStruct checks a given record part by part. Most methods catch
 * their errors and show a message only when Validator.DEBUG is set.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SYREDOR.Devices.Structures;

namespace SYREDOR.Forms.ValidatingClasses.New.Validators
{
    public class StructUnion<T> : IValidator where T : StructBase
    {
        #region [Private fields]
        private readonly IValidator[] _validators;
        private T _currentStruct;
        #endregion [Private fields]
        #region [Ctor's]

        /// <summary>
        /// The validators' order defines the mapping: the first fills property or index 0, the
        /// second 1, and so on; T needs a parameterless constructor for the starting record.
        /// </summary>
        public StructUnion(params IValidator[] validators)
        {
            this._validators = validators;
            this._currentStruct = Activator.CreateInstance<T>();
        }

        #endregion [Ctor's]
        #region [Public members]
        public T Get()
        {
            try
            {
                int i = 0;
                // An indexer as first property switches to index mode: with three validators the
                // indexer is written at 0, 1 and 2 with each validator's result.
                if (_currentStruct.Properties.First().Value.GetIndexParameters().Length != 0)
                {
                    var property = _currentStruct.Properties.First().Value;
                    for (i = 0; i < _validators.Length; i++)
                    {
                        property.SetValue(_currentStruct, _validators[i].Get(), new object[] {i});
                    }
                    return _currentStruct;
                }
                // In property mode T needs at least as many properties as there are validators.
                for (i = 0; i < _validators.Length; i++)
                {
                    _currentStruct.Properties[i].SetValue(_currentStruct, this._validators[i].Get(), null);
                }

                return this._currentStruct;
            }
            catch (Exception exc)
            {
                if (Validator.DEBUG)
                    MessageBox.Show(string.Format("Ошибка в Get() StructUnion, {0}\n{1}", typeof(T), exc.Message));
            }
            // After a caught error the partly filled record is still returned.
            return this._currentStruct;
        }

        public void Set(T data)
        {
            try
            {
                int i = 0;
                // The caller's record becomes the current one before it is split among the
                // validators, so a later Get writes into it.
                _currentStruct = data;
                if (_currentStruct.Properties.First().Value.GetIndexParameters().Length != 0)
                {
                    var property = _currentStruct.Properties.First().Value;
                    for (i = 0; i < _validators.Length; i++)
                    {
                        _validators[i].Set(property.GetValue(data, new object[] {i}));
                    }
                    return;
                }
                for (i = 0; i < this._validators.Length; i++)
                {
                    this._validators[i].Set(data.Properties[i].GetValue(data, null));
                }
            }
            catch (Exception exc)
            {
                if (Validator.DEBUG)
                    MessageBox.Show(string.Format("Ошибка в Set() StructUnion, {0}\n{1}", GetType(), exc.Message));
            }
        }

        object IValidator.Get() => this.Get();

        public void Set(object data)
        {
            this.Set((T) data);
        }

        #endregion [Public members]
        #region [IValidator members]
        /// <summary>
        /// Every validator is reset; for the listed device type names the first one is reset once
        /// more after the loop.
        /// </summary>
        public void Reset(string deviceType)
        {
            try
            {
                for (int i = 0; i < _validators.Length; i++)
                {
                    this._validators[i].Reset();
                }
                if (deviceType == "MR761" || deviceType == "MR762" || deviceType == "MR763" || deviceType == "MR771" || deviceType == "MR7" || deviceType == "Universal")
                    this._validators[0].Reset();
            }
            catch (Exception)
            {
                if (Validator.DEBUG)
                    MessageBox.Show(string.Format("Ошибка в StructUnion.Reset() для класса {0}", typeof (T)));
            }
        }

        public void Reset()
        {
            try
            {
                for (int i = 0; i < _validators.Length; i++)
                {
                    this._validators[i].Reset();
                }
            }
            catch (Exception)
            {
                if (Validator.DEBUG)
                    MessageBox.Show(string.Format("Ошибка в StructUnion.Reset() для класса {0}", typeof(T)));
            }
        }

        /// <summary>
        /// Rebuilds the current record from the controls first, then checks the validators in order
        /// and stops at the first failure, whose message is passed out.
        /// </summary>
        public bool Check(out string message, bool write)
        {
            message = null;
            try
            {
                bool ret = true;
                this._currentStruct = Get();
                foreach (var val in this._validators)
                {
                    ret &= val.Check(out message, write);
                    if (!ret)
                    {
                        if (Validator.DEBUG)
                            MessageBox.Show(string.Format("StructUnion.Check() \r\n Ошибка в {0}", val));
                        return false;
                    }
                }

                return ret;
            }
            catch (Exception)
            {
                if (Validator.DEBUG)
                    MessageBox.Show("Ошибка в StructUnion.Check()");
                return false;
            }
        }

        /// <summary>
        /// Unlike Check, every part is checked even after a failure, results joined by AND, so each
        /// nested validator can mark its own bad value. The mapping reads data through
        /// _currentStruct's properties, so a data object of another type fails through the catch.
        /// </summary>
        public bool CheckStruct(object data, bool write, bool visible)
        {
            try
            {
                bool ret = true;
                int i = 0;
                if (_currentStruct.Properties.First().Value.GetIndexParameters().Length != 0)
                {
                    PropertyInfo info = _currentStruct.Properties.First().Value;
                    for (i = 0; i < _validators.Length; i++)
                    {
                        ret &= this._validators[i].CheckStruct(info.GetValue(data, new object[] {i}), write, visible);
                    }
                    return ret;
                }
                for (i = 0; i < _validators.Length; i++)
                {
                    PropertyInfo info = _currentStruct.Properties[i];
                    object val = info.GetValue(data, null);
                    ret &= this._validators[i].CheckStruct(val, write, visible);
                }
                return ret;
            }
            catch (Exception ex)
            {
                if (Validator.DEBUG)
                    MessageBox.Show("Ошибка в StructUnion.CheckStruct()\n" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the record from the controls and returns what that record's GetValues produces.
        /// </summary>
        public ushort[] GetValues() => this.Get().GetValues();

        #endregion [IValidator members]
    }
}
