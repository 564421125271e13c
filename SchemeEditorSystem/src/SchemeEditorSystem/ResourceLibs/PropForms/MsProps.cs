namespace SchemeEditorSystem.ResourceLibs.PropForms
{
    /// <summary>
    /// Мультиплексор: три входа и выход постоянны, меняется только их инверсия.
    /// </summary>
    public class MsProps : FixedProps
    {
        public MsProps() : base("Мультиплексор")
        {
        }
    }
}
