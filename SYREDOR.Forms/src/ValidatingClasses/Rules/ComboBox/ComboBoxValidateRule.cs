/*
 * Matches entered text against a list of choices regardless of case and returns the index of the
 * first match, or -1 if there is none.
 */
using System;
using System.Collections.Generic;

namespace SYREDOR.Forms.ValidatingClasses.Rules.ComboBox
{
    public class ComboBoxValidateRule : IValidatingRule
    {        

        public string ErrorMessage => "Введено неверное значение";
       
        /// <summary>
        /// Both sides are upper-cased before comparing, so "abc" checked against ["X","ABC"]
        /// returns 1; with duplicates the earliest index wins, and an empty list gives -1.
        /// </summary>
        public int IsValid(string value, List<string> lst)
        {
            List<string> lst0 = new List<string>(0);
            value = value.ToUpper();

            int ind = 0;
            foreach (var l in lst)
            {
                string lzn = "";
                lzn = l.ToUpper();
                lst0.Add(lzn);
            }                      
            foreach (string l in lst0)
            {
                bool res = value.Equals(l);
                if (res) return ind;
                ind++;
            }
            return -1;

        }

        public bool IsValidKey(char key)
        {
            bool z = true;           
            // Returns false for allowed keys: Cyrillic А..я, the range 'A'..'z' (which also spans
            // the six symbols between 'Z' and 'a'), digits, space, '.' and backspace.
            if (key >= 0x0410 && key <= 0x044F || key >= 'A' && key <= 'z' || key == 0x0008 || key == '.' || key >= '0' && key <= '9' || key == ' ') { return false; } 

            return z;
        }

        public object Parse(string value)
        {
            throw new NotImplementedException();
        }

        public object Max => throw new NotImplementedException();

        public object Min => throw new NotImplementedException();

        public bool IsValid(string value)
        {
            throw new NotImplementedException();
        }
    }
}
