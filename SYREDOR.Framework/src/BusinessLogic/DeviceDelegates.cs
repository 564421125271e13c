/*
 * Declares callbacks for active-node changes and device additions, each taking one event-args
 * object.
 */
namespace SYREDOR.Framework.BusinessLogic
{
    using System.Windows.Forms;

    public delegate void ActiveNodeChangedHandler(ActiveNodeChangedEventArgs e);
    public delegate void DeviceAddHandler(DeviceAddEventArgs e);
}
