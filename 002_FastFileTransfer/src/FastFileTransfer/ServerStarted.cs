namespace FastFileTransfer
{
    /// <summary>
    /// Shown while the server waits for a client; TransferHandler closes it through delegateClose
    /// once a client has connected.
    /// </summary>
    public partial class ServerStarted : System.Windows.Forms.Form
    {
        public DelegateClose delegateClose;

        public ServerStarted(string ip, string port)
        {
            InitializeComponent();
            labelServerStarted.Text = "Server started on " + ip + ":" + port + ".\r\nWaiting for a client to connect...";
            delegateClose = new DelegateClose(CloseDialog);
        }

        /// <summary>
        /// Ends the dialog through its result, which also works while another dialog of the
        /// program, such as the protocol message, has disabled it, and hides it at once.
        /// </summary>
        private void CloseDialog()
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Hide();
        }
    }
}
