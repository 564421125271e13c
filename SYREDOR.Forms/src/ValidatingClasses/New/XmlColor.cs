/*
 * Lets a System.Drawing.Color be written to and read from XML as two attributes: "Цвет" holds the
 * HTML form of the colour, and Alpha holds its opacity only when it is below 255. Implicit
 * conversions let callers pass Color and XmlColor interchangeably. Both properties read and
 * replace the same _color, so they can be set in either order.
 */
namespace SYREDOR.Forms.ValidatingClasses.New
{
    using System;
    using System.Xml.Serialization;
    
    [Serializable]
    public class XmlColor
    {
        /// <summary>
        /// Starts as opaque black, which is also the fallback when the Цвет attribute cannot be
        /// parsed.
        /// </summary>
        private System.Drawing.Color _color = System.Drawing.Color.Black;

        public XmlColor()
        {
        }

        public XmlColor(System.Drawing.Color c)
        {
            _color = c;
        }

        public System.Drawing.Color ToColor()
        {
            return _color;
        }

        public void FromColor(System.Drawing.Color c)
        {
            _color = c;
        }

        public static implicit operator System.Drawing.Color(XmlColor x)
        {
            return x.ToColor();
        }

        public static implicit operator XmlColor(System.Drawing.Color c)
        {
            return new XmlColor(c);
        }

        [XmlAttribute(AttributeName = "Цвет")]
        public string Web
        {
            get
            {
                // ToHtml never writes the alpha channel, which is why Alpha is a separate
                // attribute; for example, ARGB 128,255,128,0 gives "#FF8000".
                string color = System.Drawing.ColorTranslator.ToHtml(_color); 
                if(_color == System.Drawing.Color.Red) color = "Красный";
                if (_color == System.Drawing.Color.Green) color = "Зелёный";
                return color;
            }
            set
            {
                try
                {
                    // The names the getter writes are read back as the colours they stand for.
                    value = value == "Красный" ? "Red" : value == "Зелёный" ? "Green" : value;
                    // At full opacity the parsed colour is kept as it is; otherwise the alpha
                    // already held is applied to it, so Alpha 128 with "#FF0000" gives ARGB
                    // 128,255,0,0.
                    if(Alpha == 255)
                        _color = System.Drawing.ColorTranslator.FromHtml(value);
                    else
                        _color = System.Drawing.Color.FromArgb(Convert.ToInt32(Alpha), System.Drawing.ColorTranslator.FromHtml(value));
                }
                catch (Exception)
                {
                    _color = System.Drawing.Color.Black;
                }
            }
        }

        [XmlAttribute]
        public byte Alpha
        {
            get
            {
                return _color.A;
            }
            set
            {
                // FromArgb keeps R, G and B and replaces only A, and an unchanged alpha leaves
                // _color untouched.
                if (value != _color.A)
                    _color = System.Drawing.Color.FromArgb(Convert.ToInt32(value), _color);
            }
        }

        /// <summary>
        /// XmlSerializer finds this method by its name pattern, so an opaque colour is written
        /// without an Alpha attribute.
        /// </summary>
        public bool ShouldSerializeAlpha()
        {
            return Alpha < 255;
        }
    }
}
