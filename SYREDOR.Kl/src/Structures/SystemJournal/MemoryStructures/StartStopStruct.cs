/*
 * Describes a one-word layout for StructBase, with the counter at offset 0; the class adds no
 * properties, so nothing in it exposes that counter by name.
 */
using SYREDOR.Kl.Structures.IntermediateStructures;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using SYREDOR.MBServer;
using Unicon.Common.Connection;

namespace SYREDOR.Kl.Structures.SystemJournal.MemoryStructures
{
    public class StartStopStruct : StructBase
    {
        #region [Private fields]    
        /// <summary>
        /// Holds a single counter word at offset 0.
        /// </summary>
        [Layout(0)] private ushort _messageCounter;
        #endregion [Private fields]
    }
}
