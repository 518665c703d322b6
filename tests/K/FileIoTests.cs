/*
 * Checks K.File's binary writers and readers against files in a temporary folder. The first test
 * compares the bytes of 16-bit big-endian frames and images, and of a one-byte-per-voxel ROI file,
 * against values worked out by hand, and reads the frames back. The second fills every header
 * field of a Data, writes a float image, reads it into a fresh Data and compares each field and
 * value.
 */
using System.IO;
using System.Linq;
using System.Text;
using K;
using Xunit;

namespace Tests
{
    public class FileIoTests
    {
        [Fact]
        public void FramesAndImagesAreWrittenAsBigEndianInt16()
        {
            string folder = KTest.NewFolder();
            // Width 2, height 1, one slice and two frames: each frame is a block of 2 values, and
            // the array passed holds three blocks.
            Data data = KTest.NewData(2, 1, 1, 2);
            data.filename = Path.Combine(folder, "frames");
            // Frames 1 and 2 sit in blocks 1 and 2; block 0 is never written.
            K.File.WriteFramesInt16(data, new[] { 9, 9, 258, 1, 65535, 300 });
            Assert.Equal(new byte[] { 1, 2, 0, 1, 255, 255, 1, 44 }, System.IO.File.ReadAllBytes(data.filename));
            // Reading fills blocks 1 and 2 and leaves block 0 at zero in the fresh array.
            Assert.Equal(new[] { 0, 0, 258, 1, 65535, 300 }, K.File.ReadFramesInt16(data, new int[6]));

            Data volume = KTest.NewData(2, 1, 2);
            volume.filename = Path.Combine(folder, "images");
            // The last slice comes first.
            K.File.WriteImagesInt16(volume, new[] { 1, 2, 513, 4 });
            // Slice 1 (513, 4) is written first as 2, 1, 0, 4, then slice 0 (1, 2) as 0, 1, 0, 2.
            Assert.Equal(new byte[] { 2, 1, 0, 4, 0, 1, 0, 2 }, System.IO.File.ReadAllBytes(volume.filename));

            volume.filename = Path.Combine(folder, "roi");
            ROI.SaveROI(new[] { 0, 1, 2, 300 }, volume);
            // One byte per voxel in the order given, so 300 keeps only its low byte 44.
            Assert.Equal(new byte[] { 0, 1, 2, 44 }, System.IO.File.ReadAllBytes(volume.filename));
        }

        [Fact]
        public void FloatImagesKeepTheirHeaderOnARoundTrip()
        {
            Data data = KTest.NewData(2, 1, 1, 2);
            data.filename = Path.Combine(KTest.NewFolder(), "study.hunm");
            data.modality = "PT";
            data.patient.ID = "0042";
            data.patient.name = "Taro";
            data.patient.sex = "M";
            data.patient.weight = 62.5;
            data.RI.start = new Data.Date { year = 2024, month = 3, day = 5, hour = 9, min = 5, sec = 3 };
            data.studydate = new Data.Date { year = 2024, month = 3, day = 5, hour = 10, min = 0, sec = 30 };
            data.RI.name = "F-18";
            data.RI.halflife = 6586.2;
            data.RI.tracer = "FDG";
            data.RI.dosage = 185000000;
            data.studes = "WB";
            data.unit = "BQML";
            data.nick = "A-B";
            data.gate = 1;
            data.pixsize = new Data.Pos { x = 2.5, y = 2.5, z = 3.27 };
            data.ipp = new Data.Pos { x = -150.5, y = 20, z = 3 };
            data.framed = new[] { 0, 1000, 2000 };
            data.framest = new[] { 0, 0, 1000 };
            // The values include a negative and a large number, so the round trip checks more than
            // small positive floats.
            K.File.WriteImagesfloat(data, new[] { 1.5f, -2f, 1e6f, 0.25f });

            byte[] bytes = System.IO.File.ReadAllBytes(data.filename);
            Assert.StartsWith("HUNM1.0;;Modality=PT;;PatientID=0042;;", Encoding.ASCII.GetString(bytes));
            // The header ends with HEADER_END right before the pixels: four floats of 4 bytes make
            // the last 16 bytes.
            Assert.EndsWith("PixelFormat=Float;;HEADER_END", Encoding.ASCII.GetString(bytes, 0, bytes.Length - 16));

            // A fresh Data of zero size, so every dimension asserted below has to come from the
            // header.
            Data read = KTest.NewData(0, 0, 0);
            read.filename = data.filename;
            float[] image = new float[4];
            K.File.ReadImagesfloat(read, ref image);
            Assert.Equal(new[] { 1.5f, -2f, 1e6f, 0.25f }, image);
            Assert.Equal(new[] { "PT", "0042", "Taro", "M", "F-18", "FDG", "WB", "BQML", "A-B", "Float" },
                new[] { read.modality, read.patient.ID, read.patient.name, read.patient.sex, read.RI.name, read.RI.tracer, read.studes, read.unit, read.nick, read.pixformat });
            Assert.Equal(new[] { 62.5, 6586.2, 185000000, 2.5, 2.5, 3.27 },
                new[] { read.patient.weight, read.RI.halflife, read.RI.dosage, read.pixsize.x, read.pixsize.y, read.pixsize.z });
            Assert.Equal(new[] { 2, 1, 1, 2, 1 }, new[] { read.width, read.height, read.slice, read.maxframe, read.gate });
            Assert.Equal("2024/3/5 9:5:3", read.RI.start.ToString());
            Assert.Equal("2024/3/5 10:0:30", read.studydate.ToString());
            Assert.Equal(new[] { 0, 1000, 2000 }, read.framed);
            Assert.Equal(new[] { 0, 0, 1000 }, read.framest);
            // The image position comes back where it was written from; the cursor stays put.
            Assert.Equal(new[] { -150.5, 20, 3 }, new[] { read.ipp.x, read.ipp.y, read.ipp.z });
            Assert.Equal(new double[] { 0, 0, 0 }, new[] { read.position.x, read.position.y, read.position.z });
        }
    }
}
