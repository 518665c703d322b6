/*
 * Writes received blocks to a file on its own thread, so receiving from the network does not wait
 * for the disk. AddBuffer adds each block to the checksum in call order and queues it, waiting
 * while iBuffers blocks are pending. The Write thread dequeues the blocks and writes them in the
 * same order. The iQueueLock spin flag guards the queue. Terminate sets bCompleted and wakes the
 * thread, which writes what is still queued, closes the writer and ends, and Terminate joins it.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace FastFileTransfer
{
    public class BufferWriter : Value<uint>
    {
        private Queue<byte[]> queue;
        private int iQueueLock;
        private BinaryWriter bw;
        private ManualResetEvent mreDataBuffered;
        private int iBuffers;
        private bool bCompleted;
        private Checksum checksum;
        private Thread th;

        public BufferWriter(BinaryWriter bw, int iBuffers, Checksum checksum)
        {
            mreDataBuffered = new ManualResetEvent(false);
            queue = new Queue<byte[]>(iBuffers + 1);
            this.bw = bw;
            this.iBuffers = iBuffers;
            this.checksum = checksum;
            th = new Thread(Write);
            th.Start();
        }

        /// <summary>
        /// Lets the writer thread write out the queued blocks and close the file, then waits for it.
        /// </summary>
        public void Terminate()
        {
            bCompleted = true;
            mreDataBuffered.Set();
            th.Join();
        }

        public void AddBuffer(byte[] data)
        {
            // Done on the caller's thread before any wait, so the checksum sees blocks in exactly
            // the order they are queued.
            checksum.CalculateChecksum(data);
            while (Interlocked.Exchange(ref iQueueLock, 1) != 0)
            {
                Thread.Sleep(1);
            }

            // The queue is full: the lock is released while polling every millisecond so Write can
            // dequeue, then taken again and checked once more.
            while (queue.Count >= iBuffers)
            {
                Interlocked.Exchange(ref iQueueLock, 0);
                while (queue.Count >= iBuffers)
                {
                    Thread.Sleep(1);
                }
                while (Interlocked.Exchange(ref iQueueLock, 1) != 0)
                {
                    Thread.Sleep(1);
                }
            }

            queue.Enqueue(data);
            mreDataBuffered.Set();

            Interlocked.Exchange(ref iQueueLock, 0);
        }

        private void Write()
        {
            while (true)
            {
                while (Interlocked.Exchange(ref iQueueLock, 1) != 0)
                {
                    Thread.Sleep(1);
                }

                // An empty queue ends the thread only when bCompleted is set; otherwise the thread
                // waits for AddBuffer to signal a block.
                while (queue.Count == 0)
                {
                    if (bCompleted)
                    {
                        Interlocked.Exchange(ref iQueueLock, 0);
                        bw.Close();
                        return;
                    }

                    Interlocked.Exchange(ref iQueueLock, 0);

                    mreDataBuffered.WaitOne();
                    while (Interlocked.Exchange(ref iQueueLock, 1) != 0)
                    {
                        Thread.Sleep(1);
                    }

                    // Checked again after waking, because Terminate sets the same event as
                    // AddBuffer does.
                    if (bCompleted && queue.Count == 0)
                    {
                        Interlocked.Exchange(ref iQueueLock, 0);
                        bw.Close();
                        return;
                    }
                }

                byte[] data = queue.Dequeue();
                // Released before the disk write, so AddBuffer can queue further blocks meanwhile.
                Interlocked.Exchange(ref iQueueLock, 0);

                bw.Write(data);
            }
        }

        public uint getValue()
        {
            while (Interlocked.Exchange(ref iQueueLock, 1) != 0)
            {
                Thread.Sleep(1);
            }

            uint result = (uint)queue.Count;

            Interlocked.Exchange(ref iQueueLock, 0);

            return result;
        }
    }
}
