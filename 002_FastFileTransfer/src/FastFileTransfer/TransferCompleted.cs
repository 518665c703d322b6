namespace FastFileTransfer
{
    /// <summary>
    /// Tells the sender that the transfer is complete.
    /// </summary>
    public partial class TransferCompleted : System.Windows.Forms.Form
    {
        public TransferCompleted()
        {
            InitializeComponent();
        }
    }
}
