using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SYREDOR.Forms.Old
{
    /// <summary>
    /// Показ набора битов лампами в выпадающей панели таблицы свойств (только просмотр).
    /// </summary>
    public class LedEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = (IWindowsFormsEditorService)provider?.GetService(typeof(IWindowsFormsEditorService));
            var bits = value as BitArray;
            if (service == null || bits == null)
            {
                return value;
            }
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            for (int i = 0; i < bits.Count; i++)
            {
                var row = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(2) };
                row.Controls.Add(new LedControl { State = bits[i] ? LedState.NoSignaled : LedState.Off, Margin = new Padding(2) });
                row.Controls.Add(new Label { Text = (i + 1).ToString(), AutoSize = true });
                panel.Controls.Add(row);
            }
            service.DropDownControl(panel);
            return value;
        }
    }

    /// <summary>
    /// Правка набора битов флажками в выпадающей панели таблицы свойств.
    /// </summary>
    public class BitsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = (IWindowsFormsEditorService)provider?.GetService(typeof(IWindowsFormsEditorService));
            var bits = value as BitArray;
            if (service == null || bits == null)
            {
                return value;
            }
            var list = new CheckedListBox { CheckOnClick = true, Height = Math.Min(bits.Count, 16) * 18 + 4 };
            for (int i = 0; i < bits.Count; i++)
            {
                list.Items.Add((i + 1).ToString(), bits[i]);
            }
            service.DropDownControl(list);
            var result = new BitArray(bits.Count);
            for (int i = 0; i < bits.Count; i++)
            {
                result[i] = list.GetItemChecked(i);
            }
            return result;
        }
    }
}
