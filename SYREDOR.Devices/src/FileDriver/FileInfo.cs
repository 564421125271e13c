using SYREDOR.Devices.FileOperationsForFileSharing;

namespace SYREDOR.Devices.FileDriver
{
    /// <summary>
    /// Файл на устройстве: путь, пароль, доступ и номер сессии, от которого шифруется пароль
    /// </summary>
    internal class FileInfo
    {
        public string Password { get; set; }
        public string Directory { get; set; }
        public string FileName { get; set; }
        public ushort StartSessionNum { get; set; }
        public FileAccess Access { get; set; }
    }
}
