/*
 * Tests K's Seek and File routines on image series stored as consecutive blocks of width × height
 * × slices voxels. Voxels are addressed through Data.p, and block b starts at b times the block
 * size. The tests cover the blood point search, the frame mean, early-minus-delayed subtraction,
 * the regional curve files written next to data.filename, and one-sided projection.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using K;
using Xunit;

namespace Tests
{
    public class BloodPoolTests
    {
        [Fact]
        public void BloodPointIsTheBrightestCubeOfThePeakFrames()
        {
            // 7x5x5 with 6 frame blocks. Early minus delayed is 1 on the cube around (3, 2, 2).
            // Blocks 2-4 hold a single voxel of 270 at (1, 2, 2) and a cube of 20 around (5, 2, 2).
            Data data = KTest.NewData(7, 5, 5, 6);
            data.vn = 1;
            float[] early = new float[175];
            float[] delayed = new float[175];
            // One block is 7 × 5 × 5 = 175 voxels, and there are 6 blocks.
            float[] series = new float[175 * 6];
            for (int z = 1; z <= 3; z++)
                for (int y = 1; y <= 3; y++)
                {
                    for (int x = 2; x <= 4; x++) early[Data.p(x, y, z, data)] = 1;
                    for (int x = 4; x <= 6; x++)
                        for (int block = 2; block <= 4; block++) series[Data.p(x, y, z, data) + block * 175] = 20;
                }
            for (int block = 2; block <= 4; block++) series[Data.p(1, 2, 2, data) + block * 175] = 270;

            K.Point point = new K.Point();
            Seek.MaxBloodPoint(series, early, delayed, data, point);
            // Frame 3 (blocks 2-4) beats frame 4 (blocks 3-5); the 20 cube, mean 20, beats the
            // single voxel, mean 10 over its cube.
            Assert.Equal(3, point.frame);
            // The point is the centre of the 20 cube, given in i, j, k order.
            Assert.Equal(new[] { 5, 2, 2 }, new[] { point.i, point.j, point.k });
            Assert.Equal(20 + 13.5f, point.count, 3);
        }

        [Fact]
        public void FrameMeanAndBloodPoolSubtraction()
        {
            Data data = KTest.NewData(3, 3, 3, 3);
            data.vn = 1;
            float[] series = new float[81];
            // Blocks 0, 1 and 2 hold constant images of 1, 4 and 10.
            for (int n = 0; n < 27; n++) { series[n] = 1; series[27 + n] = 4; series[54 + n] = 10; }
            float[] mean = new float[27];
            // Arguments 2 and 3 select the blocks holding 4 and 10, so every voxel of the mean is
            // (4 + 10) / 2 = 7.
            K.File.GetFrameImage(series, 2, 3, data, ref mean);
            Assert.All(mean, v => Assert.Equal(7, v, 4));

            // The delayed blood pool mean is 6 and bp.count 3: early counts twice.
            float[] early = Enumerable.Range(0, 27).Select(n => (float)n).ToArray();
            float[] delayed = Enumerable.Repeat(6f, 27).ToArray();
            float[] sub = new float[27];
            K.File.GetSubImage(early, delayed, new K.Point { i = 1, j = 1, k = 1, count = 3 }, data, ref sub);
            // Voxel 0 keeps the delayed 6, and voxel 26 gives 6 − 2 × 26 = −46.
            Assert.Equal(6, sub[0]);
            Assert.Equal(6 - 2 * 26, sub[26]);
        }

        [Fact]
        public void RegionalCurvesAverageTheVoxelsOfEachLabel()
        {
            // 3 wide, 2 high, 4 slices, 2 frames in blocks 1 and 2: voxel value 100f + 10z + 3y + x.
            Data data = KTest.NewData(3, 2, 4, 2);
            data.vn = 0;
            // A fresh folder, so the study's output files such as studyLV.prn are written there
            // and read back below.
            data.filename = Path.Combine(KTest.NewFolder(), "study");
            // Twenty-four voxels per block and three blocks; block 0 stays zero, and blocks 1 and
            // 2 carry the two frames.
            float[] series = new float[24 * 3];
            for (int f = 1; f <= 2; f++)
                for (int z = 0; z < 4; z++)
                    for (int y = 0; y < 2; y++)
                        for (int x = 0; x < 3; x++)
                            series[Data.p(x, y, z, data) + f * 24] = 100 * f + 10 * z + 3 * y + x;
            int[] rroi = new int[24];
            rroi[Data.p(0, 0, 1, data)] = 2;
            rroi[Data.p(1, 1, 3, data)] = 2;
            rroi[Data.p(2, 1, 0, data)] = 5;
            HeartPoint hp = new HeartPoint(4) { apexk = 1, basek = 3 };
            K.File.SaveRegionalROI(series, rroi, 0, hp, new K.Point { i = 1, j = 0, k = 2 }, data);

            double[] curves = System.IO.File.ReadAllLines(data.filename + "LV.prn").Select(line => double.Parse(line, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(80, curves.Length);
            // Label 2: (110 + 134) / 2; label 5: 105; row 1: the mean of all three; row 0: the blood point.
            Assert.Equal(new double[] { 122, 222, 105, 205 }, new[] { curves[2 * 2], curves[2 * 2 + 1], curves[5 * 2], curves[5 * 2 + 1] });
            Assert.Equal(new double[] { 121, 221 }, new[] { curves[0], curves[1] });
            // For the first frame that mean is 349 / 3 ≈ 116.33.
            Assert.Equal((110 + 134 + 105) / 3.0, curves[2], 3);
            // LLV holds the blood point curve as integers, and WLV holds one line per frame; the
            // apex and base files hold hp's slices.
            Assert.Equal(new[] { "121", "221" }, System.IO.File.ReadAllLines(data.filename + "LLV.prn"));
            Assert.Equal(2, System.IO.File.ReadAllLines(data.filename + "WLV.prn").Length);
            Assert.Equal(new[] { "1" }, System.IO.File.ReadAllLines(data.filename + "LVapexk.prn"));
            Assert.Equal(new[] { "3" }, System.IO.File.ReadAllLines(data.filename + "LVbasek.prn"));
            // The first 12 bytes are voxels 0–11 of the label map, slices 0 and 1: (2, 1, 0) is
            // index 5 with label 5, and (0, 0, 1) is index 6 with label 2.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 5, 2, 0, 0, 0, 0, 0 }, System.IO.File.ReadAllBytes(data.filename + "LVROI").Take(12));
        }

        [Fact]
        public void OneSideProjectionAveragesTheColumnsBesideTheTrimPoint()
        {
            Data data = KTest.NewData(4, 1, 1, 1);
            // Block 0 is zero, and block 1 holds the columns 1, 2, 3 and 7.
            int[] series = { 0, 0, 0, 0, 1, 2, 3, 7 };
            HeartPoint hp = new HeartPoint(1);
            hp.trim1[0].i = 1;
            // Index 1 is block 1. With the trim at column 1, side L averages columns 2 and 3 to (3
            // + 7) / 2 = 5, and side R takes column 0, which is 1.
            Assert.Equal(5, K.File.GetOneSideProjImage(series, "L", hp, data, new int[2])[1]);
            Assert.Equal(1, K.File.GetOneSideProjImage(series, "R", hp, data, new int[2])[1]);
            // No column lies right of the last one.
            hp.trim1[0].i = 3;
            // With nothing to average, the block's value stays at 0.
            Assert.Equal(0, K.File.GetOneSideProjImage(series, "L", hp, data, new int[2])[1]);
        }
    }
}
