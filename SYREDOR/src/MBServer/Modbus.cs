using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using SYREDOR.Interfaces;
using Unicon.Common.Connection;
using Unicon.Common.Connection.Exceptions;
using Unicon.Common.Connection.Queries;
using Unicon.Common.Logging;
using ThreadState = System.Threading.ThreadState;

namespace SYREDOR.MBServer
{
    public class Modbus : INodeSerializable
    {
        private const string ERR_MSG_INVALID_LENGTH = "Ответ неверной длины";
        private const string ERR_MSG_DEVICE_DOES_NOT_ANSWER = "Устройство не отвечает";
        private const string SKIP = "skip";
        private static List<Socket> _opendSockets = new List<Socket>();
        private List<Query> _queryArray;
        private Thread exchange;
        private IPEndPoint _endPoint;
        private string _ip;
        private int _tcpPort;
        private IRTUConnection _rtuConnection;
        private static readonly object Sinx = new Object();
        private readonly object _queueSync = new object();
        /// <summary>
        /// Контекст потока окна, в котором установлена связь
        /// </summary>
        private SynchronizationContext _windowContext;

        public event OkExchangeHandler OkExchange;
        public event FailExchangeHandler FailExchange;
        public event CompleteExchangeHandler CompleteExchange;
        public event SuspendHandler Suspend;
        public event ExitHandler Stop;
        public event ExitHandler Start;

        public static bool VersionReadSuccess { get; set; }
        public bool Logging { get; set; }
        public bool SuspendQueries { get; set; }
        [DisplayName("Все обмены")]
        [XmlIgnore]
        [Category("Общие")]
        public ulong All { get; private set; }
        [DisplayName("Нормальные обмены")]
        [XmlIgnore]
        [Category("Общие")]
        public ulong Ok { get; private set; }
        [DisplayName("Ошибочные обмены")]
        [XmlIgnore]
        [Category("Общие")]
        public ulong Fail { get; private set; }
        public bool NetworkEnabled { get; private set; }
        [DisplayName("Ошибки порта")]
        [Description("Если 'Есть', то порт невозможно открыть")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        [XmlIgnore]
        public bool IsPortInvalid
        {
            get { return RtuConnection.Invalid || !RtuConnection.Opened; }
        }
        public bool IsDisconnect
        {
            get
            {
                if (!NetworkEnabled)
                    return !RtuConnection.Opened;
                if (Socket == null)
                    return false;

                return !Socket.Connected;
            }
        }
        [XmlIgnore]
        [Browsable(false)]
        public IRTUConnection RtuConnection
        {
            get
            {
                return _rtuConnection;
            }
            set
            {
                _rtuConnection = value;
                _rtuConnection.Invalid = false;
                if (!_rtuConnection.Opened)
                {
                    try
                    {
                        _rtuConnection.Open();
                    }
                    catch (Exception)
                    {
                        _rtuConnection.Invalid = true;
                    }
                }
            }
        }
        public uint BaudeRate
        {
            get
            {
                return (uint)(_rtuConnection?.BaudeRate ?? 0);
            }
        }
        [XmlIgnore]
        public bool IsQueryListEmpty
        {
            get
            {
                return _queryArray.Count == 0;
            }
        }
        [Browsable(false)]
        public bool IsActive
        {
            get
            {
                return !(exchange.ThreadState != ThreadState.Unstarted
                    && exchange.ThreadState != ThreadState.WaitSleepJoin)
                    || exchange.ThreadState == ThreadState.Background;
            }
        }
        public ModbusType ModbusType { get; set; }
        public NetworkStream TcpStream { get; private set; }
        public Socket Socket { get; private set; }
        public int ReceiveTimeout { get; private set; }
        private bool flag = true;

        public Modbus()
        {
            RtuConnection = RtuConnectionResolver.CreateRtuConnectionByPortNum(0);
            _queryArray = new List<Query>();
            SuspendQueries = false;
        }

        public Modbus(IRTUConnection rtuConnection)
        {
            RtuConnection = rtuConnection;
            _queryArray = new List<Query>();
            SuspendQueries = false;
        }

        public void SetModbusType(ModbusType modbusType)
        {
            this.ModbusType = modbusType;
        }

        public void SetNetworkConnection(Socket socket, ModbusType mbType)
        {
            DisableNetworkConnection();
            Socket = socket;
            _windowContext = SynchronizationContext.Current as WindowsFormsSynchronizationContext ?? _windowContext;
            _endPoint = (IPEndPoint)socket.RemoteEndPoint ?? _endPoint;
            ReceiveTimeout = Socket.ReceiveTimeout;
            NetworkEnabled = true;
            ModbusType = mbType;
            if (CheckConnection())
            {
                TcpStream = new NetworkStream(Socket);
            }
            else
            {
                MessageBox.Show("Невозможно установить соединение.");
            }
        }

        private bool CheckConnection()
        {
            if (Socket.Connected)
                return true;
            Socket.Connect(_endPoint);
            int count = 0;
            do
            {
                Thread.Sleep(1);
                count++;
            }
            while (!Socket.Connected && count < 100);
            return count < 100;
        }

        public bool SuspendQuery(string name, bool bSuspend)
        {
            Query q = _queryArray.FirstOrDefault(query => (query.name == name));
            if (q == null)
                return false;
            q.bSuspend = bSuspend;
            return true;
        }

        public void SetNewRtuConnection(IRTUConnection newConnection)
        {
            if (newConnection == null)
                return;
            RtuConnection = newConnection;
            _queryArray.Clear();
            SuspendQueries = false;
        }

        public void Dispose()
        {
            if (RtuConnection != null && !IsPortInvalid)
            {
                if (RtuConnection.Opened)
                {
                    RtuConnection.Close();
                }
            }
            if (Socket != null)
            {
                DisableNetworkConnection();
            }
        }

        public void DisableNetworkConnection()
        {
            try
            {
                NetworkEnabled = false;
                if (Socket == null)
                    return;
                if (_opendSockets.Contains(Socket))
                {
                    _opendSockets.Remove(Socket);
                }
                Socket.Close();
                TcpStream.Close();
            }
            catch (Exception exception)
            {
                // Сюда приходят и из потока обмена, когда связь потеряна
                (_windowContext ?? new SynchronizationContext()).Send(state => MessageBox.Show(exception.Message), null);
            }
        }
        public static void ClearTcp()
        {
            foreach (var socket in _opendSockets)
            {
                socket.Close();
            }
        }

        private void ReadBits(Query query)
        {
            byte[] answer;
            BaseRequest(query, out answer);

            query.SetReadBitsBuffer(answer);
            RaiseExchange(query);
        }

        private void SetBit(Query query)
        {
            byte[] answer;
            BaseRequest(query, out answer);

            RaiseExchange(query);
        }

        private void ReadWords(Query query)
        {
            byte[] answer;
            BaseRequest(query, out answer);

            query.SetReadWordsBuffer(answer);
            query.CalcLoadedBytes3H(answer);
            RaiseExchange(query);
        }

        private void WriteWords(Query query)
        {
            byte[] answer;
            BaseRequest(query, out answer);
            query.CalcLoadedBytes16H(answer);
            RaiseExchange(query);
        }

        private void BaseRequest(Query query, out byte[] answer)
        {
            int i = query.countOfMaxRequest;

            do
            {
                query.error = false;
                answer = new byte[] { };
                try
                {
                    All++;
                    if (!NetworkEnabled && (this.ModbusType != ModbusType.ModbusTcp))
                    {
                        WriteReadRtu(out answer, query);
                    }
                    else if (this.ModbusType == ModbusType.ModbusTcp)
                        WriteReadTcp(query.ToBytes(), out answer, query);
                    else
                        WriteReadTcpRtu(query.ToBytes(), out answer, query);

                    if (!query.CheckError(answer) && !query.name.Contains("LoadPort"))
                    {
                        throw new Exception(query.errMessage);
                    }
                    query.fail = 0;
                    Ok++;
                }
                catch (Exception exception)
                {
                    if (exception is System.Runtime.InteropServices.COMException)
                    {
                        query.errMessage = ERR_MSG_DEVICE_DOES_NOT_ANSWER;
                    }
                    if (query.name.Contains("Бит подтверждения") || query.name.Contains("Сохранить конфигурацию"))
                    {
                        query.fail = 0;
                        Ok++;
                        break;
                    }
                    if (exception is SocketException)
                    {
                        Reconnect();
                    }

                    if (Logging)
                        Logger.ErrorQuery(exception);
                    query.fail++;
                    Fail++;
                    query.error = true;
                    i--;
                    if (RtuConnection.Opened)
                    {
                        RtuConnection.PurgeCOM();
                    }
                    else if (this.ModbusType == ModbusType.ModbusRtu)
                    {
                        ReconnectComPort();
                    }

                    if ((FailExchange != null) && query.countOfMaxRequest != 0)
                        FailExchange(this, query, SKIP);
                }
            } while (0 < i && query.error);
        }

        

        private void WriteReadTcpRtu(byte[] inputBytes, out byte[] answer, Query query)
        {
            #region Send

            if (Logging)
            {
                Logger.GetQuery(inputBytes, query.name, query.deviceObj, "Запрос", false);
            }
            Socket.Send(inputBytes, 0, inputBytes.Length, SocketFlags.None);
            int temp = 0;
            do
            {
                Thread.Sleep(1);
                temp++;

                if (temp > ReceiveTimeout)
                    throw new SocketException();
            }
            while (Socket.Available == 0);
            #endregion

            #region Recieve
            List<byte> receiveList = new List<byte>();
            do
            {
                int avail = Socket.Available;
                var buf = new byte[avail];
                if (Socket.Receive(buf, buf.Length, SocketFlags.None).Equals(avail))
                {
                    receiveList.AddRange(buf);
                }

                Thread.Sleep(ReceiveTimeout/20);
            }
            while (Socket.Available > 0);
            if (receiveList.Count < 6)
            {
                answer = null;
                throw new Exception(ERR_MSG_INVALID_LENGTH);
            }

            answer = receiveList.ToArray();
            var crc = CRC16.CalcCrcFast(answer, answer.Length - 2);
            answer[answer.Length - 2] = Common.HIBYTE(crc);
            answer[answer.Length - 1] = Common.LOBYTE(crc);
            if (Logging)
                Logger.GetQuery(receiveList.ToArray(), query.name, query.deviceObj, "Ответ", true);
            #endregion
        }

        private void WriteReadTcp(byte[] inputBytes, out byte[] answer, Query query)
        {
            var data = new byte[inputBytes.Length + 6 - 2];
            data[5] = (byte) (inputBytes.Length - 2);
            Array.Copy(inputBytes, 0, data, 6, inputBytes.Length - 2);
            #region Send

            if (Logging)
            {
                Logger.GetQuery(data, query.name, query.deviceObj, "Запрос", false);
            }
            Socket.Send(data, 0, data.Length, SocketFlags.None);
            int temp = 0;
            do
            {
                Thread.Sleep(10);
                temp++;

                if (temp > ReceiveTimeout/10)
                    throw new SocketException();
            }
            while (Socket.Available == 0);
            #endregion
            #region Recieve

            var receiveList = new List<byte>();
            do
            {
                int avail = Socket.Available;
                var buf = new byte[avail];
                if (Socket.Receive(buf, buf.Length, SocketFlags.None).Equals(avail))
                {
                    receiveList.AddRange(buf);
                }
                Thread.Sleep(ReceiveTimeout/20);
            }
            while (Socket.Available > 0);

            if (receiveList.Count < 6)
            {
                answer = null;
                throw new Exception(ERR_MSG_INVALID_LENGTH);
            }

            if (this.ModbusType == ModbusType.ModbusTcp)
            {
                answer = new byte[receiveList.Count - 6 + 2];
                Array.Copy(receiveList.ToArray(), 6, answer, 0, answer.Length - 2);
            }
            else
            {
                answer = receiveList.ToArray();
            }
            var crc = CRC16.CalcCrcFast(answer, answer.Length - 2);
            answer[answer.Length - 2] = Common.HIBYTE(crc);
            answer[answer.Length - 1] = Common.LOBYTE(crc);
            if (Logging)
                Logger.GetQuery(receiveList.ToArray(), query.name, query.deviceObj, "Ответ", true);
            #endregion
        }

        /// <summary>
        /// Окно подключения и сообщения показываются в потоке окна, а не в потоке обмена: под Mono окно,
        /// показанное из потока обмена, перерисовывает из него формы устройства, и программа зависает
        /// </summary>
        private void Reconnect()
        {
            // Без окна переподключение идёт в потоке обмена, и его контекст не становится контекстом окна
            SynchronizationContext window = _windowContext;
            (window ?? new SynchronizationContext()).Send(state => ReconnectInWindowThread(), null);
            _windowContext = window;
        }

        private void ReconnectInWindowThread()
        {
            try
            {
                var form = new TcpConnectionForm();
                form.SocketConnection(_endPoint.Address.ToString(), _endPoint.Port, ReceiveTimeout, true);
                while (!form.Complite)
                {
                    Application.DoEvents();
                }
                if (form.Socket == null)
                {
                    throw new Exception();
                }
                SetNetworkConnection(form.Socket, this.ModbusType);
            }
            catch (Exception)
            {
                MessageBox.Show("Невозможно установить соединение. Для продолжения работы необходимо переподключиться");
                CloseTcpClient();
            }
        }

        private void CreateMessageBoxReconnect(string errMessage)
        {
            var result = MessageBox.Show(new Form { TopMost = false }, errMessage, "Разрыв связи", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
            if (result == DialogResult.Yes)
            {
                try
                {
                    var form = new TcpConnectionForm();
                    form.SocketConnection(_endPoint.Address.ToString(), _endPoint.Port, ReceiveTimeout, false);
                    while (!form.Complite)
                    {
                        Application.DoEvents();
                    }
                    if (form.Socket == null)
                    {
                        throw new Exception();
                    }
                    SetNetworkConnection(form.Socket, this.ModbusType);
                }
                catch (Exception)
                {
                    MessageBox.Show("Невозможно установить соединение. Для продолжения работы необходимо переподключиться");
                    CloseTcpClient();
                }
            }
            else
            {
                CloseTcpClient();
            }
        }

        private void CloseTcpClient()
        {
            if (Socket == null)
                return;
            DisableNetworkConnection();
        }

        private void WriteReadRtu(out byte[] answer, Query query)
        {
            if (Logging)
                Logger.GetQuery(query.ToBytes(), query.name, query.deviceObj, "Запрос", false);
            RtuConnection.ProcessQuery(query, out answer);
            if (Logging)
                Logger.GetQuery(answer, query.name, query.deviceObj, "Ответ", true);
            if (answer == null)
            {
                Thread.Sleep(1000);
                throw new Exception(ERR_MSG_DEVICE_DOES_NOT_ANSWER);
            }
        }

        private void RaiseExchange(Query query)
        {
            if (!query.error)
            {
                RaiseOkExchange(query);
            }
            else
            {
                RaiseFailExchange(query, query.errMessage);
            }
        }

        private void RaiseFailExchange(Query query, string errMsg)
        {
            FailExchange?.Invoke(this, query, errMsg);
        }

        private void RaiseOkExchange(Query query)
        {
            OkExchange?.Invoke(this, query);
        }

        public void AddQuery(Query query)
        {
            query.CheckQuery();

            if (!IsQeryInQueue(query.name))
            {
                InsertQuery(query);
            }

            if (!query.name.StartsWith("version on task"))
            {
                StartThread();
            }
            else
            {
                int count = 0;
                if (!flag)
                {
                    flag = !flag;
                    Exchange();
                    Thread.CurrentThread.Abort();
                }
                flag = !flag;
                if ((exchange == null) || exchange.ThreadState == ThreadState.Unstarted ||
                    exchange.ThreadState == ThreadState.Stopped)
                {
                    exchange = new Thread(Exchange) { Name = "QeryQueueThread" };
                    exchange.Start();
                }
                if (SuspendQueries)
                {
                    exchange?.Suspend();
                }
                do
                {
                    Thread.Sleep(1000);
                    count++;
                } while (!VersionReadSuccess && count < 5);
            }
        }

        private void StartThread()
        {
            lock (_queueSync)
            if ((exchange == null) || exchange.ThreadState == ThreadState.Unstarted ||
                exchange.ThreadState == ThreadState.Stopped)
            {
                exchange = new Thread(Exchange) { Name = "QeryQueueThread" };
                exchange.Start();
            }
            if (SuspendQueries)
            {
                exchange?.Suspend();
            }
        }
        private void InsertQuery(Query query)
        {
            lock (_queueSync)
            {
            int i;
            var added = false;
            for (i = 0; i < _queryArray.Count; i++)
            {
                if (query.priority <= _queryArray[i].priority)
                    continue;
                _queryArray.Insert(i, query);
                added = true;
                break;
            }
            if (!added)
            {
                _queryArray.Add(query);
            }
            }
        }

        private void CallMbFunc(Query query)
        {
            switch (query.func)
            {
                case 1:
                case 2:
                    ReadBits(query);
                    break;
                case 3:
                case 4:
                    ReadWords(query);
                    break;
                case 5:
                    SetBit(query);
                    break;
                case 6:
                    WriteWords(query);
                    break;
                case 16:
                    WriteWords(query);
                    break;
                case 18:
                    ReadWords(query);
                    break;
                default:
                    throw new ApplicationException("Неизвестная функция.");
            }
        }
        private void Exchange()
        {
            Start?.Invoke(this);
            try
            {
                while (true)
                {
                    // The thread ends and forgets itself under the queue lock, so a query added
                    // meanwhile starts a new one.
                    lock (_queueSync)
                    {
                        if (CleanQuery() || _queryArray.Count == 0)
                        {
                            exchange = null;
                            break;
                        }
                    }
                    Stop?.Invoke(this);
                    for (int i = 0; i < _queryArray.Count; i++)
                    {
                        var query = _queryArray[i];
                        Thread.Sleep(query.raiseSpan);
                        if (query.bDelete || query.bSuspend)
                        {
                            continue;
                        }
                        lock (Sinx)
                        {
                            CallMbFunc(query);
                        }
                        if (query.bSuspendByCycle)
                        {
                            OnCycle(query, i);
                            continue;
                        }
                        CompleteExchange?.Invoke(this, query);
                        if (query is QueryAsync q)
                        {
                            q.SetResult(!q.error);
                        }
                        OnCycle(query, i);
                        if (!NetworkEnabled && (_rtuConnection.Opened || _rtuConnection.Invalid) && query.error)
                        {
                            ReconnectComPort();
                        } else
                        {
                            _rtuConnection.Invalid = false;
                        }
                        if (query.error && NetworkEnabled)
                        {
                            int count;
                            do
                            {
                                count = _queryArray.Count;
                                RemoveQuery(_queryArray[count-1].name);
                                CleanQuery();
                            } while (0 < count - 1);
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Write(e.Message);
            }
        }

        private void ReconnectComPort()
        {
            try
            {
                _rtuConnection.Close();
                _rtuConnection.Open();
            }
            catch (Exception)
            {
                _rtuConnection.Invalid = true;
            }
        }


        protected void OnCycle(Query query, int i)
        {
            lock (_queueSync)
            {
            // Queries inserted while this one ran have moved it.
            i = _queryArray.IndexOf(query);
            if (i < 0)
                return;
            if (query.bCycle)
            {
                var nextQuery = _queryArray[i].Clone();
                SuspendCycle(nextQuery);
                _queryArray[i] = nextQuery;
                return;
            }
            query.bDelete = true;
            _queryArray[i] = query;
            }
        }

        protected void SuspendCycle(Query query)
        {
            if (query.raiseSpan.TotalMilliseconds > 0 && query.creationTime + query.raiseSpan > DateTime.Now)
            {
                query.bSuspendByCycle = true;
            }
            else
            {
                query.creationTime = DateTime.Now;
                query.bSuspendByCycle = false;
            }
        }

        public Query GetQuery(string name)
        {
            return _rtuConnection != null ? _queryArray.FirstOrDefault(q => (q.name == name) && !q.bDelete) : null;
        }

        private bool IsQeryInQueue(string name)
        {
            bool exist;
            try
            {
                exist = _queryArray.Any(q => (q.name == name) && !q.bDelete);
            }
            catch (InvalidOperationException)
            {
                exist = IsQeryInQueue(name);
            }

            return exist;
        }

        public List<Query> GetQueryByExpression(string expression)
        {
            var queryList = new List<Query>();
            if (RtuConnection != null)
            {
                queryList.AddRange(_queryArray.Where(t => Regex.IsMatch(t.name, expression) && !t.bDelete));
            }
            return queryList;
        }

        public bool RemoveQuery(string name)
        {
            Query[] queryArray;
            lock (_queueSync)
                queryArray = _queryArray.Where(q => (q.name == name)).Select(q => q).ToArray();

            if (queryArray.Length == 0) return false;
            foreach (var query in queryArray)
            {
                query.bDelete = true;
                query.bSuspend = true;
            }
            return true;
        }

        private bool CleanQuery()
        {
            lock (_queueSync)
            {
            var isEmpty = _queryArray.Count == 0;
            for(int i = 0; i < _queryArray.Count; i++)
            {
                if (_queryArray[i].bDelete)
                {
                    _queryArray.RemoveAt(i);
                    i--;
                }
            }
            return isEmpty;
            }
        }

        public XmlElement ToXml(XmlDocument doc)
        {
            var node = doc.CreateElement("Modbus");
            var children = doc.CreateElement("Port");
            if (RtuConnection != null)
            {
                children.InnerText = RtuConnection.PortNum.ToString();
                node.AppendChild(children);
            }
            children = doc.CreateElement("ConnectionType");
            children.InnerText = this.ModbusType.ToString();
            node.AppendChild(children);
            children = doc.CreateElement("TcpEnabled");
            children.InnerText = NetworkEnabled.ToString();
            node.AppendChild(children);
            if (_endPoint != null)
            {
                children = doc.CreateElement("Ip");
                children.InnerText = _endPoint.Address.ToString();
                node.AppendChild(children);
                children = doc.CreateElement("TcpPort");
                children.InnerText = _endPoint.Port.ToString();
                node.AppendChild(children);
            }
            children = doc.CreateElement("Timeout");
            children.InnerText = ReceiveTimeout.ToString();
            node.AppendChild(children);
            children = doc.CreateElement("Logging");
            children.InnerText = this.Logging.ToString();
            node.AppendChild(children);
            return node;
        }

        public void FromXml(XmlElement element)
        {
            foreach (XmlElement child in element.ChildNodes)
            {
                #region Нзвания
                switch (child.Name)
                {
                    case "TcpPort":
                        _tcpPort = int.Parse(child.InnerText);
                        break;
                    case "Timeout":
                        ReceiveTimeout = int.Parse(child.InnerText);
                        break;
                    case "Logging":
                        this.Logging = Convert.ToBoolean(child.InnerText);
                        break;
                    case "Port":
                        try
                        {
                            RtuConnection = RtuConnectionResolver.CreateRtuConnectionByPortNum(Convert.ToInt32(child.InnerText));
                        }
                        catch (InvalidPortException exception)
                        {
                            throw exception;
                        }
                        break;
                    case "TcpEnabled":
                        NetworkEnabled = bool.Parse(child.InnerText);
                        break;
                    case "ConnectionType":
                        ModbusType = GetMbTypeFromStr(child.InnerText);
                        break;
                    case "Ip":
                        _ip = child.InnerText;
                        break;
                    #endregion
                }
            }
            if (NetworkEnabled)
            {
                try
                {
                    Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    socket.ReceiveTimeout = ReceiveTimeout;
                    _endPoint = new IPEndPoint(IPAddress.Parse(_ip), _tcpPort);
                    SetNetworkConnection(socket, this.ModbusType);
                }
                catch (Exception)
                {
                    throw new SocketException();
                }
            }
        }

        private ModbusType GetMbTypeFromStr(string type)
        {
            switch (type)
            {
                case "ModbusRtu":
                    return ModbusType.ModbusRtu;
                case "ModbusTcp":
                    return ModbusType.ModbusTcp;
                case "ModbusOnTcp":
                    return ModbusType.ModbusOnTcp;
            }
            return ModbusType.ModbusRtu;
        }
    }
}
