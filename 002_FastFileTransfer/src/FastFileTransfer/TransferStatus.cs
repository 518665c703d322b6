using System;

namespace FastFileTransfer
{
    /// <summary>
    /// Shows the progress read from an iTransferStatus. TransferHandler refreshes it through
    /// delegateUpdateForm and closes it through delegateClose; the Abort button closes it with
    /// DialogResult.Abort shortly after the next refresh.
    /// </summary>
    public partial class TransferStatus : System.Windows.Forms.Form
    {
        public DelegateUpdateForm delegateUpdateForm;
        public DelegateClose delegateClose;

        private iTransferStatus status;
        private uint uiBuffers;
        private DateTime dtLastUpdate;
        private bool bAbortRequested;

        public TransferStatus(iTransferStatus status, uint buffers)
        {
            InitializeComponent();
            this.status = status;
            this.uiBuffers = buffers;
            dtLastUpdate = DateTime.Now;
            delegateUpdateForm = new DelegateUpdateForm(UpdateForm);
            delegateClose = new DelegateClose(CloseDialog);
            UpdateForm();
        }

        /// <summary>
        /// Only getters that hold at every moment of a transfer are read: the full path is the base
        /// folder until the first file starts, and the buffer use is null until then.
        /// </summary>
        private void UpdateForm()
        {
            // An abort closes the dialog between two refreshes: TransferHandler has then seen the
            // transfer still running, and its next refresh finds the dialog gone. (Under Mono a
            // refresh queued for a window that closes meanwhile would never return.)
            if (bAbortRequested)
            {
                timerAbort.Start();
                return;
            }

            DateTime now = DateTime.Now;
            double seconds = now.Subtract(dtLastUpdate).TotalSeconds;
            long difference = status.getTransferedBytesDifference();
            dtLastUpdate = now;

            labelFile.Text = "File: " + status.getCurrentFullPath();
            labelFileBytes.Text = SynchronousSocketTransfer.Size(status.getCurrentFileTransferedBytes()) + " of " + SynchronousSocketTransfer.Size(status.getCurrentFileSize());
            progressBarFile.Value = Percent(status.getCurrentFileTransferedBytes(), status.getCurrentFileSize());
            labelTotalBytes.Text = SynchronousSocketTransfer.Size(status.getTotalTransferedBytes()) + " of " + SynchronousSocketTransfer.Size(status.getTotalBytes());
            progressBarTotal.Value = Percent(status.getTotalTransferedBytes(), status.getTotalBytes());
            labelFiles.Text = "Files: " + status.getFilesTransfered() + " of " + status.getTotalFiles();
            if (seconds > 0)
                labelSpeed.Text = "Speed: " + SynchronousSocketTransfer.Size((long)(difference / seconds)) + "/s";

            Value<uint> bufferUse = status.getBufferUse();
            uint used = (bufferUse == null) ? 0 : bufferUse.getValue();
            labelBuffer.Text = "Buffer: " + used + " of " + uiBuffers + " blocks";
            progressBarBuffer.Value = Percent(used, uiBuffers);
        }

        private void buttonAbort_Click(object sender, EventArgs e)
        {
            bAbortRequested = true;
            buttonAbort.Enabled = false;
        }

        private void timerAbort_Tick(object sender, EventArgs e)
        {
            timerAbort.Stop();
            DialogResult = System.Windows.Forms.DialogResult.Abort;
        }

        /// <summary>
        /// Ends the dialog through its result, which also works while another dialog of the
        /// program has disabled it. Any result but Abort leaves the transfer alone.
        /// </summary>
        private void CloseDialog()
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private static int Percent(long part, long total)
        {
            if (total <= 0)
                return 0;
            return (int)Math.Min(100, 100 * part / total);
        }
    }
}
