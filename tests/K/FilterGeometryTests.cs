using System.Linq;
using K;
using Xunit;

namespace Tests
{
    public class FilterGeometryTests
    {
        [Fact]
        public void MedianAndTimeSmoothingFilterTheInnerVoxels()
        {
            // 3x3x3: the centre's neighbourhood holds n*n for n = 0..26 in scrambled order; 13*13
            // is the median.
            Data data = KTest.NewData(3, 3, 3);
            float[] image = Enumerable.Range(0, 27).Select(n => (float)((n * 7 % 27) * (n * 7 % 27))).ToArray();
            float[] filtered = Enumerable.Repeat(-1f, 27).ToArray();
            K.Filter.Median(image, data, ref filtered);
            Assert.Equal(169f, filtered[13]);
            Assert.Equal(-1f, filtered[0]);

            // Three frames of 3x3x3; the centre voxel is 4, 8 and 20 over time.
            data.maxframe = 3;
            float[] frames = new float[81];
            frames[13] = 4;
            frames[27 + 13] = 8;
            frames[54 + 13] = 20;
            float[] smoothed = new float[81];
            K.Filter.TimeSmoothing(frames, data, ref smoothed);
            Assert.Equal((4 + 2 * 8 + 20) / 4f, smoothed[27 + 13]);
            Assert.Equal(0, smoothed[13]);
        }

        // 100 + 10x + y + z/10 is linear, so the bilinear sampling gives it back exactly.
        static float[] Linear(Data data)
        {
            float[] image = new float[data.width * data.height * data.slice];
            for (int z = 0; z < data.slice; z++)
                for (int y = 0; y < data.height; y++)
                    for (int x = 0; x < data.width; x++)
                        image[Data.p(x, y, z, data)] = 100 + 10 * x + y + z / 10f;
            return image;
        }

        [Fact]
        public void RotationsAndScalingResampleTheVolume()
        {
            Data data = KTest.NewData(8, 8, 2);
            float[] image = Linear(data);
            float[] rotated = new float[image.Length];
            // A quarter turn about the slice centre (4, 4): output (x, y) reads input (8 - y, x).
            Rotate.Z(image, 90, data, ref rotated);
            Assert.Equal(154.1f, rotated[Data.p(4, 3, 1, data)], 3);
            Assert.Equal(132.1f, rotated[Data.p(2, 5, 1, data)], 3);
            Assert.Equal(0, rotated[Data.p(0, 0, 1, data)]);

            // A quarter turn in the y-slice plane about (4, 4): output (y, z) reads input (8 - z, y).
            Data tall = KTest.NewData(2, 8, 8);
            image = Linear(tall);
            rotated = new float[image.Length];
            Rotate.X(image, 90, tall, ref rotated);
            Assert.Equal(114.3f, rotated[Data.p(1, 3, 4, tall)], 3);
            Assert.Equal(0, rotated[Data.p(1, 0, 0, tall)]);

            // Half the height: row y reads input row y / 2.
            float[] scaled = null;
            SizeChange.XYZ(image, 1, 0.5, 1, tall, ref scaled);
            Assert.Equal(111.2f, scaled[Data.p(1, 2, 2, tall)], 3);
            Assert.Equal(111.7f, scaled[Data.p(1, 3, 2, tall)], 3);
            // Half the slices, on the grid of the input: slice 3 reads slice 1.5.
            SizeChange.XYZ(image, 1, 1, 0.5, tall, ref scaled);
            Assert.Equal(112.15f, scaled[Data.p(1, 2, 3, tall)], 3);
            // Half the width: column 3 reads x = 1.5.
            SizeChange.XYZ(Linear(data), 0.5, 1, 1, data, ref scaled);
            Assert.Equal(117f, scaled[Data.p(3, 2, 0, data)], 3);

            // 30 degrees: output (-1, -1) from the centre samples (-0.366, -1.366), between -1 and
            // 0 and between -2 and -1. a*a + 3*b*b is 13, 12 / 4, 3 at those corners, so the
            // bilinear sample is 13 - 0.634 - 9 * 0.634 = 6.660.
            Data square = KTest.NewData(8, 8, 1);
            image = new float[64];
            for (int b = 0; b < 8; b++)
                for (int a = 0; a < 8; a++)
                    image[Data.p(a, b, 0, square)] = (a - 4) * (a - 4) + 3 * (b - 4) * (b - 4);
            rotated = new float[64];
            Rotate.Z(image, 30, square, ref rotated);
            Assert.Equal(6.660f, rotated[Data.p(3, 3, 0, square)], 3);
            // The same plane as y and slice of a single column.
            Data column = KTest.NewData(1, 8, 8);
            rotated = new float[64];
            Rotate.X(image, 30, column, ref rotated);
            Assert.Equal(6.660f, rotated[Data.p(0, 3, 3, column)], 3);
            // A single slice scaled in y: row 3 reads b = 1.5, between 27 and 12 at a = 4.
            SizeChange.XYZ(image, 1, 0.5, 1, square, ref scaled);
            Assert.Equal(19.5f, scaled[Data.p(4, 3, 0, square)], 3);
        }

        [Fact]
        public void CubicVoxelsSlideAndMirrorMoveTheSlices()
        {
            // 3 slices 6 mm apart resampled at 3 mm: 6 slices, each input slice twice.
            Data data = KTest.NewData(1, 1, 3);
            data.pixsize = new Data.Pos { x = 3, y = 3, z = 6 };
            K.File.SetCubicVoxel(new[] { 10, 20, 30 }, new[] { 1, 2, 3 }, data, out int[] first, out int[] second);
            Assert.Equal(new[] { 10, 10, 20, 20, 30, 30 }, first);
            Assert.Equal(new[] { 1, 1, 2, 2, 3, 3 }, second);
            Assert.Equal(new[] { 6.0, 3.0 }, new[] { (double)data.slice, data.pixsize.z });

            // A 64 cube cut out of a 65 cube from (1, 1, 1).
            Data big = KTest.NewData(65, 65, 65);
            float[] image = Linear(big);
            float[] slid = new float[image.Length];
            K.File.Slide(image, big, 1, 1, 1, ref slid);
            Assert.Equal(image[Data.p(1, 1, 1, big)], slid[Data.p(0, 0, 0, big)]);
            Assert.Equal(image[Data.p(64, 64, 64, big)], slid[Data.p(63, 63, 63, big)]);

            // 64 slices mirrored.
            Data column = KTest.NewData(1, 1, 64);
            image = Enumerable.Range(0, 64).Select(n => (float)n).ToArray();
            float[] mirrored = new float[64];
            K.File.Invasionk(image, column, ref mirrored);
            Assert.Equal(Enumerable.Range(0, 64).Select(n => (float)(63 - n)), mirrored);
            column.slice = 3;
            mirrored = new float[3];
            K.File.Invasionk(new float[] { 1, 2, 3 }, column, ref mirrored);
            Assert.Equal(new float[] { 3, 2, 1 }, mirrored);
        }
    }
}
