namespace FastFileTransfer
{
    /// <summary>
    /// Tells the receiver that the transfer is complete and whether the checksum is correct.
    /// </summary>
    public partial class TransferCompletedChecksum : System.Windows.Forms.Form
    {
        public TransferCompletedChecksum(bool checksumOK)
        {
            InitializeComponent();
            labelMessage.Text += "\r\n" + (checksumOK ? "The checksum is correct." : "Error: The checksum is not correct.");
        }
    }
}
