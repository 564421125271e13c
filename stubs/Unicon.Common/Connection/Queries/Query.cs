// Stand-in for the maker's common library (Unicon.Common), not in the tree: one Modbus request and its reply.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unicon.Common.Connection.Queries
{
    public class Query
    {
        public string name;
        public byte device;
        public object deviceObj;
        public byte func;
        public ushort priority;
        public ushort dataStart;
        public ushort globalSize;
        public ushort[] writeBuffer;
        public byte[] readBuffer = new byte[0];
        public TimeSpan raiseSpan;
        public DateTime creationTime;
        public bool bCycle, bDelete, bSuspend, bSuspendByCycle, isReadBits, error;
        public ulong fail;
        public int countOfMaxRequest = 1;
        public string errMessage;

        /// <summary>Bytes of read data and of written data received so far, over all queries.</summary>
        public static long LoadedBytes;

        public void CheckQuery()
        {
            if (globalSize == 0 && writeBuffer != null)
                globalSize = (ushort)(func == 5 || func == 6 ? 1 : writeBuffer.Length);
            if (creationTime == default(DateTime))
                creationTime = DateTime.Now;
        }

        /// <summary>The request as an RTU frame: address, function, data and the CRC, low byte first.</summary>
        public byte[] ToBytes()
        {
            var frame = new List<byte> { device, func, Common.HIBYTE(dataStart), Common.LOBYTE(dataStart) };
            switch (func)
            {
                case 5:
                case 6:
                    frame.Add(Common.HIBYTE(writeBuffer[0]));
                    frame.Add(Common.LOBYTE(writeBuffer[0]));
                    break;
                case 16:
                    frame.Add(Common.HIBYTE(globalSize));
                    frame.Add(Common.LOBYTE(globalSize));
                    frame.Add((byte)(globalSize * 2));
                    for (int i = 0; i < globalSize; i++)
                    {
                        frame.Add(Common.HIBYTE(writeBuffer[i]));
                        frame.Add(Common.LOBYTE(writeBuffer[i]));
                    }
                    break;
                default:
                    frame.Add(Common.HIBYTE(globalSize));
                    frame.Add(Common.LOBYTE(globalSize));
                    break;
            }
            ushort crc = CRC16.CalcCrcFast(frame.ToArray(), frame.Count);
            frame.Add(Common.HIBYTE(crc));
            frame.Add(Common.LOBYTE(crc));
            return frame.ToArray();
        }

        /// <summary>True when the reply is this device's answer to this function with a valid CRC.</summary>
        public bool CheckError(byte[] answer)
        {
            if (answer == null || answer.Length < 5)
                errMessage = "Ответ неверной длины";
            else if (CRC16.CalcCrcFast(answer, answer.Length - 2) != Common.TOWORD(answer[answer.Length - 2], answer[answer.Length - 1]))
                errMessage = "Ошибка контрольной суммы";
            else if (answer[0] != device)
                errMessage = "Ответ другого устройства";
            else if (answer[1] == (func | 0x80))
                errMessage = "Устройство вернуло ошибку " + answer[2];
            else if (answer[1] != func)
                errMessage = "Ответ на другую функцию";
            else
                return true;
            return false;
        }

        public void SetReadWordsBuffer(byte[] answer) => readBuffer = DataOf(answer);

        public void SetReadBitsBuffer(byte[] answer) => readBuffer = DataOf(answer);

        private byte[] DataOf(byte[] answer)
        {
            if (error || answer == null || answer.Length < 5 || answer[2] > answer.Length - 5)
                return new byte[0];
            var data = new byte[answer[2]];
            Array.Copy(answer, 3, data, 0, data.Length);
            return data;
        }

        public void CalcLoadedBytes3H(byte[] answer) => LoadedBytes += readBuffer.Length;

        public void CalcLoadedBytes16H(byte[] answer)
        {
            if (!error && writeBuffer != null)
                LoadedBytes += globalSize * 2;
        }

        public Query Clone()
        {
            var query = (Query)MemberwiseClone();
            query.readBuffer = new byte[0];
            return query;
        }
    }

    public class QueryAsync : Query
    {
        public TaskCompletionSource<bool> ResultAwaiter = new TaskCompletionSource<bool>();

        public void SetResult(bool result) => ResultAwaiter.TrySetResult(result);
    }
}
