using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using K;
using Xunit;

namespace Tests
{
    public class DisplayTests
    {
        // Four 2x2 slices on a 0..255 scale, so each value is its own gray level. Voxel (i, j, k)
        // is 40k + 10j + 5i + 20, except the last slice, which holds -7 and 300 beyond the scale.
        static readonly float[] volume = {
            20, 25, 30, 35,
            60, 65, 70, 75,
            100, 105, 110, 115,
            -7, 145, 150, 300 };

        static Data Study()
        {
            Data data = KTest.NewData(2, 2, 4);
            data.min = 0;
            data.max = 255;
            data.xn = 2;
            data.yn = 2;
            return data;
        }

        static int[] Mask(params int[] voxelsAndValues)
        {
            int[] roi = new int[16];
            for (int n = 0; n < voxelsAndValues.Length; n += 2)
                roi[voxelsAndValues[n]] = voxelsAndValues[n + 1];
            return roi;
        }

        [Fact]
        public void GrayDisplaysPlaceEachSliceAndClampToTheScale()
        {
            Data data = Study();
            PictureBox picbox = new PictureBox();

            Disp.Image(volume, 2, picbox, data);
            Assert.Equal(KTest.Gray(105), KTest.Pixel(picbox, 1, 0));
            Assert.Equal(KTest.Gray(110), KTest.Pixel(picbox, 0, 1));

            Disp.Image2(volume, 3, picbox, data);
            Assert.Equal(new Size(4, 4), picbox.Image.Size);
            Assert.Equal(KTest.Gray(0), KTest.Pixel(picbox, 1, 1));
            Assert.Equal(KTest.Gray(145), KTest.Pixel(picbox, 2, 0));
            Assert.Equal(KTest.Gray(255), KTest.Pixel(picbox, 3, 3));

            // Slice k is the tile in column k % 2, row k / 2.
            Disp.Images(volume, picbox, data);
            Assert.Equal(KTest.Gray(65), KTest.Pixel(picbox, 3, 0));
            Assert.Equal(KTest.Gray(110), KTest.Pixel(picbox, 0, 3));
            Assert.Equal(KTest.Gray(255), KTest.Pixel(picbox, 3, 3));

            // One tile per column x of a cube, slice across and y down.
            Data cube = Study();
            cube.slice = 2;
            cube.yn = 1;
            Disp.ImagesS(volume, picbox, cube);
            Assert.Equal(KTest.Gray(65), KTest.Pixel(picbox, 3, 0));
            Assert.Equal(KTest.Gray(30), KTest.Pixel(picbox, 0, 1));

            // Slices 1..3 enlarged 2x, two cells of 4x4 a row.
            data.xn = 4;
            data.yn = 4;
            Disp.Images2(volume, 1, 3, picbox, data);
            Assert.Equal(KTest.Gray(60), KTest.Pixel(picbox, 1, 1));
            Assert.Equal(KTest.Gray(105), KTest.Pixel(picbox, 7, 0));
            Assert.Equal(KTest.Gray(150), KTest.Pixel(picbox, 1, 7));
        }

        [Fact]
        public void RoiDisplaysTintTheMarkedVoxels()
        {
            Data data = Study();
            PictureBox picbox = new PictureBox();

            // Marked gray is compressed by 205/255 and 50 is added to red: 100 gives (130, 80, 80).
            Disp.ImagesROI(volume, Mask(8, 1, 9, 2, 15, 1), picbox, data);
            Assert.Equal(Color.FromArgb(130, 80, 80), KTest.Pixel(picbox, 0, 2));
            Assert.Equal(KTest.Gray(105), KTest.Pixel(picbox, 1, 2));
            Assert.Equal(Color.FromArgb(255, 205, 205), KTest.Pixel(picbox, 3, 3));

            // The second mask is blue and wins where both mark a voxel.
            Disp.ImagesROI(volume, Mask(8, 1, 9, 1), Mask(9, 1), picbox, data);
            Assert.Equal(Color.FromArgb(130, 80, 80), KTest.Pixel(picbox, 0, 2));
            Assert.Equal(Color.FromArgb(84, 84, 134), KTest.Pixel(picbox, 1, 2));

            // Any nonzero value marks, with a tint of 80 on a gray compressed by 175/255.
            Disp.TwoROI(volume, Mask(8, 3), Mask(9, 1), picbox, data);
            Assert.Equal(Color.FromArgb(148, 68, 68), KTest.Pixel(picbox, 0, 2));
            Assert.Equal(Color.FromArgb(72, 72, 152), KTest.Pixel(picbox, 1, 2));

            // Label n adds 20 * ((n-1) % 4) to red, 20 * ((n-1) / 4 % 4) to blue, 20 * ((n-1) / 16 % 4) to green.
            int[,] labels = new int[1, 16];
            labels[0, 8] = 7;
            labels[0, 9] = 1;
            labels[0, 10] = 20;
            labels[0, 11] = 70;
            Disp.ImagesColorROI(volume, labels, picbox, data);
            Assert.Equal(Color.FromArgb(108, 68, 88), KTest.Pixel(picbox, 0, 2));
            Assert.Equal(KTest.Gray(72), KTest.Pixel(picbox, 1, 2));
            Assert.Equal(Color.FromArgb(135, 95, 75), KTest.Pixel(picbox, 0, 3));
            Assert.Equal(Color.FromArgb(98, 78, 98), KTest.Pixel(picbox, 1, 3));

            data.xn = 4;
            data.yn = 4;
            Disp.ImagesROI2(volume, Mask(8, 1), 1, 3, picbox, data);
            Assert.Equal(Color.FromArgb(130, 80, 80), KTest.Pixel(picbox, 5, 1));
            Assert.Equal(KTest.Gray(105), KTest.Pixel(picbox, 6, 0));

            Disp.ImagesEdge2(volume, Mask(5, 1), 1, 3, picbox, data);
            Assert.Equal(Color.FromArgb(255, 0, 0), KTest.Pixel(picbox, 3, 1));
            Assert.Equal(KTest.Gray(60), KTest.Pixel(picbox, 0, 0));

            // Frame 1 is the second block of a series; cell n shows its slice n.
            float[] frames = new float[32];
            volume.CopyTo(frames, 16);
            int[] roi = new int[32];
            roi[16 + 7] = 1;
            data.xn = 2;
            data.yn = 1;
            Disp.FrameROI(frames, roi, 1, picbox, data);
            Assert.Equal(KTest.Gray(20), KTest.Pixel(picbox, 0, 0));
            Assert.Equal(Color.FromArgb(131, 51, 51), KTest.Pixel(picbox, 3, 1));
        }

        [Fact]
        public void PhaseMapTintsBrightVoxelsByTheirPeakFrame()
        {
            // Height 2, 2 slices, frames 0..3 of height*slice values each.
            Data data = KTest.NewData(1, 2, 2, 3);
            data.min = 0;
            float[] image = {
                0, 0, 0, 0,
                200, 150, 60, 130,
                100, 250, 70, 20,
                50, 100, 80, 10 };
            PictureBox picbox = new PictureBox();
            Disp.PhaseROI(image, 2, picbox, data);
            // Frame 1 on a scale up to 250: 200 is 204, blue as it peaks before frame 2.
            Assert.Equal(Color.FromArgb(164, 164, 214), KTest.Pixel(picbox, 0, 0));
            Assert.Equal(Color.FromArgb(173, 123, 123), KTest.Pixel(picbox, 1, 0));
            Assert.Equal(KTest.Gray(61), KTest.Pixel(picbox, 0, 1));
            Assert.Equal(Color.FromArgb(106, 106, 156), KTest.Pixel(picbox, 1, 1));
        }

        [Fact]
        public void DrawMarksThePictureBoxOnScreen()
        {
            Form form = new Form();
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new System.Drawing.Point(50, 50);
            PictureBox picbox = new PictureBox();
            picbox.Size = new Size(40, 40);
            picbox.BackColor = Color.Black;
            form.Controls.Add(picbox);
            form.Show();
            for (int n = 0; n < 20; n++) { Application.DoEvents(); Thread.Sleep(10); }

            Data data = KTest.NewData(1, 1, 1, 2);
            Draw.Closs(10, 10, picbox);
            Draw.Line(new K.Point { i = 2, j = 30 }, new K.Point { i = 20, j = 30 }, picbox);
            // Counts 5 and 10 of 10 give a line from (10, 10) to (20, 20) in the 20x20 plot area.
            Draw.EFline(new[] { 0, 5, 10 }, data, picbox);
            Application.DoEvents();

            Bitmap shot = new Bitmap(40, 40);
            using (Graphics g = Graphics.FromImage(shot))
                g.CopyFromScreen(picbox.PointToScreen(System.Drawing.Point.Empty), System.Drawing.Point.Empty, shot.Size);
            form.Close();

            Color yellow = Color.FromArgb(255, 255, 0);
            Assert.Equal(yellow, shot.GetPixel(8, 10));
            Assert.Equal(yellow, shot.GetPixel(10, 12));
            Assert.Equal(Color.FromArgb(0, 0, 0), shot.GetPixel(13, 10));
            Assert.Equal(Color.FromArgb(0, 0, 0), shot.GetPixel(12, 8));
            Assert.Equal(yellow, shot.GetPixel(15, 30));
            Assert.Equal(Color.FromArgb(255, 0, 0), shot.GetPixel(15, 15));
            Assert.Equal(Color.FromArgb(0, 0, 0), shot.GetPixel(15, 25));
        }
    }
}
