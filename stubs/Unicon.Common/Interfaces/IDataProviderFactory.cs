// Stand-in for the maker's common library (Unicon.Common), not in the tree: data providers for a device link.
using System.Net;
using Unicon.Common.Connection;

namespace Unicon.Common.Interfaces
{
    public interface IDataProviderFactory
    {
        object CreateDataProviderTcp(IPEndPoint endPoint, byte device);
        object CreateDataProviderRtu(IRTUConnection connection, byte device);
    }

    public class DataProviderContainer
    {
        public object DataProvider { get; set; }
    }
}
