using System.Drawing;
using System.Windows.Forms;
using K;
using Xunit;

namespace Tests
{
    public class FusionTests
    {
        [Fact]
        public void TwoStudiesOfDifferentSpacingAreFusedOnTheCoarserGrid()
        {
            // Study 1: 2x2 pixels of 4 mm, 2 slices of 2 mm. Study 2: 4x4 pixels of 2 mm, 3 slices
            // of 4 mm. The common grid has 4 mm voxels: 2x2, and 4 mm deep, the shorter extent.
            Data data1 = KTest.NewData(2, 2, 2);
            data1.pixsize = new Data.Pos { x = 4, y = 4, z = 2 };
            Data data2 = KTest.NewData(4, 4, 3);
            data2.pixsize = new Data.Pos { x = 2, y = 2, z = 4 };
            float[] image1 = new float[8];
            for (int n = 0; n < 8; n++) image1[n] = 10 * (n + 1);
            float[] image2 = new float[48];
            for (int n = 0; n < 48; n++) image2[n] = n;

            K.File.Fusion(image1, data1, image2, data2, out float[] correct1, out float[] correct2, out Data cdata);
            Assert.Equal(new[] { 2, 2, 1 }, new[] { cdata.width, cdata.height, cdata.slice });
            Assert.Equal(new[] { 4.0, 4.0 }, new[] { cdata.pixsize.x, cdata.pixsize.z });
            Assert.Equal(new float[] { 10, 20, 30, 40, 0, 0, 0, 0 }, correct1);
            // Of two pixels that land in one cell the later wins: cell 1 holds pixel 2 of study 2.
            Assert.Equal(new float[] { 0, 2, 8, 10, 0, 0, 0, 0 }, correct2);

            // 60% of the range for study 1, the rest added to red for study 2.
            data1.min = 0;
            data1.max = 40;
            data2.min = 0;
            data2.max = 10;
            cdata.xn = 1;
            cdata.yn = 1;
            PictureBox picbox = new PictureBox();
            Disp.FusionImages(correct1, data1, correct2, data2, 60, picbox, cdata);
            Assert.Equal(Color.FromArgb(38, 38, 38), KTest.Pixel(picbox, 0, 0));
            Assert.Equal(Color.FromArgb(255, 153, 153), KTest.Pixel(picbox, 1, 1));
            Assert.Equal(Color.FromArgb(96, 76, 76), KTest.Pixel(picbox, 1, 0));

            // One slice of the two studies themselves, each read with its own width, enlarged 2x.
            Disp.FusionImage2(image1, data1, image2, data2, 0, 60, picbox, cdata);
            Assert.Equal(new Size(4, 4), picbox.Image.Size);
            Assert.Equal(Color.FromArgb(86, 76, 76), KTest.Pixel(picbox, 3, 1));
            Assert.Equal(Color.FromArgb(204, 153, 153), KTest.Pixel(picbox, 2, 3));
        }
    }
}
