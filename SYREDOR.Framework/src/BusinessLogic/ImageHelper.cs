/*
 * Converts images to and from Base64 text. ToString encodes the bytes that the image writes under
 * the serialization key "Data". FromString decodes such text and loads an image from a memory
 * stream over the bytes, and that stream is left open.
 */
using System.Drawing;
using System;
using System.IO;
using System.Runtime.Serialization;
namespace SYREDOR.Framework.BusinessLogic
{
    public class ImageHelper
    {
        public static Image FromString(string imgString)
        {
            byte[] imageBytes = Convert.FromBase64String(imgString);
            MemoryStream ms = new MemoryStream(imageBytes);
            Image image = Image.FromStream(ms);
            return image;
        }
        public static string ToString(Image img)
        {
            var info = new SerializationInfo(img.GetType(), new FormatterConverter());
            ((ISerializable)img).GetObjectData(info, new StreamingContext());
            var imageBytes = (byte[])info.GetValue("Data", typeof(byte[]));
            return Convert.ToBase64String(imageBytes);
        }
    }
}
