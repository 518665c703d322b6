/*
 * Builds a uniform study with a left-ventricle mask and landmark points, divides the mask into
 * regional ROIs, and has Seek write the maximum SUV of each region to text files in data.dir.
 * Disp.PolarMAP and PolarMAPX then draw from data and a scale alone, so each test must run the ROI
 * setter, then Seek, then the drawing call, in that order. As every voxel is 2.5 and the SUV
 * equals the value, each region that gets voxels reports 2.5, and each one that gets none reports
 * 0.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using K;
using Xunit;

namespace Tests
{
    public class PolarMapTests
    {
        /// <summary>
        /// A 16x16 study of uniform value 2.5 with the whole of slices 1..basek as left ventricle
        /// around (8, 8). Dose 1000 Bq, weight 1 kg and no delay make the SUV the value itself.
        /// </summary>
        static void Study(int slices, int basek, out Data data, out float[] image, out int[] roi, out HeartPoint hp)
        {
            data = KTest.NewData(16, 16, slices);
            data.vn = 1;
            // A fresh folder per study, because Seek writes its result files into data.dir.
            data.dir = KTest.NewFolder();
            data.RI.dosage = 1000;
            data.RI.halflife = 6586.2;
            data.patient.weight = 1;
            image = Enumerable.Repeat(2.5f, 16 * 16 * slices).ToArray();
            roi = new int[16 * 16 * slices];
            // Indices 256 to 256 * (basek + 1) - 1 span slices 1 to basek; slice 0 and any slice
            // past basek stay 0. With 9 slices and basek 7, slice 8 is unmarked.
            for (int n = 16 * 16; n < 16 * 16 * (basek + 1); n++) roi[n] = 1;
            hp = new HeartPoint(slices);
            hp.apexk = 1;
            hp.basek = basek;
            // Every slice gets the centre (8, 8), so the sectors are laid out the same in each
            // slice.
            foreach (K.Point center in hp.center) { center.i = 8; center.j = 8; }
            // The two points sit at (5, 5) and (5, 11), three rows either side of the centre row 8
            // on the same column.
            hp.asep = new K.Point { i = 5, j = 5, k = 5 };
            hp.isep = new K.Point { i = 5, j = 11, k = 5 };
        }

        [Fact]
        public void RegionalSuvIsWrittenAndDrawnAsAPolarMap()
        {
            Study(9, 7, out Data data, out float[] image, out int[] roi, out HeartPoint hp);
            // One full-volume mask per area number 0 to 39.
            int[,] rroi = new int[40, image.Length];
            ROI.SetLVRegionalROI(roi, hp, data, ref rroi);
            // Slices 1-2 apical (10), 3-4 basal (11-14), 5-6 and 7 in six sectors (21-26, 31-36).
            Assert.Equal(1, rroi[10, Data.p(3, 3, 1, data)]);
            Assert.Equal(1, rroi[11, Data.p(8, 2, 3, data)]);
            Assert.Equal(1, rroi[12, Data.p(2, 8, 4, data)]);
            Assert.Equal(1, rroi[26, Data.p(14, 8, 5, data)]);
            Assert.Equal(1, rroi[33, Data.p(3, 10, 7, data)]);

            Seek.MaxSUVinROI(image, rroi, data);
            string[] suv = System.IO.File.ReadAllLines(Path.Combine(data.dir, "rSUV"));
            // One line per area 1 to 39, area n on line n - 1 of the array.
            Assert.Equal(39, suv.Length);
            for (int area = 1; area < 40; area++)
            {
                // Only areas 10 to 14, 21 to 26 and 31 to 36 get voxels: 5 + 6 + 6 = 17, the line
                // count of the .xls file.
                bool drawn = area >= 10 && area <= 14 || area >= 21 && area <= 26 || area >= 31 && area <= 36;
                Assert.Equal(drawn ? 2.5 : 0, double.Parse(suv[area - 1]));
            }
            string[] xls = System.IO.File.ReadAllLines(Path.Combine(data.dir, "rSUV.xls"));
            Assert.Equal(17, xls.Length);
            // Each .xls line is area, a tab, then its SUV, and lists only the 17 areas that have
            // voxels.
            Assert.Equal("10\t2.5", xls[0]);
            Assert.Equal("36\t2.5", xls[16]);

            // Scaled by the caller's max 5, every area is colour 127 of the gray table.
            PictureBox picbox = new PictureBox();
            // With flg 0 the scale is the given 5: 2.5 / 5 * 255 = 127.5, drawn as gray 127.
            Disp.PolarMAP(data, 0, 5, picbox);
            Assert.Equal(KTest.Gray(255), KTest.Pixel(picbox, 10, 50));
            Assert.Equal(KTest.Gray(0), KTest.Pixel(picbox, 29, 305));
            Assert.Equal(KTest.Gray(127), KTest.Pixel(picbox, 500, 150));
            Assert.Equal(KTest.Gray(127), KTest.Pixel(picbox, 475, 150));
            Assert.Equal(KTest.Gray(127), KTest.Pixel(picbox, 500, 65));

            // flg 1 scales by the largest value in the file: every ring is 255.
            Disp.PolarMAP(data, 1, 5, picbox);
            Assert.Equal(KTest.Gray(255), KTest.Pixel(picbox, 300, 150));
            Assert.Equal(KTest.Gray(255), KTest.Pixel(picbox, 275, 150));
            Assert.Equal(KTest.Gray(255), KTest.Pixel(picbox, 360, 150));
            Assert.Equal(KTest.Gray(255), KTest.Pixel(picbox, 300, 65));
        }

        [Fact]
        public void FineRegionalSuvIsWrittenAndDrawnAsAPolarMap()
        {
            Study(14, 12, out Data data, out float[] image, out int[] roi, out HeartPoint hp);
            // Passed as null; the setter allocates the array through ref.
            int[,,] rroix = null;
            ROI.SetLVXRegionalROI(roi, hp, data, ref rroix);
            // Group 0 is slices 1-2, groups 1..8 one slice more each, group 9 slice 12.
            Assert.Equal(1, rroix[0, 1, Data.p(8, 2, 1, data)]);
            Assert.Equal(1, rroix[1, 3, Data.p(2, 7, 4, data)]);
            Assert.Equal(1, rroix[9, 10, Data.p(8, 14, 12, data)]);

            Seek.MaxSUVinROIX(image, rroix, data);
            string[] suv = System.IO.File.ReadAllLines(Path.Combine(data.dir, "rxSUV"));
            // Ten groups of 19 lines, one per sector number 1 to 19 whether or not the group uses
            // it.
            Assert.Equal(190, suv.Length);
            // Line area1*19 + area2 - 1: group 0 has 4 sectors, groups 1-3 have 12, groups 4-9 have 18.
            Assert.Equal(new[] { 2.5, 0, 2.5, 0, 2.5, 0 },
                new[] { 4, 5, 19 + 12, 19 + 13, 9 * 19 + 18, 9 * 19 + 19 }.Select(line => double.Parse(suv[line - 1])));
            // 4 + 36 + 108 = 148 lines, one per sector that exists.
            Assert.Equal(4 + 3 * 12 + 6 * 18, System.IO.File.ReadAllLines(Path.Combine(data.dir, "rxSUV.xls")).Length);

            PictureBox picbox = new PictureBox();
            Disp.PolarMAPX(data, 0, 5, picbox);
            Assert.Equal(KTest.Gray(127), KTest.Pixel(picbox, 500, 145));
            Assert.Equal(KTest.Gray(127), KTest.Pixel(picbox, 500, 55));
            Assert.Equal(KTest.Gray(127), KTest.Pixel(picbox, 412, 150));
        }
    }
}
