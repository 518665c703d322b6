using System;
using System.IO;
using System.Text;

namespace FastFileTransfer
{
    /// <summary>
    /// A file, or a folder tree with its total size and file count. It is sent as a description
    /// that the receiver rebuilds below its destination folder.
    /// </summary>
    public class TransferObject
    {
        private string searchPath;
        private bool bIsFile;
        private long lSize;
        private int iFiles;
        private TransferObject[] tos;

        public TransferObject(string searchPath)
        {
            this.searchPath = Path.GetFullPath(searchPath);

            if (File.Exists(this.searchPath))
            {
                bIsFile = true;
                // The size is read once; exactly this many bytes are transferred.
                FileStream fs = new FileStream(searchPath, FileMode.Open, FileAccess.Read);
                lSize = fs.Length;
                iFiles = 1;

                tos = new TransferObject[0];
                fs.Close();
            }
            else if (Directory.Exists(this.searchPath))
            {
                string[] files = Directory.GetFiles(this.searchPath);
                string[] folders = Directory.GetDirectories(this.searchPath);

                // Files come first, then subfolders. getBinaryData writes in this order, and the
                // receiver walks it the same way.
                tos = new TransferObject[files.Length + folders.Length];

                for (int i = 0; i < files.Length; i++)
                {
                    tos[i] = new TransferObject(files[i]);
                    lSize += tos[i].getSize();
                    iFiles += tos[i].getFiles();
                }

                for (int i = 0; i < folders.Length; i++)
                {
                    tos[files.Length + i] = new TransferObject(folders[i]);
                    lSize += tos[files.Length + i].getSize();
                    iFiles += tos[files.Length + i].getFiles();
                }
            }
            else throw new System.Exception("File or folder does not exist");
        }

        /// <summary>
        /// TransferObject initialization from byte array
        /// the next 4 bytes specify the number of bytes required for the string, then the string. bool, long, and int-values. The array begins at position 0
        /// </summary>
        /// <param name="beginPath">TransferObject will begin at this base path</param>
        /// <param name="data">Required binary data to construct the object</param>
        public TransferObject(string beginPath, byte[] data)
        {
            int pos = 0;
            TransferObjectInit(beginPath, data, ref pos);
        }

        /// <summary>
        /// TransferObject initialization from byte array
        /// the next 4 bytes specify the number of bytes required for the string, then the string. bool, long, and int-values. The array begins at position pos
        /// </summary>
        /// <param name="beginPath">TransferObject will begin at this base path</param>
        /// <param name="data">Required binary data to construct the object</param>
        /// <param name="pos">First byte the TransferObject is defined by</param>
        private TransferObject(string beginPath, byte[] data, ref int pos)
        {
            TransferObjectInit(beginPath, data, ref pos);
        }

        private void TransferObjectInit(string beginPath, byte[] data, ref int pos)
        {
            int iStringBytes = System.BitConverter.ToInt32(data, pos);
            string basePath = Path.GetFullPath(beginPath);
            // The trailing separator keeps "C:\dest2\x" from passing as inside "C:\dest".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) basePath += Path.DirectorySeparatorChar;
            searchPath = Path.GetFullPath(basePath + Encoding.Unicode.GetString(data, pos + 4, iStringBytes));
            // GetFullPath has already resolved "..", so with base "C:\dest\" a received "..\x"
            // becomes "C:\x" and is rejected.
            if (!searchPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new System.Exception("Received path lies outside the destination folder");
            // Layout: a 4-byte length, the UTF-16 path bytes, then 13 bytes (a 1-byte flag, an
            // 8-byte size and a 4-byte child count), followed by the children.
            pos += iStringBytes + 4;
            bIsFile = System.BitConverter.ToBoolean(data, pos);
            lSize = System.BitConverter.ToInt64(data, pos + 1);
            int iObjects = System.BitConverter.ToInt32(data, pos + 9);

            pos += 13;
            tos = new TransferObject[iObjects];
            if (bIsFile) iFiles = 1;

            for (int i = 0; i < iObjects; i++)
            {
                // Children use the same beginPath because each one carries its whole relative
                // path, including the parent folder names.
                tos[i] = new TransferObject(beginPath, data, ref pos);
                iFiles += tos[i].getFiles();
            }
        }

        public string getSearchPath()
        {
            return searchPath;
        }

        public bool isFile()
        {
            return bIsFile;
        }

        public long getSize()
        {
            return lSize;
        }

        public int getFiles()
        {
            return iFiles;
        }

        public TransferObject[] getTransferObjects()
        {
            return tos;
        }

        public byte[] getBinaryData()
        {
            // Paths are sent relative to the parent: a file sends just its name, and C:\data\pics
            // sends "pics", with children such as "pics\a.jpg".
            if (bIsFile) return getBinaryData(searchPath.Length - Path.GetFileName(searchPath).Length);
            string s = (Path.GetDirectoryName(searchPath));
            // For a root such as C:\, GetDirectoryName gives null and all 3 characters are
            // removed.
            int i = 3;
            // A parent that is a drive or the root already ends with the separator.
            if (s != null)
                i = s.Length + (s.EndsWith(Path.DirectorySeparatorChar.ToString()) ? 0 : 1);
            return getBinaryData(i);
        }

        private byte[] getBinaryData(int iCharsToRemove)
        {
            // Starts at 4096 bytes, is doubled by putBytes as needed, and is trimmed to the bytes
            // used.
            byte[] result = new byte[4096];
            int pos = 0;

            byte[] pathBytes = System.Text.Encoding.Unicode.GetBytes(searchPath.Substring(iCharsToRemove));
            pos = putBytes(ref result, pos, BitConverter.GetBytes(pathBytes.Length));
            pos = putBytes(ref result, pos, pathBytes);

            pos = putBytes(ref result, pos, BitConverter.GetBytes(bIsFile));
            pos = putBytes(ref result, pos, BitConverter.GetBytes(lSize));
            pos = putBytes(ref result, pos, BitConverter.GetBytes(tos.Length));

            for (int i = 0; i < tos.Length; i++)
            {
                pos = putBytes(ref result, pos, tos[i].getBinaryData(iCharsToRemove));
            }

            System.Array.Resize(ref result, pos);

            return result;
        }

        private int putBytes(ref byte[] arr, int pos, byte[] bytes)
        {
            // The strict comparison grows the array even on an exact fit; for example, 200 bytes
            // at pos 4000 in 4096 bytes doubles it to 8192.
            if (pos + bytes.Length < arr.Length)
            {
                for (int i = 0; i < bytes.Length; i++) arr[pos + i] = bytes[i];
                return pos + bytes.Length;
            }
            else
            {
                System.Array.Resize(ref arr, arr.Length * 2);
                return putBytes(ref arr, pos, bytes);
            }
        }
    }
}
