/*
 * Checks the FastFileTransfer transfer status bookkeeping, and how a TransferObject rebuilds a
 * folder under a target. The status tests build a TransferStatusImplementation over a base path.
 * They announce each file with setNewFile, feed it bytes with addTransferedBytes, and read back
 * counters and paths relative to that base. The second constructor argument acts as the total byte
 * count, as the last test shows.
 */
using System;
using System.IO;
using FastFileTransfer;
using Xunit;

namespace Tests
{
    public class TransferStatusTests
    {
        /// <summary>
        /// A rooted base path; the file paths below are built from it, so the status can give them
        /// back relative to it.
        /// </summary>
        static readonly string Base = Path.DirectorySeparatorChar + "base";

        [Fact]
        public void FilesMustBeTransferredWhole()
        {
            TransferStatusImplementation status = new TransferStatusImplementation(Base, 10, 2);
            // File a takes 4 of the 10 total bytes, which leaves exactly 6 for b.
            status.setNewFile(Path.Combine(Base, "sub", "a"), 4, null);
            status.addTransferedBytes(3);
            // The next file may not start before this one is complete.
            Assert.Throws<Exception>(() => status.setNewFile(Path.Combine(Base, "b"), 6, null));
            // Changing the base path is refused too while a file is only partly counted.
            Assert.Throws<Exception>(() => status.changeBasePath(Base));
            // The fourth byte completes a, so the file counter moves to 1.
            status.addTransferedBytes(1);
            Assert.Equal(1, status.getFilesTransfered());
            // Each call returns the bytes counted since the previous call: 4 the first time, 0
            // right after.
            Assert.Equal(4, status.getTransferedBytesDifference());
            Assert.Equal(0, status.getTransferedBytesDifference());
            Assert.Equal(Path.Combine("sub", "a"), status.getCurrentFilePath());
            Assert.Equal("sub", status.getCurrentFolderPath());

            status.setNewFile(Path.Combine(Base, "b"), 6, null);
            // A negative count throws ArgumentOutOfRangeException, while 7 bytes for a 6-byte file
            // throws a plain Exception.
            Assert.Throws<ArgumentOutOfRangeException>(() => status.addTransferedBytes(-1));
            Assert.Throws<Exception>(() => status.addTransferedBytes(7));
        }

        [Fact]
        public void AFolderUnderTheRootIsSentWithItsWholeName()
        {
            // The folder sits directly under the root of the temp path's drive, with a Guid in its
            // name so runs do not collide.
            string folder = Path.Combine(Path.GetPathRoot(Path.GetTempPath()), "fft-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
                string target = KTest.NewFolder();
                TransferObject received = new TransferObject(target, new TransferObject(folder).getBinaryData());
                // The folder's own name is kept under the target, giving target/fft-…/a.txt rather
                // than the files alone.
                Assert.Equal(Path.Combine(target, Path.GetFileName(folder)), received.getSearchPath());
                Assert.Equal(Path.Combine(target, Path.GetFileName(folder), "a.txt"), received.getTransferObjects()[0].getSearchPath());
            }
            finally
            {
                // Recursive delete, run even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheTotalMayNotBeExceeded()
        {
            TransferStatusImplementation status = new TransferStatusImplementation(Base, 5, 1);
            status.setNewFile(Path.Combine(Base, "a"), 6, null);
            // Six bytes fit the file's size but not the total of 5, and the error message names
            // the total.
            Exception e = Assert.Throws<Exception>(() => status.addTransferedBytes(6));
            Assert.Contains("total transfer size", e.Message);
        }
    }
}
