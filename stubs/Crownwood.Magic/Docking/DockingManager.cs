// Stand-in for Crownwood.Magic.Docking.DockingManager from the outside docking library (DotNetMagic),
// which no registry serves. SchemeEditorSystem only stores an instance and hands it on (SchematicSystem ->
// BlockManager.CheckInputsOutputs), so the class carries the host it docks into and nothing else.
using System.Windows.Forms;

namespace Crownwood.Magic.Docking
{
    public class DockingManager
    {
        public DockingManager()
        {
        }

        public DockingManager(ContainerControl container)
        {
            Container = container;
        }

        /// <summary>
        /// The host window the docked content belongs to, or null.
        /// </summary>
        public ContainerControl Container { get; }
    }
}
