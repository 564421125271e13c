/*
 * Copies a small file between disk and a connected device over USB, using two device memory areas:
 * a description holding the file name and size, and a data area holding the content. Writing is a
 * chain: the write button reads the chosen file and saves the description, and that save's
 * completion runs WriteData, which packs the bytes into 7168 words and saves the data area.
 * Reading runs the same way: the description is loaded first, its name seeds the save dialog, then
 * the data area is loaded and its first SizeFile bytes are written to disk. Per-slot success
 * events step the progress bar, failures reset it and set the status text, and closing the form
 * removes both areas' queued queries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYREDOR.Devices;
using SYREDOR.Devices.MemoryEntityClasses;
using Unicon.Common.Connection;

namespace SYREDOR.Forms.FileSharing
{
    public class FileSharingOld : Form
    {
        #region [Private fields]

        /// <summary>
        /// The device constructor replaces both dialogs with ones that carry the CFG filter.
        /// </summary>
        private OpenFileDialog _openFileDialog = new OpenFileDialog();
        private SaveFileDialog _saveFileDialog = new SaveFileDialog();
        private MemoryEntity<FileStorageStruct> _fileStorage;
        private MemoryEntity<DescriptionFileStorageStruct> _descriptionFileStorage;
        /// <summary>
        /// File bytes read by WriteDescription and kept until WriteData runs after the description
        /// save completes.
        /// </summary>
        private byte[] _writeData;
        private ushort _sizeFile;
        private ushort[] _nameFile;
        private readonly Device _device;
        private StatusStrip _statusStrip;
        private ToolStripProgressBar _exchangeProgressBar;
        private TextBox _pathForFileMTB;
        private Button _choiseFileButton;
        private Button _readFileButton;
        private Button _writeFileButton;
        private ToolStripStatusLabel _statusText;
        private IContainer components = null;
        #endregion [Private fields]

        #region [Constructor]

        /// <summary>
        /// Builds no controls and no memory areas; only the device constructor gives a working
        /// form.
        /// </summary>
        public FileSharingOld()
        {
        }

        public FileSharingOld(Device device)
        {
            this.InitializeComponent();
            this._device = device;
            // Must follow InitializeComponent, because the handlers bind
            // _exchangeProgressBar.PerformStep, and must precede the progress maximum, which is
            // read from the data area's slot count.
            this.InitFileStorageStruct(device);
            this.InitDescriptionFileStorageStruct(device);
            this._openFileDialog = new OpenFileDialog {DefaultExt = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) ,Filter = @"CFG files (*.cfg)|*.cfg|All files (*.*)|*.*"};
            this._saveFileDialog = new SaveFileDialog {DefaultExt = Environment.GetFolderPath(Environment.SpecialFolder.Personal), Filter = @"CFG files (*.cfg)|*.cfg|All files (*.*)|*.*"};
            // Each slot read or written steps the bar by one (Step is 1), so a complete transfer
            // fills it.
            this._exchangeProgressBar.Maximum = this._fileStorage.Slots.Count;

            this._writeFileButton.Enabled = this._pathForFileMTB.Text != "";
        }

        private void InitFileStorageStruct(Device device)
        {
            this._fileStorage = new MemoryEntity<FileStorageStruct>("FileStorageStruct", device, 0xE010, 64);
            this._fileStorage.WriteOk += HandlerHelper.CreateHandler(this, this._exchangeProgressBar.PerformStep);
            // Completion of the data write ends the write chain.
            this._fileStorage.AllWriteOk += HandlerHelper.CreateReadArrayHandler(this, this.FileWrited);
            this._fileStorage.WriteFail += HandlerHelper.CreateHandler(this, this.WriteFault);
            this._fileStorage.AllWriteFail += HandlerHelper.CreateReadArrayHandler(this, this.WriteFault);

            this._fileStorage.ReadOk += HandlerHelper.CreateHandler(this, this._exchangeProgressBar.PerformStep);
            this._fileStorage.AllReadOk += HandlerHelper.CreateReadArrayHandler(this, this.AllReadFileOk);
            this._fileStorage.ReadFail += HandlerHelper.CreateHandler(this, this.ReadFail);
            this._fileStorage.AllReadFail += HandlerHelper.CreateReadArrayHandler(this, this.ReadFail);
        }

        private void InitDescriptionFileStorageStruct(Device device)
        {
            this._descriptionFileStorage = new MemoryEntity<DescriptionFileStorageStruct>("DescriptionFileStorageStruct", device, 0xE000, 64);
            // Only a completed description write starts the data write, so the content is never
            // sent before its name and size.
            this._descriptionFileStorage.AllWriteOk += HandlerHelper.CreateReadArrayHandler(this, this.WriteData);
            this._descriptionFileStorage.WriteFail += HandlerHelper.CreateHandler(this, this.WriteFault);
            this._descriptionFileStorage.AllWriteFail += HandlerHelper.CreateReadArrayHandler(this, this.WriteFault);
            this._descriptionFileStorage.AllReadOk += HandlerHelper.CreateReadArrayHandler(this, this.DescriptionAllReadOk);
            this._descriptionFileStorage.ReadFail += HandlerHelper.CreateHandler(this, this.ReadFail);
            this._descriptionFileStorage.AllReadFail += HandlerHelper.CreateReadArrayHandler(this, this.ReadFail);
        }
        #endregion [Constructor]

        #region [Main methods]

        private void WriteDescription()
        {
            using (FileStream fs = new FileStream(this._openFileDialog.FileName, FileMode.Open, FileAccess.Read))
            {
               this._writeData = new byte[fs.Length];
                fs.Read(this._writeData,0,this._writeData.Length);
                // Files over 14336 bytes are rejected below, so any length that passes fits in the
                // ushort.
                this._sizeFile =(ushort)fs.Length;
               // The name is encoded in code page 1251, as device text, before packing into words.
               this._nameFile = Common.TOWORDS(System.Text.Encoding.GetEncoding(1251).GetBytes(this._openFileDialog.SafeFileName), true);
            }
            // 14336 bytes is the 7168-word buffer in WriteData. The exception is thrown before
            // anything is sent, and the write button's handler catches it.
            if (this._writeData.Length > 14336)
            {
                throw new Exception("Размер файла не должен превышать 14 кб!");
            }

            this._descriptionFileStorage.Value.SizeFile = this._sizeFile;
            this._descriptionFileStorage.Value.SetName(this._nameFile);
            // Saving only starts the exchange; the chain continues in WriteData from the
            // AllWriteOk handler.
            this._descriptionFileStorage.SaveStruct(new TimeSpan(500));
        }

        private void WriteData()
        {
            // Fixed 7168-word image of the data area; words after the file content stay zero.
            ushort [] wordData = new ushort [7168];
            // Rounded up so an odd byte count fits: 5 bytes give 3 words, and the unused high byte
            // of the last word stays zero.
            ushort[] shortData = new ushort[(this._writeData.Length + 1) / 2];
            try
            {
                Buffer.BlockCopy(this._writeData, 0, shortData, 0, this._writeData.Length);
                shortData.CopyTo(wordData, 0);
            }
            catch (Exception)
            {
                this._statusText.Text = "Ошибка записи файла";
                this._exchangeProgressBar.Value = 0;
                return;
            }
            FileStorageStruct fileStorage = new FileStorageStruct();
            // The words go back to bytes for InitStruct with the same false flag that
            // AllReadFileOk uses when unpacking.
            fileStorage.InitStruct(Common.TOBYTES(wordData,false));
            this._fileStorage.Value = fileStorage;
            this._fileStorage.SaveStruct(new TimeSpan(1000));
        }

        private void WriteFault()
        {
            this._exchangeProgressBar.Value = 0;
            this._statusText.Text = "Ошибка записи файла!";
        }

        private void FileWrited()
        {
            // Forced to the maximum so the bar shows completion regardless of how many steps
            // arrived.
            this._exchangeProgressBar.Value = this._exchangeProgressBar.Maximum;
            this._statusText.Text = "Файл записан!";
            MessageBox.Show("Файл успешно записан!", "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void DescriptionAllReadOk()
        {
            // The name stored on the device becomes the default name in the save dialog.
            string fileName = this._descriptionFileStorage.Value.NameFile;
            this._saveFileDialog.FileName = fileName;
            // The data is loaded only after the description, because AllReadFileOk needs its
            // SizeFile.
            this._fileStorage.LoadStruct(new TimeSpan(500));
        }

        private void AllReadFileOk()
        {
            // The content is the first SizeFile bytes of the area, packed as WriteData stores them
            // (first byte in the low byte of each word); the zero fill after it is not saved.
            byte[] outputData = Common.TOBYTES(this._fileStorage.Value.FileStorage, false).Take(this._descriptionFileStorage.Value.SizeFile).ToArray();
            if (this._saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                File.WriteAllBytes(this._saveFileDialog.FileName, outputData);
                this._statusText.Text = "Файл сохранен!";
                this._exchangeProgressBar.Value = this._exchangeProgressBar.Maximum;
                MessageBox.Show("Файл успешно сохранен!", "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                // Cancelling the save discards the data already read from the device.
                this._exchangeProgressBar.Value = 0;
                this._statusText.Text = "Сохранение файла отменено";
            }
        }

        private void ReadFail()
        {
            this._exchangeProgressBar.Value = 0;
            this._statusText.Text = "Ошибка чтения файла";
        }

        private void FileSharingOld_FormClosing(object sender, FormClosingEventArgs e)
        {
            this._fileStorage.RemoveStructQueries();
            this._descriptionFileStorage.RemoveStructQueries();
        }

        private void _choiseFileButton_Click(object sender,EventArgs e)
        {
            // The dialog result is not checked; on cancel FileName keeps its previous value,
            // possibly empty, and the write button follows whether the box is empty.
            this._openFileDialog.ShowDialog();
            this._pathForFileMTB.Text = this._openFileDialog.FileName;
            this._writeFileButton.Enabled = this._pathForFileMTB.Text != "";
        }

        private void _writeFileButton_Click(object sender, EventArgs e)
        {
            // Proceeds if the device is connected or its dialog is in connection mode; otherwise
            // the click does nothing.
            if (!_device.IsConnect && !_device.DeviceDlgInfo.IsConnectionMode) return;

            // Transfers run only over USB; with any other port the click has no effect.
            if (_device.Info.ConnectionPort == DeviceInfo.ConnectionPortEnum.USB)
            {
                this._exchangeProgressBar.Value = 0;
                try
                {
                    this.WriteDescription();
                    this._statusText.Text = "Идет запиcь файла...";
                }
                catch (Exception ex)
                {
                    // The message box text is fixed, while the status line shows the exception's
                    // own message.
                    MessageBox.Show("Размер файла не должен превышать 14 кб!", "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this._statusText.Text = "Ошибка записи файла. " + ex.Message;
                }
            }
        }

        private void _readFileButton_Click(object sender, EventArgs e)
        {
            if (!_device.IsConnect && !_device.DeviceDlgInfo.IsConnectionMode) return;

            if (_device.Info.ConnectionPort == DeviceInfo.ConnectionPortEnum.USB)
            {
                this._exchangeProgressBar.Value = 0;
                this._statusText.Text = "Чтение файла...";
                // Reading starts with the description; DescriptionAllReadOk then loads the data
                // area.
                this._descriptionFileStorage.LoadStruct(new TimeSpan(500));
            }
        }
        #endregion [Main methods]

        #region [Designer]

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._statusStrip = new StatusStrip();
            this._exchangeProgressBar = new ToolStripProgressBar();
            this._statusText = new ToolStripStatusLabel();
            this._pathForFileMTB = new TextBox();
            this._choiseFileButton = new Button();
            this._readFileButton = new Button();
            this._writeFileButton = new Button();
            this._statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _statusStrip
            // 
            this._statusStrip.Items.AddRange(new ToolStripItem[] {
            this._exchangeProgressBar,
            this._statusText});
            this._statusStrip.Location = new System.Drawing.Point(0, 79);
            this._statusStrip.Name = "_statusStrip";
            this._statusStrip.Size = new System.Drawing.Size(324, 22);
            this._statusStrip.TabIndex = 0;
            this._statusStrip.Text = "statusStrip1";
            // 
            // _exchangeProgressBar
            // 
            this._exchangeProgressBar.Name = "_exchangeProgressBar";
            this._exchangeProgressBar.Size = new System.Drawing.Size(100, 16);
            this._exchangeProgressBar.Step = 1;
            // 
            // _statusText
            // 
            this._statusText.Name = "_statusText";
            this._statusText.Size = new System.Drawing.Size(0, 17);
            // 
            // _pathForFileMTB
            // 
            this._pathForFileMTB.Location = new System.Drawing.Point(11, 21);
            this._pathForFileMTB.Name = "_pathForFileMTB";
            this._pathForFileMTB.Size = new System.Drawing.Size(210, 20);
            this._pathForFileMTB.TabIndex = 1;
            // 
            // _choiseFileButton
            // 
            this._choiseFileButton.Location = new System.Drawing.Point(237, 19);
            this._choiseFileButton.Name = "_choiseFileButton";
            this._choiseFileButton.Size = new System.Drawing.Size(75, 23);
            this._choiseFileButton.TabIndex = 2;
            this._choiseFileButton.Text = "Выбрать";
            this._choiseFileButton.UseVisualStyleBackColor = true;
            this._choiseFileButton.Click += new EventHandler(this._choiseFileButton_Click);
            // 
            // _readFileButton
            // 
            this._readFileButton.Location = new System.Drawing.Point(146, 48);
            this._readFileButton.Name = "_readFileButton";
            this._readFileButton.Size = new System.Drawing.Size(75, 23);
            this._readFileButton.TabIndex = 3;
            this._readFileButton.Text = "Прочитать";
            this._readFileButton.UseVisualStyleBackColor = true;
            this._readFileButton.Click += new EventHandler(this._readFileButton_Click);
            // 
            // _writeFileButton
            // 
            this._writeFileButton.Location = new System.Drawing.Point(237, 48);
            this._writeFileButton.Name = "_writeFileButton";
            this._writeFileButton.Size = new System.Drawing.Size(75, 23);
            this._writeFileButton.TabIndex = 4;
            this._writeFileButton.Text = "Записать";
            this._writeFileButton.UseVisualStyleBackColor = true;
            this._writeFileButton.Click += new EventHandler(this._writeFileButton_Click);
            // 
            // FileSharingOld
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(324, 101);
            this.Controls.Add(this._writeFileButton);
            this.Controls.Add(this._readFileButton);
            this.Controls.Add(this._choiseFileButton);
            this.Controls.Add(this._pathForFileMTB);
            this.Controls.Add(this._statusStrip);
            this.Name = "FileSharingOld";
            this.Text = "FileSharingForm";
            this.FormClosing += new FormClosingEventHandler(this.FileSharingOld_FormClosing);
            this._statusStrip.ResumeLayout(false);
            this._statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion [Designer]
    }
}
