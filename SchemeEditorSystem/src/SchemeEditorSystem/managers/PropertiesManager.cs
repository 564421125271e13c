/*
 * Maps block property-type keys to reusable property dialogs and opens the one matching a block
 * descriptor. Both constructors register the same eleven keys; they differ only in whether the two
 * in/out dialogs get the device type string or the device object. The open methods look up the
 * descriptor's propType, remember the dialog in _propWindow and open it only when it is neither
 * disposed nor already showing. GetPropForm returns the dialog with the descriptor loaded but does
 * not show it.
 */
using System.Collections.Generic;
using SYREDOR.Devices;
using SchemeEditorSystem.descriptors;
using SchemeEditorSystem.ResourceLibs.PropForms;

namespace SchemeEditorSystem.managers
{
    public class PropertiesManager
    {
        /// <summary>
        /// Set by each open call to the dialog just looked up; no method in this class reads it
        /// back.
        /// </summary>
        private PropForm _propWindow;
        /// <summary>
        /// One reused dialog instance per block property type.
        /// </summary>
        private Dictionary<string, PropForm> propertiesList;
        private string _device = string.Empty;
        public PropertiesManager(string device)
        {
            propertiesList = new Dictionary<string, PropForm>();
            // Must be set before InitForms, because the in/out dialogs are built with _device.
            _device = device;
            // Runs after the dictionary is created, since AddPropertyForm writes into it.
            InitForms();   
        }
        public PropertiesManager(Device deviceObj)
        {
            propertiesList = new Dictionary<string, PropForm>();
            // Here the device type string comes from the object, so a null deviceObj throws before
            // any dialog is built.
            _device = deviceObj.DeviceType;
            InitForms(deviceObj);
        }
        private void InitForms()
        {
            AddPropertyForm("MoreLes", new MoreLesProps());
            AddPropertyForm("MulDiv", new MulDivProps());
            AddPropertyForm("MultInp2Out", new SimpleProps());
            AddPropertyForm("TimeInverseInOut", new TimerProps());
            AddPropertyForm("Fixed", new FixedProps());
            AddPropertyForm("InOutElements", new InOutProps(_device));
            AddPropertyForm("InOut16Elements", new InOut16Props(_device));
            AddPropertyForm("TextBlock", new TextProps());
            AddPropertyForm("MS", new MsProps());
            AddPropertyForm("MS16", new MS16Props());
            AddPropertyForm("D", new DProps());
        }
        private void InitForms(Device deviceObj)
        {
            AddPropertyForm("MoreLes", new MoreLesProps());
            AddPropertyForm("MulDiv", new MulDivProps());
            AddPropertyForm("MultInp2Out", new SimpleProps());
            AddPropertyForm("TimeInverseInOut", new TimerProps());
            AddPropertyForm("Fixed", new FixedProps());
            AddPropertyForm("InOutElements", new InOutProps(deviceObj));
            AddPropertyForm("InOut16Elements", new InOut16Props(deviceObj));
            AddPropertyForm("TextBlock", new TextProps());
            AddPropertyForm("MS", new MsProps());
            AddPropertyForm("MS16", new MS16Props());
            AddPropertyForm("D", new DProps());
        }
        public void AddPropertyForm(string objType, PropForm editForm)
        {
            // Dictionary.Add throws on a repeated type key.
            propertiesList.Add(objType, editForm);
        }

        public bool OpenPropertyForm(BlockDesc inpDesc)
        {
            if (propertiesList.ContainsKey(inpDesc.propType))
            {
                // An unknown propType skips this and returns false without changing _propWindow.
                _propWindow = propertiesList[inpDesc.propType];
                // A disposed or already visible dialog is not reopened; callers get false.
                if (!_propWindow.IsDisposed && !_propWindow.Visible)
                {
                    _propWindow.OpenWithDesc(inpDesc);
                    return true;
                }
            }
            return false;
        }

        public bool OpenPropertyFormWithAnswer(BlockDesc inpDesc)
        {
            if (propertiesList.ContainsKey(inpDesc.propType))
            {
                _propWindow = propertiesList[inpDesc.propType];
                if (!_propWindow.IsDisposed && !_propWindow.Visible)
                {
                    // Returns the dialog's own OK result, not just whether it opened.
                    return _propWindow.Open(inpDesc);
                }
                // A known type whose dialog is disposed or visible gives the same false as an
                // unknown type, so callers cannot tell the two apart.
                return false;
            }
            return false;
        }


        public PropForm GetPropForm(BlockDesc desc)
        {
            // Returns null for a type with no registered dialog.
            PropForm pfrm = null;
            if (propertiesList.ContainsKey(desc.propType))
            {
                pfrm = propertiesList[desc.propType];
                // Unlike the open methods, this loads the descriptor without checking whether the
                // dialog is disposed or visible.
                pfrm.SetPropDesc(desc);
            }
            return pfrm;
        }


    }
}
