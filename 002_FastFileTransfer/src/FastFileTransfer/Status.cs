/*
 * Prints a transfer's progress on one console row, from a thread that refreshes every 500 ms
 * between Start and Stop. Each refresh reads the remaining byte count through lValue and the
 * queued block count through value. It then writes the percent done, the remaining size, a
 * smoothed speed, the buffered bytes and the buffer fill at the columns given in cols, which needs
 * at least five entries.
 */
using System;
using System.Threading;

namespace FastFileTransfer
{
    public class Status
    {
        /// <summary>
        /// Points at a remaining byte count: the percent done is 100 times one minus its share of
        /// lTotal.
        /// </summary>
        private unsafe long* lValue;
        private long lTotal;
        private Value<uint> value;
        private int iTotalValue;
        private int iBlockSize;
        private int row;
        private int[] cols;
        private bool isRunning;
        private Thread th;
        private ManualResetEvent mreDone;

        private DateTime dt;
        private long lLastValue;
        private double dSpeed;

        public unsafe Status(long* lValue, long lTotal, Value<uint> value, int iTotalValue, int iBlockSize, int row, int[] cols)
        {
            mreDone = new ManualResetEvent(false);
            this.lValue = lValue;
            this.lTotal = lTotal;
            // Starting from lTotal makes the first speed sample cover all bytes done since the
            // start.
            this.lLastValue = lTotal;
            this.value = value;
            this.iTotalValue = iTotalValue;
            this.iBlockSize = iBlockSize;
            this.row = row;
            this.cols = cols;
        }

        private unsafe void printStatus()
        {
            Console.CursorTop = row;
            Console.CursorLeft = cols[0];
            Console.Write(NumToString(100 * (1 - (double)(*lValue) / lTotal), 3, 2, true) + "%");

            Console.CursorLeft = cols[1];
            Console.Write(SynchronousSocketTransfer.Size(*lValue).PadLeft(7));

            Console.CursorLeft = cols[2];
            DateTime now = DateTime.Now;
            long lValueTmp = *lValue;
            // Moving average in bytes per ms that weights the new sample by 1/8. For example,
            // 4,000,000 bytes in 500 ms is 8000, of which 1000 is added to 7/8 of the old speed.
            // It is printed multiplied by 1000 as a per-second rate.
            dSpeed = ((double)(lLastValue - lValueTmp)) / now.Subtract(dt).TotalMilliseconds / 8 + dSpeed * 7 / 8;
            Console.Write(SynchronousSocketTransfer.Size((long)(1000 * dSpeed)).PadLeft(7) + "/s");
            lLastValue = lValueTmp;
            dt = now;

            uint u = value.getValue();
            Console.CursorLeft = cols[3];
            // Buffered bytes are estimated as full blocks, iBlockSize times the queued count.
            Console.Write(SynchronousSocketTransfer.Size(iBlockSize * u).PadLeft(7));

            Console.CursorLeft = cols[4];
            Console.Write(NumToString(100 * u / (double)iTotalValue, 3, 0, true) + "%");
        }

        public static string NumToString(double d, byte bIntegers, byte bDecimals, bool leadingSpace)
        {
            // The integer part is truncated and the decimals are floored, not rounded: 42.567 with
            // 3 integers and 2 decimals gives " 42,56".
            int i = (int)d;
            string s = "" + i;
            if (leadingSpace) s = s.PadLeft(bIntegers, ' ');

            if (bDecimals == 0) return s;

            d = Math.Floor((d - i) * Math.Pow(10, bDecimals));
            string s2 = "" + (int)d;
            return s + "," + s2.PadLeft(bDecimals, '0');
        }

        public static string NumToString(double d, byte bDigits)
        {
            // Fills bDigits digits in total: 12.345 with 3 gives "12,3". An integer part of
            // bDigits or more digits is returned whole, for example "1234".
            int i = (int)d;
            string s = "" + i;
            if (s.Length >= bDigits) return s;

            byte bDecimals = (byte)(bDigits - s.Length);
            d = Math.Floor((d - i) * Math.Pow(10, bDecimals));
            string s2 = "" + (int)d;
            return s + "," + s2.PadLeft(bDecimals, '0');
        }

        private void printLoop()
        {
            while (isRunning)
            {
                System.Threading.Thread.Sleep(500);
                printStatus();
            }
            mreDone.Set();
        }

        public void Start()
        {
            if (!isRunning)
            {
                dt = DateTime.Now;
                isRunning = true;
                th = new System.Threading.Thread(printLoop);
                th.Start();
            }
        }

        public void Stop()
        {
            // mreDone is set only when printLoop ends, so Stop returns only after Start has run,
            // up to one sleep and one last print later.
            System.Threading.Thread.Sleep(100);
            isRunning = false;
            mreDone.WaitOne();
        }
    }
}
