/*
 * Manages the device windows shown as MDI children of one parent form: it opens, activates,
 * copies, closes, minimizes and restores them, and keeps their titles in step with their device.
 * Each window opened here stores a Device in Tag, and a lookup matches a window by exact form type
 * plus that reference. Windows are built by reflection through a constructor that takes the
 * device, and their icon comes from the form's IFormView NodeImage.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SYREDOR.Interfaces;
using SYREDOR.Devices;
using SYREDOR.MBServer;
using SYREDOR.Forms;
using System.Drawing;
using System.Linq;

namespace SYREDOR.Framework.BusinessLogic
{
    public partial class FormManager
    {
        /// <summary>
        /// Set through ParentForm and null until then, so members that read MdiChildren need it
        /// assigned first.
        /// </summary>
        static Form parentForm;
        /// <summary>
        /// Дочерние формы (Устройств)
        /// </summary>
        public static Form[] MdiChildren
        {
            get
            {
                return parentForm.MdiChildren;
            }
        }
        /// <summary>
        /// Закрытие форм устройства
        /// </summary>
        /// <param name="device">Устрство чьи формы закрыть</param>
        public static void Close(Device device)
        {
            foreach (Form form in parentForm.MdiChildren)
            {
                // Compares references with Tag, so it also closes windows made by Copy, which
                // carry the original device.
                if (device == form.Tag)
                    form.Close();
            }
        }
        /// <summary>
        /// Закрытие всех форм
        /// </summary>
        public static void CloseAll()
        {
            foreach (Form form in parentForm.MdiChildren)
                form.Close();
        }
        /// <summary>
        /// Положение и размер окон до "Свернуть все": Mono возвращает свёрнутое окно в размере значка
        /// </summary>
        static Dictionary<Form, Rectangle> normalBounds = new Dictionary<Form, Rectangle>();
        /// <summary>
        /// Свернуть все окна
        /// </summary>
        public static void MinimizeAll()
        {
            foreach (Form form in parentForm.MdiChildren)
            {
                // Only windows in the Normal state have their bounds saved; maximized or already
                // minimized windows are restored by state alone.
                if (form.WindowState == FormWindowState.Normal) normalBounds[form] = form.Bounds;
                form.WindowState = FormWindowState.Minimized;
            }
        }
        public static void ShowAll()
        {
            foreach (Form form in parentForm.MdiChildren)
            {
                form.WindowState = FormWindowState.Normal;
                // The state is set first, and the saved bounds then override the size that the
                // restore produced.
                if (normalBounds.TryGetValue(form, out Rectangle bounds)) form.Bounds = bounds;
            }
            // Cleared so the next MinimizeAll records fresh bounds and closed forms are not kept
            // as keys.
            normalBounds.Clear();
        }
        /// <summary>
        /// Обновить заголовки форм устройства
        /// </summary>
        /// <param name="device">Устройство чьи формы обновлять</param>
        public static void UpdateFormTitle(Device device)
        {
            // Walks each form type registered for the device's type. GetForm returns at most one
            // window per type, the last match, so if several windows of one form are open only
            // that one is retitled.
            Type[] types = DllLoader.GetFormTypes(device.GetType());
            for (int i = 0; i < types.Length; i++)
            {
                Form form = FormManager.GetForm(device, types[i]);
                if (form != null)
                {
                    form.Text = FormManager.CreateDeviceFormTitle(device, form);
                }
            }
        }

        /// <summary>
        /// Показать форму
        /// </summary>
        public static void Activate(Device device, Type formType)
        {
            // A versioned device whose version is still empty gets no window.
            if ((device.DeviceVersion == string.Empty) && (device.HaveVersion)) return ;
            Form formInstance = GetForm(device, formType);
            TreeManager.IsTreeChanged = true;
            try
            {
                // A new window is made when none is open for this device and type, or when the
                // open one has Multishow set; otherwise the existing one is only brought forward.
                if (formInstance == null || (formInstance as IFormView).Multishow)
                {
                    Cursor.Current = Cursors.WaitCursor;
                    object instance = Activator.CreateInstance(formType, new object[] { device });
                    formInstance = instance as Form;
                    // For a device type named Itkz, a form whose text is empty is neither attached
                    // nor shown.
                    if (formInstance.Text == String.Empty && device.GetType().Name == "Itkz")
                    {
                        return;
                    }
                    formInstance.Text = FormManager.CreateDeviceFormTitle(device, formInstance);
                    formInstance.Icon = System.Drawing.Icon.FromHandle((new Bitmap((formInstance as IFormView).NodeImage)).GetHicon());
                    formInstance.MdiParent = parentForm;
                    formInstance.Tag = device;
                    Cursor.Current = Cursors.Default;
                    formInstance.Show();
                    formInstance.MaximizeBox = true;
                    formInstance.Activate();
                    // The handler is attached after the first Show, so the icon toggling applies
                    // to later resizes of this window.
                    formInstance.Resize += HideIconAfterWindowMaximized;
                }
                else
                {
                    formInstance.Activate();
                }
            }
            catch (Exception)
            {
                // Any failure closes the window being opened or activated and is otherwise
                // ignored.
                formInstance?.Close();
            }
        }

        private static void HideIconAfterWindowMaximized(object sender, EventArgs e)
        {
            foreach (Form form in parentForm.MdiChildren)
            {
                // The icon shows only while a child is in the Normal state and is hidden when it
                // is maximized or minimized.
                form.ShowIcon = form.WindowState == FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Открыть форму
        /// </summary>
        public static void Add(Device device, Type formType, System.Drawing.Point location, System.Drawing.Size size)
        {
            try
            {
                Form frm;
                // For a versioned device the form type must be among its listed forms; otherwise
                // the thrown exception is swallowed below and nothing opens.
                if (device.HaveVersion && device is IDeviceVersion)
                {
                    Type[] types = (device as IDeviceVersion).Forms;
                    if (!types.Contains(formType))
                    {
                        throw new Exception("Не найдена загружаемая форма в устройстве");
                    }
                }

                frm = Activator.CreateInstance(formType, new object[] { device }) as Form;
                frm.Text = FormManager.CreateDeviceFormTitle(device, frm);
                frm.Icon = System.Drawing.Icon.FromHandle((new Bitmap((frm as IFormView).NodeImage)).GetHicon());
                frm.Tag = device;
                // Size is set before the window is attached to the parent, and Location after
                // Show.
                frm.Size = size;
                frm.MdiParent = parentForm;
                frm.Show();
                frm.Location = location;
            }
            catch
            {

            }
        }
        public static Device Copy(Device device, Type formType)
        {
            // Opens a second window on a new device of the same type and number, whose Modbus is
            // built from the original's RTU connection. A failed form construction is ignored
            // here.
            Form form = new Form();
            Modbus mb = new Modbus(device.MB.RtuConnection);
            Device copydevice = Activator.CreateInstance(device.GetType(), new object[] { mb }) as Device;
            copydevice.DeviceNumber = device.DeviceNumber;

            try
            {
                form = Activator.CreateInstance(formType, new object[] { copydevice }) as Form;
            }
            catch
            {

            }
            form.Text = FormManager.CreateDeviceFormTitle(copydevice, form);
            form.Icon = System.Drawing.Icon.FromHandle((new Bitmap((form as IFormView).NodeImage)).GetHicon());
            form.MdiParent = parentForm;
            // Tag holds the original device, not the copy, so Close(device) and GetForm(device,
            // type) treat this window as one of the original's.
            form.Tag = device;
            form.Show();
            form.Activate();
            return copydevice;
        }
        /// <summary>
        /// Возвращает объект открытой формы или null если форма закрыта
        /// </summary>
        /// <param name="formType">Тип формы</param>
        public static Form GetForm(Type formType)
        {
            Form form = null;
            // If several windows of this type are open, the last one in MdiChildren order is
            // returned.
            foreach (Form frm in parentForm.MdiChildren)
            {
                if (formType == frm.GetType())
                {
                    form = frm;
                }
            }
            return form;
        }

        /// <summary>
        /// Возвращает объект открытой формы или null если форма закрыта
        /// </summary>
        /// <param name="formType">Тип формы</param>
        public static Form GetForm(Device device, Type formType)
        {
            Form form = null;
            // Both the exact type and the device reference must match; a form of a derived type
            // does not match. If there are several matches, the last one wins.
            foreach (Form frm in parentForm.MdiChildren)
            {
                if (formType == frm.GetType())
                {
                    if (device == frm.Tag)
                    {
                        form = frm;
                    }
                }
            }
            return form;
        }

        /// <summary>
        /// Материнское окно, по отношению к которому будут открываться дочерние
        /// </summary>
        public static Form ParentForm
        {
            get { return parentForm; }
            set { parentForm = value; }
        }
    }
}
