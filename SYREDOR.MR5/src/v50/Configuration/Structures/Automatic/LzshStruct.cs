/*
 * Holds two 16-bit words, a mode and a setpoint, and exposes them as a mode string and a numeric
 * setpoint for binding and XML serialization.
 */
using System.Windows.Forms;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.Forms.ValidatingClasses;
using System.Xml.Serialization;
using SYREDOR.Forms.MeasuringClasses;

namespace SYREDOR.MR5.v50.Configuration.Structures.Automatic
{
    public class LzshStruct:StructBase
    {
        /// <summary>
        /// The ModeXml property converts this word to and from text using ConfigParamsV50.Lzsh.
        /// </summary>
        [Layout(0)] private ushort _config;
        [Layout(1)] private ushort _val;
        

        [BindingProperty(0)]
        [XmlElement(ElementName = "Режим")]
        public string ModeXml
        {
            get => Validator.Get(this._config, ConfigParamsV50.Lzsh);
            set => this._config = Validator.Set(value, ConfigParamsV50.Lzsh);
        }

        [BindingProperty(1)]
        [XmlElement(ElementName = "уставка_ЛЗШ")]
        public double LzhSetpoint
        {
            // The setter stores only what SetIn returns.
            get => ValuesConverterCommon.GetIn(this._val);
            set => this._val = ValuesConverterCommon.SetIn(value);
        }
    }
}
