/*
 * The main window gathers the transfer settings (server or client, send or receive, address, port,
 * block and buffer sizes, files or target folder) and enables Start only while they parse. Start
 * hands them to a SynchronousSocketTransfer that runs on a background thread. A second background
 * thread polls that transfer and, through BeginInvoke and Invoke, opens the server-wait and
 * progress dialogs on the window's thread, refreshes progress and shows a completion dialog. The
 * last address and port are read from a binary file in the working directory at startup and
 * written back at each start. The form passes itself to the transfer as its ReportError<string>
 * sink.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace FastFileTransfer
{
    public partial class MainForm : System.Windows.Forms.Form, ReportError<string>
    {

        /********* Private vars... *********/
        private DelegateEvent delegateEvent;
        /// <summary>
        /// Shared with the handler thread: TransferHandler sets it to null, and Event assigns it on
        /// the window's thread. The handler then spins until it is non-null, visible and has a
        /// handle.
        /// </summary>
        private ServerStarted serverStarted;
        /// <summary>
        /// Shared in the same way as serverStarted, but for the progress dialog that Event opens
        /// for event 2.
        /// </summary>
        private TransferStatus transferStatus;
        /********* ...and delegates ************/
        private delegate void DelegateEvent(int eventID, TransferHandlerArgument tha);
        
        /// <summary>
        /// The session file is read after InitializeComponent, so a stored address and port replace
        /// the designer defaults. delegateEvent must exist before any transfer starts, because
        /// TransferHandler posts through it.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            LoadLastSessionData();
            LoadProfileData();
            delegateEvent = new DelegateEvent(Event);
            tsStatusLabel.Text = "Ready";
        }

        #region File handling
        /// <summary>
        /// After the header come four address bytes and a ushort port, in the order
        /// SaveLastSessionData writes them.
        /// </summary>
        private void LoadLastSessionData()
        {
            tsStatusLabel.Text = "Loading session data...";
            try
            {
                FileStream FS = new FileStream("RENNOVIO.dat", FileMode.Open, FileAccess.Read);
                BinaryReader BR = new BinaryReader(FS);

                // RENNOVIO.dat starts with the six ASCII bytes F F T L S D and a ushort version of 1.
                // Any mismatch throws into the catch, so tbIP and tbPort keep their designer
                // defaults.
                if (BR.ReadByte() != (byte)'F' ||
                    BR.ReadByte() != (byte)'F' ||
                    BR.ReadByte() != (byte)'T' ||
                    BR.ReadByte() != (byte)'L' ||
                    BR.ReadByte() != (byte)'S' ||
                    BR.ReadByte() != (byte)'D' ||
                    BR.ReadUInt16() != (ushort)1)
                    throw new Exception();

                tbIP.Text = "";
                for (int i = 0; i < 4; i++)
                    tbIP.Text += (i == 0 ? "" : ".") + BR.ReadByte();
                tbPort.Text = BR.ReadUInt16().ToString();
                BR.Close();
                FS.Close();

                tsStatusLabel.Text = "Session data loaded...";
            }
            catch
            {
                tsStatusLabel.Text = "Error when loading session data.";
            }
        }

        /// <summary>
        /// Writes the same layout that LoadLastSessionData reads. FileMode.Create replaces any
        /// existing file.
        /// </summary>
        private void SaveLastSessionData()
        {
            tsStatusLabel.Text = "Saving session data...";
            try
            {
                FileStream FS = new FileStream("RENNOVIO.dat", FileMode.Create, FileAccess.Write);
                BinaryWriter BW = new BinaryWriter(FS);

                BW.Write((byte)'F');
                BW.Write((byte)'F');
                BW.Write((byte)'T');
                BW.Write((byte)'L');
                BW.Write((byte)'S');
                BW.Write((byte)'D');
                BW.Write((ushort)1);

                // SplitIP throws unless the address has at least four dot-separated parts of 0 to
                // 255. ushort.Parse throws for any port outside 0 to 65535. Either failure lands
                // in the catch.
                byte[] FromStringIP = SplitIP();
                for (int i = 0; i < 4; i++)
                    BW.Write(FromStringIP[i]);
                BW.Write(ushort.Parse(tbPort.Text));

                BW.Close();
                FS.Close();

                tsStatusLabel.Text = "Session data saved...";
            }
            catch
            {
                tsStatusLabel.Text = "Error when saving session data.";
            }
        }

        private void LoadProfileData()
        {
            try
            {
                FileStream FS = new FileStream("Profiles.dat", FileMode.Open, FileAccess.Read);
                BinaryReader BR = new BinaryReader(FS);

                BR.Close();
                FS.Close();
            }
            catch
            {
            }
        }

        private void SaveProfileData()
        {
            try
            {
                FileStream FS = new FileStream("Profiles.dat", FileMode.Create, FileAccess.Write);
                BinaryWriter BW = new BinaryWriter(FS);

                combobProfiles.Items.Add("Test");
                tbTransferList.Text = "";
                
                BW.Close();
                FS.Close();
            }
            catch
            {
            }
        }
        #endregion

        #region GUI eventhandlers
        #region Option changes eventhandlers
        /// <summary>
        /// Both radio buttons raise CheckedChanged on a switch, so this runs twice. Reading
        /// rbIsSenderYes gives the final state on both runs. Send mode enables the transfer-list
        /// controls, receive mode enables the folder controls, and the start check is rerun because
        /// each mode requires different fields.
        /// </summary>
        private void rbIsSender_CheckedChanged(object sender, EventArgs e)
        {
            bool Sender = rbIsSenderYes.Checked;
            labelTransferList.Enabled = Sender;
            tbTransferList.Enabled = Sender;
            buttonTransferListAddFiles.Enabled = Sender;
            labelBlockSize.Enabled = Sender;
            tbBlockSize.Enabled = Sender;
            labelBlockSizeKB.Enabled = Sender;
            cbLockTransferList.Enabled = Sender;
            buttonTransferListClear.Enabled = Sender;
            buttonTransferListAddFolder.Enabled = Sender;
            tbTransferList.AllowDrop = Sender;

            labelFolderToRecieveIn.Enabled = !Sender;
            tbFolderToRecieveIn.Enabled = !Sender;
            buttonFolderToRecieveIn.Enabled = !Sender;
            tbFolderToRecieveIn.Enabled = !Sender;
            cbFolderToRecieveInLock.Enabled = !Sender;

            TransferOKCheck(null, null);
        }

        /// <summary>
        /// Unlocking lets the user type paths into the list, one per line, in the same
        /// CRLF-separated form the buttons append.
        /// </summary>
        private void cbLockTransferList_CheckedChanged(object sender, EventArgs e)
        {
            if (cbLockTransferList.Checked)
                tbTransferList.ReadOnly = true;
            else
                tbTransferList.ReadOnly = false;
        }

        private void cbFolderToRecieveInLock_CheckedChanged(object sender, EventArgs e)
        {
            if (cbFolderToRecieveInLock.Checked)
                tbFolderToRecieveIn.ReadOnly = true;
            else
                tbFolderToRecieveIn.ReadOnly = false;
        }
        #endregion

        #region Button handlers

        /// <summary>
        /// The selected names are appended in ofdAddFiles_FileOk, so the dialog result is not
        /// needed here.
        /// </summary>
        private void buttonFilesFoldersToTransferAdd_Click(object sender, EventArgs e)
        {
            ofdAddFiles.ShowDialog();
        }

        private void buttonFolderToRecieveIn_Click(object sender, EventArgs e)
        {
            if (fbdFolderToRecieveIn.ShowDialog() == DialogResult.OK)
                tbFolderToRecieveIn.Text = fbdFolderToRecieveIn.SelectedPath;
        }

        /// <summary>
        /// Appends the folder on a new line unless the list is empty, matching the CRLF split in
        /// buttonStartTransfer_Click.
        /// </summary>
        private void buttonTransferListAddFolder_Click(object sender, EventArgs e)
        {
            if (fbdAddFolder.ShowDialog() == DialogResult.OK)
                tbTransferList.Text += (tbTransferList.Text != "" ? "\r\n" : "") + fbdAddFolder.SelectedPath;
        }

        private void buttonTransferListClear_Click(object sender, EventArgs e)
        {
            tbTransferList.Text = "";
        }

        private void buttonStartTransfer_Click(object sender, EventArgs e)
        {
            // The block size is entered in KB and the buffer in MB, and the buffer is counted in
            // whole blocks, never fewer than 10. For example, 128 KB and 32 MB give 131072 bytes
            // and 256 blocks, while 1024 KB and 8 MB give 8 blocks, raised to 10. The product is
            // taken in long, so a buffer of 2048 MB or more does not wrap.
            int blockSize = int.Parse(tbBlockSize.Text) * 1024;
            int blocksInBuffer = (int)Math.Max(10, (long)int.Parse(tbBufferSize.Text) * 1024 * 1024 / blockSize);
            // Parsing the address again is expected to pass, because TransferOKCheck only enables
            // this button when SplitIP succeeds.
            byte[] FromStringIP = SplitIP();

            SynchronousSocketTransfer sst = new SynchronousSocketTransfer(rbIsServerYes.Checked,
                new System.Net.IPAddress(FromStringIP), ushort.Parse(tbPort.Text), blockSize, blocksInBuffer, this);

            // toList stays null when the list text is empty. RemoveEmptyEntries drops blank lines,
            // so each entry comes from a non-empty line.
            TransferObject[] toList = null;

            if (tbTransferList.Text.Length > 0)
            {
                string[] TransferList = tbTransferList.Text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                toList = new TransferObject[TransferList.Length];
                for (int i = 0; i < TransferList.Length; i++)
                    toList[i] = new TransferObject(TransferList[i]);
            }
            // The session is saved before the transfer is set up and started.
            SaveLastSessionData();
            // The list and the receive folder are both passed whatever the mode. The send flag
            // tells Setup which one applies.
            sst.Setup(rbIsSenderYes.Checked, toList, tbFolderToRecieveIn.Text);

            // sst.Start runs the transfer on its own thread. TransferHandler polls it from a
            // second thread and drives the dialogs.
            // Both threads run in the background, so closing the main window ends the program
            // also while the server still waits for a client.
            Thread t = new Thread(new ThreadStart(sst.Start));
            t.IsBackground = true;
            t.Start();

            Thread tHandler = new Thread(new ParameterizedThreadStart(TransferHandler));
            tHandler.IsBackground = true;
            tHandler.Start(new TransferHandlerArgument(sst, (uint)blocksInBuffer));
        }
        #endregion

        #region Socket connection event
        /// <summary>
        /// Bundles the transfer with its blocks-per-buffer count, since ParameterizedThreadStart
        /// takes a single object. Event also receives it for event 2.
        /// </summary>
        private class TransferHandlerArgument
        {
            public SynchronousSocketTransfer sst;
            public uint uiBuffers;

            public TransferHandlerArgument(SynchronousSocketTransfer sst, uint buffers)
            {
                this.sst = sst;
                uiBuffers = buffers;
            }
        }

        /// <summary>
        /// Runs on a background thread. It waits for the transfer to start and connect (and, on a
        /// server, shows and then closes the waiting dialog), opens the progress dialog, refreshes
        /// it until completion, and shows the result dialog.
        /// </summary>
        private void TransferHandler(object TrfHandlerArgument)
        {
            TransferHandlerArgument thargs = (TransferHandlerArgument)TrfHandlerArgument;
            SynchronousSocketTransfer sst = thargs.sst;
            uint uiBuffers = thargs.uiBuffers;
            bool CompletedByAbort = false;

            if (rbIsServerYes.Checked)
            {
                while (!sst.isStarted())
                    Thread.Sleep(10);
                // Cleared before posting, so the wait below ends only on the dialog created for
                // this transfer and not on one left from an earlier run.
                serverStarted = null;
                // BeginInvoke is used because Event blocks in ShowDialog until the dialog closes.
                // With Invoke, this thread would wait there and never reach the connect check.
                this.BeginInvoke(delegateEvent, 1, null); // Server started event
                while (!sst.isConnected())
                    Thread.Sleep(10);
                // A client can connect before the dialog opens; it is closed once it is shown.
                while (serverStarted == null || !serverStarted.Visible || !serverStarted.IsHandleCreated)
                    Thread.Sleep(10);
                // Runs the dialog's delegateClose on the dialog's own thread, which ends the
                // ShowDialog call in Event.
                serverStarted.Invoke(serverStarted.delegateClose);
            }
            else
            {
                // A client shows no waiting dialog. It only waits until the transfer reports
                // started and connected.
                while (!sst.isStarted())
                    Thread.Sleep(10);
                while (!sst.isConnected())
                    Thread.Sleep(10);

            }
            // Event needs this status object to build the progress dialog, so the dialog is not
            // requested before it exists.
            while (sst.getITransferStatus() == null)
                Thread.Sleep(10);
            
            // Cleared before posting for the same reason as serverStarted.
            transferStatus = null;
            this.BeginInvoke(delegateEvent, 2, thargs); // Transfer started event
            // A short transfer can end before the dialog opens; it is refreshed and closed only
            // once it is shown and its window handle exists.
            while (transferStatus == null || !transferStatus.Visible || !transferStatus.IsHandleCreated)
                Thread.Sleep(10);
            // The dialog is refreshed every 500 ms. Once it is closed, Invoke throws
            // InvalidOperationException, which is treated as a user abort. The loop keeps running
            // until isCompleted, setting the abort status on each pass.
            while (!sst.isCompleted())
            {
                Thread.Sleep(500); 
                try
                {
                    transferStatus.Invoke(transferStatus.delegateUpdateForm);
                }
                catch (System.InvalidOperationException) // Form aborted
                {
                    CompletedByAbort = true;
                    this.Invoke(new MethodInvoker(() => tsStatusLabel.Text = "Transmission aborted by user."));
                }
            }
            // After an abort there is no status form to close and no completion dialog is shown.
            // The dialogs and the status label belong to the window's thread, so they are shown
            // and set there.
            if (!CompletedByAbort)
            {
                transferStatus.Invoke(transferStatus.delegateClose);
                if (rbIsSenderYes.Checked)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        TransferCompleted tc = new TransferCompleted();
                        tc.ShowDialog();
                        tsStatusLabel.Text = "Ready";
                    }));
                }
                else
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        // Only the receiving side reports the checksum result, both in the dialog
                        // and in the status label.
                        TransferCompletedChecksum tcc = new TransferCompletedChecksum(sst.isChecksumOK());
                        tcc.ShowDialog();
                        tsStatusLabel.Text = sst.isChecksumOK() ? "Ready" : "Error: Checksum not correct.";
                    }));
                }
            }
        }

        /* ID: 1: Server Started
           ID: 2: Connection made, transmission started
         */
        private void Event(int eventID, TransferHandlerArgument tha)
        {
            // Runs on the window's thread through BeginInvoke. Each case blocks in ShowDialog
            // until its dialog closes, while the handler thread keeps polling.
            switch (eventID)
            {
                case 1: // Server started event
                    // The waiting dialog shows the address and port as entered in the text boxes.
                    serverStarted = new ServerStarted(tbIP.Text, tbPort.Text);
                    serverStarted.ShowDialog();
                    break;
                
                case 2: // Connection made, transmission started
                    transferStatus = new TransferStatus(tha.sst.getITransferStatus(), tha.uiBuffers);
                    // Only an Abort result from the progress dialog stops the transfer.
                    if (transferStatus.ShowDialog() == DialogResult.Abort)
                        tha.sst.Abort();
                    break;
            }
        }

        /// <summary>
        /// Shows the message on whichever thread calls it, without marshalling to the window's
        /// thread.
        /// </summary>
        public void ReportError(string message)
        {
            MessageBox.Show(message);
        }
        #endregion
        #region Main menu event handlers
        private void aboutFastFileTransferToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox ab = new AboutBox();
            ab.ShowDialog();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion
        #region Drag & drop event handlers

        /// <summary>
        /// Only file-drop data sets an effect. Any other data leaves Effect as it was.
        /// </summary>
        private void tbTransferList_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
                e.Effect = DragDropEffects.All;
        }

        /// <summary>
        /// Each dropped path is appended on its own line, in the order the drop data lists them.
        /// </summary>
        private void tbTransferList_DragDrop(object sender, DragEventArgs e)
        {
            string[] obj = (string[])(e.Data.GetData(DataFormats.FileDrop));
            for (int i = 0; i <= obj.GetUpperBound(0); i++)
                tbTransferList.Text += (tbTransferList.Text != "" ? "\r\n" : "") + obj[i];
        }
        #endregion
        #region Miscellaneous event handlers
        /// <summary>
        /// Appends every selected name, one per line. Cancelling the dialog does not raise FileOk,
        /// so nothing is added.
        /// </summary>
        private void ofdAddFiles_FileOk(object sender, CancelEventArgs e)
        {
            for (int i = 0; i <= ofdAddFiles.FileNames.GetUpperBound(0); i++)
                tbTransferList.Text += (tbTransferList.Text != "" ? "\r\n" : "") + ofdAddFiles.FileNames[i];
        }
        /// <summary>
        /// Hooked to TextChanged of the address, port, size, list and folder boxes, and rerun after
        /// a mode change. Any parse failure disables Start. For example, port "70000" parses but
        /// fails the range test, and "abc" throws. The buffer size must be positive in both modes
        /// and the block size only when sending. Sending needs a non-empty list; receiving needs a
        /// folder.
        /// </summary>
        private void TransferOKCheck(object sender, EventArgs e)
        {
            try
            {
                int port = int.Parse(tbPort.Text);
                // The address must have four parts of 0 to 255, as Start transfer reads it.
                SplitIP();
                if (rbIsSenderYes.Checked)
                {
                    if (tbIP.Text != "" && port <= 65535 && port >= 0 && int.Parse(tbBufferSize.Text) > 0 &&
                        int.Parse(tbBlockSize.Text) > 0 && tbTransferList.Text != "")
                        buttonStartTransfer.Enabled = true;
                    else
                        buttonStartTransfer.Enabled = false;
                }
                else
                {
                    if (tbIP.Text != "" && port <= 65535 && port >= 0 && int.Parse(tbBufferSize.Text) > 0 &&
                        tbFolderToRecieveIn.Text != "")
                        buttonStartTransfer.Enabled = true;
                    else
                        buttonStartTransfer.Enabled = false;
                }
            }
            catch (Exception)
            {
                buttonStartTransfer.Enabled = false;
            }
        }
        #endregion

        #endregion
        #region Miscellaneous methods
        /// <summary>
        /// Splits on dots and parses only the first four parts, so "1.2.3.4.5" yields 1, 2, 3, 4.
        /// Fewer than four parts throws IndexOutOfRangeException. A part such as "256" makes
        /// byte.Parse throw OverflowException.
        /// </summary>
        byte[] SplitIP()
        {
            string[] StringIP = tbIP.Text.Split(new char[] { '.' });
            byte[] FromStringIP = new byte[4];
            for (int i = 0; i < 4; i++)
                FromStringIP[i] = byte.Parse(StringIP[i]);
            return FromStringIP;
        }
        #endregion
    }
}
