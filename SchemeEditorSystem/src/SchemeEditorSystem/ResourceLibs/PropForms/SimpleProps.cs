using System.Linq;
using System.Windows.Forms;
using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// Элемент с переменным числом входов и одним выходом (И, ИЛИ, исключающее ИЛИ, max, min,
    /// +, -): число входов и инверсия выводов.
    /// </summary>
    public class SimpleProps : PropFormBase
    {
        private readonly NumericUpDown _inputs;

        public SimpleProps() : base("Свойства элемента")
        {
            _inputs = AddRow("Число входов", new NumericUpDown { Name = "inputsCount", Minimum = 2, Maximum = 16 });
            AddInversionList();
            _inputs.ValueChanged += (s, e) => SetInputs((int)_inputs.Value);
        }

        protected override void LoadDesc(BlockDesc desc)
        {
            _inputs.Value = System.Math.Max(_inputs.Minimum, System.Math.Min(_inputs.Maximum, Pins.Count(p => p.Orientation == PinOrientation.PO_LEFT)));
            SetInputs((int)_inputs.Value);
        }

        private void SetInputs(int count)
        {
            var pins = Pins.Where(p => p.Orientation != PinOrientation.PO_LEFT || p.Position <= count).ToList();
            for (int i = 1; i <= count; i++)
            {
                if (!pins.Any(p => p.Orientation == PinOrientation.PO_LEFT && p.Position == i))
                    pins.Add(new PinDesc(string.Empty, PinType.PT_DIRECT, PinOrientation.PO_LEFT, i));
            }
            Pins = pins.OrderBy(p => p.Orientation).ThenBy(p => p.Position).ToList();
        }

        protected override bool SaveDesc(BlockDesc desc)
        {
            return true;
        }
    }
}
