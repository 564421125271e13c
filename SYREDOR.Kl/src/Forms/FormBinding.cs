using System;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Devices.StructHelperClasses.Interfaces;
using SYREDOR.Devices.Structures;
using SYREDOR.Forms.Queries;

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

        /// <summary>
        /// Вкладка с сеткой свойств сущности памяти (Tag - сущность): после чтения сетка обновляется
        /// и раскрывается
        /// </summary>
        public static TabPage GridPage<T>(Form form, string caption, MemoryEntity<T> entity, Label status) where T : IStruct, IStructInit, new()
        {
            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false, SelectedObject = entity.Value };
            TabPage page = new TabPage(caption) { Tag = entity };
            page.Controls.Add(grid);
            Bind(form, entity, status, () =>
            {
                grid.Refresh();
                grid.ExpandAllGridItems();
            });
            return page;
        }

        /// <summary>
        /// Сущность памяти из свойства устройства с этим именем (KlDevice, MLK и MLK10 называют общие
        /// области одинаково) или null, если у устройства такого свойства нет
        /// </summary>
        public static object Entity(Device device, string property)
        {
            return device.GetType().GetProperty(property)?.GetValue(device);
        }

        /// <summary>
        /// Задаёт длину области так же, как устройство для сигнатуры: слова и слоты с адреса start
        /// </summary>
        public static MemoryEntity<SomeStruct> Sized(MemoryEntity<SomeStruct> entity, ushort start, int size)
        {
            entity.Value.Values = new ushort[size];
            entity.Values = entity.Value.Values;
            entity.Slots = QueriesForm.SetSlots(entity.Values, start);
            return entity;
        }
    }
}
