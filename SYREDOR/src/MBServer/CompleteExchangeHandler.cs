using Unicon.Common.Connection.Queries;

namespace SYREDOR.MBServer
{
    /// <summary>
    /// Событие, извещающее о завершении операции, которое передается в класс формы
    /// (для обновления индикатора)
    /// </summary>
    public delegate void CompleteExchangeHandler(object sender, Query query);
}
