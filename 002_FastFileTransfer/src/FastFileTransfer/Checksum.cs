/*
 * Adds a byte stream into one 32-bit total that wraps on overflow, kept across calls so one
 * instance can cover every file of a transfer.
 */
using System;

namespace FastFileTransfer
{
    public class Checksum
    {
        private uint checksum;

        public Checksum()
        {
            checksum = 0;
        }

        public uint CalculateChecksum(byte[] buf)
        {
            // Adds each complete 4-byte group as a uint, and the 1 to 3 trailing bytes are added
            // by the switch. For example, 6 bytes run the loop once at i 0, then add bytes 4 and 5
            // as a ushort. Since every call handles its own tail, the total depends on how the
            // data is split into buffers.
            for (int i = 0; i < buf.Length - 3; i += 4)
            {
                checksum += BitConverter.ToUInt32(buf, i);
            }

            switch (buf.Length % 4)
            {
                case 3:
                    checksum += buf[buf.Length - 3];
                    checksum += BitConverter.ToUInt16(buf, buf.Length - 2) * 256u;
                    break;
                case 2:
                    checksum += BitConverter.ToUInt16(buf, buf.Length - 2);
                    break;
                case 1:
                    checksum += buf[buf.Length - 1];
                    break;
            }
            return checksum;
        }

        public uint GetChecksum()
        {
            return checksum;
        }
    }
}
