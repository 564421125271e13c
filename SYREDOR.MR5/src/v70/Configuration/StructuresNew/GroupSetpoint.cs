/*
 * Groups six setting structures, the corner settings and five sets of current, frequency and
 * voltage defenses, into one setpoint group derived from StructBase. Each one is held in a private
 * field tagged with a Layout index and exposed through a property tagged with the same
 * BindingProperty index and an XML element name; the properties only read and write those fields,
 * so both views share the same values.
 */
using System.Xml.Serialization;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.MR5.v70.Configuration.Structures.CurrentDefenses;
using SYREDOR.MR5.v70.Configuration.Structures.FrequencyDefenses;
using SYREDOR.MR5.v70.Configuration.Structures.VoltageDefenses;

namespace SYREDOR.MR5.v70.Configuration.StructuresNew
{
    public class GroupSetpoint : StructBase
    {
        /// <summary>
        /// The Layout and BindingProperty numbers match one to one, from 0 to 5, so a new or moved
        /// member should keep both numbers in step.
        /// </summary>
        [Layout(0)] private CornerStruct _corners;
        [Layout(1)] private AllCurrentDefensesStruct _currentDefenses;
        [Layout(2)] private AllCurrentDefensesOtherStruct _currentDefensesOther;
        [Layout(3)] private AllAddCurrentDefensesStruct _addCurrentDefenses;
        [Layout(4)] private AllFrequencyDefensesStruct _frequencyDefenses;
        [Layout(5)] private AllVoltageDefensesStruct _voltageDefenses;

        /// <summary>
        /// XmlSerializer uses each ElementName when writing and reading, so renaming one stops
        /// older XML from filling that property.
        /// </summary>
        [BindingProperty(0)]
        [XmlElement(ElementName = "Углы")]
        public CornerStruct Corners { get => _corners; set => _corners = value; }

        [BindingProperty(1)]
        [XmlElement(ElementName = "Основные_токовые")]
        public AllCurrentDefensesStruct CurrentDefenses { get => _currentDefenses; set => _currentDefenses = value; }

        [BindingProperty(2)]
        [XmlElement(ElementName = "Основные_токовые_другие")]
        public AllCurrentDefensesOtherStruct CurrentDefensesOther { get => _currentDefensesOther; set => _currentDefensesOther = value; }

        [BindingProperty(3)]
        [XmlElement(ElementName = "Токовые_дополнительные")]
        public AllAddCurrentDefensesStruct AddCurrentDefenses { get => _addCurrentDefenses; set => _addCurrentDefenses = value; }

        [BindingProperty(4)]
        [XmlElement(ElementName = "Частотные")]
        public AllFrequencyDefensesStruct FrequencyDefenses { get => _frequencyDefenses; set => _frequencyDefenses = value; }

        [BindingProperty(5)]
        [XmlElement(ElementName = "Напряжения")]
        public AllVoltageDefensesStruct VoltageDefenses { get => _voltageDefenses; set => _voltageDefenses = value; }
    }
}
