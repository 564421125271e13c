using System;
using System.Windows.Forms;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;

namespace SYREDOR.Kl
{
    /// <summary>
    /// Общая подписка форм КЛ/МЛК на события сущности памяти: результат чтения и записи пишется в
    /// строку состояния, после чтения выполняется onRead; при закрытии формы подписки снимаются.
    /// </summary>
    internal static class FormBinding
    {
        public static void Bind<T>(Form form, MemoryEntity<T> entity, Label status, Action onRead) where T : IStruct, IStructInit, new()
        {
            MemoryEntityOperationComplite readOk = HandlerHelper.CreateReadArrayHandler(form, () =>
            {
                status.Text = "Прочитано";
                onRead?.Invoke();
            });
            MemoryEntityOperationComplite readFail = HandlerHelper.CreateReadArrayHandler(form, () => status.Text = "Ошибка чтения");
            MemoryEntityOperationComplite writeOk = HandlerHelper.CreateReadArrayHandler(form, () => status.Text = "Записано");
            MemoryEntityOperationComplite writeFail = HandlerHelper.CreateReadArrayHandler(form, () => status.Text = "Ошибка записи");
            entity.AllReadOk += readOk;
            entity.AllReadFail += readFail;
            entity.AllWriteOk += writeOk;
            entity.AllWriteFail += writeFail;
            form.FormClosed += (sender, e) =>
            {
                entity.AllReadOk -= readOk;
                entity.AllReadFail -= readFail;
                entity.AllWriteOk -= writeOk;
                entity.AllWriteFail -= writeFail;
            };
        }
    }
}
