/*
 * Drives a device's file system from a fixed-size window: it lists directory entries into a tree,
 * reads and writes files, deletes files and whole directory trees, sends raw text commands, checks
 * disk usage and writes a firmware file plus a boot loader file. Most operations set
 * IsEnabledSendCommand to false, start a call on _fileDriver with a callback, and let that
 * callback compare the returned status text with the success text, update the tree or show a
 * message, and then turn the controls back on. _selectedNodeData holds the last clicked tree node
 * and the paths derived from it; deletion, reading, writing and catalog listing all read it. The
 * firmware write is a chain: DISKINFO space check, password dialog, write into Boot, and on a
 * path-not-found status, create Boot and retry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.FileOperationsForFileSharing;
using SYREDOR.Devices.MemoryEntityClasses;
using SYREDOR.Forms.MessageBoxForm;

namespace SYREDOR.Forms.FileSharing
{
    public partial class FileSharing : Form
    {
        /// <summary>
        /// All device traffic goes through this driver, which is built in the Device constructor;
        /// the parameterless constructor leaves it null.
        /// </summary>
        private readonly FileDriver _fileDriver;
        /// <summary>
        /// Local path of the firmware file picked in readFromDeviceBtn_Click;
        /// writeToDeviceBtn_Click and CreateReadOk read it, so it must be set before either runs.
        /// </summary>
        private string _file;
        /// <summary>
        /// The relative name is replaced with a full path in the constructor; OnFileWriteOk writes
        /// this file into Boot once the firmware write succeeds.
        /// </summary>
        private string _progFile = "progMod.obj";
        private readonly MessageBoxForm.MessageBoxForm _messageBoxForm;
        private readonly PasswordForm _passwordForm;
        /// <summary>
        /// Its Node is null when nothing is selected, and NodeIsSelected tests exactly that; its
        /// other members are recomputed by GetAllData each time Node changes.
        /// </summary>
        private readonly SelectedNodeData _selectedNodeData;
        /// <summary>
        /// Queue of device paths for a directory delete; OnCatalogDeleteOk removes the front entry
        /// after each successful delete and sends the next one.
        /// </summary>
        private List<string> _listForDelete;
        /// <summary>
        /// Both sizes are parsed from a DISKINFO reply and are only meaningful after one has
        /// arrived; OnDiskRead combines them with the listed file sizes.
        /// </summary>
        private int _totalSize;
        private int _freeSize;

        /// <summary>
        /// Help text listing the supported commands, shown by _infoCommandsButton_Click.
        /// </summary>
        private readonly string _comannds =
            "Команды:\n\n- CREATEDIR (создание директории);\n  Примеры: CREATEDIR 123, CREATEDIR TYT AND TAM\n- DISKINFO (получение общего размера данных (total) и\n  свободного размера (free) в файловой системе);\n  Пример: DISKINFO"
            +
            "\n- GETDIR (Получить название текущей директории);\n  Пример: GETDIR"
            +
            "\n- GETELEMENTDIR (прочитать текущий элемент директории);\n  Примеры: GETELEMENTDIR 0:, GETELEMENTDIR Osc, GETELEMENTDIR"
            + "\n- NEWPASSWORD (смена пароля);\n  Пример: NEWPASSWORD AAAA BBBB\n- SETDIR (установить текущую директорию);\n  Примеры: SETDIR Osc, SETDIR \\..\n";

        /// <summary>
        /// Shown by _helpWrite_Click.
        /// </summary>
        private readonly string _helpOnWrite =
            "Нажмите кнопку 'F' и выберите путь к файлу."
            + "\nВ дереве выберите каталог в который хотите записать файл."
            + "\nДля записи в корневой каталог выберите любой файл,\nпринадлежащий корневому каталогу."
            + "\nНажмите кнопку 'Записать файл в устройство'."
            + "\nПримечание: файлы с одинаковыми именами в одной директории будут перезаписываться!";

        /// <summary>
        /// Shown by _helpRead_Click.
        /// </summary>
        private readonly string _helpOnRead =
            "Нажмите кнопку 'C' и выберите путь к каталогу,"
            + "\nв который хотите сохранить файл."
            + "\nВ дереве выберите файл, который хотите прочитать."
            + "\nНажмите кнопку 'Прочитать файл из устройства'."
            + "\nПримечание: файлы с одинаковыми именами в одной директории будут перезаписываться!";

        /// <summary>
        /// _passButton_Click compares the text in _password2MaskedTextBox with this value to decide
        /// which control groups to show.
        /// </summary>
        private string _pass = "4321";
        /// <summary>
        /// This constructor builds no controls and leaves every readonly field null; only the
        /// Device overload produces a working form.
        /// </summary>
        public FileSharing() { }

        public FileSharing(Device device)
        {
            // InitializeComponent has to run before the DataOk subscription below, because that
            // handler refers to _progressBar.
            InitializeComponent();
            this._selectedNodeData = new SelectedNodeData();
            this._messageBoxForm = new MessageBoxForm.MessageBoxForm();
            this._passwordForm = new PasswordForm();
            this._listForDelete = new List<string>();
            this._progFile = Path.GetFullPath(this._progFile);
            this._fileDriver = new FileDriver(device,this);
            // Each DataOk raise advances the bar by its Step of 1; callers set Maximum to the
            // number of 2048-byte blocks before each transfer, so one step corresponds to one
            // block.
            this._fileDriver.DataOk += HandlerHelper.CreateActionHandler(this, this._progressBar.PerformStep);
        }
        

        /// <summary>
        /// Setting true hides the cover panel and the unlock controls and enlarges the form, group
        /// box and tree. Setting false shows the cover and unlock controls again but does not
        /// restore the smaller sizes.
        /// </summary>
        private bool IsVisibleElement
        {
            set
            {
                this._backgroundImagePanel.Visible = !value;
                this._passBtn.Visible = !value;
                this._password2MaskedTextBox.Visible = !value;
                this._aboutFunctionLabel.Visible = !value;
                if (value)
                {
                    this.Size = new System.Drawing.Size(767, 440);
                    this._filesOperationsGroupBox.Size = new System.Drawing.Size(448, 292);
                    this._filesInDeviceTreeView.Size = new System.Drawing.Size(298, 265);
                }
            }
        }

        /// <summary>
        /// The meaning is inverted: true hides the first password box and its change button, false
        /// shows them.
        /// </summary>
        private bool IsVisiblePassForUser
        {
            set
            {
                this._password1MaskedTextBox.Visible = !value;
                this._changePasswordBtn1.Visible = !value;
            }
        }

        /// <summary>
        /// One switch for every control that can start a device operation. Turning it off before a
        /// request stops a second request from being started while the first is still waiting for
        /// its callback.
        /// </summary>
        private bool IsEnabledSendCommand
        {
            set
            {
                this._filesInDeviceTreeView.Enabled = value;
                this._writeToDeviceBtn.Enabled = value;
                this._sendCommandBtn.Enabled = value;
                this._deleteFileBtn.Enabled = value;
                this._changePasswordBtn2.Enabled = value;
                this._readFileNamesInDeviceBtn.Enabled = value;
                this._writeFileToDeviceBtn.Enabled = value;
                this._readFileFromDeviceBtn.Enabled = value;
                this._checkDiskMemoryBtn.Enabled = value;
                this._diskInfoBtn.Enabled = value;
                this._createCatalogBtn.Enabled = value;
            }
        }

        /// <summary>
        /// ShowFileNames cleared the tree before this request, so on success every entry becomes a
        /// new root node. The controls are turned back on in both branches.
        /// </summary>
        private void OnAllFilesReadOk(List<string> arg1, string arg2)
        {
            if (arg2 == "Операция успешно выполнена")
            {
                foreach (string s in arg1)
                {
                    this._filesInDeviceTreeView.Nodes.Add(s);
                }

                this.IsEnabledSendCommand = true;
            }
            else
            {
                MessageBox.Show(arg2, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// Replaces the children of the node that was double-clicked before the request with the
        /// returned entries, then expands it. This relies on _selectedNodeData.Node still pointing
        /// at that node.
        /// </summary>
        private void OnAllCatalogReadOk(List<string> arg1, string arg2)
        {
            if (arg2 == "Операция успешно выполнена")
            {
                this._selectedNodeData.Node.Nodes.Clear();
                foreach (string s in arg1)
                {
                    this._selectedNodeData.Node.Nodes.Add(s);
                }

                this._selectedNodeData.Node.Expand();
            }
            else
            {
                MessageBox.Show(arg2, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            this.IsEnabledSendCommand = true;
        }

        /// <summary>
        /// On success, any non-empty reply text is added to the tree as a root node, so the output
        /// of a command such as GETDIR appears in the list.
        /// </summary>
        private void OnSendCommandComplete(string arg1, string arg2)
        {
            if (arg2 == "Операция успешно выполнена")
            {
                MessageBox.Show("Команда успешно выполнена!", "Уведомление", MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (arg1 != string.Empty)
                {
                    this._filesInDeviceTreeView.Nodes.Add(arg1);
                }
            }
            else
            {
                MessageBox.Show(arg2, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            this.IsEnabledSendCommand = true;
        }

        /// <summary>
        /// Same as OnSendCommandComplete but without the success box. The DISKINFO button uses it,
        /// so the size reply appears only as a tree node.
        /// </summary>
        private void OnSendCommandCompleteWithoutMessage(string arg1, string arg2)
        {
            if (arg2 == "Операция успешно выполнена")
            {
                if (arg1 != string.Empty)
                {
                    this._filesInDeviceTreeView.Nodes.Add(arg1);
                }
            }
            else
            {
                MessageBox.Show(arg2, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            this.IsEnabledSendCommand = true;
        }

        /// <summary>
        /// Splits the reply on ';', keeps only the digit characters of the first field as the total
        /// and of the second as the free size. For example, "total 1000; free 400" gives 1000 and
        /// 400. A missing field or a field with no digits throws, the warning is shown, and the
        /// method returns.
        /// </summary>
        private void OnSendCommandDiskInfoOnWriteComplete(string arg1, string arg2)
        {
            if (arg2 == "Операция успешно выполнена")
            {
                try
                {
                    this._totalSize = int.Parse(new String(arg1.Split(';')[0].Where(Char.IsDigit).ToArray()));
                    this._freeSize = int.Parse(new String(arg1.Split(';')[1].Where(Char.IsDigit).ToArray()));
                }
                catch
                {
                    MessageBox.Show("Не удалось прочитать количество свободного места на устройстве!", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // Compares the free size with the length of the local firmware file. Too little
                // space only produces a warning and does not stop the write.
                long filesSize = new FileInfo(this._pathInPCTextBox.Text).Length;
                if (this._freeSize < filesSize)
                {
                    MessageBox.Show("Недостаточно места на диске. Файл будет записан не полностью! Рекомендуется удалить файлы.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                MessageBox.Show(arg2, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            this.IsEnabledSendCommand = true;
        }

        /// <summary>
        /// Reads the whole file into memory and resets the progress bar. Maximum uses integer
        /// division here, so a 5000-byte file gives 2 steps, while the ceiling used elsewhere gives
        /// 3.
        /// </summary>
        private byte[] ReadDataFromFile(string file)
        {
            byte[] readBytes;
            using (FileStream fStream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                readBytes = new byte[fStream.Length];
                fStream.Read(readBytes, 0, readBytes.Length);
            }
            this._progressBar.Value = 0;
            this._progressBar.Maximum = readBytes.Length / 2048;
            return readBytes;
        }

        /// <summary>
        /// The status text selects the next step. Success starts the boot loader write into Boot.
        /// "Path not found" creates Boot and lets CreateReadOk retry the firmware write. Any other
        /// text ends the chain with a message.
        /// </summary>
        private void OnFileWriteOk(bool res, string message)
        {
            switch (message)
            {
                case "Операция успешно выполнена":
                    // _progFile was resolved against the process's current directory when the
                    // form was created.
                    this._fileDriver.WriteFile(this.OnFilesWriteOk, this.ReadDataFromFile(_progFile), "Boot\\" + Path.GetFileName(this._progFile));
                    // The driver call has already been started on the line above; OnFilesWriteOk
                    // reports its outcome.
                    this._messageBoxForm.ShowDialog("Идет запись файла загрузчика");
                    this.IsEnabledSendCommand = true;
                    break;
                case "Не найден путь":
                    this._fileDriver.SendCommand(this.CreateReadOk, "CREATEDIR Boot");
                    this._messageBoxForm.ShowMessage("Создание каталога");
                    break;
                default:
                    this._messageBoxForm.ShowResultMessage(message);
                    this.IsEnabledSendCommand = true;
                    break;
            }
        }

        /// <summary>
        /// Runs after CREATEDIR Boot. It retries the firmware write with OnFileWriteOk as the
        /// callback, so a success continues into the boot loader write, just as it does on the
        /// first attempt.
        /// </summary>
        private void CreateReadOk(string str1, string str2)
        {
            if (str2 == "Операция успешно выполнена")
            {
                this._fileDriver.WriteFile(this.OnFileWriteOk, this.ReadDataFromFile(this._file),"Boot\\" + Path.GetFileName(this._file));
            }
            else
            {
                this._messageBoxForm.ShowResultMessage(str2);
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// Last step of the firmware chain: it converts the success status into a user-facing
        /// message and turns the controls back on.
        /// </summary>
        private void OnFilesWriteOk(bool res, string message)
        {
            this._messageBoxForm.ShowResultMessage(message == "Операция успешно выполнена" ? "Запись файлов успешно выполнена!" : message);
            this.IsEnabledSendCommand = true;
        }

        /// <summary>
        /// Walks _listForDelete one delete at a time. After each success the front path is dropped
        /// and the next one is sent. For example, [A\f, A\B, A] takes three deletes. An empty list
        /// at this point means the directory was empty and was deleted directly. On a failure the
        /// chain stops and the remaining paths stay in the list.
        /// </summary>
        private void OnCatalogDeleteOk(bool res, string message)
        {
            if (message == "Операция успешно выполнена")
            {
                if (this._listForDelete.Count != 0)
                {
                    this._listForDelete.RemoveAt(0);
                    if (this._listForDelete.Count != 0)
                    {
                        this._fileDriver.DeleteFile(this.OnCatalogDeleteOk, this._listForDelete[0]);
                    }
                    else
                    {
                        MessageBox.Show("Удаление успешно завершено!", "Удаление каталога", MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        // Removing the node also removes its child nodes from the tree, so the
                        // tree matches what was deleted on the device.
                        this._filesInDeviceTreeView.Nodes.Remove(this._selectedNodeData.Node);
                        this._filesInDeviceTreeView.Refresh();
                        // After Remove, SelectedNode may be another node or null. GetAllData
                        // recomputes the derived paths so later buttons do not act on the removed
                        // node.
                        this._selectedNodeData.Node = this._filesInDeviceTreeView.SelectedNode;
                        this._selectedNodeData.GetAllData();
                        this.IsEnabledSendCommand = true;
                    }
                }
                else
                {
                    MessageBox.Show("Удаление успешно завершено!", "Удаление каталога", MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    this._filesInDeviceTreeView.Nodes.Remove(this._selectedNodeData.Node);
                    this._filesInDeviceTreeView.Refresh();
                    this._selectedNodeData.Node = this._filesInDeviceTreeView.SelectedNode;
                    this._selectedNodeData.GetAllData();
                    this.IsEnabledSendCommand = true;
                }
            }
            else
            {
                MessageBox.Show("Удаление файла завершилось с ошибкой. " + message, "Удаление файла",
                    MessageBoxButtons.OK);
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// Single-file delete. On success the node is removed and the selection is recomputed, in
        /// the same way as at the end of a directory delete.
        /// </summary>
        private void OnFileDeleteOk(bool res, string message)
        {
            if (message == "Операция успешно выполнена")
            {
                MessageBox.Show("Удаление файла прошло успешно.", "Удаление файла",
                    MessageBoxButtons.OK);
                this._filesInDeviceTreeView.Nodes.Remove(this._selectedNodeData.Node);
                this._filesInDeviceTreeView.Refresh();
                this._selectedNodeData.Node = this._filesInDeviceTreeView.SelectedNode;
                this._selectedNodeData.GetAllData();
            }
            else
            {
                MessageBox.Show("Удаление файла завершилось с ошибкой. " + message, "Удаление файла",
                    MessageBoxButtons.OK);
            }

            this.IsEnabledSendCommand = true;
        }

        private void readFileNamesInDevice_Click(object sender, EventArgs e)
        {
            this.ShowFileNames();
        }

        /// <summary>
        /// Clears the tree, then requests the entries of the root "0:". OnAllFilesReadOk adds them
        /// and turns the controls back on. A synchronous exception is shown and turns them on here
        /// instead.
        /// </summary>
        private void ShowFileNames()
        {
            try
            {
                this._filesInDeviceTreeView.Nodes.Clear();

                this.IsEnabledSendCommand = false;
                this._fileDriver.GetAllElementInDir(this.OnAllFilesReadOk, "GETELEMENTDIR 0:");
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// DISKINFO is sent first, and its reply is handled by its own callback while the password
        /// dialog is open. The write itself does not depend on the result of that space check.
        /// </summary>
        private void writeToDeviceBtn_Click(object sender, EventArgs e)
        {
            // No firmware file has been picked yet, so there is nothing to write.
            if (this._pathInPCTextBox.Text == string.Empty) return;
            this._fileDriver.SendCommand(this.OnSendCommandDiskInfoOnWriteComplete,"DISKINFO");
            if (this._passwordForm.ShowDialog() == DialogResult.OK)
            {
                this.IsEnabledSendCommand = false;
                // The password is set on the driver before WriteFile, so the write uses the
                // password just entered.
                this._fileDriver.Password = this._passwordForm.Password;
                try
                {
                    this._fileDriver.WriteFile(this.OnFileWriteOk, this.ReadDataFromFile(this._file), "Boot\\" + Path.GetFileName(this._file));
                    this._messageBoxForm.SetProgressBarStyle(ProgressBarStyle.Marquee);
                    this._messageBoxForm.Caption = @"Запись файлов";
                    this._messageBoxForm.OkBtnVisibility = false;
                    this._messageBoxForm.ShowMessage("Идет запись файла: " + this._file);
                }
                catch 
                {
                    this.IsEnabledSendCommand = true;
                }
            }
        }

        /// <summary>
        /// Sends the typed text as it stands without disabling controls. OnSendCommandComplete
        /// reports the result and adds any reply to the tree.
        /// </summary>
        private void _sendCommandButton_Click(object sender, EventArgs e)
        {
            this._fileDriver.SendCommand(this.OnSendCommandComplete, this._commandTextBox.Text);
        }

        /// <summary>
        /// Despite its name, this picks the local firmware file through the .obj-only dialog and
        /// stores it in _file and in the path box.
        /// </summary>
        private void readFromDeviceBtn_Click(object sender, EventArgs e)
        {
            if (this._openFileDialogFirmware.ShowDialog() == DialogResult.OK)
            {
                this._file = this._openFileDialogFirmware.FileName;
                this._pathInPCTextBox.Text = this._file;
            }
        }

        /// <summary>
        /// The command box is split on whitespace. "AAAA BBBB" sets old password AAAA and new
        /// password BBBB. A single four-character token passes the check and becomes both old and
        /// new. Empty text gives one empty token, which fails the check. Two spaces give an empty
        /// middle token, which also fails.
        /// </summary>
        private void _changePasswordButton_Click(object sender, EventArgs e)
        {
            try
            {
                string[] passwords = this._commandTextBox.Text.Split();
                if (!IsPasswordValid(passwords))
                {
                    MessageBox.Show(
                        "Чтобы изменить пароль, введите в поле команды старый пароль и новый пароль через пробел: (Например: АААА ББББ)",
                        "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                this._fileDriver.OldPassword = passwords.First();
                this._fileDriver.Password = passwords.Last();
                // NEWPASSWORD is sent without arguments; the old and new passwords travel through
                // the driver properties set just above.
                this._fileDriver.SendCommand(this.OnSendCommandComplete, "NEWPASSWORD");
            }
            catch
            {
            }
        }

        /// <summary>
        /// The length test means exactly four characters. All would return true for an empty array,
        /// but Split always returns at least one element.
        /// </summary>
        private bool IsPasswordValid(string[] passwords) => passwords.All((t => t.Length >= 4 && t.Length <= 4));

        /// <summary>
        /// A match reveals the extended controls and hides the user password pair. A mismatch sets
        /// both properties to false, which shows the unlock controls and the user password pair.
        /// The command box is cleared in both cases.
        /// </summary>
        private void _passButton_Click(object sender, EventArgs e)
        {
            this.IsVisiblePassForUser = this._password2MaskedTextBox.Text == this._pass;
            this.IsVisibleElement = this._password2MaskedTextBox.Text == this._pass;
            this._commandTextBox.Clear();
        }

        private void _infoCommandsButton_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this._comannds, "Поддерживаемые команды", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Same flow as _changePasswordButton_Click, but the old and new passwords are read from
        /// the first masked box.
        /// </summary>
        private void _changePasswordBTN_Click(object sender, EventArgs e)
        {
            try
            {
                string[] passwords = this._password1MaskedTextBox.Text.Split();
                if (!IsPasswordValid(passwords))
                {
                    MessageBox.Show(
                        "Чтобы изменить пароль, введите в поле команды старый пароль и новый пароль через пробел: (Например: АААА ББББ)",
                        "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                this._fileDriver.OldPassword = passwords.First();
                this._fileDriver.Password = passwords.Last();
                this._fileDriver.SendCommand(this.OnSendCommandComplete, "NEWPASSWORD");
            }
            catch
            {
            }
        }

        /// <summary>
        /// A single click only records the node and recomputes its derived data; it does not
        /// contact the device.
        /// </summary>
        private void filesInDeviceTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            this._selectedNodeData.Node = e.Node;
            this._selectedNodeData.GetAllData();
        }

        /// <summary>
        /// A double click also loads the node's directory entries as its children through
        /// OnAllCatalogReadOk.
        /// </summary>
        private void _filesInDeviceTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            this._selectedNodeData.Node = e.Node;
            this._selectedNodeData.GetAllData();
            this.ShowFilesInCatalog(this._selectedNodeData.CatalogPath);
        }

        private void _deleteButton_Click(object sender, EventArgs e)
        {
            if (!this.NodeIsSelected()) return;
            this.DeleteNode();
        }

        private bool NodeIsSelected() => this._selectedNodeData.Node != null;

        /// <summary>
        /// For a directory, the user confirms and enters the password, and then its entries are
        /// listed to build the delete order in OnCatalogReadForDelete. For a file, the user
        /// confirms and enters the password, and the file is deleted directly. Cancelling either
        /// dialog leaves the controls enabled.
        /// </summary>
        private void DeleteNode()
        {
            if (this._selectedNodeData.IsCatalog == true)
            {
                if (MessageBox.Show("Каталог " + this._selectedNodeData.Name + " может содержать внутри себя другие файлы. Всё равно удалить?", "Внимание!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
                if (this._passwordForm.ShowDialog() != DialogResult.OK) return;
                this.IsEnabledSendCommand = false;
                this._fileDriver.Password = this._passwordForm.Password;
                this._fileDriver.GetListForDelete(this.OnCatalogReadForDelete, "GETELEMENTDIR " + this._selectedNodeData.CatalogPath);
            }
            else if (this._selectedNodeData.IsCatalog == false)
            {
                if (MessageBox.Show("Удалить " + this._selectedNodeData.Name + "?", "Внимание!", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
                if (this._passwordForm.ShowDialog() != DialogResult.OK) return;
                this.IsEnabledSendCommand = false;
                this._fileDriver.Password = this._passwordForm.Password;
                this._fileDriver.DeleteFile(this.OnFileDeleteOk, this._selectedNodeData.Path);
            }
        }

        /// <summary>
        /// Builds the delete order for a directory. Each entry is split on ';'. The text of field 5
        /// after its first 13 characters is joined by '\' with field 0 to form a path. A parse
        /// error on any entry goes to the catch, which only turns the controls back on.
        /// </summary>
        private void OnCatalogReadForDelete(List<string> arg1, string arg2)
        {
            if (arg2 == "Операция успешно выполнена")
            {
                this._listForDelete.Clear();

                if (arg1.Count != 0)
                {
                    try
                    {
                        var namesList = 
                            string.Join(";",arg1.Select(s => new string(s.Split(';')[5].Skip(13).ToArray())).Zip(arg1.Select(o => new string(o.Split(';')[0].ToArray())), (f, s) => f + "\\" + s)).Split(';').ToList();
                        List<string[]> list = new List<string[]>();

                        // The sort key puts names ending in ']' after all others, deeper ones
                        // first. For example, A\f has 2 parts, giving key 2. A\B\g gives 3.
                        // A\B\[C] gives 1000-3=997, and A\[B] gives 998. The order is therefore
                        // A\f, A\B\g, A\B\C, A\B, so each path is deleted before any shorter path
                        // that contains it.
                        foreach (string name in namesList)
                        {
                            string[] parts = name.Split('\\');
                            int number;
                            if (name.EndsWith("]"))
                            {
                                number = 1000 - parts.Length;
                            }
                            else
                            {
                                number = parts.Length;
                            }
                            list.Add(new[] { number.ToString(), name });
                        }

                        // OrderBy is stable, so equal keys keep the listing order. The brackets
                        // are removed to turn the listed names into plain paths.
                        this._listForDelete =
                            list.OrderBy(o => int.Parse(o[0])).Select(s => s[1].Replace("[", "").Replace("]", ""))
                                .ToList();
                        // The selected directory is appended last, so it is deleted only after
                        // everything under it.
                        this._listForDelete.Add(this._selectedNodeData.CatalogPath);
                        this._fileDriver.DeleteFile(this.OnCatalogDeleteOk, this._listForDelete[0]);
                    }
                    catch
                    {
                        this.IsEnabledSendCommand = true;
                    }
                }
                else
                {
                    // An empty directory is deleted directly. _listForDelete was cleared above, so
                    // OnCatalogDeleteOk takes its empty-list branch and finishes.
                    this._fileDriver.DeleteFile(this.OnCatalogDeleteOk, this._selectedNodeData.PathWithRoot);
                }
            }
            else
            {
                MessageBox.Show(arg2, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// Writes a local file into the selected node's CatalogPath under its own file name,
        /// replacing a file with the same name. The whole file is read into memory first, and the
        /// progress maximum is the ceiling of length/2048, so 5000 bytes gives 3.
        /// </summary>
        private void _writeFileToDeviceBtn_Click(object sender, EventArgs e)
        {
            if (!NodeIsSelected()) return;
            if (_filePathTextBox.Text == string.Empty)
            {
                MessageBox.Show("Укажите путь к файлу!", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
             
            this.IsEnabledSendCommand = false;
            try
            {

                using (FileStream fStream = File.OpenRead(this._filePathTextBox.Text))
                {
                    byte[] readBytes = new byte[fStream.Length];
                    fStream.Read(readBytes, 0, readBytes.Length);
                    this._progressBar.Value = 0;
                    this._progressBar.Maximum = (int)Math.Ceiling((readBytes.Length / 2048d));
                    this._fileDriver.WriteFile(OnWriteFile, readBytes,
                        this._selectedNodeData.CatalogPath + "\\" + Path.GetFileName(this._filePathTextBox.Text));
                }
            }
            catch
            {
                MessageBox.Show("Ошибка при записи файла в устройство!", "Внимание", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// On success the user may reload the root listing; either way the controls are turned back
        /// on afterwards.
        /// </summary>
        private void OnWriteFile(bool sucсess, string mes)
        {
            switch (mes)
            {
                case "Операция успешно выполнена":
                    if (DialogResult.Yes == MessageBox.Show("Запись файла в устройство успешно завершена. Обновить список файлов корневого каталога?",
                        "Уведомление", MessageBoxButtons.YesNo, MessageBoxIcon.Information))
                    this.ShowFileNames();  
                    break;
                default:
                    MessageBox.Show("Ошибка при записи файла в устройство! " + mes + ".", "Внимание", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    break;
            }
            this.IsEnabledSendCommand = true;
        }

        /// <summary>
        /// Needs a selected node, a destination folder and a non-empty FilePath. The progress
        /// maximum is the ceiling of FileSize/2048 because one DataOk step corresponds to one
        /// 2048-byte block.
        /// </summary>
        private void _readFileFromDeviceBtn_Click(object sender, EventArgs e)
        {
            if (!NodeIsSelected()) return;
            if (this._catalogPathTextBox.Text == string.Empty)
            {
                MessageBox.Show("Укажите каталог для сохранения файла!", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (this._selectedNodeData.FilePath == string.Empty)
            {
                MessageBox.Show("Файл не выбран!", "Внимание", MessageBoxButtons.OK,MessageBoxIcon.Information);
                return;
            }
            this.IsEnabledSendCommand = false;
            try
            {
                this._progressBar.Value = 0;
                this._progressBar.Maximum = (int)Math.Ceiling((_selectedNodeData.FileSize / 2048d));
                this._fileDriver.ReadFile(OnReadFile, _selectedNodeData.FilePath);
            }
            catch
            {
                MessageBox.Show("Невозможно прочитать указанный файл!", "Внимание", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// On success the bytes are saved under the destination folder with the node's Name;
        /// FileMode.Create replaces an existing file. An I/O exception is caught and only turns the
        /// controls back on.
        /// </summary>
        private void OnReadFile(byte[] readBytes, string mes)
        {
            try
            {
                switch (mes)
                {
                    case "Операция успешно выполнена":
                        using (FileStream fStream = new FileStream(this._catalogPathTextBox.Text + "\\" + _selectedNodeData.Name, FileMode.Create))
                        {
                            fStream.Write(readBytes, 0, readBytes.Length);
                        }
                        MessageBox.Show("Чтение файла из устройства успешно завершена.", "Уведомление", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    default:
                        MessageBox.Show("Ошибка при чтении файла из устройства! " + mes + ".", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
                this.IsEnabledSendCommand = true;
            }
            catch
            {
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// Cancel keeps the previous folder; this path is only used as the destination of
        /// _readFileFromDeviceBtn_Click.
        /// </summary>
        private void _openCatalogBtn_Click(object sender, EventArgs e)
        {
            if (this._folderBrowserDialog.ShowDialog() == DialogResult.Cancel) return;
            this._catalogPathTextBox.Text = this._folderBrowserDialog.SelectedPath;
        }

        /// <summary>
        /// Cancel keeps the previous path; the filter allows .xml, .bin and .obj files.
        /// </summary>
        private void _openFileBtn_Click(object sender, EventArgs e)
        {
            if (_openFileDialog.ShowDialog() == DialogResult.Cancel) return;
            this._filePathTextBox.Text = this._openFileDialog.FileName;
        }

        /// <summary>
        /// After Clear the tree has no selected node, so SelectedNode is null, and this resets the
        /// selection data to the nothing-selected state.
        /// </summary>
        private void _clearBtn_Click(object sender, EventArgs e)
        {
            this._filesInDeviceTreeView.Nodes.Clear();
            this._selectedNodeData.Node = this._filesInDeviceTreeView.SelectedNode;
            this._selectedNodeData.GetAllData();
        }

        /// <summary>
        /// An omitted argument lists the root "0:". Results go to OnAllCatalogReadOk, which fills
        /// the currently selected node.
        /// </summary>
        private void ShowFilesInCatalog(string catalogName = "0:")
        {
            try
            {
                this.IsEnabledSendCommand = false;
                this._fileDriver.GetAllElementInDir(this.OnAllCatalogReadOk, "GETELEMENTDIR " + catalogName);
            }
            catch
            {
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// Starts the disk check chain. DISKINFO is parsed in OnSendCommandDiskInfoComplete, then
        /// the whole disk is listed, and OnDiskRead computes the share of space that the listing
        /// does not account for.
        /// </summary>
        private void _checkDiskMemoryBtn_Click(object sender, EventArgs e)
        {
            this.IsEnabledSendCommand = false;
            this._fileDriver.SendCommand(this.OnSendCommandDiskInfoComplete, "DISKINFO");
        }

        private void OnSendCommandDiskInfoComplete(string arg1, string arg2)
        {
            if (arg2 == "Операция успешно выполнена")
            {
                // The sizes are parsed the same way as in the write path: only the digit
                // characters of fields 0 and 1 of the reply are kept.
                this._totalSize = int.Parse(new String(arg1.Split(';')[0].Where(Char.IsDigit).ToArray()));
                this._freeSize = int.Parse(new String(arg1.Split(';')[1].Where(Char.IsDigit).ToArray()));
                this._fileDriver.GetAllElementOnDisk(this.OnDiskRead, "GETELEMENTDIR 0:");
            }
            else
            {
                MessageBox.Show(arg2, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// Entries starting with "[." or ";" are dropped, and field 2 of each remaining entry is
        /// taken as its size. A size of 0 counts as one 1024-byte block; any other size is rounded
        /// up to whole blocks.
        /// </summary>
        private void OnDiskRead(List<string> arg1, string arg2)
        {
            if (arg2 == "Операция успешно выполнена")
            {
                List<string> res = arg1.Where(s => !s.StartsWith("[.") && !s.StartsWith(";")).ToList();
                var sizes = res.Select(s => s.Split(';')[2]).ToList();

                int filesSize = 0;
                foreach (string s in sizes)
                {
                    if (int.Parse(s) == 0)
                    {
                        filesSize++;
                    }
                    else
                    {
                        filesSize += (int) Math.Ceiling((double.Parse(s)/1024));
                    }
                }

                // Worked example: sizes 0 and 3000 give 1 + 3 = 4 blocks, which is 4096 bytes.
                // With a total of 1,048,576 and 524,288 free, the unknown space is 520,192 bytes,
                // or 49.61%.
                filesSize = filesSize*1024;

                // A negative result is clamped to 0, so listed sizes that exceed total minus free
                // report 0% rather than a negative share.
                int unknownSpace = this._totalSize - filesSize - this._freeSize;
                if (unknownSpace < 0) unknownSpace = 0;
                double percent = Math.Round((unknownSpace * 100d) / ((double) this._totalSize), 2);

                // Above 20% the user is offered FORMAT, which needs the password. Its result goes
                // through OnSendCommandComplete, which turns the controls back on. Answering No or
                // cancelling the password dialog turns them on here.
                if (percent > 20)
                {
                    if (DialogResult.No == MessageBox.Show($"Процент потерянной памяти составляет {percent}% ({unknownSpace} байт). Рекомендуется очистить память. Очистить память полностью?",
                        "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        this.IsEnabledSendCommand = true;
                        return;
                    }
                    if (this._passwordForm.ShowDialog() == DialogResult.OK)
                    {
                        this._fileDriver.Password = this._passwordForm.Password;
                        this._fileDriver.SendCommand(this.OnSendCommandComplete,  "FORMAT");
                    }
                    else
                    {
                        this.IsEnabledSendCommand = true;
                    }
                }
                else
                {
                    MessageBox.Show($"Проверка успешно завершена. Показатели в пределах нормы. Процент потерянной памяти составляет {percent}%" + $" ({unknownSpace} байт).",
                        "Уведомление", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.IsEnabledSendCommand = true;
                }
            }
            else
            {
                MessageBox.Show(arg2, "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.IsEnabledSendCommand = true;
            }
        }

        /// <summary>
        /// DISKINFO without a success box; the total/free reply is added to the tree as a root
        /// node.
        /// </summary>
        private void _diskInfoBtn_Click(object sender, EventArgs e)
        {
            this.IsEnabledSendCommand = false;
            this._fileDriver.SendCommand(this.OnSendCommandCompleteWithoutMessage, "DISKINFO");
        }

        /// <summary>
        /// The Delete key runs the same DeleteNode flow as the delete button.
        /// </summary>
        private void _filesInDeviceTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete) return;
            this.DeleteNode();
        }

        private void _helpWrite_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this._helpOnWrite, "Справка", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void _helpRead_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this._helpOnRead, "Справка", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Sends CREATEDIR with the typed name and does not disable the controls;
        /// OnSendCommandComplete reports the result and adds any reply as a node.
        /// </summary>
        private void _createCatalogBtn_Click(object sender, EventArgs e)
        {
            this._fileDriver.SendCommand(this.OnSendCommandComplete, "CREATEDIR " + this._catalogNameTextBox.Text);
        }
    }
}
