/*
 * Holds one shared, read-only instance of each fixed-range rule, created when the class is first
 * used, so callers reuse these objects instead of constructing rules. The rule classes listed here
 * declare no fields of their own. The parameterised custom rules are not among them, and neither
 * is DoubleToComaRule, which keeps a per-instance error message.
 */
using SYREDOR.Forms.ValidatingClasses.Rules.Double;
using SYREDOR.Forms.ValidatingClasses.Rules.Int;
using SYREDOR.Forms.ValidatingClasses.Rules.Ushort;
using SYREDOR.Forms.ValidatingClasses.Rules;

namespace SYREDOR.Forms.ValidatingClasses.Rules
{
    public static class RulesContainer
    {
        /// <summary>
        /// Double rules that take the culture's decimal mark; every range here starts at 0 except
        /// Ustavka40To60, which runs 40..60.
        /// </summary>
        public static readonly DoubleTo01Rule DoubleTo01 = new DoubleTo01Rule();
        public static readonly DoubleTo04Rule DoubleTo04 = new DoubleTo04Rule();
        public static readonly DoubleTo1Rule DoubleTo1 = new DoubleTo1Rule();
        public static readonly Ustavka5Rule Ustavka5 = new Ustavka5Rule();
        public static readonly Ustavka40Rule Ustavka40 = new Ustavka40Rule();
        public static readonly Ustavka40To60Rule Ustavka40To60 = new Ustavka40To60Rule();
        public static readonly Ustavka100Rule Ustavka100 = new Ustavka100Rule();
        public static readonly Ustavka128Rule Ustavka128 = new Ustavka128Rule();
        public static readonly Ustavka150Rule Ustavka150 = new Ustavka150Rule();
        public static readonly Ustavka256Rule Ustavka256 = new Ustavka256Rule();
        public static readonly Ustavka400Rule Ustavka400 = new Ustavka400Rule();
        public static readonly Ustavka128000Rule Ustavka128000 = new Ustavka128000Rule();
        /// <summary>
        /// Ushort rules accept only digits and backspace; every lower bound is 0 except
        /// Ushort100To4000 (100) and Ushort1To100 (1).
        /// </summary>
        public static readonly UshortTo10Rule UshortTo10 = new UshortTo10Rule();
        public static readonly UshortTo15Rule UshortTo15 = new UshortTo15Rule();
        public static readonly UshortTo1500Rule UshortTo1500 = new UshortTo1500Rule();
        public static readonly UshortTo1000Rule UshortTo1000 = new UshortTo1000Rule();
        public static readonly UshortTo100Rule UshortTo100 = new UshortTo100Rule();
        public static readonly UshortTo298Rule UshortTo298 = new UshortTo298Rule();
        public static readonly UshortTo360Rule UshortTo360 = new UshortTo360Rule();
        public static readonly UshortTo600Rule UshortTo600 = new UshortTo600Rule();
        public static readonly Ushort100To4000Rule Ushort100To4000 = new Ushort100To4000Rule();
        public static readonly Ushort1To100Rule Ushort1To100 = new Ushort1To100Rule();
        public static readonly UshortTo65534Rule UshortTo65534 = new UshortTo65534Rule();
        public static readonly UshortTo10KRule UshortTo10K = new UshortTo10KRule();
        public static readonly UshortRule UshortRule = new UshortRule();
        public static readonly UshortTo200 UshortRuleto200 = new UshortTo200();
        /// <summary>
        /// Its Parse turns any text it cannot parse into 0 instead of throwing.
        /// </summary>
        public static readonly UshortFazaRule UshortFazaRule = new UshortFazaRule();
        /// <summary>
        /// Integer rules; TimeRule20 differs from TimeRule only in its lower bound of 20.
        /// </summary>
        public static readonly TimeRule TimeRule = new TimeRule();
        public static readonly TimeRule20 TimeRule20 = new TimeRule20();
        public static readonly IntTo3MRule IntTo3M = new IntTo3MRule();
    }
}
