/*
 * Drives the transfer window the way its user does. Most tests open a MainForm, set its fields,
 * press its buttons and wait for the dialogs it shows, while a second process or a raw socket
 * plays the other side. xUnit builds a new instance of the class for each test, so the constructor
 * points the process-wide current folder at that instance's folder and Dispose points it back.
 * Controls and handlers are reached by their field and method names as strings. Transfer tests
 * take a free port, run one side in the window and the other outside it, then compare the received
 * files byte for byte.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using FastFileTransfer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives MainForm as its user does. Each test runs in its own current folder, where the
    /// program keeps RENNOVIO.dat and Profiles.dat.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this still holds the folder that
        /// was current before the test changed it.
        /// </summary>
        readonly string outputFolder = Environment.CurrentDirectory;
        readonly string folder = KTest.NewFolder();

        public MainFormTests()
        {
            // The current folder is shared by the whole process; MainForm opens RENNOVIO.dat and
            // Profiles.dat by relative name, so they resolve inside this test's folder.
            Environment.CurrentDirectory = folder;
        }

        public void Dispose()
        {
            Ui.StopAll();
            // Runs after StopAll, so the folder changes back only at the very end of the teardown.
            Environment.CurrentDirectory = outputFolder;
        }

        /// <summary>
        /// Looks the member up by its name, so renaming a control in MainForm breaks these tests
        /// only when they run, not when they compile.
        /// </summary>
        static T Control<T>(MainForm form, string name)
        {
            return Ui.Field<T>(form, name);
        }

        static string Text(MainForm form, string name)
        {
            return Ui.Get(form, () => Control<Control>(form, name).Text);
        }

        static string Status(MainForm form)
        {
            return Ui.Get(form, () => Control<ToolStripStatusLabel>(form, "tsStatusLabel").Text);
        }

        static bool StartEnabled(MainForm form)
        {
            return Ui.Get(form, () => Control<Button>(form, "buttonStartTransfer").Enabled);
        }

        static void Set(MainForm form, string name, string text)
        {
            Ui.Do(form, () => Control<Control>(form, name).Text = text);
        }

        static void Check(MainForm form, string name)
        {
            Ui.Do(form, () => Control<RadioButton>(form, name).Checked = true);
        }

        /// <summary>
        /// Sets every field that the chosen role needs, and asserts that Start is enabled, so a
        /// wrong setup fails here instead of later at the click.
        /// </summary>
        static void Setup(MainForm form, bool server, bool sender, int port, string listOrFolder)
        {
            Check(form, server ? "rbIsServerYes" : "rbIsServerNo");
            Check(form, sender ? "rbIsSenderYes" : "rbIsSenderNo");
            Set(form, "tbIP", "127.0.0.1");
            Set(form, "tbPort", port.ToString());
            // A sender fills the transfer list and a receiver fills the receive folder, the same
            // split that StartTransferNeedsValidFieldsForTheRole checks.
            Set(form, sender ? "tbTransferList" : "tbFolderToRecieveIn", listOrFolder);
            Assert.True(StartEnabled(form));
        }

        static void StartTransfer(MainForm form)
        {
            Ui.Do(form, () => Control<Button>(form, "buttonStartTransfer").PerformClick());
        }

        /// <summary>
        /// Port 0 makes the operating system choose an unused port. The listener stops again before
        /// returning, so MainForm or the peer can bind that port.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static bool IsProtocolMessage(Form form)
        {
            // Matches by type name and reads the text field by name, and accepts only the box
            // whose text is exactly "ProtocolInit Completed".
            return form.GetType().Name == "MessageBoxForm" && Ui.Field<string>(form, "msgbox_text") == "ProtocolInit Completed";
        }

        static string Label(Form dialog)
        {
            // Control.Invoke runs the lambda on the dialog's own thread and returns object, hence
            // the cast. The texts of all its labels are joined with "\n".
            return dialog.Invoke(new Func<string>(() => string.Join("\n", Ui.AllControls(dialog).OfType<Label>().Select(l => l.Text)))) as string;
        }

        [Fact]
        public void StartRestoresTheLastSessionAndKeepsTheProfiles()
        {
            // The session file is the tag FFTLSD followed by eight bytes. The assertions below tie
            // bytes 192, 168, 0, 7 to the address and the last two bytes to port 12345, which is
            // 0x3039 and so is stored low byte first.
            byte[] session = Encoding.ASCII.GetBytes("FFTLSD").Concat(new byte[] { 1, 0, 192, 168, 0, 7, 0x39, 0x30 }).ToArray();
            System.IO.File.WriteAllBytes("RENNOVIO.dat", session);
            System.IO.File.WriteAllBytes("Profiles.dat", new byte[] { 1, 2, 3 });

            MainForm form = Ui.Start(() => new MainForm());
            Assert.Equal("192.168.0.7", Text(form, "tbIP"));
            Assert.Equal("12345", Text(form, "tbPort"));
            Assert.Equal("Ready", Status(form));
            // The three-byte profiles file is neither loaded into the list nor rewritten by the
            // start.
            Assert.Equal(new byte[] { 1, 2, 3 }, System.IO.File.ReadAllBytes("Profiles.dat"));
            Assert.Equal(0, Ui.Get(form, () => Control<ComboBox>(form, "combobProfiles").Items.Count));
        }

        [Fact]
        public void ASessionFileOfAnotherFormatLeavesTheDefaults()
        {
            // Only the last letter of the tag differs from the valid session, so none of the
            // following bytes are used and the defaults stay.
            System.IO.File.WriteAllBytes("RENNOVIO.dat", Encoding.ASCII.GetBytes("FFTLSX").Concat(new byte[] { 1, 0, 10, 0, 0, 1, 1, 1 }).ToArray());
            MainForm form = Ui.Start(() => new MainForm());
            Assert.Equal("127.0.0.1", Text(form, "tbIP"));
            Assert.Equal("6437", Text(form, "tbPort"));
        }

        [Fact]
        public void TransferListTakesFilesFoldersAndDrops()
        {
            string file = Path.Combine(folder, "a.txt");
            System.IO.File.WriteAllText(file, "a");
            MainForm form = Ui.Start(() => new MainForm());
            Check(form, "rbIsSenderYes");

            // The handler is raised by its name, and the dialog it opens is found by its title.
            Ui.Raise(form, "buttonFilesFoldersToTransferAdd_Click");
            Ui.Enter(Ui.WaitForForm(f => f.Text == "Files/folders to add", "the file dialog"), file, "Open");
            Ui.WaitUntil(() => Text(form, "tbTransferList") == file, "the file is listed");

            // Setting SelectedPath before the folder dialog opens means pressing OK returns this
            // folder.
            Control<FolderBrowserDialog>(form, "fbdAddFolder").SelectedPath = folder;
            Ui.Raise(form, "buttonTransferListAddFolder_Click");
            Ui.Press(Ui.WaitForForm(f => f.Text == "Browse For Folder", "the folder dialog"), DialogResult.OK);
            // Each new entry goes on a line of its own after the existing ones, separated by
            // "\r\n".
            Ui.WaitUntil(() => Text(form, "tbTransferList") == file + "\r\n" + folder, "the folder is listed");

            Ui.Do(form, () =>
            {
                DataObject drop = new DataObject(DataFormats.FileDrop, new[] { "/x/1", "/x/2" });
                DragEventArgs e = new DragEventArgs(drop, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                // DragEnter must set the effect to All first, otherwise a real drop would be
                // refused. Both handlers run on the window's thread with a null sender.
                typeof(MainForm).GetMethod("tbTransferList_DragEnter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { null, e });
                Assert.Equal(DragDropEffects.All, e.Effect);
                typeof(MainForm).GetMethod("tbTransferList_DragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { null, e });
            });
            // The dropped paths need not exist; they are appended as text in the order they were
            // dropped.
            Assert.Equal(file + "\r\n" + folder + "\r\n/x/1\r\n/x/2", Text(form, "tbTransferList"));

            // The list starts read-only while its lock box is checked, and unchecking the box
            // makes it editable.
            Assert.True(Ui.Get(form, () => Control<TextBox>(form, "tbTransferList").ReadOnly));
            Ui.Do(form, () => Control<CheckBox>(form, "cbLockTransferList").Checked = false);
            Assert.False(Ui.Get(form, () => Control<TextBox>(form, "tbTransferList").ReadOnly));

            Ui.Do(form, () => Control<Button>(form, "buttonTransferListClear").PerformClick());
            Assert.Equal("", Text(form, "tbTransferList"));
        }

        [Fact]
        public void ReceiveFolderIsSelectedAndLocked()
        {
            MainForm form = Ui.Start(() => new MainForm());
            Control<FolderBrowserDialog>(form, "fbdFolderToRecieveIn").SelectedPath = folder;
            Ui.Raise(form, "buttonFolderToRecieveIn_Click");
            Ui.Press(Ui.WaitForForm(f => f.Text == "Browse For Folder", "the folder dialog"), DialogResult.OK);
            Ui.WaitUntil(() => Text(form, "tbFolderToRecieveIn") == folder, "the folder is chosen");

            Assert.True(Ui.Get(form, () => Control<TextBox>(form, "tbFolderToRecieveIn").ReadOnly));
            Ui.Do(form, () => Control<CheckBox>(form, "cbFolderToRecieveInLock").Checked = false);
            Assert.False(Ui.Get(form, () => Control<TextBox>(form, "tbFolderToRecieveIn").ReadOnly));
        }

        [Fact]
        public void StartTransferNeedsValidFieldsForTheRole()
        {
            MainForm form = Ui.Start(() => new MainForm());
            // A receiver needs a folder.
            Assert.False(StartEnabled(form));
            Set(form, "tbFolderToRecieveIn", folder);
            Assert.True(StartEnabled(form));
            // 65535 is accepted below while 65536 is not, and neither a negative number nor text
            // is accepted.
            foreach (string port in new[] { "65536", "-1", "port" })
            {
                Set(form, "tbPort", port);
                Assert.False(StartEnabled(form), port);
            }
            Set(form, "tbPort", "65535");
            Assert.True(StartEnabled(form));
            // An address with only three parts, or with a part above 255, keeps Start disabled; an
            // empty address does the same below.
            foreach (string ip in new[] { "127.0.0", "127.0.0.256" })
            {
                Set(form, "tbIP", ip);
                Assert.False(StartEnabled(form), ip);
            }
            Set(form, "tbIP", "127.0.0.1");
            // A buffer size of 0 disables Start even though the receiver's other fields are valid.
            Set(form, "tbBufferSize", "0");
            Assert.False(StartEnabled(form));
            Set(form, "tbBufferSize", "32");
            Set(form, "tbIP", "");
            Assert.False(StartEnabled(form));
            Set(form, "tbIP", "127.0.0.1");

            // A sender needs a list and a block size instead.
            Check(form, "rbIsSenderYes");
            Assert.False(StartEnabled(form));
            Set(form, "tbTransferList", folder);
            Assert.True(StartEnabled(form));
            // A block size of 0 disables Start for a sender.
            Set(form, "tbBlockSize", "0");
            Assert.False(StartEnabled(form));
        }

        /// <summary>
        /// Runs the other side in a process of its own, as a second copy of the program.
        /// </summary>
        static System.Diagnostics.Process Peer(params string[] args)
        {
            // Peer.exe runs under mono, and each argument is wrapped in double quotes so that
            // paths containing spaces stay whole.
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Peer.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
            start.UseShellExecute = false;
            // The peer reports its result as one line on standard output, for example "sent",
            // "checksum OK" or "error: ..." as read in these tests.
            start.RedirectStandardOutput = true;
            return System.Diagnostics.Process.Start(start);
        }

        /// <summary>
        /// Runs once with the server receiving and once with the server sending, so both roles are
        /// exercised on each side.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FolderTreeIsTransferredAndItsChecksumConfirmed(bool serverSends)
        {
            string source = Path.Combine(folder, "src");
            System.IO.Directory.CreateDirectory(Path.Combine(source, "sub"));
            // 1024 * 1024 + 3 = 1048579 bytes, an odd count, so the file is no multiple of any
            // block size that is a power of two. The fixed seed makes its content the same on
            // every run.
            byte[] big = new byte[1024 * 1024 + 3];
            new Random(7).NextBytes(big);
            System.IO.File.WriteAllBytes(Path.Combine(source, "big.bin"), big);
            System.IO.File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "in the subfolder");
            // The zero-length file checks that an empty file is still created on the receiving
            // side.
            System.IO.File.WriteAllBytes(Path.Combine(source, "sub", "empty"), new byte[0]);
            string top = Path.Combine(folder, "top.txt");
            System.IO.File.WriteAllText(top, "a file of its own");
            string received = Path.Combine(folder, "in");
            System.IO.Directory.CreateDirectory(received);
            int port = FreePort();

            MainForm server = Ui.Start(() => new MainForm());
            // When the server sends, the list holds the folder and the separate file on two lines;
            // otherwise it holds the folder to receive into.
            Setup(server, true, serverSends, port, serverSends ? source + "\r\n" + top : received);
            StartTransfer(server);
            Form waiting = Ui.WaitForForm(f => f is ServerStarted, "the server waits");
            Assert.Contains("127.0.0.1:" + port, Label(waiting));

            System.Diagnostics.Process client = serverSends ? Peer("receive", port.ToString(), received) : Peer("send", port.ToString(), source, top);
            // The handshake shows its message on this side too.
            Ui.Press(Ui.WaitForForm(IsProtocolMessage, "the protocol message"), DialogResult.OK);
            Form completed = Ui.WaitForForm(f => f is TransferCompleted || f is TransferCompletedChecksum, "the transfer completes");
            // The waiting dialog hides itself as soon as a client connects, before the transfer
            // finishes.
            Assert.False(waiting.Visible);
            // The completion dialog belongs to the window's thread, as the main window does.
            Assert.False(Ui.Get(server, () => completed.InvokeRequired));
            Assert.True(client.WaitForExit(30000));
            // The peer prints "checksum OK" after receiving and "sent" after sending.
            Assert.Equal(serverSends ? "checksum OK" : "sent", client.StandardOutput.ReadToEnd().Trim());
            // Only the receiving side shows TransferCompletedChecksum, so the checksum line is
            // checked only when the server receives.
            if (!serverSends)
                Assert.Contains("The checksum is correct.", Label(completed));
            Ui.Press(completed, DialogResult.OK);
            Ui.WaitUntil(() => Status(server) == "Ready", "the server is ready");
            // Either side counts the four files of the tree, the receiver from the received list.
            Assert.Equal(4, Ui.Field<iTransferStatus>(Ui.Field<TransferStatus>(server, "transferStatus"), "status").getTotalFiles());

            // The folder tree arrives under its own name, src, while the separately listed file
            // lands directly in the receive folder.
            Assert.Equal(big, System.IO.File.ReadAllBytes(Path.Combine(received, "src", "big.bin")));
            Assert.Equal("in the subfolder", System.IO.File.ReadAllText(Path.Combine(received, "src", "sub", "b.txt")));
            Assert.Empty(System.IO.File.ReadAllBytes(Path.Combine(received, "src", "sub", "empty")));
            Assert.Equal("a file of its own", System.IO.File.ReadAllText(Path.Combine(received, "top.txt")));

            // Start saved the session: the next start shows it.
            Ui.StopAll();
            MainForm next = Ui.Start(() => new MainForm());
            Assert.Equal("127.0.0.1", Text(next, "tbIP"));
            Assert.Equal(port.ToString(), Text(next, "tbPort"));
        }

        [Fact]
        public void AbortFromTheStatusDialogEndsTheTransferAndFreesThePort()
        {
            // The peer agrees on the protocol, then reads nothing, so the sender stalls mid-file.
            string file = Path.Combine(folder, "large.bin");
            // SetLength creates the 64 MiB file without writing it, and its content reads back as
            // zeros.
            using (FileStream stream = new FileStream(file, FileMode.Create)) stream.SetLength(64 * 1024 * 1024);
            int port = FreePort();

            MainForm form = Ui.Start(() => new MainForm());
            Setup(form, true, true, port, file);
            // The peer connects before the window's thread gets to show the waiting dialog.
            Socket peer = null;
            Ui.Do(form, () =>
            {
                Control<Button>(form, "buttonStartTransfer").PerformClick();
                // Connecting is retried every 10 ms until the server listens. All of this runs
                // inside one call on the window's thread, so that thread is busy while the peer
                // connects.
                while (peer == null)
                {
                    try { peer = new TcpClient("127.0.0.1", port).Client; }
                    catch (SocketException) { System.Threading.Thread.Sleep(10); }
                }
                System.Threading.Thread.Sleep(200);
            });
            Handshake(peer);
            Ui.Press(Ui.WaitForForm(IsProtocolMessage, "the protocol message"), DialogResult.OK);

            TransferStatus statusDialog = (TransferStatus)Ui.WaitForForm(f => f is TransferStatus, "the status dialog");
            iTransferStatus status = Ui.Field<iTransferStatus>(statusDialog, "status");
            Ui.WaitUntil(() => status.getTotalTransferedBytes() > 0, "data is sent");
            long sent = status.getTotalTransferedBytes();
            // "Files: 0 of 1" shows the file is still unfinished, and the missing "0 B of 64"
            // shows the per-file count has moved past zero.
            Ui.WaitUntil(() => Label(statusDialog).Contains("Files: 0 of 1") && !Label(statusDialog).Contains("0 B of 64"), "the dialog shows the progress");
            // The peer reads nothing, so the socket buffers fill and the sender stops well before
            // the whole file.
            Assert.True(sent < 64 * 1024 * 1024);

            Ui.Press(statusDialog, DialogResult.Abort);
            Ui.WaitUntil(() => Status(form) == "Transmission aborted by user.", "the transfer is aborted");
            // The peer sees the connection end, and the file's reader thread is gone.
            peer.ReceiveTimeout = 10000;
            byte[] buffer = new byte[1 << 20];
            int received;
            // Reading until Receive returns 0 counts as an orderly close, and a reset counts as an
            // abrupt one. Any other socket error, including the 10-second timeout, fails the
            // assertion.
            try { do received = peer.Receive(buffer); while (received > 0); }
            catch (SocketException e) { Assert.Equal(SocketError.ConnectionReset, e.SocketErrorCode); }
            // The thread is read from the th field of the buffer-use object, which is still
            // reachable through the status after the abort.
            System.Threading.Thread reader = Ui.Field<System.Threading.Thread>(status.getBufferUse(), "th");
            Ui.WaitUntil(() => !reader.IsAlive, "the reader thread ends");
            // An aborted transfer must not show the completion dialog.
            Assert.DoesNotContain(Ui.OpenForms(), f => f is TransferCompleted);
            peer.Close();

            // The server starts again on the same port and serves the next transfer.
            string small = Path.Combine(folder, "small.txt");
            System.IO.File.WriteAllText(small, "after the abort");
            string target = Path.Combine(folder, "in");
            System.IO.Directory.CreateDirectory(target);
            // The same window and the same port are used again, which shows the aborted transfer
            // released the listening port.
            Set(form, "tbTransferList", small);
            StartTransfer(form);
            Ui.WaitForForm(f => f is ServerStarted, "the server waits again");
            System.Diagnostics.Process client = Peer("receive", port.ToString(), target);
            Ui.Press(Ui.WaitForForm(IsProtocolMessage, "the protocol message"), DialogResult.OK);
            Ui.Press(Ui.WaitForForm(f => f is TransferCompleted, "the transfer completes"), DialogResult.OK);
            Assert.True(client.WaitForExit(30000));
            Assert.Equal("checksum OK", client.StandardOutput.ReadToEnd().Trim());
            Assert.Equal("after the abort", System.IO.File.ReadAllText(Path.Combine(target, "small.txt")));
        }

        [Fact]
        public void AReceiverWhoseSenderClosesMidFileReportsAnError()
        {
            string file = Path.Combine(folder, "a.bin");
            System.IO.File.WriteAllBytes(file, new byte[1000]);
            string target = Path.Combine(folder, "in");
            System.IO.Directory.CreateDirectory(target);
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            System.Diagnostics.Process client = Peer("receive", ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), target);
            Socket sender = listener.AcceptSocket();
            // The accepted socket stays open after the listener stops; only new connections are
            // refused.
            listener.Stop();

            // The handshake, the block size, one file of 1000 bytes, then only 100 of them.
            Handshake(sender);
            byte[] header = new TransferObject(file).getBinaryData();
            // BitConverter writes each int as four bytes in the machine's byte order. They are
            // followed by the file's header exactly as TransferObject produces it.
            sender.Send(BitConverter.GetBytes(4096).Concat(BitConverter.GetBytes(1)).Concat(BitConverter.GetBytes(header.Length)).Concat(header).ToArray());
            // Only 100 of the 1000 bytes announced by the header are sent before the socket
            // closes.
            sender.Send(new byte[100]);
            sender.Close();

            Assert.True(client.WaitForExit(30000));
            Assert.Equal("error: Error in transfer: The remote computer closed the connection", client.StandardOutput.ReadToEnd().Trim());
        }

        /// <summary>
        /// Agrees with the program on the protocol, as the other copy of the program does.
        /// </summary>
        static void Handshake(Socket socket)
        {
            // Each Receive waits for its exact byte count before the next send, so the exchange
            // runs in lockstep with the program's side.
            socket.Send(Encoding.ASCII.GetBytes("Init\u0001"));
            Receive(socket, 6);
            socket.Send(new byte[] { 0 });
            socket.Send(new byte[] { 9 }.Concat(Encoding.ASCII.GetBytes("RENNOVIO ")).Concat(new byte[] { 0, 4 }).ToArray());
            Receive(socket, 12);
        }

        static void Receive(Socket socket, int length)
        {
            byte[] buffer = new byte[length];
            // Socket.Receive may return fewer bytes than asked, so the loop keeps reading into the
            // rest of the buffer until length bytes have arrived. The content is not used.
            for (int n = 0; n < length; n += socket.Receive(buffer, n, length - n, SocketFlags.None)) { }
        }

        [Fact]
        public void AboutShowsTheVersionsAndExitCloses()
        {
            MainForm form = Ui.Start(() => new MainForm());
            Ui.Raise(form, "aboutFastFileTransferToolStripMenuItem_Click");
            Form about = Ui.WaitForForm(f => f is AboutBox, "the about box");
            // The label text comes from the designer text plus the two version lines that AboutBox
            // appends, each separated by "\r\n".
            Assert.Equal("Fast File Transfer\r\nVersion 0.44\r\nProtocol version 0.4", Label(about));
            Ui.Press(about, DialogResult.OK);
            Ui.WaitUntil(() => !about.Visible, "the about box closes");

            Ui.Do(form, () => Control<ToolStripMenuItem>(form, "exitToolStripMenuItem").PerformClick());
            // The window counts as closed once it is either disposed or hidden.
            Ui.WaitUntil(() => form.IsDisposed || !form.Visible, "the window closes");
        }
    }
}
