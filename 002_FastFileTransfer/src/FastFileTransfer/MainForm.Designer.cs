namespace FastFileTransfer
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.rbIsServerYes = new System.Windows.Forms.RadioButton();
            this.rbIsServerNo = new System.Windows.Forms.RadioButton();
            this.labelTransferList = new System.Windows.Forms.Label();
            this.tbTransferList = new System.Windows.Forms.TextBox();
            this.buttonTransferListAddFiles = new System.Windows.Forms.Button();
            this.rbIsSenderYes = new System.Windows.Forms.RadioButton();
            this.rbIsSenderNo = new System.Windows.Forms.RadioButton();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutFastFileTransferToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.tsStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.labelIP = new System.Windows.Forms.Label();
            this.tbIP = new System.Windows.Forms.TextBox();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.labelPort = new System.Windows.Forms.Label();
            this.gbIsServer = new System.Windows.Forms.GroupBox();
            this.gbSendOrRecieve = new System.Windows.Forms.GroupBox();
            this.buttonStartTransfer = new System.Windows.Forms.Button();
            this.tbFolderToRecieveIn = new System.Windows.Forms.TextBox();
            this.buttonFolderToRecieveIn = new System.Windows.Forms.Button();
            this.labelFolderToRecieveIn = new System.Windows.Forms.Label();
            this.labelBlockSize = new System.Windows.Forms.Label();
            this.tbBlockSize = new System.Windows.Forms.TextBox();
            this.labelBlockSizeKB = new System.Windows.Forms.Label();
            this.labelBufferSize = new System.Windows.Forms.Label();
            this.tbBufferSize = new System.Windows.Forms.TextBox();
            this.labelBufferSizeMB = new System.Windows.Forms.Label();
            this.ofdAddFiles = new System.Windows.Forms.OpenFileDialog();
            this.cbLockTransferList = new System.Windows.Forms.CheckBox();
            this.buttonTransferListClear = new System.Windows.Forms.Button();
            this.fbdFolderToRecieveIn = new System.Windows.Forms.FolderBrowserDialog();
            this.buttonTransferListAddFolder = new System.Windows.Forms.Button();
            this.cbFolderToRecieveInLock = new System.Windows.Forms.CheckBox();
            this.fbdAddFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.combobProfiles = new System.Windows.Forms.ComboBox();
            this.buttonProfilesDelete = new System.Windows.Forms.Button();
            this.buttonProfileSave = new System.Windows.Forms.Button();
            this.menuStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.gbIsServer.SuspendLayout();
            this.gbSendOrRecieve.SuspendLayout();
            this.SuspendLayout();
            // 
            // rbIsServerYes
            // 
            this.rbIsServerYes.AutoSize = true;
            this.rbIsServerYes.Location = new System.Drawing.Point(6, 19);
            this.rbIsServerYes.Name = "rbIsServerYes";
            this.rbIsServerYes.Size = new System.Drawing.Size(56, 17);
            this.rbIsServerYes.TabIndex = 0;
            this.rbIsServerYes.Tag = "";
            this.rbIsServerYes.Text = "Server";
            this.rbIsServerYes.UseVisualStyleBackColor = true;
            // 
            // rbIsServerNo
            // 
            this.rbIsServerNo.AutoSize = true;
            this.rbIsServerNo.Checked = true;
            this.rbIsServerNo.Location = new System.Drawing.Point(68, 19);
            this.rbIsServerNo.Name = "rbIsServerNo";
            this.rbIsServerNo.Size = new System.Drawing.Size(51, 17);
            this.rbIsServerNo.TabIndex = 0;
            this.rbIsServerNo.TabStop = true;
            this.rbIsServerNo.Tag = "";
            this.rbIsServerNo.Text = "Client";
            this.rbIsServerNo.UseVisualStyleBackColor = true;
            // 
            // labelTransferList
            // 
            this.labelTransferList.AutoSize = true;
            this.labelTransferList.Enabled = false;
            this.labelTransferList.Location = new System.Drawing.Point(12, 72);
            this.labelTransferList.Name = "labelTransferList";
            this.labelTransferList.Size = new System.Drawing.Size(117, 13);
            this.labelTransferList.TabIndex = 4;
            this.labelTransferList.Text = "Files/folders to transfer:";
            // 
            // tbTransferList
            // 
            this.tbTransferList.Enabled = false;
            this.tbTransferList.Location = new System.Drawing.Point(12, 88);
            this.tbTransferList.MaxLength = 0;
            this.tbTransferList.Multiline = true;
            this.tbTransferList.Name = "tbTransferList";
            this.tbTransferList.ReadOnly = true;
            this.tbTransferList.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbTransferList.Size = new System.Drawing.Size(410, 152);
            this.tbTransferList.TabIndex = 4;
            this.tbTransferList.WordWrap = false;
            this.tbTransferList.TextChanged += new System.EventHandler(this.TransferOKCheck);
            this.tbTransferList.DragDrop += new System.Windows.Forms.DragEventHandler(this.tbTransferList_DragDrop);
            this.tbTransferList.DragEnter += new System.Windows.Forms.DragEventHandler(this.tbTransferList_DragEnter);
            // 
            // buttonTransferListAddFiles
            // 
            this.buttonTransferListAddFiles.Enabled = false;
            this.buttonTransferListAddFiles.Location = new System.Drawing.Point(338, 248);
            this.buttonTransferListAddFiles.Name = "buttonTransferListAddFiles";
            this.buttonTransferListAddFiles.Size = new System.Drawing.Size(84, 23);
            this.buttonTransferListAddFiles.TabIndex = 9;
            this.buttonTransferListAddFiles.Text = "Add file(s)...";
            this.buttonTransferListAddFiles.UseMnemonic = false;
            this.buttonTransferListAddFiles.UseVisualStyleBackColor = true;
            this.buttonTransferListAddFiles.Click += new System.EventHandler(this.buttonFilesFoldersToTransferAdd_Click);
            // 
            // rbIsSenderYes
            // 
            this.rbIsSenderYes.AutoSize = true;
            this.rbIsSenderYes.Location = new System.Drawing.Point(6, 19);
            this.rbIsSenderYes.Name = "rbIsSenderYes";
            this.rbIsSenderYes.Size = new System.Drawing.Size(50, 17);
            this.rbIsSenderYes.TabIndex = 1;
            this.rbIsSenderYes.Tag = "";
            this.rbIsSenderYes.Text = "Send";
            this.rbIsSenderYes.UseVisualStyleBackColor = true;
            this.rbIsSenderYes.CheckedChanged += new System.EventHandler(this.rbIsSender_CheckedChanged);
            // 
            // rbIsSenderNo
            // 
            this.rbIsSenderNo.AutoSize = true;
            this.rbIsSenderNo.Checked = true;
            this.rbIsSenderNo.Location = new System.Drawing.Point(62, 19);
            this.rbIsSenderNo.Name = "rbIsSenderNo";
            this.rbIsSenderNo.Size = new System.Drawing.Size(65, 17);
            this.rbIsSenderNo.TabIndex = 1;
            this.rbIsSenderNo.TabStop = true;
            this.rbIsSenderNo.Tag = "";
            this.rbIsSenderNo.Text = "Recieve";
            this.rbIsSenderNo.UseVisualStyleBackColor = true;
            this.rbIsSenderNo.CheckedChanged += new System.EventHandler(this.rbIsSender_CheckedChanged);
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(434, 24);
            this.menuStrip.TabIndex = 7;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(92, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutFastFileTransferToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutFastFileTransferToolStripMenuItem
            // 
            this.aboutFastFileTransferToolStripMenuItem.Name = "aboutFastFileTransferToolStripMenuItem";
            this.aboutFastFileTransferToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.aboutFastFileTransferToolStripMenuItem.Text = "&About Fast File Transfer";
            this.aboutFastFileTransferToolStripMenuItem.Click += new System.EventHandler(this.aboutFastFileTransferToolStripMenuItem_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsStatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 365);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(434, 22);
            this.statusStrip.TabIndex = 8;
            // 
            // tsStatusLabel
            // 
            this.tsStatusLabel.Name = "tsStatusLabel";
            this.tsStatusLabel.Size = new System.Drawing.Size(39, 17);
            this.tsStatusLabel.Text = "Ready";
            // 
            // labelIP
            // 
            this.labelIP.AutoSize = true;
            this.labelIP.Location = new System.Drawing.Point(298, 39);
            this.labelIP.Name = "labelIP";
            this.labelIP.Size = new System.Drawing.Size(20, 13);
            this.labelIP.TabIndex = 2;
            this.labelIP.Text = "IP:";
            // 
            // tbIP
            // 
            this.tbIP.Location = new System.Drawing.Point(324, 36);
            this.tbIP.MaxLength = 15;
            this.tbIP.Name = "tbIP";
            this.tbIP.Size = new System.Drawing.Size(98, 20);
            this.tbIP.TabIndex = 2;
            this.tbIP.Text = "127.0.0.1";
            this.tbIP.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbIP.TextChanged += new System.EventHandler(this.TransferOKCheck);
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(378, 62);
            this.tbPort.MaxLength = 5;
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(44, 20);
            this.tbPort.TabIndex = 3;
            this.tbPort.Text = "6437";
            this.tbPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbPort.TextChanged += new System.EventHandler(this.TransferOKCheck);
            // 
            // labelPort
            // 
            this.labelPort.AutoSize = true;
            this.labelPort.Location = new System.Drawing.Point(343, 65);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(29, 13);
            this.labelPort.TabIndex = 3;
            this.labelPort.Text = "Port:";
            // 
            // gbIsServer
            // 
            this.gbIsServer.Controls.Add(this.rbIsServerYes);
            this.gbIsServer.Controls.Add(this.rbIsServerNo);
            this.gbIsServer.Location = new System.Drawing.Point(12, 27);
            this.gbIsServer.Name = "gbIsServer";
            this.gbIsServer.Size = new System.Drawing.Size(124, 42);
            this.gbIsServer.TabIndex = 0;
            this.gbIsServer.TabStop = false;
            // 
            // gbSendOrRecieve
            // 
            this.gbSendOrRecieve.Controls.Add(this.rbIsSenderYes);
            this.gbSendOrRecieve.Controls.Add(this.rbIsSenderNo);
            this.gbSendOrRecieve.Location = new System.Drawing.Point(142, 27);
            this.gbSendOrRecieve.Name = "gbSendOrRecieve";
            this.gbSendOrRecieve.Size = new System.Drawing.Size(133, 42);
            this.gbSendOrRecieve.TabIndex = 1;
            this.gbSendOrRecieve.TabStop = false;
            // 
            // buttonStartTransfer
            // 
            this.buttonStartTransfer.Enabled = false;
            this.buttonStartTransfer.Location = new System.Drawing.Point(338, 339);
            this.buttonStartTransfer.Name = "buttonStartTransfer";
            this.buttonStartTransfer.Size = new System.Drawing.Size(84, 23);
            this.buttonStartTransfer.TabIndex = 17;
            this.buttonStartTransfer.Text = "S&tart transfer";
            this.buttonStartTransfer.UseVisualStyleBackColor = true;
            this.buttonStartTransfer.Click += new System.EventHandler(this.buttonStartTransfer_Click);
            // 
            // tbFolderToRecieveIn
            // 
            this.tbFolderToRecieveIn.Location = new System.Drawing.Point(12, 313);
            this.tbFolderToRecieveIn.Name = "tbFolderToRecieveIn";
            this.tbFolderToRecieveIn.ReadOnly = true;
            this.tbFolderToRecieveIn.Size = new System.Drawing.Size(320, 20);
            this.tbFolderToRecieveIn.TabIndex = 11;
            this.tbFolderToRecieveIn.TextChanged += new System.EventHandler(this.TransferOKCheck);
            // 
            // buttonFolderToRecieveIn
            // 
            this.buttonFolderToRecieveIn.Location = new System.Drawing.Point(338, 310);
            this.buttonFolderToRecieveIn.Name = "buttonFolderToRecieveIn";
            this.buttonFolderToRecieveIn.Size = new System.Drawing.Size(84, 23);
            this.buttonFolderToRecieveIn.TabIndex = 13;
            this.buttonFolderToRecieveIn.Text = "Se&lect folder...";
            this.buttonFolderToRecieveIn.UseVisualStyleBackColor = true;
            this.buttonFolderToRecieveIn.Click += new System.EventHandler(this.buttonFolderToRecieveIn_Click);
            // 
            // labelFolderToRecieveIn
            // 
            this.labelFolderToRecieveIn.AutoSize = true;
            this.labelFolderToRecieveIn.Location = new System.Drawing.Point(13, 297);
            this.labelFolderToRecieveIn.Name = "labelFolderToRecieveIn";
            this.labelFolderToRecieveIn.Size = new System.Drawing.Size(94, 13);
            this.labelFolderToRecieveIn.TabIndex = 11;
            this.labelFolderToRecieveIn.Text = "Folder to recive in:";
            // 
            // labelBlockSize
            // 
            this.labelBlockSize.AutoSize = true;
            this.labelBlockSize.Enabled = false;
            this.labelBlockSize.Location = new System.Drawing.Point(12, 251);
            this.labelBlockSize.Name = "labelBlockSize";
            this.labelBlockSize.Size = new System.Drawing.Size(58, 13);
            this.labelBlockSize.TabIndex = 6;
            this.labelBlockSize.Text = "Block size:";
            // 
            // tbBlockSize
            // 
            this.tbBlockSize.Enabled = false;
            this.tbBlockSize.Location = new System.Drawing.Point(76, 248);
            this.tbBlockSize.MaxLength = 0;
            this.tbBlockSize.Name = "tbBlockSize";
            this.tbBlockSize.Size = new System.Drawing.Size(53, 20);
            this.tbBlockSize.TabIndex = 6;
            this.tbBlockSize.Text = "128";
            this.tbBlockSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbBlockSize.TextChanged += new System.EventHandler(this.TransferOKCheck);
            // 
            // labelBlockSizeKB
            // 
            this.labelBlockSizeKB.AutoSize = true;
            this.labelBlockSizeKB.Enabled = false;
            this.labelBlockSizeKB.Location = new System.Drawing.Point(135, 251);
            this.labelBlockSizeKB.Name = "labelBlockSizeKB";
            this.labelBlockSizeKB.Size = new System.Drawing.Size(21, 13);
            this.labelBlockSizeKB.TabIndex = 6;
            this.labelBlockSizeKB.Text = "KB";
            // 
            // labelBufferSize
            // 
            this.labelBufferSize.AutoSize = true;
            this.labelBufferSize.Location = new System.Drawing.Point(12, 277);
            this.labelBufferSize.Name = "labelBufferSize";
            this.labelBufferSize.Size = new System.Drawing.Size(59, 13);
            this.labelBufferSize.TabIndex = 7;
            this.labelBufferSize.Text = "Buffer size:";
            // 
            // tbBufferSize
            // 
            this.tbBufferSize.Location = new System.Drawing.Point(76, 274);
            this.tbBufferSize.MaxLength = 0;
            this.tbBufferSize.Name = "tbBufferSize";
            this.tbBufferSize.Size = new System.Drawing.Size(53, 20);
            this.tbBufferSize.TabIndex = 7;
            this.tbBufferSize.Text = "32";
            this.tbBufferSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbBufferSize.TextChanged += new System.EventHandler(this.TransferOKCheck);
            // 
            // labelBufferSizeMB
            // 
            this.labelBufferSizeMB.AutoSize = true;
            this.labelBufferSizeMB.Location = new System.Drawing.Point(135, 277);
            this.labelBufferSizeMB.Name = "labelBufferSizeMB";
            this.labelBufferSizeMB.Size = new System.Drawing.Size(23, 13);
            this.labelBufferSizeMB.TabIndex = 7;
            this.labelBufferSizeMB.Text = "MB";
            // 
            // ofdAddFiles
            // 
            this.ofdAddFiles.DefaultExt = "*.*";
            this.ofdAddFiles.Filter = "All files (*.*)|*.*";
            this.ofdAddFiles.Multiselect = true;
            this.ofdAddFiles.Title = "Files/folders to add";
            this.ofdAddFiles.FileOk += new System.ComponentModel.CancelEventHandler(this.ofdAddFiles_FileOk);
            // 
            // cbLockTransferList
            // 
            this.cbLockTransferList.AutoSize = true;
            this.cbLockTransferList.Checked = true;
            this.cbLockTransferList.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbLockTransferList.Enabled = false;
            this.cbLockTransferList.Location = new System.Drawing.Point(135, 71);
            this.cbLockTransferList.Name = "cbLockTransferList";
            this.cbLockTransferList.Size = new System.Drawing.Size(103, 17);
            this.cbLockTransferList.TabIndex = 5;
            this.cbLockTransferList.Text = "Lock transfer list";
            this.cbLockTransferList.UseVisualStyleBackColor = true;
            this.cbLockTransferList.CheckedChanged += new System.EventHandler(this.cbLockTransferList_CheckedChanged);
            // 
            // buttonTransferListClear
            // 
            this.buttonTransferListClear.Enabled = false;
            this.buttonTransferListClear.Location = new System.Drawing.Point(171, 245);
            this.buttonTransferListClear.Name = "buttonTransferListClear";
            this.buttonTransferListClear.Size = new System.Drawing.Size(89, 23);
            this.buttonTransferListClear.TabIndex = 8;
            this.buttonTransferListClear.Text = "&Clear transferlist";
            this.buttonTransferListClear.UseVisualStyleBackColor = true;
            this.buttonTransferListClear.Click += new System.EventHandler(this.buttonTransferListClear_Click);
            // 
            // buttonTransferListAddFolder
            // 
            this.buttonTransferListAddFolder.Enabled = false;
            this.buttonTransferListAddFolder.Location = new System.Drawing.Point(338, 277);
            this.buttonTransferListAddFolder.Name = "buttonTransferListAddFolder";
            this.buttonTransferListAddFolder.Size = new System.Drawing.Size(84, 23);
            this.buttonTransferListAddFolder.TabIndex = 10;
            this.buttonTransferListAddFolder.Text = "Add folder...";
            this.buttonTransferListAddFolder.UseMnemonic = false;
            this.buttonTransferListAddFolder.UseVisualStyleBackColor = true;
            this.buttonTransferListAddFolder.Click += new System.EventHandler(this.buttonTransferListAddFolder_Click);
            // 
            // cbFolderToRecieveInLock
            // 
            this.cbFolderToRecieveInLock.AutoSize = true;
            this.cbFolderToRecieveInLock.Checked = true;
            this.cbFolderToRecieveInLock.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbFolderToRecieveInLock.Location = new System.Drawing.Point(113, 296);
            this.cbFolderToRecieveInLock.Name = "cbFolderToRecieveInLock";
            this.cbFolderToRecieveInLock.Size = new System.Drawing.Size(125, 17);
            this.cbFolderToRecieveInLock.TabIndex = 12;
            this.cbFolderToRecieveInLock.Text = "Recieve path locked";
            this.cbFolderToRecieveInLock.UseVisualStyleBackColor = true;
            this.cbFolderToRecieveInLock.CheckedChanged += new System.EventHandler(this.cbFolderToRecieveInLock_CheckedChanged);
            // 
            // fbdAddFolder
            // 
            this.fbdAddFolder.ShowNewFolderButton = false;
            // 
            // combobProfiles
            // 
            this.combobProfiles.FormattingEnabled = true;
            this.combobProfiles.Location = new System.Drawing.Point(12, 339);
            this.combobProfiles.Name = "combobProfiles";
            this.combobProfiles.Size = new System.Drawing.Size(158, 21);
            this.combobProfiles.Sorted = true;
            this.combobProfiles.TabIndex = 14;
            this.combobProfiles.Text = "No profile selected";
            // 
            // buttonProfilesDelete
            // 
            this.buttonProfilesDelete.Enabled = false;
            this.buttonProfilesDelete.Location = new System.Drawing.Point(257, 337);
            this.buttonProfilesDelete.Name = "buttonProfilesDelete";
            this.buttonProfilesDelete.Size = new System.Drawing.Size(75, 23);
            this.buttonProfilesDelete.TabIndex = 15;
            this.buttonProfilesDelete.Text = "&Delete";
            this.buttonProfilesDelete.UseVisualStyleBackColor = true;
            // 
            // buttonProfileSave
            // 
            this.buttonProfileSave.Enabled = false;
            this.buttonProfileSave.Location = new System.Drawing.Point(176, 337);
            this.buttonProfileSave.Name = "buttonProfileSave";
            this.buttonProfileSave.Size = new System.Drawing.Size(75, 23);
            this.buttonProfileSave.TabIndex = 16;
            this.buttonProfileSave.Text = "&Save";
            this.buttonProfileSave.UseVisualStyleBackColor = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 387);
            this.Controls.Add(this.buttonProfileSave);
            this.Controls.Add(this.buttonProfilesDelete);
            this.Controls.Add(this.combobProfiles);
            this.Controls.Add(this.cbFolderToRecieveInLock);
            this.Controls.Add(this.buttonTransferListAddFolder);
            this.Controls.Add(this.buttonTransferListClear);
            this.Controls.Add(this.cbLockTransferList);
            this.Controls.Add(this.labelBufferSizeMB);
            this.Controls.Add(this.tbBufferSize);
            this.Controls.Add(this.labelBufferSize);
            this.Controls.Add(this.labelBlockSizeKB);
            this.Controls.Add(this.tbBlockSize);
            this.Controls.Add(this.labelBlockSize);
            this.Controls.Add(this.labelFolderToRecieveIn);
            this.Controls.Add(this.buttonFolderToRecieveIn);
            this.Controls.Add(this.tbFolderToRecieveIn);
            this.Controls.Add(this.buttonStartTransfer);
            this.Controls.Add(this.gbSendOrRecieve);
            this.Controls.Add(this.gbIsServer);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.tbPort);
            this.Controls.Add(this.tbIP);
            this.Controls.Add(this.labelIP);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.buttonTransferListAddFiles);
            this.Controls.Add(this.tbTransferList);
            this.Controls.Add(this.labelTransferList);
            this.Controls.Add(this.menuStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "Fast File Transfer";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.gbIsServer.ResumeLayout(false);
            this.gbIsServer.PerformLayout();
            this.gbSendOrRecieve.ResumeLayout(false);
            this.gbSendOrRecieve.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton rbIsServerYes;
        private System.Windows.Forms.RadioButton rbIsServerNo;
        private System.Windows.Forms.Label labelTransferList;
        private System.Windows.Forms.TextBox tbTransferList;
        private System.Windows.Forms.Button buttonTransferListAddFiles;
        private System.Windows.Forms.RadioButton rbIsSenderYes;
        private System.Windows.Forms.RadioButton rbIsSenderNo;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.Label labelIP;
        private System.Windows.Forms.TextBox tbIP;
        private System.Windows.Forms.TextBox tbPort;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.GroupBox gbIsServer;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.GroupBox gbSendOrRecieve;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutFastFileTransferToolStripMenuItem;
        private System.Windows.Forms.Button buttonStartTransfer;
        private System.Windows.Forms.TextBox tbFolderToRecieveIn;
        private System.Windows.Forms.Button buttonFolderToRecieveIn;
        private System.Windows.Forms.Label labelFolderToRecieveIn;
        private System.Windows.Forms.ToolStripStatusLabel tsStatusLabel;
        private System.Windows.Forms.Label labelBlockSize;
        private System.Windows.Forms.TextBox tbBlockSize;
        private System.Windows.Forms.Label labelBlockSizeKB;
        private System.Windows.Forms.Label labelBufferSize;
        private System.Windows.Forms.TextBox tbBufferSize;
        private System.Windows.Forms.Label labelBufferSizeMB;
        private System.Windows.Forms.OpenFileDialog ofdAddFiles;
        private System.Windows.Forms.CheckBox cbLockTransferList;
        private System.Windows.Forms.Button buttonTransferListClear;
        private System.Windows.Forms.FolderBrowserDialog fbdFolderToRecieveIn;
        private System.Windows.Forms.Button buttonTransferListAddFolder;
        private System.Windows.Forms.CheckBox cbFolderToRecieveInLock;
        private System.Windows.Forms.FolderBrowserDialog fbdAddFolder;
        private System.Windows.Forms.ComboBox combobProfiles;
        private System.Windows.Forms.Button buttonProfilesDelete;
        private System.Windows.Forms.Button buttonProfileSave;
    }
}
