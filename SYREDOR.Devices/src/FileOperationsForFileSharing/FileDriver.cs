using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices.FileDriver;
using SYREDOR.Devices.MemoryEntityClasses;

namespace SYREDOR.Devices.FileOperationsForFileSharing
{
    /// <summary>
    /// Работа с файловой системой устройства через операторы: запись, чтение и удаление файлов,
    /// команды и чтение каталогов. Ответы передаются на поток формы-владельца; статус -
    /// текст ошибки устройства, при успехе "Операция успешно выполнена".
    /// </summary>
    public class FileDriver
    {
        private const string OK = "Операция успешно выполнена";
        private const string LIST_COMMAND = "GETELEMENTDIR";
        private const int ATTRIBUTE_DIRECTORY = 16;
        /// <summary>
        /// Поле 5 элемента каталога: имя 8.3, дополненное до 13 символов, затем путь родителя
        /// </summary>
        private const int PARENT_PREFIX_LEN = 13;

        private readonly Device _device;
        private readonly Control _owner;

        /// <summary>
        /// Передан очередной блок файла (2048 байт) при чтении или записи
        /// </summary>
        public event Action DataOk;

        public FileDriver(Device device, Control owner)
        {
            this._device = device;
            this._owner = owner;
        }

        /// <summary>
        /// Пароль файловой системы (при смене пароля - новый)
        /// </summary>
        public string Password { private get; set; }

        /// <summary>
        /// Старый пароль для NEWPASSWORD
        /// </summary>
        public string OldPassword { private get; set; }

        #region Файлы

        public void WriteFile(Action<bool, string> complete, byte[] data, string devPath)
        {
            this.OpenFile(devPath, FileAccess.WRITE_FILE, (descriptor, openCode) =>
            {
                if (openCode != 0)
                {
                    this.Invoke(() => complete(false, GetMessage(openCode)));
                    return;
                }
                var writer = new WriteDataOperator(this._device);
                writer.WriteDataOk += this.OnDataOk;
                writer.Perform(writeCode => this.CloseFile(descriptor, writeCode,
                        code => this.Invoke(() => complete(code == 0, GetMessage(code)))),
                    new WriteDataOperator.WriteFileOption(descriptor, data));
            });
        }

        public void ReadFile(Action<byte[], string> complete, string path)
        {
            this.OpenFile(path, FileAccess.READ_FILE, (descriptor, openCode) =>
            {
                if (openCode != 0)
                {
                    this.Invoke(() => complete(new byte[0], GetMessage(openCode)));
                    return;
                }
                var reader = new ReadDataOperator(this._device);
                reader.ReadDataOk += this.OnDataOk;
                reader.Perform(readCode => this.CloseFile(descriptor, readCode,
                        code => this.Invoke(() => complete(reader.ReadBytes, GetMessage(code)))),
                    descriptor);
            });
        }

        public void DeleteFile(Action<bool, string> complete, string path)
        {
            this.GetSessionNumber((session, sessionCode) =>
            {
                if (sessionCode != 0)
                {
                    this.Invoke(() => complete(false, GetMessage(sessionCode)));
                    return;
                }
                var deleter = new DeleteFileOperator(this._device);
                deleter.Perform(code => this.Invoke(() => complete(code == 0, GetMessage(code))),
                    this.CreateFileInfo(path, FileAccess.DELETE_FILE, session));
            });
        }

        #endregion

        #region Команды

        /// <summary>
        /// Команда устройству; ответ - текст из области данных. NEWPASSWORD и FORMAT шифруют
        /// пароли от номера сессии, поэтому перед ними запрашивается GETNUMBER.
        /// </summary>
        public void SendCommand(Action<string, string> complete, string cmd)
        {
            Action<string, int> done = (reply, code) => this.Invoke(() => complete(reply, GetMessage(code)));
            if (cmd == "NEWPASSWORD" || cmd == "FORMAT")
            {
                this.GetSessionNumber((session, sessionCode) =>
                {
                    if (sessionCode != 0)
                    {
                        done(string.Empty, sessionCode);
                        return;
                    }
                    this.Command(cmd, session, done);
                });
                return;
            }
            this.Command(cmd, null, done);
        }

        /// <summary>
        /// Элементы одного каталога ("GETELEMENTDIR путь")
        /// </summary>
        public void GetAllElementInDir(Action<List<string>, string> complete, string cmd)
        {
            this.ReadDirectory(cmd, new List<string>(),
                (list, code) => this.Invoke(() => complete(list, GetMessage(code))));
        }

        /// <summary>
        /// Элементы каталога со всеми вложенными каталогами
        /// </summary>
        public void GetAllElementOnDisk(Action<List<string>, string> complete, string cmd)
        {
            this.ReadTree(cmd, complete);
        }

        /// <summary>
        /// Всё содержимое удаляемого каталога со вложенными каталогами
        /// </summary>
        public void GetListForDelete(Action<List<string>, string> complete, string cmd)
        {
            this.ReadTree(cmd, complete);
        }

        #endregion

        #region Последовательности операторов

        private void GetSessionNumber(Action<ushort, int> complete)
        {
            var operation = new SessionNumberOperator(this._device);
            operation.Perform(code => complete(operation.SessionNumber, code), null);
        }

        private void OpenFile(string path, FileAccess access, Action<int, int> complete)
        {
            this.GetSessionNumber((session, sessionCode) =>
            {
                if (sessionCode != 0)
                {
                    complete(0, sessionCode);
                    return;
                }
                var open = new DescriptorOperator(this._device);
                open.Perform(code => complete(open.Descriptor, code), this.CreateFileInfo(path, access, session));
            });
        }

        /// <summary>
        /// Закрывает файл; результат - первая ошибка (операции или закрытия)
        /// </summary>
        private void CloseFile(int descriptor, int operationCode, Action<int> complete)
        {
            var close = new CloseOperator(this._device);
            close.Perform(code => complete(operationCode != 0 ? operationCode : code), descriptor);
        }

        private void Command(string cmd, object session, Action<string, int> complete)
        {
            var operation = new SendCommandOperator(this._device, cmd, this.Password)
            {
                OldPassword = this.OldPassword,
                NewPassword = this.Password
            };
            operation.Perform(code => complete(operation.FileInDirectory ?? string.Empty, code), session);
        }

        /// <summary>
        /// Первый элемент - по команде с путём, следующие - по GETELEMENTDIR без пути, до пустого ответа
        /// </summary>
        private void ReadDirectory(string cmd, List<string> list, Action<List<string>, int> complete)
        {
            this.Command(cmd, null, (reply, code) =>
            {
                if (code != 0 || reply == string.Empty)
                {
                    complete(list, code);
                    return;
                }
                list.Add(reply);
                this.ReadDirectory(LIST_COMMAND, list, complete);
            });
        }

        /// <summary>
        /// Каталоги читаются по одному (чтение каталога на устройстве последовательное), затем вложенные
        /// </summary>
        private void ReadTree(string cmd, Action<List<string>, string> complete)
        {
            var all = new List<string>();
            var directories = new Queue<string>();
            directories.Enqueue(cmd);
            Action next = null;
            next = () =>
            {
                if (directories.Count == 0)
                {
                    this.Invoke(() => complete(all, OK));
                    return;
                }
                this.ReadDirectory(directories.Dequeue(), new List<string>(), (list, code) =>
                {
                    if (code != 0)
                    {
                        this.Invoke(() => complete(all, GetMessage(code)));
                        return;
                    }
                    foreach (string entry in list)
                    {
                        all.Add(entry);
                        string[] fields = entry.Split(';');
                        if (fields.Length > 5 && fields[1] == ATTRIBUTE_DIRECTORY.ToString() && !fields[0].StartsWith("[."))
                        {
                            string name = fields[0].Trim('[', ']');
                            string parent = new string(fields[5].Skip(PARENT_PREFIX_LEN).ToArray());
                            directories.Enqueue(LIST_COMMAND + " " + parent + "\\" + name);
                        }
                    }
                    next();
                });
            };
            next();
        }

        #endregion

        #region Вспомогательные

        private FileInfo CreateFileInfo(string path, FileAccess access, ushort session)
        {
            int nameStart = path.LastIndexOf('\\') + 1;
            return new FileInfo
            {
                Password = this.Password,
                Directory = path.Substring(0, nameStart),
                FileName = path.Substring(nameStart),
                StartSessionNum = session,
                Access = access
            };
        }

        private void OnDataOk()
        {
            this.DataOk?.Invoke();
        }

        private void Invoke(Action action)
        {
            HandlerHelper.CreateActionHandler(this._owner, action).Invoke();
        }

        /// <summary>
        /// Текст ошибки по номеру (номера файловой системы FAT; 255 - нет ответа устройства)
        /// </summary>
        private static string GetMessage(int code)
        {
            switch (code)
            {
                case 0: return OK;
                case 1: return "Ошибка диска";
                case 2: return "Внутренняя ошибка";
                case 3: return "Диск не готов";
                case 4: return "Не найден файл";
                case 5: return "Не найден путь";
                case 6: return "Неверное имя";
                case 7: return "Доступ запрещён";
                case 8: return "Файл уже существует";
                case 9: return "Неверный дескриптор файла";
                case 10: return "Диск защищён от записи";
                case 11: return "Неверный диск";
                case 19: return "Неверный параметр";
                case 255: return "Нет ответа от устройства";
                default: return "Ошибка " + code;
            }
        }

        #endregion
    }
}
