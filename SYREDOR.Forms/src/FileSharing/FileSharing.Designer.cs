namespace SYREDOR.Forms.FileSharing
{
    partial class FileSharing
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._pathToFileGroupBox = new System.Windows.Forms.GroupBox();
            this._password1MaskedTextBox = new System.Windows.Forms.MaskedTextBox();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._changePasswordBtn1 = new System.Windows.Forms.Button();
            this._pathInPCTextBox = new System.Windows.Forms.TextBox();
            this._writeToDeviceBtn = new System.Windows.Forms.Button();
            this._openFirmwareBtn = new System.Windows.Forms.Button();
            this._filesOperationsGroupBox = new System.Windows.Forms.GroupBox();
            this._backgroundImagePanel = new System.Windows.Forms.PictureBox();
            this._clearBtn = new System.Windows.Forms.Button();
            this._infoCommandsBtn = new System.Windows.Forms.Button();
            this._changePasswordBtn2 = new System.Windows.Forms.Button();
            this._sendCommandBtn = new System.Windows.Forms.Button();
            this._filesInDeviceTreeView = new System.Windows.Forms.TreeView();
            this._commandTextBox = new System.Windows.Forms.TextBox();
            this._deleteFileBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this._readFileNamesInDeviceBtn = new System.Windows.Forms.Button();
            this._aboutFunctionLabel = new System.Windows.Forms.Label();
            this._password2MaskedTextBox = new System.Windows.Forms.MaskedTextBox();
            this._passBtn = new System.Windows.Forms.Button();
            this._readFileFromDeviceBtn = new System.Windows.Forms.Button();
            this._writeFileToDeviceBtn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this._createCatalogBtn = new System.Windows.Forms.Button();
            this._catalogNameTextBox = new System.Windows.Forms.TextBox();
            this._diskInfoBtn = new System.Windows.Forms.Button();
            this._checkDiskMemoryBtn = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this._helpReadBtn = new System.Windows.Forms.Button();
            this._catalogPathTextBox = new System.Windows.Forms.TextBox();
            this._openCatalogBtn = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._helpWriteBtn = new System.Windows.Forms.Button();
            this._filePathTextBox = new System.Windows.Forms.TextBox();
            this._openFileBtn = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this._openFileDialogFirmware = new System.Windows.Forms.OpenFileDialog();
            this._pathToFileGroupBox.SuspendLayout();
            this._filesOperationsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._backgroundImagePanel)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pathToFileGroupBox
            // 
            this._pathToFileGroupBox.Controls.Add(this._password1MaskedTextBox);
            this._pathToFileGroupBox.Controls.Add(this._progressBar);
            this._pathToFileGroupBox.Controls.Add(this._changePasswordBtn1);
            this._pathToFileGroupBox.Controls.Add(this._pathInPCTextBox);
            this._pathToFileGroupBox.Controls.Add(this._writeToDeviceBtn);
            this._pathToFileGroupBox.Controls.Add(this._openFirmwareBtn);
            this._pathToFileGroupBox.Location = new System.Drawing.Point(12, 12);
            this._pathToFileGroupBox.Name = "_pathToFileGroupBox";
            this._pathToFileGroupBox.Size = new System.Drawing.Size(448, 81);
            this._pathToFileGroupBox.TabIndex = 1;
            this._pathToFileGroupBox.TabStop = false;
            this._pathToFileGroupBox.Text = "Путь к файлу прошивки на компьютере";
            // 
            // _password1MaskedTextBox
            // 
            this._password1MaskedTextBox.Location = new System.Drawing.Point(6, 50);
            this._password1MaskedTextBox.Name = "_password1MaskedTextBox";
            this._password1MaskedTextBox.Size = new System.Drawing.Size(67, 20);
            this._password1MaskedTextBox.TabIndex = 3;
            // 
            // _progressBar
            // 
            this._progressBar.Location = new System.Drawing.Point(195, 49);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new System.Drawing.Size(133, 23);
            this._progressBar.Step = 1;
            this._progressBar.TabIndex = 29;
            // 
            // _changePasswordBtn1
            // 
            this._changePasswordBtn1.Location = new System.Drawing.Point(79, 48);
            this._changePasswordBtn1.Name = "_changePasswordBtn1";
            this._changePasswordBtn1.Size = new System.Drawing.Size(110, 23);
            this._changePasswordBtn1.TabIndex = 2;
            this._changePasswordBtn1.Text = "Сменить пароль";
            this._changePasswordBtn1.UseVisualStyleBackColor = true;
            this._changePasswordBtn1.Click += new System.EventHandler(this._changePasswordBTN_Click);
            // 
            // _pathInPCTextBox
            // 
            this._pathInPCTextBox.Enabled = false;
            this._pathInPCTextBox.Location = new System.Drawing.Point(6, 19);
            this._pathInPCTextBox.Name = "_pathInPCTextBox";
            this._pathInPCTextBox.Size = new System.Drawing.Size(322, 20);
            this._pathInPCTextBox.TabIndex = 1;
            // 
            // _writeToDeviceBtn
            // 
            this._writeToDeviceBtn.Location = new System.Drawing.Point(334, 48);
            this._writeToDeviceBtn.Name = "_writeToDeviceBtn";
            this._writeToDeviceBtn.Size = new System.Drawing.Size(108, 24);
            this._writeToDeviceBtn.TabIndex = 0;
            this._writeToDeviceBtn.Text = "Записать";
            this._writeToDeviceBtn.UseVisualStyleBackColor = true;
            this._writeToDeviceBtn.Click += new System.EventHandler(this.writeToDeviceBtn_Click);
            // 
            // _openFirmwareBtn
            // 
            this._openFirmwareBtn.Location = new System.Drawing.Point(334, 18);
            this._openFirmwareBtn.Name = "_openFirmwareBtn";
            this._openFirmwareBtn.Size = new System.Drawing.Size(108, 23);
            this._openFirmwareBtn.TabIndex = 0;
            this._openFirmwareBtn.Text = "Открыть";
            this._openFirmwareBtn.UseVisualStyleBackColor = true;
            this._openFirmwareBtn.Click += new System.EventHandler(this.readFromDeviceBtn_Click);
            // 
            // _filesOperationsGroupBox
            // 
            this._filesOperationsGroupBox.Controls.Add(this._backgroundImagePanel);
            this._filesOperationsGroupBox.Controls.Add(this._clearBtn);
            this._filesOperationsGroupBox.Controls.Add(this._infoCommandsBtn);
            this._filesOperationsGroupBox.Controls.Add(this._changePasswordBtn2);
            this._filesOperationsGroupBox.Controls.Add(this._sendCommandBtn);
            this._filesOperationsGroupBox.Controls.Add(this._filesInDeviceTreeView);
            this._filesOperationsGroupBox.Controls.Add(this._commandTextBox);
            this._filesOperationsGroupBox.Controls.Add(this._deleteFileBtn);
            this._filesOperationsGroupBox.Controls.Add(this.label1);
            this._filesOperationsGroupBox.Controls.Add(this._readFileNamesInDeviceBtn);
            this._filesOperationsGroupBox.Location = new System.Drawing.Point(12, 99);
            this._filesOperationsGroupBox.Name = "_filesOperationsGroupBox";
            this._filesOperationsGroupBox.Size = new System.Drawing.Size(448, 237);
            this._filesOperationsGroupBox.TabIndex = 2;
            this._filesOperationsGroupBox.TabStop = false;
            this._filesOperationsGroupBox.Text = "Файлы в устройстве";
            // 
            // _backgroundImagePanel
            // 
            this._backgroundImagePanel.BackColor = System.Drawing.SystemColors.Control;
            this._backgroundImagePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._backgroundImagePanel.Location = new System.Drawing.Point(0, 0);
            this._backgroundImagePanel.Name = "_backgroundImagePanel";
            this._backgroundImagePanel.Size = new System.Drawing.Size(448, 237);
            this._backgroundImagePanel.TabIndex = 11;
            this._backgroundImagePanel.TabStop = false;
            // 
            // _clearBtn
            // 
            this._clearBtn.Location = new System.Drawing.Point(310, 98);
            this._clearBtn.Name = "_clearBtn";
            this._clearBtn.Size = new System.Drawing.Size(132, 23);
            this._clearBtn.TabIndex = 12;
            this._clearBtn.Text = "Очистить список";
            this._clearBtn.UseVisualStyleBackColor = true;
            this._clearBtn.Click += new System.EventHandler(this._clearBtn_Click);
            // 
            // _infoCommandsBtn
            // 
            this._infoCommandsBtn.Location = new System.Drawing.Point(310, 72);
            this._infoCommandsBtn.Name = "_infoCommandsBtn";
            this._infoCommandsBtn.Size = new System.Drawing.Size(132, 23);
            this._infoCommandsBtn.TabIndex = 11;
            this._infoCommandsBtn.Text = "Справка о командах";
            this._infoCommandsBtn.UseVisualStyleBackColor = true;
            this._infoCommandsBtn.Click += new System.EventHandler(this._infoCommandsButton_Click);
            // 
            // _changePasswordBtn2
            // 
            this._changePasswordBtn2.Location = new System.Drawing.Point(310, 167);
            this._changePasswordBtn2.Name = "_changePasswordBtn2";
            this._changePasswordBtn2.Size = new System.Drawing.Size(132, 23);
            this._changePasswordBtn2.TabIndex = 10;
            this._changePasswordBtn2.Text = "Сменить пароль";
            this._changePasswordBtn2.UseVisualStyleBackColor = true;
            this._changePasswordBtn2.Click += new System.EventHandler(this._changePasswordButton_Click);
            // 
            // _sendCommandBtn
            // 
            this._sendCommandBtn.Location = new System.Drawing.Point(310, 43);
            this._sendCommandBtn.Name = "_sendCommandBtn";
            this._sendCommandBtn.Size = new System.Drawing.Size(132, 23);
            this._sendCommandBtn.TabIndex = 8;
            this._sendCommandBtn.Text = "Выполнить";
            this._sendCommandBtn.UseVisualStyleBackColor = true;
            this._sendCommandBtn.Click += new System.EventHandler(this._sendCommandButton_Click);
            // 
            // _filesInDeviceTreeView
            // 
            this._filesInDeviceTreeView.Location = new System.Drawing.Point(6, 19);
            this._filesInDeviceTreeView.Name = "_filesInDeviceTreeView";
            this._filesInDeviceTreeView.Size = new System.Drawing.Size(298, 212);
            this._filesInDeviceTreeView.TabIndex = 7;
            this._filesInDeviceTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.filesInDeviceTreeView_NodeMouseClick);
            this._filesInDeviceTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._filesInDeviceTreeView_NodeMouseDoubleClick);
            this._filesInDeviceTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this._filesInDeviceTreeView_KeyDown);
            // 
            // _commandTextBox
            // 
            this._commandTextBox.Location = new System.Drawing.Point(310, 19);
            this._commandTextBox.Name = "_commandTextBox";
            this._commandTextBox.Size = new System.Drawing.Size(132, 20);
            this._commandTextBox.TabIndex = 6;
            // 
            // _deleteFileBtn
            // 
            this._deleteFileBtn.Location = new System.Drawing.Point(310, 126);
            this._deleteFileBtn.Name = "_deleteFileBtn";
            this._deleteFileBtn.Size = new System.Drawing.Size(132, 37);
            this._deleteFileBtn.TabIndex = 9;
            this._deleteFileBtn.Text = "Удалить выбранный файл";
            this._deleteFileBtn.UseVisualStyleBackColor = true;
            this._deleteFileBtn.Click += new System.EventHandler(this._deleteButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(307, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Команда:";
            // 
            // _readFileNamesInDeviceBtn
            // 
            this._readFileNamesInDeviceBtn.Location = new System.Drawing.Point(310, 196);
            this._readFileNamesInDeviceBtn.Name = "_readFileNamesInDeviceBtn";
            this._readFileNamesInDeviceBtn.Size = new System.Drawing.Size(132, 35);
            this._readFileNamesInDeviceBtn.TabIndex = 3;
            this._readFileNamesInDeviceBtn.Text = "Получить файлы текущего каталога";
            this._readFileNamesInDeviceBtn.UseVisualStyleBackColor = true;
            this._readFileNamesInDeviceBtn.Click += new System.EventHandler(this.readFileNamesInDevice_Click);
            // 
            // _aboutFunctionLabel
            // 
            this._aboutFunctionLabel.AutoSize = true;
            this._aboutFunctionLabel.Location = new System.Drawing.Point(53, 194);
            this._aboutFunctionLabel.Name = "_aboutFunctionLabel";
            this._aboutFunctionLabel.Size = new System.Drawing.Size(150, 26);
            this._aboutFunctionLabel.TabIndex = 17;
            this._aboutFunctionLabel.Text = "Пароль для разблокировки \r\n  дополнительных функций";
            // 
            // _password2MaskedTextBox
            // 
            this._password2MaskedTextBox.Location = new System.Drawing.Point(214, 197);
            this._password2MaskedTextBox.Name = "_password2MaskedTextBox";
            this._password2MaskedTextBox.Size = new System.Drawing.Size(113, 20);
            this._password2MaskedTextBox.TabIndex = 16;
            this._password2MaskedTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // _passBtn
            // 
            this._passBtn.Location = new System.Drawing.Point(344, 196);
            this._passBtn.Name = "_passBtn";
            this._passBtn.Size = new System.Drawing.Size(75, 23);
            this._passBtn.TabIndex = 15;
            this._passBtn.Text = "Принять";
            this._passBtn.UseVisualStyleBackColor = true;
            this._passBtn.Click += new System.EventHandler(this._passButton_Click);
            // 
            // _readFileFromDeviceBtn
            // 
            this._readFileFromDeviceBtn.Location = new System.Drawing.Point(7, 43);
            this._readFileFromDeviceBtn.Name = "_readFileFromDeviceBtn";
            this._readFileFromDeviceBtn.Size = new System.Drawing.Size(189, 25);
            this._readFileFromDeviceBtn.TabIndex = 18;
            this._readFileFromDeviceBtn.Text = "Прочитать файл из устройства";
            this._readFileFromDeviceBtn.UseVisualStyleBackColor = true;
            this._readFileFromDeviceBtn.Click += new System.EventHandler(this._readFileFromDeviceBtn_Click);
            // 
            // _writeFileToDeviceBtn
            // 
            this._writeFileToDeviceBtn.Location = new System.Drawing.Point(7, 45);
            this._writeFileToDeviceBtn.Name = "_writeFileToDeviceBtn";
            this._writeFileToDeviceBtn.Size = new System.Drawing.Size(189, 25);
            this._writeFileToDeviceBtn.TabIndex = 19;
            this._writeFileToDeviceBtn.Text = "Записать файл в устройство";
            this._writeFileToDeviceBtn.UseVisualStyleBackColor = true;
            this._writeFileToDeviceBtn.Click += new System.EventHandler(this._writeFileToDeviceBtn_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox4);
            this.groupBox1.Controls.Add(this._diskInfoBtn);
            this.groupBox1.Controls.Add(this._checkDiskMemoryBtn);
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Location = new System.Drawing.Point(466, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(282, 324);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label4);
            this.groupBox4.Controls.Add(this._createCatalogBtn);
            this.groupBox4.Controls.Add(this._catalogNameTextBox);
            this.groupBox4.Location = new System.Drawing.Point(6, 205);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(117, 84);
            this.groupBox4.TabIndex = 33;
            this.groupBox4.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(109, 13);
            this.label4.TabIndex = 31;
            this.label4.Text = "Название каталога:";
            // 
            // _createCatalogBtn
            // 
            this._createCatalogBtn.Location = new System.Drawing.Point(6, 51);
            this._createCatalogBtn.Name = "_createCatalogBtn";
            this._createCatalogBtn.Size = new System.Drawing.Size(105, 27);
            this._createCatalogBtn.TabIndex = 32;
            this._createCatalogBtn.Text = "Создать каталог";
            this._createCatalogBtn.UseVisualStyleBackColor = true;
            this._createCatalogBtn.Click += new System.EventHandler(this._createCatalogBtn_Click);
            // 
            // _catalogNameTextBox
            // 
            this._catalogNameTextBox.Location = new System.Drawing.Point(7, 25);
            this._catalogNameTextBox.Name = "_catalogNameTextBox";
            this._catalogNameTextBox.Size = new System.Drawing.Size(103, 20);
            this._catalogNameTextBox.TabIndex = 30;
            // 
            // _diskInfoBtn
            // 
            this._diskInfoBtn.Location = new System.Drawing.Point(145, 172);
            this._diskInfoBtn.Name = "_diskInfoBtn";
            this._diskInfoBtn.Size = new System.Drawing.Size(129, 27);
            this._diskInfoBtn.TabIndex = 28;
            this._diskInfoBtn.Text = "Информация о диске";
            this._diskInfoBtn.UseVisualStyleBackColor = true;
            this._diskInfoBtn.Click += new System.EventHandler(this._diskInfoBtn_Click);
            // 
            // _checkDiskMemoryBtn
            // 
            this._checkDiskMemoryBtn.Location = new System.Drawing.Point(6, 172);
            this._checkDiskMemoryBtn.Name = "_checkDiskMemoryBtn";
            this._checkDiskMemoryBtn.Size = new System.Drawing.Size(129, 27);
            this._checkDiskMemoryBtn.TabIndex = 27;
            this._checkDiskMemoryBtn.Text = "Проверить диск";
            this._checkDiskMemoryBtn.UseVisualStyleBackColor = true;
            this._checkDiskMemoryBtn.Click += new System.EventHandler(this._checkDiskMemoryBtn_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this._helpReadBtn);
            this.groupBox3.Controls.Add(this._catalogPathTextBox);
            this.groupBox3.Controls.Add(this._openCatalogBtn);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this._readFileFromDeviceBtn);
            this.groupBox3.Location = new System.Drawing.Point(6, 92);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(268, 74);
            this.groupBox3.TabIndex = 26;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Чтение файла";
            // 
            // _helpReadBtn
            // 
            this._helpReadBtn.Location = new System.Drawing.Point(202, 43);
            this._helpReadBtn.Name = "_helpReadBtn";
            this._helpReadBtn.Size = new System.Drawing.Size(61, 25);
            this._helpReadBtn.TabIndex = 27;
            this._helpReadBtn.Text = "Справка";
            this._helpReadBtn.UseVisualStyleBackColor = true;
            this._helpReadBtn.Click += new System.EventHandler(this._helpRead_Click);
            // 
            // _catalogPathTextBox
            // 
            this._catalogPathTextBox.Enabled = false;
            this._catalogPathTextBox.Location = new System.Drawing.Point(101, 18);
            this._catalogPathTextBox.Name = "_catalogPathTextBox";
            this._catalogPathTextBox.Size = new System.Drawing.Size(138, 20);
            this._catalogPathTextBox.TabIndex = 25;
            // 
            // _openCatalogBtn
            // 
            this._openCatalogBtn.Location = new System.Drawing.Point(245, 17);
            this._openCatalogBtn.Name = "_openCatalogBtn";
            this._openCatalogBtn.Size = new System.Drawing.Size(18, 21);
            this._openCatalogBtn.TabIndex = 26;
            this._openCatalogBtn.Text = "С";
            this._openCatalogBtn.UseVisualStyleBackColor = true;
            this._openCatalogBtn.Click += new System.EventHandler(this._openCatalogBtn_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 21);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 13);
            this.label3.TabIndex = 24;
            this.label3.Text = "Путь к каталогу:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._helpWriteBtn);
            this.groupBox2.Controls.Add(this._writeFileToDeviceBtn);
            this.groupBox2.Controls.Add(this._filePathTextBox);
            this.groupBox2.Controls.Add(this._openFileBtn);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(6, 16);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(268, 76);
            this.groupBox2.TabIndex = 25;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Запись файла";
            // 
            // _helpWriteBtn
            // 
            this._helpWriteBtn.Location = new System.Drawing.Point(202, 45);
            this._helpWriteBtn.Name = "_helpWriteBtn";
            this._helpWriteBtn.Size = new System.Drawing.Size(61, 25);
            this._helpWriteBtn.TabIndex = 24;
            this._helpWriteBtn.Text = "Справка";
            this._helpWriteBtn.UseVisualStyleBackColor = true;
            this._helpWriteBtn.Click += new System.EventHandler(this._helpWrite_Click);
            // 
            // _filePathTextBox
            // 
            this._filePathTextBox.Enabled = false;
            this._filePathTextBox.Location = new System.Drawing.Point(87, 19);
            this._filePathTextBox.Name = "_filePathTextBox";
            this._filePathTextBox.Size = new System.Drawing.Size(152, 20);
            this._filePathTextBox.TabIndex = 21;
            // 
            // _openFileBtn
            // 
            this._openFileBtn.Location = new System.Drawing.Point(245, 18);
            this._openFileBtn.Name = "_openFileBtn";
            this._openFileBtn.Size = new System.Drawing.Size(18, 21);
            this._openFileBtn.TabIndex = 23;
            this._openFileBtn.Text = "F";
            this._openFileBtn.UseVisualStyleBackColor = true;
            this._openFileBtn.Click += new System.EventHandler(this._openFileBtn_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 13);
            this.label2.TabIndex = 20;
            this.label2.Text = "Путь к файлу:";
            // 
            // _openFileDialog
            // 
            this._openFileDialog.FileName = "_openFileDialog";
            this._openFileDialog.Filter = "XML files(*.xml)|*.xml|BIN files(*.bin)|*.bin|OBJECT files(*.obj)|*.obj";
            // 
            // _openFileDialogFirmware
            // 
            this._openFileDialogFirmware.Filter = "OBJECT files(*.obj)|*.obj";
            // 
            // FileSharing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(464, 346);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._aboutFunctionLabel);
            this.Controls.Add(this._password2MaskedTextBox);
            this.Controls.Add(this._passBtn);
            this.Controls.Add(this._pathToFileGroupBox);
            this.Controls.Add(this._filesOperationsGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileSharing";
            this.Text = "Работа с файлами ";
            this._pathToFileGroupBox.ResumeLayout(false);
            this._pathToFileGroupBox.PerformLayout();
            this._filesOperationsGroupBox.ResumeLayout(false);
            this._filesOperationsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._backgroundImagePanel)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox _pathToFileGroupBox;
        private System.Windows.Forms.TextBox _pathInPCTextBox;
        private System.Windows.Forms.Button _writeToDeviceBtn;
        private System.Windows.Forms.GroupBox _filesOperationsGroupBox;
        private System.Windows.Forms.TreeView _filesInDeviceTreeView;
        private System.Windows.Forms.TextBox _commandTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button _readFileNamesInDeviceBtn;
        private System.Windows.Forms.Button _openFirmwareBtn;
        private System.Windows.Forms.Button _sendCommandBtn;
        private System.Windows.Forms.Button _changePasswordBtn2;
        private System.Windows.Forms.Button _deleteFileBtn;
        private System.Windows.Forms.PictureBox _backgroundImagePanel;
        private System.Windows.Forms.Button _infoCommandsBtn;
        private System.Windows.Forms.Label _aboutFunctionLabel;
        private System.Windows.Forms.MaskedTextBox _password2MaskedTextBox;
        private System.Windows.Forms.Button _passBtn;
        private System.Windows.Forms.MaskedTextBox _password1MaskedTextBox;
        private System.Windows.Forms.Button _changePasswordBtn1;
        private System.Windows.Forms.Button _readFileFromDeviceBtn;
        private System.Windows.Forms.Button _writeFileToDeviceBtn;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox _filePathTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button _openFileBtn;
        private System.Windows.Forms.OpenFileDialog _openFileDialog;
        private System.Windows.Forms.Button _clearBtn;
        private System.Windows.Forms.FolderBrowserDialog _folderBrowserDialog;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox _catalogPathTextBox;
        private System.Windows.Forms.Button _openCatalogBtn;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button _checkDiskMemoryBtn;
        private System.Windows.Forms.Button _diskInfoBtn;
        private System.Windows.Forms.Button _helpReadBtn;
        private System.Windows.Forms.Button _helpWriteBtn;
        private System.Windows.Forms.ProgressBar _progressBar;
        private System.Windows.Forms.OpenFileDialog _openFileDialogFirmware;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button _createCatalogBtn;
        private System.Windows.Forms.TextBox _catalogNameTextBox;
    }
}
