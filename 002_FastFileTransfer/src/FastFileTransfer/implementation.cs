/*
 * Tracks the progress of a file transfer and buffers file data for writing on a background thread.
 * TransferStatusImplementation keeps running byte and file counters along with the current file's
 * path. For each file, setNewFile must be called before that file's bytes are reported through
 * addTransferedBytes. BufferWriter is a bounded producer/consumer queue: callers enqueue byte
 * arrays, and its own thread writes them to a BinaryWriter and feeds them to a Checksum. Its
 * pending-buffer count is exposed as a Value<uint>, which setNewFile hands to the status object.
 * Terminate drains the queue, closes the writer and waits for the thread to end.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FastFileTransfer
{
    public class TransferStatusImplementation : iTransferStatus
    {
        #region Member variables
        private String sBasePath;
        private String sFullPath;
        private long lTotalBytes;    // The total bytes expected to be transfered
        private long lTotalTransfered;	// The total number of bytes that have been sent or received
        /// <summary>
        /// Total transferred at the moment the current file started; setNewFile and changeBasePath
        /// require lTotalTransfered to equal this plus lCurFileSize, meaning the previous file was
        /// counted exactly.
        /// </summary>
        private long lTotalTransferedBackup;
        private long lTotalTransferedLastGetValue;	// The total number of bytes from the last time the bytes changed were request
        private long lCurFileSize;	// The size of the current file in use
        private long lCurFileTransfered;	// The total number in bytes from the current file transfered
        private int iTotalFiles;	// The total number of files to transfer
        private int iFilesTransfered;    // The number of files transfered
        private bool bFileInProgress;    // Indicates whether the file transfer is currently in progress
        
        private Value<uint> vuiBufferUse; // A reference to an object that is used to retrieve buffer usage information from
        #endregion

        #region Constructor(s)

        /// <summary>
        /// All counters start at zero with no file in progress, so the first completeness check in
        /// setNewFile passes (0 == 0 + 0).
        /// </summary>
        public TransferStatusImplementation(String basePath, long totalBytes, int totalFiles)
        {
            this.sBasePath = basePath;
            this.sFullPath = basePath;
            this.lTotalBytes = totalBytes;
            this.iTotalFiles = totalFiles;
        }

        #endregion

        #region Transfer status functions

        /// <summary>
        /// Counters are increased before the checks, so after an exception they already include the
        /// rejected bytes. Example: for a 100-byte file, adding 60 then 40 reaches 100, marks the
        /// file done and counts it; one more byte makes 101 &gt; 100 and throws.
        /// </summary>
        public void addTransferedBytes(long bytes)
        {
            if (bytes < 0)
                throw new ArgumentOutOfRangeException("Negative amount of bytes cannot be added");

            this.lTotalTransfered += bytes;
            this.lCurFileTransfered += bytes;

            // The in-progress flag ensures a file is counted once, even if further zero-byte calls
            // arrive after it completes.
            if (this.bFileInProgress && lCurFileTransfered == lCurFileSize)
            {
                bFileInProgress = false;
                iFilesTransfered++;
            }

            if (lCurFileTransfered > lCurFileSize)
                throw new Exception("Mismatch in file size: The number of transfered bytes exceeds the file size (" + getCurrentFilePath() + ")");

            if (lTotalTransfered > lTotalBytes)
                throw new Exception("Mismatch in file sizes: The number of transfered bytes exceeds the total transfer size");
        }

        /// <summary>
        /// The previous file must be exactly complete, otherwise this throws before any state
        /// changes. The current total then becomes the baseline for the new file.
        /// </summary>
        public void setNewFile(String fullPath, long fileSize, Value<uint> bufferUse)
        {
            if (lTotalTransfered != (lTotalTransferedBackup + lCurFileSize))
                throw new Exception("Mismatch in file size: The number of transfered bytes does not equal the file size (" + getCurrentFilePath() + ")");

            // An empty file never reports bytes, so it is still in progress here although the
            // check above found it complete: it is counted as transferred now.
            if (this.bFileInProgress)
                iFilesTransfered++;

            bFileInProgress = true;
            this.sFullPath = fullPath;

            this.lTotalTransferedBackup = this.lTotalTransfered;
            this.lCurFileSize = fileSize;
            this.lCurFileTransfered = 0;

            this.vuiBufferUse = bufferUse;
        }
        
        /// <summary>
        /// The same completeness check applies here. Afterwards the full path is the base plus a
        /// separator, so getCurrentFilePath returns an empty string until the next setNewFile.
        /// </summary>
        public void changeBasePath(String basePath)
        {
            if (lTotalTransfered != (lTotalTransferedBackup + lCurFileSize))
                throw new Exception("Mismatch in file size: The number of transfered bytes does not equal the file size (" + getCurrentFilePath() + ")");

            this.sBasePath = basePath;
            this.sFullPath = basePath + Path.DirectorySeparatorChar;
        }

        #endregion

        #region Get status functions

        public long getTotalBytes()
        {
            return lTotalBytes;
        }

        public long getTotalTransferedBytes()
        {
            return lTotalTransfered;
        }

        public long getCurrentFileSize()
        {
            return lCurFileSize;
        }

        public long getCurrentFileTransferedBytes()
        {
            return lCurFileTransfered;
        }

        /// <summary>
        /// Returns the bytes added since the previous call and moves the marker forward. Example:
        /// with totals of 500 and then 800, successive calls return 500 and then 300.
        /// </summary>
        public long getTransferedBytesDifference()
        {
            long lTemp = lTotalTransfered;
            long lRetVal = (lTemp - lTotalTransferedLastGetValue);
            lTotalTransferedLastGetValue = lTemp;

            return lRetVal;
        }

        public int getTotalFiles()
        {
            return iTotalFiles;
        }

        public int getFilesTransfered()
        {
            return iFilesTransfered;
        }

        public String getBaseFolder()
        {
            return this.sBasePath;
        }

        public String getCurrentFullPath()
        {
            return this.sFullPath;
        }

        /// <summary>
        /// Removes the base path plus one separator character, so the full path must start with the
        /// base path followed by a separator. Example: base "/a" with full path "/a/b/c.txt" gives
        /// "b/c.txt".
        /// </summary>
        public String getCurrentFilePath()
        {
            return this.sFullPath.Substring(this.sBasePath.Length + 1);
        }

        public String getCurrentFolderPath()
        {
            // Removes the base path from the file's directory: "/a/b/c.txt" gives "/a/b" and then
            // "b". The directory string must be longer than the base path, or Substring throws.
            return Path.GetDirectoryName(this.sFullPath).Substring(this.sBasePath.Length + 1);
        }

        public String getCurrentFileName()
        {
            return Path.GetFileName(this.sFullPath);
        }

        public Value<uint> getBufferUse()
        {
            return vuiBufferUse;
        }

        #endregion
    }

    /// <summary>
    /// AddBuffer runs on the caller's thread, while Write runs on the thread started in the
    /// constructor. getValue reports how many buffers are still queued.
    /// </summary>
    public class BufferWriter : Value<uint>
    {
        Queue<byte[]> queue;
        BinaryWriter bw;
        /// <summary>
        /// mreDataBuffered is set while data waits or on termination, to wake the writer;
        /// mreBufferSpaceLeft is reset when producers must block.
        /// </summary>
        System.Threading.ManualResetEvent mreDataBuffered, mreBufferSpaceLeft; // Semaphores

        /// <summary>
        /// Spin lock taken with Interlocked.Exchange (1 held, 0 free) around every access to the
        /// queue and to the event changes tied to it.
        /// </summary>
        int iQueueLock;
        int iBuffers;
        Checksum checksum;
        System.Threading.Thread th;
        bool bIsRunning = true;

        public BufferWriter(BinaryWriter bw, int iBuffers, Checksum checksum)
        {
            mreDataBuffered = new System.Threading.ManualResetEvent(false);
            mreBufferSpaceLeft = new System.Threading.ManualResetEvent(true);
            this.iBuffers = iBuffers;
            this.checksum = checksum;

            queue = new Queue<byte[]>(iBuffers);
            this.bw = bw;
            th = new System.Threading.Thread(new System.Threading.ThreadStart(Write));
            th.Start();
        }

        public void Terminate()
        {
            while (System.Threading.Interlocked.Exchange(ref iQueueLock, 1) != 0)
            { System.Threading.Thread.Sleep(1); }

            // bIsRunning is cleared and the writer is woken while the lock is held; the writer
            // then drains the remaining buffers, closes bw and exits, and Join waits for that.
            bIsRunning = false;
            mreDataBuffered.Set();
            System.Threading.Interlocked.Exchange(ref iQueueLock, 0);

            th.Join();

        }

        public void AddBuffer(byte[] buf)
        {
            // A slot is reserved only after Count exceeds iBuffers. With iBuffers 4, the fifth
            // enqueue makes the count 5 and resets the event, so the sixth call waits until the
            // writer dequeues.
            mreBufferSpaceLeft.WaitOne();
            while (System.Threading.Interlocked.Exchange(ref iQueueLock, 1) != 0)
            { System.Threading.Thread.Sleep(1); }

            queue.Enqueue(buf);
            if (queue.Count > this.iBuffers)
            {
                mreBufferSpaceLeft.Reset();
            }
            
            mreDataBuffered.Set();

            System.Threading.Interlocked.Exchange(ref iQueueLock, 0);
        }

        private void Write()
        {
            byte[] b;
            int count = 0;

            while(true)
            {
                // Once bIsRunning is false the wait is skipped, so the loop drains without
                // blocking and breaks when the queue is empty.
                if(bIsRunning)
                    mreDataBuffered.WaitOne();
                while (System.Threading.Interlocked.Exchange(ref iQueueLock, 1) != 0)
                { System.Threading.Thread.Sleep(1); }

                count = queue.Count;
                if (count > 0)
                {
                    b = queue.Dequeue();
                    // The data event is reset under the lock when the last buffer is taken, so a
                    // concurrent AddBuffer's Set cannot be lost.
                    if (--count == 0)
                    {
                        mreDataBuffered.Reset();
                    }

                    // The lock is released before disk I/O so producers can keep enqueueing; the
                    // checksum sees buffers in the same order they are written.
                    System.Threading.Interlocked.Exchange(ref iQueueLock, 0);

                    bw.Write(b);
                    checksum.CalculateChecksum(b);

                }
                else if(bIsRunning)
                {
                    System.Threading.Interlocked.Exchange(ref iQueueLock, 0);
                }
                else
                {
                    System.Threading.Interlocked.Exchange(ref iQueueLock, 0);
                    break; // No more buffers to write, and the thread termination request arrived -> Exit
                }

                // Each pass, including an empty one, releases any producer blocked in AddBuffer.
                mreBufferSpaceLeft.Set();
            }

            // THREAD ENDS HERE
            bw.Close();
        }

        #region implementation of interface Value<T>
        /// <summary>
        /// Returns the amount of pending buffers
        /// </summary>
        /// <returns></returns>
        public uint getValue()
        {
            while (System.Threading.Interlocked.Exchange(ref iQueueLock, 1) != 0)
            { System.Threading.Thread.Sleep(1); }

            // The count is read under the queue lock so it matches the queue's state.
            uint ret = (uint)queue.Count;

            System.Threading.Interlocked.Exchange(ref iQueueLock, 0);

            return ret;
        }
        #endregion

    }
}
