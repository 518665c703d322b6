/*
 * Reads a file ahead on its own thread, in blocks of at most iBufferSize bytes, so GetBuffer can
 * hand blocks to the sender while the disk keeps reading. The constructor starts the Read thread.
 * That thread adds each block to the checksum before queuing it, so the checksum follows the file
 * order and the block boundaries. The queue holds up to iBuffers blocks: Read waits on
 * mreBufferNotFull while the queue is full, and GetBuffer sets that event after each dequeue. The
 * iQueueLock spin flag guards every queue access, and bCompleted makes GetBuffer return null once
 * Read has ended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace FastFileTransfer
{
    public class BufferReader : Value<uint>
    {
        private Queue<byte[]> queue;
        /// <summary>
        /// Spin lock flag, 1 while a thread owns the queue; it is taken with Interlocked.Exchange
        /// and polled every millisecond until free.
        /// </summary>
        private int iQueueLock;
        private BinaryReader br;
        private ManualResetEvent mreDataBuffered;
        private ManualResetEvent mreBufferNotFull;
        private int iBufferSize;
        private int iBuffers;
        private bool bCompleted;
        private Checksum checksum;
        private Thread th;

        public BufferReader(BinaryReader br, int iBufferSize, int iBuffers, Checksum checksum)
        {
            mreDataBuffered = new ManualResetEvent(false);
            mreBufferNotFull = new ManualResetEvent(true);
            queue = new Queue<byte[]>(iBuffers + 1);
            this.br = br;
            this.iBufferSize = iBufferSize;
            this.iBuffers = iBuffers;
            this.checksum = checksum;
            th = new Thread(Read);
            th.Start();
        }

        public void Terminate()
        {
            // Raises ThreadAbortException in Read. Its handler empties the queue, and its finally
            // block marks the reader completed and closes the BinaryReader.
            th.Abort();
        }

        public byte[] GetBuffer()
        {
            while (Interlocked.Exchange(ref iQueueLock, 1) != 0)
            {
                Thread.Sleep(1);
            }

            // This is a loop because waking does not promise a block. The lock is released before
            // waiting so that Read can take it to enqueue.
            while (queue.Count == 0)
            {
                // The queue is empty and Read has finished, so there is no further block and the
                // caller gets null.
                if (bCompleted)
                {
                    Interlocked.Exchange(ref iQueueLock, 0);
                    return null;
                }

                Interlocked.Exchange(ref iQueueLock, 0);

                mreDataBuffered.WaitOne();

                while (Interlocked.Exchange(ref iQueueLock, 1) != 0)
                {
                    Thread.Sleep(1);
                }
            }

            byte[] d = queue.Dequeue();

            // One slot is now free, so a Read waiting for room may go on.
            mreBufferNotFull.Set();

            Interlocked.Exchange(ref iQueueLock, 0);

            return d;
        }

        private void Read()
        {
            // Counts down from the stream length, and the last block is shorter: for example,
            // 10,000 bytes with iBufferSize 4096 give blocks of 4096, 4096 and 1808.
            long bytesLeftToRead = br.BaseStream.Length;
            int queueLength = 0;
            try
            {
                while (bytesLeftToRead > 0)
                {
                    while (queueLength >= iBuffers)
                    {
                        mreBufferNotFull.WaitOne();

                        while (Interlocked.Exchange(ref iQueueLock, 1) != 0)
                        {
                            Thread.Sleep(1);
                        }

                        queueLength = queue.Count;
                        // The queue is still full under the lock, so the event is reset and the
                        // next wait blocks until GetBuffer frees a slot.
                        if (queueLength >= iBuffers)
                        {
                            mreBufferNotFull.Reset();
                        }

                        Interlocked.Exchange(ref iQueueLock, 0);
                    }

                    byte[] data = br.ReadBytes((int)Math.Min((long)iBufferSize, bytesLeftToRead));
                    checksum.CalculateChecksum(data);

                    while (Interlocked.Exchange(ref iQueueLock, 1) != 0)
                    {
                        Thread.Sleep(1);
                    }

                    queue.Enqueue(data);
                    // Kept as a local copy so the next round can test fullness without taking the
                    // lock.
                    queueLength = queue.Count;
                    mreDataBuffered.Set();
                    Interlocked.Exchange(ref iQueueLock, 0);

                    bytesLeftToRead -= data.Length;
                }
            }
            catch (ThreadAbortException)
            {
                queue.Clear();
            }
            finally
            {
                // Runs on a normal end and on an abort alike, so a waiting GetBuffer is always
                // released.
                bCompleted = true;
                // Wakes a GetBuffer that waits on an empty queue, so it sees the end.
                mreDataBuffered.Set();
                br.Close();
            }
        }

        public uint getValue()
        {
            while (Interlocked.Exchange(ref iQueueLock, 1) != 0)
            {
                Thread.Sleep(1);
            }

            // Number of blocks read ahead and not yet taken, read under the same lock as every
            // other queue access.
            uint result = (uint)queue.Count;

            Interlocked.Exchange(ref iQueueLock, 0);

            return result;
        }
    }
}
