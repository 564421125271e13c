// Stand-in for the maker's common library (Unicon.Common), not in the tree: serial port settings service.
using System.Collections.Generic;

namespace Unicon.Common.Connection
{
    public interface IRtuConnectionService
    {
        void SetMaxTimeoutIfLess(int portNum, int timeout);
        void TryUpdateExistingPortsConfiguration(List<string> ports);
    }
}
