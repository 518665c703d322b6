using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using FastFileTransfer;

namespace Peer
{
    /// <summary>
    /// Test helper: the other side of a transfer, in a process of its own as a second copy of the
    /// program would be. It runs SynchronousSocketTransfer as a client on 127.0.0.1 and answers
    /// the handshake's message box. Arguments: send|receive port (files and folders | folder).
    /// Prints "sent", "checksum OK" or "checksum wrong" and exits with 0 once the transfer is done,
    /// or prints the error and exits with 1.
    /// </summary>
    class Program : ReportError<string>
    {
        public void ReportError(string message)
        {
            Console.WriteLine("error: " + message);
            Environment.Exit(1);
        }

        [STAThread]
        static int Main(string[] args)
        {
            bool sender = args[0] == "send";
            SynchronousSocketTransfer sst = new SynchronousSocketTransfer(false, IPAddress.Loopback, ushort.Parse(args[1]), 128 * 1024, 10, new Program());
            sst.Setup(sender, sender ? args.Skip(2).Select(path => new TransferObject(path)).ToArray() : null, sender ? "" : args[2]);
            new Thread(sst.Start).Start();

            DateTime end = DateTime.Now.AddSeconds(60);
            while (!sst.isCompleted() && DateTime.Now < end)
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
                    box.BeginInvoke(new MethodInvoker(() => box.DialogResult = DialogResult.OK));
                Thread.Sleep(100);
            }
            Console.WriteLine(!sst.isCompleted() ? "timeout" : sender ? "sent" : sst.isChecksumOK() ? "checksum OK" : "checksum wrong");
            Environment.Exit(sst.isCompleted() ? 0 : 1);
            return 0;
        }
    }
}
