using Unicon.Common.Connection.Queries;

namespace SYREDOR.MBServer
{
    /// <summary>
    /// Событие, извещающее о неверной операции
    /// </summary>
    public delegate void FailExchangeHandler(object sender, Query query, string err);
}
