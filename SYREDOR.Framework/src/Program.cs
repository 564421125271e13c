using System;
using System.IO;
using System.Windows.Forms;
using SYREDOR.Devices;

namespace SYREDOR.Framework
{
    internal static class Program
    {
        /// <summary>
        /// Запуск программы; первый аргумент - файл проекта, открываемый при запуске
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // DllLoader ищет Devices\*.dll, Device.dll и cache.xml в текущей папке
            Directory.SetCurrentDirectory(Application.StartupPath);
            try
            {
                DllLoader.LoadDllData();
            }
            catch (TypeNotUniqueException e)
            {
                MessageBox.Show("Конфликт имен типов в библиотеке " + e.DllName,
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Application.Run(new Framework(args.Length != 0 ? args[0] : null));
        }
    }
}
