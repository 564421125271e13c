/*
 * Keeps an ImageList together with a table from device Type to that type's index in the list, so
 * an image can be found by type. Each type is registered once; the first image given for it is
 * kept, and later images for the same type are dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SYREDOR.Framework.BusinessLogic
{
    public class ImageIndexHash : Hashtable
    {
        private ImageList _images;

        public ImageIndexHash(ImageList images)
        {
            _images = images;
        }
        public void AddImage(Image image, Type type)
        {
            if (image == null)
            {
                // A null image throws before anything is added.
                throw new NullImageException("Изображение не может быть добавлено");
            }
            if (!this.ContainsKey(type))
            {
                _images.Images.Add(image);
                // The new image is last in the list, so its index is Count - 1: with 3 images
                // already present, it gets index 3.
                this.Add(type, this._images.Images.Count - 1);
            }
        }
        public void AddImages(List<Image> images, Type[] types)
        {
            // Pairs images and types by position, so types needs at least as many entries as
            // images.
            for (int i = 0; i < images.Count; i++)
            {
                this.AddImage(images[i], types[i]);
            }
        }

        public ImageList List
        {
            get
            {
                return this._images;
            }
        }
        /// <summary>
        /// Возвращает индексы изображений для указанных типов устройств
        /// </summary>
        /// <param name="types">Типы устройств</param>
        public int[] this[Type[] types]
        {
            get
            {
                ArrayList indexes = new ArrayList();
                // Each type must already be registered; the indexes keep the order of types.
                for (int i = 0; i < types.Length; i++)
                {
                    indexes.Add(this[types[i]]);
                }
                int[] inds = new int[indexes.Count];
                indexes.CopyTo(inds);
                return inds;
            }
        }
        public class NullImageException : NullReferenceException
        {
            public NullImageException(string msg)
                : base(msg)
            { }
        }
    }
}
