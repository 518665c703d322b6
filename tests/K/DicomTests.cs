/*
 * Builds minimal DICOM files in memory, writes them to temporary folders and checks that K's DICOM
 * reader takes header fields and rescaled pixels from them. Slice lays out the elements through
 * Element and Tag, and Series writes a numbered series whose file names run opposite to the
 * instance numbers. Each test first calls DICOM.CheckInfo to fill the dimensions, spacing and
 * patient fields of a Data, then passes that Data and a float array of width*height*slice (times
 * frames) to a read method. The expected values are traced by hand from the pixel formula 100*n +
 * 10*j + i and the rescale.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using K;
using Xunit;

namespace Tests
{
    public class DicomTests
    {
        /// <summary>
        /// One slice in explicit VR little endian, without preamble: the elements K reads, then
        /// 16-bit pixels.
        /// </summary>
        static byte[] Slice(int instance, int width, int height, string intercept, string slope, short[] pixels, string spacing = "2.5\\2.5", int frames = 0)
        {
            List<byte> file = new List<byte>();
            // Tag (0010,1030) carries the 62.5 the static test expects as patient weight, and
            // (0018,0050) the 3.0 it expects as pixsize.z; the date and time come back without
            // leading zeros.
            Element(file, 0x0008, 0x0020, "DA", "20240305");
            Element(file, 0x0008, 0x0032, "TM", "091503");
            Element(file, 0x0008, 0x0060, "CS", "NM");
            Element(file, 0x0010, 0x1030, "DS", "62.5");
            Element(file, 0x0018, 0x0050, "DS", "3.0");
            // Instance numbers 1 to 9 give one character, which Element pads to two, e.g. "1"
            // becomes "1 ".
            Element(file, 0x0020, 0x0013, "IS", instance.ToString());
            if (frames > 0)
            {
                // The frame count, then the frame increment pointer, which names the tag (0018,1063).
                file.AddRange(Tag(0x0028, 0x0008, "US", 2)); file.AddRange(System.BitConverter.GetBytes((ushort)frames));
                // The AT value is two 16-bit numbers, group then element, hence a length of 4.
                file.AddRange(Tag(0x0028, 0x0009, "AT", 4)); file.AddRange(System.BitConverter.GetBytes((ushort)0x0018)); file.AddRange(System.BitConverter.GetBytes((ushort)0x1063));
            }
            // Rows (0028,0010) take the height and columns (0028,0011) the width; both are
            // unsigned 16-bit with a length of 2.
            file.AddRange(Tag(0x0028, 0x0010, "US", 2)); file.AddRange(System.BitConverter.GetBytes((ushort)height));
            file.AddRange(Tag(0x0028, 0x0011, "US", 2)); file.AddRange(System.BitConverter.GetBytes((ushort)width));
            // The default "2.5\\2.5" has 7 characters and is padded to 8; its first part is
            // expected as pixsize.x and its second as pixsize.y.
            Element(file, 0x0028, 0x0030, "DS", spacing);
            // Intercept and slope are the rescale: the static test expects raw * slope + intercept
            // in each voxel.
            Element(file, 0x0028, 0x1052, "DS", intercept);
            Element(file, 0x0028, 0x1053, "DS", slope);
            // The pixel element is written by hand because OW in explicit VR takes two reserved
            // zero bytes and a 4-byte length, where Tag writes a 2-byte length.
            file.AddRange(System.BitConverter.GetBytes((ushort)0x7fe0));
            file.AddRange(System.BitConverter.GetBytes((ushort)0x0010));
            file.AddRange(Encoding.ASCII.GetBytes("OW\0\0"));
            // The length is in bytes: 16 pixels give 32, written as a 4-byte int.
            file.AddRange(System.BitConverter.GetBytes(pixels.Length * 2));
            foreach (short pixel in pixels) file.AddRange(System.BitConverter.GetBytes(pixel));
            return file.ToArray();
        }

        /// <summary>
        /// Tag writes group, element, the two VR characters and a 16-bit value length, the short
        /// header form that Element and the US and AT elements use.
        /// </summary>
        static IEnumerable<byte> Tag(int group, int element, string vr, int length)
        {
            return System.BitConverter.GetBytes((ushort)group).Concat(System.BitConverter.GetBytes((ushort)element))
                .Concat(Encoding.ASCII.GetBytes(vr)).Concat(System.BitConverter.GetBytes((ushort)length));
        }

        static void Element(List<byte> file, int group, int element, string vr, string value)
        {
            // DICOM values have even length, so odd ones get a trailing space: "3.0" becomes "3.0
            // ", "62.5" stays.
            if (value.Length % 2 != 0) value += " ";
            file.AddRange(Tag(group, element, vr, value.Length));
            file.AddRange(Encoding.ASCII.GetBytes(value));
        }

        /// <summary>
        /// Writes the series with files named in another order than the instance numbers, and
        /// raw pixel (i, j) of instance n as 100*n + 10*j + i.
        /// </summary>
        static FileSystemInfo[] Series(int count, string intercept, string slope)
        {
            string folder = KTest.NewFolder();
            for (int n = 1; n <= count; n++)
            {
                short[] pixels = new short[16];
                for (int j = 0; j < 4; j++)
                    for (int i = 0; i < 4; i++)
                        pixels[i + j * 4] = (short)(100 * n + 10 * j + i);
                // The name counts down while the instance counts up: with 3 files, instance 1 is
                // IM2 and instance 3 is IM0.
                System.IO.File.WriteAllBytes(Path.Combine(folder, "IM" + (count - n) + ".dcm"), Slice(n, 4, 4, intercept, slope, pixels));
            }
            // Sorted by name, so the first file holds the last instance and the reader has to
            // place slices by instance number.
            return new DirectoryInfo(folder).GetFiles().OrderBy(f => f.Name).ToArray();
        }

        [Fact]
        public void StaticSeriesIsPlacedByInstanceNumberAndRescaled()
        {
            FileSystemInfo[] files = Series(3, "5", "2");
            Data data = KTest.NewData(0, 0, 0);
            // CheckInfo must come first: Data.p and the read method use the width, height and
            // slice count it fills.
            DICOM.CheckInfo(files, data);
            Assert.Equal(new[] { 4, 4, 3 }, new[] { data.width, data.height, data.slice });
            Assert.Equal(new[] { 2.5, 2.5, 3.0 }, new[] { data.pixsize.x, data.pixsize.y, data.pixsize.z });
            Assert.Equal("NM", data.modality);
            Assert.Equal(62.5, data.patient.weight);
            Assert.Equal("2024/3/5 9:15:3", data.studydate.ToString());

            float[] image = new float[4 * 4 * 3];
            DICOM.ReadStatic3DImage(files, data, ref image);
            // Slice k holds instance k+1: raw 100*(k+1) + 10*j + i, times 2, plus 5.
            Assert.Equal(2 * 100 + 5, image[Data.p(0, 0, 0, data)]);
            // Voxel (1, 2, 2) is instance 3, raw 300 + 20 + 1 = 321, so 2 * 321 + 5 = 647.
            Assert.Equal(2 * 321 + 5, image[Data.p(1, 2, 2, data)]);
            // The largest voxel is instance 3 at (3, 3), raw 333, giving 671.
            Assert.Equal(2 * 333 + 5, data.max);
            Assert.Equal(0, data.min);
        }

        [Fact]
        public void HeaderOfASingleMultiFrameFileKeepsItsSpacingAndFrameCount()
        {
            string folder = KTest.NewFolder();
            // Three frames in one file, spacing "2\\2.5" padded to 6 characters.
            System.IO.File.WriteAllBytes(Path.Combine(folder, "IM.dcm"), Slice(1, 4, 4, "0", "1", new short[16], "2\\2.5", 3));
            Data data = KTest.NewData(0, 0, 0);
            DICOM.CheckInfo(new DirectoryInfo(folder).GetFiles(), data);
            // A single multi-frame file counts as one slice, with maxframe taken from (0028,0008).
            Assert.Equal(new[] { 4, 4, 1, 3 }, new[] { data.width, data.height, data.slice, data.maxframe });
            Assert.Equal(new[] { 2.0, 2.5 }, new[] { data.pixsize.x, data.pixsize.y });
        }

        [Fact]
        public void StaticSeriesWithNegativeValuesIsShiftedUpToZero()
        {
            // Raw values of two instances run from 100 to 233, so after the intercept they run
            // from -200 to -67.
            FileSystemInfo[] files = Series(2, "-300", "1");
            Data data = KTest.NewData(0, 0, 0);
            DICOM.CheckInfo(files, data);
            float[] image = new float[4 * 4 * 2];
            DICOM.ReadStatic3DImage(files, data, ref image);
            // The lowest value, 100 - 300, becomes 0.
            Assert.Equal(0, image[Data.p(0, 0, 0, data)]);
            // Instance 2 at (3, 3) is raw 233, rescaled to -67 and shifted by 200 to 133.
            Assert.Equal(133, image[Data.p(3, 3, 1, data)]);
            Assert.Equal(133, data.max);
        }

        [Fact]
        public void DynamicSeriesFillsSlicesFrameByFrame()
        {
            FileSystemInfo[] files = Series(4, "0", "1");
            Data data = KTest.NewData(0, 0, 0);
            DICOM.CheckInfo(files, data);
            // The caller knows the frames: two frames of two slices.
            data.maxframe = 2;
            // These values replace the four slices and one frame CheckInfo found, so
            // ReadDynamic3DImage splits the four instances into frames.
            data.slice = 2;
            float[] image = new float[4 * 4 * 2 * 2];
            DICOM.ReadDynamic3DImage(files, data, ref image);
            // Frames are passed to Data.p as 1 and 2; frame f, slice k holds instance 2(f - 1) + k
            // + 1.
            Assert.Equal(100, image[Data.p(0, 0, 0, 1, data)]);
            // Frame 1, slice 1 is instance 2: raw 200 + 10 * 1 + 2 = 212.
            Assert.Equal(212, image[Data.p(2, 1, 1, 1, data)]);
            Assert.Equal(300, image[Data.p(0, 0, 0, 2, data)]);
            Assert.Equal(433, image[Data.p(3, 3, 1, 2, data)]);
            // Unit slope and zero intercept leave raw values, so the maximum is instance 4 at (3,
            // 3): 433.
            Assert.Equal(433, data.max);
        }
    }
}
