using SchemeEditorSystem.descriptors;

namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// Элемент с постоянным набором выводов (НЕ, триггеры, деление): только инверсия выводов.
    /// </summary>
    public class FixedProps : PropFormBase
    {
        public FixedProps() : this("Свойства элемента")
        {
        }

        protected FixedProps(string title) : base(title)
        {
            AddInversionList();
        }

        protected override void LoadDesc(BlockDesc desc)
        {
        }

        protected override bool SaveDesc(BlockDesc desc)
        {
            return true;
        }
    }
}
