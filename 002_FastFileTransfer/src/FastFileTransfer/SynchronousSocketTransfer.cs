/*
 * Runs one transfer over a single TCP connection, either as the listening server or as the
 * connecting client, and either as sender or receiver. Setup stores what to send or where to save,
 * then Start blocks the calling thread through connect, handshake and transfer. Both sides first
 * agree on a handshake version, then check the application protocol name and version. The sender
 * then sends the block size, the object count, the serialized object trees, each file's data and
 * the checksum, and it waits for the receiver's stop byte. Files go through BufferReader and
 * BufferWriter threads whose checksums are compared at the end.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace FastFileTransfer
{
    public class SynchronousSocketTransfer
    {
        /// <summary>
        /// For a server this is the address to listen on; for a client, the address to connect to.
        /// </summary>
        private IPAddress ipAddress;
        private UInt16 usPort;
        private int iBlockSize;
        private int iBuffers;
        private bool bIsServer;
        /// <summary>
        /// Created only after the handshake, so it stays null until then; Start's catch tests for
        /// that.
        /// </summary>
        private TransferStatusImplementation tsiStatus;

        private bool bIsSetup;
        private bool bIsSender;
        private TransferObject[] toTransferObjects;
        private string sFolder;

        private bool bIsStarted=false;
        private bool bIsConnected=false;
        private bool bIsCompleted=false;
        private bool bIsChecksumOK=false;
        private bool bIsAborted=false;
        /// <summary>
        /// The connected socket, kept so Abort can close it from another thread.
        /// </summary>
        private Socket sTransfer;

        private const byte VERSION_MAJOR = 0;
        private const byte VERSION_MINOR = 44;
        private const byte PROTOCOL_VERSION_MAJOR = 0;
        private const byte PROTOCOL_VERSION_MINOR = 4;

        public static string getVersionString()
        {
            return VERSION_MAJOR + "." + VERSION_MINOR;
        }

        public static string getProtocolVersionString()
        {
            return PROTOCOL_VERSION_MAJOR + "." + PROTOCOL_VERSION_MINOR;
        }

        /// <summary>
        /// Sets up the major parameters for the transfer process
        /// </summary>
        /// <param name="bIsServer">Decides if the module is listening for incoming requests, if false, a connection needs to be created manually.</param>
        /// <param name="ipAddress">IP address of server</param>
        /// <param name="usPort">Port of server</param>
        /// <param name="iBlockSize">Block size to use while transfering</param>
        /// <param name="iBuffers">Max. of blocks to buffer while transfer to decouple file I/O from network speed as much as possible</param>
        public SynchronousSocketTransfer(bool bIsServer, IPAddress ipAddress, UInt16 usPort, int iBlockSize, int iBuffers, ReportError<string> reportError)
        {
            this.bIsServer = bIsServer;
            this.ipAddress = ipAddress;
            this.usPort = usPort;
            this.iBlockSize = iBlockSize;
            this.iBuffers = iBuffers;
            this.reportError = reportError;
        }

        public static string Size(long lSize)
        {
            const char cBlankChar = ' ';

            char[] letters = new char[] { cBlankChar, 'K', 'M', 'G', 'T', 'P', 'E' };
            byte i;

            double d = lSize;

            // Divides by 1024 until the value is under 1024, and i picks the unit letter. For
            // example, 5,000,000 becomes 4.768 at i 2, printed as "4,76 MB", while 500 gives "500
            // B".
            for (i = 0; i < letters.Length && d >= 1024; i++, d /= 1024)
            {

            }

            return Status.NumToString(d, 3) + ((letters[i] == cBlankChar) ? " " : " " + letters[i]) + "B";
        }

        /// <summary>
        /// Returns the ITransferStatus object, with the help of which the current status can be viewed
        /// </summary>
        /// <returns>ITransferStatus object</returns>
        public iTransferStatus getITransferStatus()
        {
            return tsiStatus;
        }

        private ReportError<string> reportError;

        /// <summary>
        /// Always ends by throwing a plain Exception, after closing the socket and reporting the
        /// message. So nothing after an Error call runs, and Start's catch can tell these apart by
        /// their exact type.
        /// </summary>
        private void Error(string errorMsg, Socket socketToClose)
        {
            if (socketToClose != null)
            {
                socketToClose.Shutdown(SocketShutdown.Both);
                socketToClose.Close();
            }

            reportError.ReportError(errorMsg);
            throw new Exception(errorMsg);
        }

        private void SendBuf(Socket s, byte[] data, String sErrorMsg)
        {
            // A short count from Send is treated as a failure and is not retried.
            if (s.Send(data) != data.Length)
            {
                Error(sErrorMsg, s);
                return;
            }
        }

        private byte[] RecBuf(Socket s, int length)
        {
            byte[] result = new byte[length];

            // Receive may return fewer bytes than asked, so the loop goes on at offset i until
            // length bytes have arrived.
            for (int i = 0; i < result.Length; )
            {
                int received = s.Receive(result, i, length - i, SocketFlags.None);
                // Receive returns 0 once the remote computer has closed the connection.
                if (received == 0)
                    Error("Error in transfer: The remote computer closed the connection", s);
                i += received;
            }

            return result;
        }

        private void RecTransferObject(Socket handler, TransferObject to, Checksum checksum)
        {
            if (to.isFile())
            {
                long lToReceive = to.getSize();

                // Folders get no step of their own; a file's parent folder is created here when it
                // is missing.
                string dir = Path.GetDirectoryName(to.getSearchPath());
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                FileStream fswriter = new FileStream(to.getSearchPath(), FileMode.Create, FileAccess.Write);
                BufferWriter bw = new BufferWriter(new BinaryWriter(fswriter), iBuffers, checksum);

                tsiStatus.setNewFile(to.getSearchPath(), to.getSize(), bw);

                while (lToReceive > 0)
                {
                    // iBlockSize here is the sender's value, set in Receive, so the block
                    // boundaries match the sender's reads. That keeps the checksum's per-block
                    // tails equal: 10,000 bytes at 4096 are 4096, 4096 and 1808 on both sides.
                    byte[] buf = new byte[(lToReceive > iBlockSize) ? iBlockSize : lToReceive];
                    int receivedBytes = 0;
                    // A block is filled completely before it is queued, because the checksum
                    // depends on block boundaries.
                    while (receivedBytes < buf.Length)
                    {
                        int received = handler.Receive(buf, receivedBytes, buf.Length - receivedBytes, SocketFlags.None);
                        if (received == 0)
                            Error("Error in transfer: The remote computer closed the connection", handler);
                        receivedBytes += received;
                        tsiStatus.addTransferedBytes(received);
                    }
                    bw.AddBuffer(buf);

                    lToReceive -= receivedBytes;
                }

                // Waits until the writer thread has written every queued block and closed the
                // file, before the next file starts.
                bw.Terminate();

                return;
            }

            // Children are walked in tos order, which is the order they were serialized, so both
            // sides go through the tree alike.
            TransferObject[] tos = to.getTransferObjects();
            for (int i = 0; i < tos.Length; i++)
            {
                RecTransferObject(handler, tos[i], checksum);
            }
        }

        private void SendTransferObject(Socket handler, TransferObject to, Checksum checksum)
        {
            if (to.isFile())
            {
                long lToSend = to.getSize();
                FileStream fsreader = new FileStream(to.getSearchPath(), FileMode.Open, FileAccess.Read);

                // The reader thread starts reading and checksumming at once, and closes the file
                // itself after the last block.
                BufferReader br = new BufferReader(new BinaryReader(fsreader), iBlockSize, iBuffers, checksum);

                tsiStatus.setNewFile(to.getSearchPath(), to.getSize(), br);

                while (lToSend > 0)
                {
                    byte[] buf = br.GetBuffer();
                    // Each buffer is at most iBlockSize bytes; the loop stops once the file's full
                    // size has been sent.
                    int sentBytes = handler.Send(buf);
                    if (sentBytes != buf.Length)
                    {
                        Error("Error in transfer: Couldn't send file data", handler);
                        return;
                    }

                    tsiStatus.addTransferedBytes(sentBytes);

                    lToSend -= sentBytes; //should be equal to iBlockSize, because checked before
                }

                return;
            }

            TransferObject[] tos = to.getTransferObjects();
            for (int i = 0; i < tos.Length; i++)
            {
                SendTransferObject(handler, tos[i], checksum);
            }
        }

        /// <summary>
        /// Each side offers its highest remaining version, and both exchange "Init" plus that
        /// version byte, then an answer byte. Both sides act on the higher of the two answers. For
        /// example, if both offer 1, both answer OK and 1 is returned. A Retry drops the highest
        /// version and starts again.
        /// </summary>
        private byte TransferProtocolCode_Init(Socket handler, byte[] sortedVersions)
        {
            if (sortedVersions.Length == 0)
            {
                Error("Error: Required version of Initiation Protocol not supported", handler);
                throw new Exception("Error: Required version of Initiation Protocol not supported");
            }

            // The offered version is removed from the list, so a Retry offers the next lower one;
            // once the list is empty, the next call reports an error.
            byte Version = sortedVersions[sortedVersions.Length - 1];
            Array.Resize(ref sortedVersions, (sortedVersions.Length - 1));

            // Both sides send before they receive, so neither blocks waiting for the other to
            // speak first.
            byte[] protocolName = Encoding.ASCII.GetBytes("Init");
            byte[] data = new byte[] { Version };
            SendBuf(handler, protocolName, "Error in transfer: Cannot send initiation protocol name");
            SendBuf(handler, data, "Error in transfer: Cannot send initiation protocol version");

            //checks 
            byte[] received = RecBuf(handler, protocolName.Length);
            byte[] dataRec = RecBuf(handler, 1);

            if (!isArrayEqual(protocolName, received)) // Check whether protocol is the Initiation Protocol
            {
                Error("Error: The remote computer does not support the Initiation Protocol", handler);
            }

            //determine the answer
            if (dataRec[0] == Version)
            {
                data = new byte[] { (byte)TrfAnswer.OK };
            }
            else if (dataRec[0] > Version)
            {
                data = new byte[]{ (byte)TrfAnswer.Retry };
            }
            else
            {
                Version = dataRec[0];
                data = new byte[] { (byte)TrfAnswer.Continue };
            }

            SendBuf(handler, data, "Error in transfer: Cannot send initiation protocol version answer");

            //Test the result of both
            dataRec = RecBuf(handler, 1);

            // Both sides combine the same two answers, so both reach the same outcome.
            switch (TrfAnswerExtension.getTrfAnswerResult((TrfAnswer)dataRec[0], (TrfAnswer)data[0]))
            {
                case TrfAnswer.OK:
                case TrfAnswer.Continue:
                    return Version;
                case TrfAnswer.Retry:
                    return this.TransferProtocolCode_Init(handler, sortedVersions);
                case TrfAnswer.Error:
                case TrfAnswer.Bad:
                    Error("Error: Initiation Protocol version conflict", handler);
                    break;
                case TrfAnswer.UnknownError:
                    Error("Error: An unknown error has occured while checking the Initiation Protocol versions", handler);
                    break;
                default:
                    Error("Internal Error @ InitProtocol, Init version verification: switch(TrfAnswer).default reached", handler);
                    break;
            }

            throw new Exception();
        }

        private void TransferProtocolCode_v1(Socket handler)
        {
            // A length byte precedes the name, so a name can have at most 255 bytes.
            byte[] protocolName = Encoding.ASCII.GetBytes("RENNOVIO ");
            byte[] data = new byte[1];
            data[0] = (byte)(protocolName.Length);

            SendBuf(handler, data, "Error in transfer: Couldn't send protocol name");
            SendBuf(handler, protocolName, "Error in transfer: Couldn't send protocol name");

            data = new byte[2];
            data[0] = PROTOCOL_VERSION_MAJOR;
            data[1] = PROTOCOL_VERSION_MINOR;
            SendBuf(handler, data, "Error in transfer: Couldn't send protocol version");

            data = RecBuf(handler, 1);
            byte[] recProtocolName = RecBuf(handler, data[0]);
            data = RecBuf(handler, 2);
            
            if (!isArrayEqual(recProtocolName, protocolName))
            {
                Error("The remote computer uses another protocol (" + Encoding.ASCII.GetString(recProtocolName) + ")", handler);
            }

            // Older and newer versions are both rejected, so only an exactly equal major.minor
            // pair passes.
            if (data[0] < PROTOCOL_VERSION_MAJOR || (data[0] == PROTOCOL_VERSION_MAJOR && data[1] < PROTOCOL_VERSION_MINOR))
            {
                Error("Version error: The remote computer uses an older version of the application protocol", handler);
            }

            if (data[0] > PROTOCOL_VERSION_MAJOR || (data[0] == PROTOCOL_VERSION_MAJOR && data[1] > PROTOCOL_VERSION_MINOR))
            {
                Error("Version error: Your application protocol is to low (" + getProtocolVersionString() + " is needed)", handler);
            }
            // MessageBox.Show is modal, so the transfer goes on only after the box is closed.
            MessageBox.Show("ProtocolInit Completed");
        }

        private bool isArrayEqual<T>(T[] a1, T[] a2)
        {
            if (a1.Length != a2.Length)
                return false;

            for (int i = a1.Length - 1; i >= 0; i--)
            {
                // Elements are compared with object.Equals, so bytes compare by value.
                if (!object.Equals(a1[i], a2[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Starts sending files from a listening server
        /// </summary>
        /// <param name="handler">Socket over which TransfeObjects get transmitted</param>
        /// <param name="transferObjects">File(s) and/or Folder(s) you want to transmit</param>
        private void Send(Socket handler, TransferObject[] transferObjects)
        {
            //send the transferObjects to the other side, so it can create its own

            Checksum checksum = new Checksum();

            // Totals are taken over the top-level objects only, since their sizes and file counts
            // already include their subtrees.
            long lTotalTransferSize = 0;
            int files = 0;
            foreach (TransferObject to in transferObjects)
            {
                lTotalTransferSize += to.getSize();
                files += to.getFiles();
            }
            handler.LingerState.LingerTime = 100;

            TransferProtocolCode(handler);

            // As on the receiving side, the status (and with it the status dialog) follows the
            // handshake, so the dialog never opens over the handshake's message box.
            tsiStatus = new TransferStatusImplementation(Path.GetDirectoryName(transferObjects[0].getSearchPath()), lTotalTransferSize, files);

            // Receive reads these in the same order: a 4-byte block size, a 4-byte object count,
            // then each object as a 4-byte length followed by its bytes.
            SendBuf(handler, BitConverter.GetBytes(iBlockSize), "Error in transfer: Couldn't send block size");

            SendBuf(handler, BitConverter.GetBytes(transferObjects.Length), "Error in transfer: Couldn't send number of objects");


            for (int i = 0; i < transferObjects.Length; i++)
            {
                byte[] data = transferObjects[i].getBinaryData();
                SendBuf(handler, BitConverter.GetBytes(data.Length), "Error in transfer: Couldn't send transfer object");
                SendBuf(handler, data, "Error in transfer: Couldn't send transfer object");
            }

            for (int i = 0; i < transferObjects.Length; i++)
            {
                // Each top-level object may lie in a different folder, so the status base path is
                // updated before it is sent.
                tsiStatus.changeBasePath(Path.GetDirectoryName(transferObjects[i].getSearchPath()));
                SendTransferObject(handler, transferObjects[i], checksum);
            }

            // Sent after all file data; the receiver compares it with its own total over the
            // received blocks.
            byte[] data2 = BitConverter.GetBytes(checksum.GetChecksum());
            if (handler.Send(data2) != data2.Length)
            {
                Error("Error in transfer: Couldn't send file checksum.", handler);
                return;
            }

            data2 = new byte[1];
            // The stop byte confirms that the receiver has read everything, checksum included,
            // before this side closes the socket.
            if (handler.Receive(data2) != data2.Length)
            {
                Error("Error in transfer: Couldn't receive stop byte.", handler);
            }

            if (data2[0] != 1)
            {
                Error("Error: Wrong stop byte.", handler);
            }

            handler.Shutdown(SocketShutdown.Both);
            handler.Close();

            bIsCompleted = true;
        }

        private void Receive(Socket handler, String sFolder)
        {
            Checksum checksum = new Checksum();

            handler.LingerState.LingerTime = 100;
            TransferProtocolCode(handler);

            byte[] data = RecBuf(handler, 4);

            // Replaces the local block size with the sender's, so the received blocks split the
            // data exactly as the sender's reads did.
            iBlockSize = BitConverter.ToInt32(data, 0);

            uint uiTransferObjects = BitConverter.ToUInt32(RecBuf(handler, 4), 0);
            TransferObject[] transferObjects = new TransferObject[uiTransferObjects];

            long lTotalTransferSize = 0;
            int files = 0;

            for (int i = 0; i < transferObjects.Length; i++)
            {
                int iByteSize = BitConverter.ToInt32(RecBuf(handler, 4), 0);
                // Each object is rebuilt under sFolder; the TransferObject constructor throws if a
                // received path resolves outside that folder.
                transferObjects[i] = new TransferObject(sFolder, RecBuf(handler, iByteSize));

                lTotalTransferSize += transferObjects[i].getSize();
                files += transferObjects[i].getFiles();
            }
            tsiStatus = new TransferStatusImplementation(Path.GetDirectoryName(transferObjects[0].getSearchPath()), lTotalTransferSize, files);

            for (int i = 0; i < transferObjects.Length; i++)
            {
                tsiStatus.changeBasePath(Path.GetDirectoryName(transferObjects[i].getSearchPath()));
                RecTransferObject(handler, transferObjects[i], checksum);
            }

            data = RecBuf(handler, 4);
            uint uiCheckSum = BitConverter.ToUInt32(data, 0);

            data = new byte[1];
            data[0] = 1;
            // Sent only after the checksum has arrived, which tells the sender it may close.
            if (handler.Send(data) != data.Length) //send stop byte
            {
                Error("Error in transfer: Couldn't send stop byte.", handler);
                return;
            }

            handler.Shutdown(SocketShutdown.Both);
            handler.Close();

            // The checksum is compared after the socket is closed, and bIsCompleted is set only
            // after bIsChecksumOK.
            bIsChecksumOK = (checksum.GetChecksum() == uiCheckSum);
            bIsCompleted = true;
        }

        public void Setup(bool bIsSender, TransferObject[] transferObjects, String sFolder)
        {
            // Setup must run exactly once, before Start.
            if (bIsSetup) throw new System.Exception("Cannot setup more than once");

            this.bIsSender = bIsSender;
            this.toTransferObjects = transferObjects;
            this.sFolder = sFolder;

            bIsSetup = true;
        }

        public void Start()
        {
            if (!bIsSetup)
                throw new System.Exception("Cannot be started before Setup(..) has been run");

            if (bIsStarted)
                throw new System.Exception("Cannot start more than once");

            try
            {
                // A server serves one connection and returns; a client connects once.
                if (bIsServer)
                {
                    StartListening(bIsSender, toTransferObjects, sFolder);
                    return;
                }
                StartClient(bIsSender, toTransferObjects, sFolder);
            }
            catch (Exception e)
            {
                // Abort closed the socket under the transfer, or the transfer failed: the buffer
                // thread of the file in progress is ended here, where no further file can start.
                Value<uint> buffer = (tsiStatus == null) ? null : tsiStatus.getBufferUse();
                if (buffer is BufferReader)
                    ((BufferReader)buffer).Terminate();
                if (buffer is BufferWriter)
                    ((BufferWriter)buffer).Terminate();

                // Error has reported its own message; any other failure is reported here. The
                // transfer thread then ends, and the status dialog's Abort closes the transfer.
                if (!bIsAborted && e.GetType() != typeof(Exception))
                    reportError.ReportError(e.Message);
            }
        }

        /// <summary>
        /// Stops the running transfer: its socket is closed, which ends the transfer thread.
        /// </summary>
        public void Abort()
        {
            // bIsAborted is set before the socket is closed, so Start's catch, reached through the
            // failing socket call, already sees it and reports nothing.
            bIsAborted = true;
            if (sTransfer != null)
                sTransfer.Close();
            // The transfer counts as completed right away, even before its thread has unwound.
            bIsCompleted = true;
        }

        public bool isStarted()
        {
            return bIsStarted;
        }

        public bool isConnected()
        {
            return bIsConnected;
        }

        public bool isCompleted()
        {
            return bIsCompleted;
        }

        public bool isChecksumOK()
        {
            return bIsChecksumOK;
        }

        private void StartListening(bool bIsSender, TransferObject[] transferObjects, String sFolder)
        {
            IPEndPoint localEndPoint = new IPEndPoint(ipAddress, usPort);

            Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(localEndPoint);
            // Backlog of 10, though only the first accepted connection is used.
            listener.Listen(10);

            // Set before Accept blocks, so isStarted is true while waiting for the peer, and
            // isConnected becomes true only after it connects.
            bIsStarted = true;

            Socket handler = listener.Accept();
            // Only one connection is served: the port is freed here, also for a transfer that is aborted.
            listener.Close();
            sTransfer = handler;

            bIsConnected = true;

            if (bIsSender)
            {
                Send(handler, transferObjects);
            }
            else
            {
                Receive(handler, sFolder);
            }
        }

        private void StartClient(bool bIsSender, TransferObject[] transferObjects, String sFolder)
        {
            IPEndPoint remoteEP = new IPEndPoint(ipAddress, usPort);

            Socket senderORreceiver = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Set before Connect blocks; isConnected follows once the connection is made.
            bIsStarted = true;

            senderORreceiver.Connect(remoteEP);
            sTransfer = senderORreceiver;

            bIsConnected = true;

            if (bIsSender)
            {
                Send(senderORreceiver, transferObjects);
            }
            else
            {
                Receive(senderORreceiver, sFolder);
            }
        }

        /// <summary>
        /// Every transfer runs both handshakes before it sends or receives any data.
        /// </summary>
        private void TransferProtocolCode(Socket handler)
        {
            // Both sides agree on the version of the protocol code first; this code has version 1.
            byte version = TransferProtocolCode_Init(handler, new byte[] { 1 });
            // Version 1 is the only one offered, so it is the only value the Init step can return.
            if (version == 1)
                TransferProtocolCode_v1(handler);
        }
    }
}
