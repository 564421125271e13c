using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SYREDOR.CS.Structures;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Interfaces;

namespace SYREDOR.CS.Forms
{
    /// <summary>
    /// Конфигурация ТЦС100 (768 слов с 0x300): чтение, запись и загрузка из файла уставок
    /// </summary>
    public class CsConfigurationForm : Form, IFormView
    {
        private readonly CS _device;
        private readonly PropertyGrid _grid = new PropertyGrid { Dock = DockStyle.Fill };
        private readonly Button _readButton = new Button { Text = "Прочитать", AutoSize = true };
        private readonly Button _writeButton = new Button { Text = "Записать", AutoSize = true };
        private readonly Button _fileButton = new Button { Text = "Загрузить из файла", AutoSize = true };
        private readonly Label _status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public CsConfigurationForm()
        {
            this.Text = this.NodeName;
            this.ClientSize = new Size(520, 480);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { this._readButton, this._writeButton, this._fileButton, this._status });
            this.Controls.Add(this._grid);
            this.Controls.Add(buttons);
        }

        public CsConfigurationForm(CS device) : this()
        {
            this._device = device;
            // Версии 8.1.00 и выше работают со структурой ConfigurationNew
            VersionStruct version = device.Version.Value;
            if (version.Version1 > 8 || version.Version1 == 8 && version.Version2 >= 1)
            {
                this.Bind(device.ConfigurationNew);
            }
            else
            {
                this.Bind(device.Configuration);
            }
        }

        private void Bind<T>(MemoryEntity<T> entity) where T : ConfigurationStruct, new()
        {
            this._grid.SelectedObject = entity.Value;
            MemoryEntityOperationComplite readOk = HandlerHelper.CreateReadArrayHandler(this, () =>
            {
                this._grid.Refresh();
                this._status.Text = "Конфигурация прочитана";
            });
            MemoryEntityOperationComplite readFail = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Ошибка чтения конфигурации");
            MemoryEntityOperationComplite writeOk = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Конфигурация записана");
            MemoryEntityOperationComplite writeFail = HandlerHelper.CreateReadArrayHandler(this, () => this._status.Text = "Ошибка записи конфигурации");
            entity.AllReadOk += readOk;
            entity.AllReadFail += readFail;
            entity.AllWriteOk += writeOk;
            entity.AllWriteFail += writeFail;
            this.FormClosed += (sender, e) =>
            {
                entity.AllReadOk -= readOk;
                entity.AllReadFail -= readFail;
                entity.AllWriteOk -= writeOk;
                entity.AllWriteFail -= writeFail;
            };
            this._readButton.Click += (sender, e) => entity.LoadStruct();
            this._writeButton.Click += (sender, e) => entity.SaveStruct();
            this._fileButton.Click += (sender, e) =>
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Файл уставок ТЦС100 (*.xml)|*.xml|Все файлы|*.*" })
                {
                    if (dialog.ShowDialog(this) != DialogResult.OK) return;
                    try
                    {
                        entity.Value.InitStruct(this._device.Deserialize(dialog.FileName));
                    }
                    catch (FileLoadException exception)
                    {
                        MessageBox.Show(this, exception.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    this._grid.Refresh();
                    this._status.Text = "Конфигурация загружена из файла";
                }
            };
        }

        #region IFormView Members

        public Type FormDevice => typeof(CS);

        public bool Multishow => false;

        public Type ClassType => typeof(CsConfigurationForm);

        public bool ForceShow => false;

        public Image NodeImage => SYREDOR.Framework.Properties.Resources.config.ToBitmap();

        public string NodeName => "Конфигурация";

        public INodeView[] ChildNodes => new INodeView[0];

        public bool Deletable => false;

        #endregion
    }
}
