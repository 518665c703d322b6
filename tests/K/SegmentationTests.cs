using System.Linq;
using K;
using Xunit;

namespace Tests
{
    public class SegmentationTests
    {
        static int[] Row(int[] volume, Data data, int j, int k)
        {
            return Enumerable.Range(0, data.width).Select(i => volume[Data.p(i, j, k, data)]).ToArray();
        }

        [Fact]
        public void ThresholdEdgeAndLabellingFindConnectedAreas()
        {
            Data data = KTest.NewData(3, 1, 1);
            data.max = 2000;
            int[] area = new int[3];
            Seek.AreaHigherThreshold(new float[] { 799, 800, 801 }, 40, data, ref area);
            Assert.Equal(new[] { 0, 0, 1 }, area);

            // A 3x3 square in the middle slice of 5x5x3 has an edge of 8 voxels around its centre.
            Data cube = KTest.NewData(5, 5, 3);
            float[] square = new float[75];
            for (int j = 1; j <= 3; j++)
                for (int i = 1; i <= 3; i++)
                    square[Data.p(i, j, 1, cube)] = 1;
            int[] edge = new int[75];
            Seek.Edge(square, cube, ref edge);
            Assert.Equal(8, edge.Sum());
            Assert.Equal(0, edge[Data.p(2, 2, 1, cube)]);
            Assert.Equal(1, edge[Data.p(3, 2, 1, cube)]);

            // Two blobs in one row; the fill from the first stays in it.
            Data line = KTest.NewData(9, 3, 3);
            int[] blobs = new int[81];
            foreach (int i in new[] { 1, 2, 3, 5, 6 }) blobs[Data.p(i, 1, 1, line)] = 1;
            int[] labelled = new int[81];
            Seek.Labelling(blobs, new K.Point { i = 2, j = 1, k = 1 }, line, ref labelled);
            Assert.Equal(new[] { 0, 1, 1, 1, 0, 0, 0, 0, 0 }, Row(labelled, line, 1, 1));
            Assert.Equal(3, labelled.Sum());
        }

        [Fact]
        public void OneRoiIsSplitAtTheFirstCutThatSeparatesIt()
        {
            // Row 1 of slices 0..3: two bright pairs joined by a 600 bridge under a max of 1000.
            // Slice 4 holds one piece of 700, which never splits and is gone above a cut of 700.
            Data data = KTest.NewData(7, 3, 5);
            float[] image = new float[105];
            for (int k = 0; k < 5; k++)
            {
                float[] row = k < 4 ? new float[] { 0, 1000, 1000, 600, 1000, 1000, 0 } : new float[] { 0, 700, 700, 700, 700, 700, 0 };
                for (int i = 0; i < 7; i++) image[Data.p(i, 1, k, data)] = row[i];
            }
            int[] roi = Enumerable.Repeat(1, 105).ToArray();
            int[] divided = Enumerable.Repeat(9, 105).ToArray();
            Seek.SetTwoROIformOneROI(image, roi, 2, data, ref divided);
            for (int k = 0; k < 4; k++)
                Assert.Equal(new[] { 0, 1, 1, 0, 1, 1, 0 }, Row(divided, data, 1, k));
            Assert.Equal(Enumerable.Repeat(9, 7), Row(divided, data, 1, 4));
        }

        [Fact]
        public void TwoRoisGrowUnderASharedFallingCut()
        {
            // Inner row of 9x3x3: roi1 at column 2 (100), roi2 at column 6 (60); the shared cut
            // starts at their mean 80 and falls. 90 joins roi1 at once, 40 and 30 join roi2 later,
            // the dark gap at column 4 never.
            Data data = KTest.NewData(9, 3, 3);
            float[] image = new float[81];
            float[] row = { 0, 0, 100, 90, 0, 40, 60, 30, 0 };
            for (int i = 0; i < 9; i++) image[Data.p(i, 1, 1, data)] = row[i];
            int[] roi1 = new int[81];
            int[] roi2 = new int[81];
            roi1[Data.p(2, 1, 1, data)] = 1;
            roi2[Data.p(6, 1, 1, data)] = 1;
            Seek.EnlargeTwoROI(image, roi1, roi2, data, out int[] out1, out int[] out2);
            Assert.Equal(new[] { 0, 0, 1, 1, 0, 0, 0, 0, 0 }, Row(out1, data, 1, 1));
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 1, 1, 0 }, Row(out2, data, 1, 1));
        }

        [Fact]
        public void EdgeIsEnlargedToADiscOfRadiusR()
        {
            Data data = KTest.NewData(9, 9, 1);
            int[] edge = new int[81];
            edge[Data.p(4, 4, 0, data)] = 1;
            int[] roi = new int[81];
            ROI.EnlargeEdge(edge, 3, new HeartPoint(1), data, ref roi);
            // Offsets with m*m + n*n < 9: the 5x5 square around the voxel.
            Assert.Equal(25, roi.Sum());
            Assert.Equal(1, roi[Data.p(6, 6, 0, data)]);
            Assert.Equal(0, roi[Data.p(7, 4, 0, data)]);
        }

        [Fact]
        public void RvRoiIsTrimmedAlongTheTrimPoints()
        {
            // 64x64 slices; only slice 1 lies between apex and base. Its trim points come out one
            // past the given ones: trim1 (41, 21) and trim2 (21, 41).
            Data data = KTest.NewData(64, 64, 3);
            HeartPoint hp = new HeartPoint(3);
            hp.apexk = hp.basek = 1;
            hp.tapex1 = new K.Point { i = 40, j = 20, k = 1 };
            hp.tbase1 = new K.Point { i = 40, j = 20, k = 1 };
            hp.tapex2 = new K.Point { i = 20, j = 40, k = 1 };
            hp.tbase2 = new K.Point { i = 20, j = 40, k = 1 };
            int[] roi = Enumerable.Repeat(1, 64 * 64 * 3).ToArray();
            int[] troi = new int[roi.Length];
            ROI.TrimRVROI(roi, hp, data, ref troi);

            Assert.Equal(new[] { 41, 21, 21, 41 }, new[] { hp.trim1[1].i, hp.trim1[1].j, hp.trim2[1].i, hp.trim2[1].j });
            Assert.Equal(new[] { 0, 0 }, new[] { hp.trim1[0].i, hp.center[2].j });
            // The centre is the first column right of trim2 as far from trim2 as from trim1.
            Assert.Equal(new[] { 41, 41 }, new[] { hp.center[1].i, hp.center[1].j });
            // Kept: left of and above the trim points, except the wedge right of the trim2-trim1 line.
            Assert.Equal(1, troi[Data.p(5, 5, 1, data)]);
            Assert.Equal(1, troi[Data.p(22, 30, 1, data)]);
            Assert.Equal(0, troi[Data.p(30, 40, 1, data)]);
            Assert.Equal(0, troi[Data.p(50, 10, 1, data)]);
            Assert.Equal(0, troi[Data.p(5, 5, 0, data)]);

            // trim1 (55, 1) lies far above trim2 (50, 60): no column up to 63 is far enough, so
            // the centre falls back to column 63 on trim2's row.
            hp.tapex1 = hp.tbase1 = new K.Point { i = 54, j = 0, k = 1 };
            hp.tapex2 = hp.tbase2 = new K.Point { i = 49, j = 59, k = 1 };
            ROI.TrimRVROI(roi, hp, data, ref troi);
            Assert.Equal(new[] { 63, 60 }, new[] { hp.center[1].i, hp.center[1].j });
        }

        [Fact]
        public void RvRoiIsCutPerThirdAndLabelledBySector()
        {
            // Slices 0..5 in thirds 0-1, 2-3, 4-5; each keeps voxels above half of its own maximum.
            Data data = KTest.NewData(2, 1, 6);
            float[] image = { 100, 40, 80, 60, 200, 90, 10, 120, 50, 30, 40, 26 };
            int[] roi = Enumerable.Repeat(1, 12).ToArray();
            roi[1] = 0;
            HeartPoint hp = new HeartPoint(6);
            hp.apexk = 0;
            hp.basek = 5;
            int[] cut = new int[12];
            ROI.SetThreshold(image, roi, 50, hp, data, ref cut);
            Assert.Equal(new[] { 1, 0, 1, 1, 1, 0, 0, 1, 1, 1, 1, 1 }, cut);

            // Three 9x9 slices, one a third; centre (4, 4) with trim1 row 0 and trim2 column 0.
            Data rv = KTest.NewData(9, 9, 3);
            hp = new HeartPoint(3);
            hp.apexk = 0;
            hp.basek = 2;
            foreach (K.Point center in hp.center) { center.i = 4; center.j = 4; }
            int[] rroi = new int[243];
            ROI.SetRVRegionalROI(Enumerable.Repeat(1, 243).ToArray(), hp, rv, ref rroi);
            Assert.Equal(11, rroi[Data.p(7, 7, 0, rv)]);
            Assert.Equal(new[] { 21, 22, 0 }, new[] { rroi[Data.p(3, 0, 1, rv)], rroi[Data.p(1, 3, 1, rv)], rroi[Data.p(6, 2, 1, rv)] });
            Assert.Equal(new[] { 31, 32, 33 }, new[] { rroi[Data.p(3, 0, 2, rv)], rroi[Data.p(2, 2, 2, rv)], rroi[Data.p(1, 3, 2, rv)] });
        }

        [Fact]
        public void ConicRoiIsARingOfTheMedianRadius()
        {
            // Row 10 of each slice is 100 up to its radius from the centre (10, 10): 12, 3 and 10.
            Data data = KTest.NewData(32, 21, 3);
            float[] image = new float[32 * 21 * 3];
            int[] radius = { 12, 3, 10 };
            for (int k = 0; k < 3; k++)
                for (int i = 10; i < 10 + radius[k]; i++)
                    image[Data.p(i, 10, k, data)] = 100;
            HeartPoint hp = new HeartPoint(3);
            hp.apexk = 0;
            hp.basek = 2;
            foreach (K.Point center in hp.center) { center.i = 10; center.j = 10; }
            int[] croi = new int[image.Length];
            ROI.SetConicROI(image, 500, hp, data, ref croi);
            // Slice 1 takes the median radius 10: a ring from 2 to 10 around the centre.
            Assert.Equal(new[] { 0, 0, 1, 1, 1, 0 }, new[] { 0, 1, 2, 5, 9, 10 }.Select(d => croi[Data.p(10 + d, 10, 1, data)]));
            // Slice 0 keeps its radius 12: a ring from 4 to 12.
            Assert.Equal(new[] { 0, 1, 1, 0 }, new[] { 3, 4, 11, 12 }.Select(d => croi[Data.p(10 + d, 10, 0, data)]));
        }

        [Fact]
        public void RoiIsCutUnderTheLineThroughTwoTrimPoints()
        {
            // The line through (0, 1) and (4, 3) keeps, in row j, the slices below j/2 + 1.5.
            Data data = KTest.NewData(2, 5, 4);
            HeartPoint hp = new HeartPoint(2);
            hp.trim1[0] = new K.Point { i = 0, j = 1 };
            hp.trim1[1] = new K.Point { i = 4, j = 3 };
            int[] inroi = Enumerable.Repeat(2, 40).ToArray();
            inroi[Data.p(1, 4, 1, data)] = 0;
            int[] outroi = K.File.CutUnderArea(inroi, hp, data, new int[40]);
            Assert.Equal(new[] { 1, 0, 0, 0 }, Enumerable.Range(0, 4).Select(k => outroi[Data.p(0, 0, k, data)]));
            Assert.Equal(new[] { 1, 1, 0, 0 }, Enumerable.Range(0, 4).Select(k => outroi[Data.p(1, 2, k, data)]));
            Assert.Equal(new[] { 1, 0, 1, 0 }, Enumerable.Range(0, 4).Select(k => outroi[Data.p(1, 4, k, data)]));
        }
    }
}
