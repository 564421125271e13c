using Unicon.Common.Connection.Queries;

namespace SYREDOR.MBServer
{
    /// <summary>
    /// Событие, извещающее об успешной операции
    /// </summary>
    public delegate void OkExchangeHandler(object sender, Query query);
}
