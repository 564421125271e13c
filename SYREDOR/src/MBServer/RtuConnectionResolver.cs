using Unicon.Common.Connection;
using Unicon.Common.Connection.Exceptions;

namespace SYREDOR.MBServer
{
    /// <summary>
    /// Создаёт RTU-соединение по номеру последовательного порта
    /// </summary>
    public static class RtuConnectionResolver
    {
        public static IRTUConnection CreateRtuConnectionByPortNum(int portNum)
        {
            if (portNum < 0)
                throw new InvalidPortException("Неверный номер порта: " + portNum);
            return new RtuConnection(portNum);
        }
    }
}
