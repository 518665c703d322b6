namespace FastFileTransfer
{
    /// <summary>
    /// Shows the program's name, its version and the version of its transfer protocol.
    /// </summary>
    public partial class AboutBox : System.Windows.Forms.Form
    {
        public AboutBox()
        {
            InitializeComponent();
            labelMessage.Text += "\r\nVersion " + SynchronousSocketTransfer.getVersionString() +
                "\r\nProtocol version " + SynchronousSocketTransfer.getProtocolVersionString();
        }
    }
}
