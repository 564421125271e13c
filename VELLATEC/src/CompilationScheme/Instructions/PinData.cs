/*
 * Holds one block pin's name, used to find a variable of the same name, and its option string,
 * which is compared against "direct" when words are emitted.
 */
namespace VELLATEC.СompilationScheme.Instructions
{
    class PinData
    {
        public PinData(string name, string dir)
        {
            this.Name = name;
            this.Option = dir;
        }

        public string Name
        {
            get; set;
        }

        public string Option
        {
            get; set;
        }
    }

}
