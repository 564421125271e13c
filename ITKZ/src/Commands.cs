/*
 * Exposes one fixed list of five ushort values through a static property.
 */
using SYREDOR.Forms.DeviceSetpointStructures.Bases.DateAndTime;
using System.Collections.Generic;

namespace ITKZ
{
    internal class Commands
    {
        #region Коммутация и автоматика ------->

        /// <summary>
        /// Пęрвая скорость защиты
        /// </summary>
        public static List<ushort> DeviceSpeed
        {
            get
            {
                // Each read builds a new list, so a caller that edits its copy leaves later reads
                // unchanged.
                return new List<ushort>() { 1537,1538,1539,1540,1541};
            }
        }

        #endregion
    }
}
