/*
 * Tests Filter.BitmapPlus, which wraps a Bitmap reachable as _bmp. Pixels set between BeginAccess
 * and EndAccess must land in that bitmap. DrawLine must mark the same pixels whichever endpoint it
 * is given first.
 */
using System.Drawing;
using System.Linq;
using Xunit;

namespace Tests
{
    public class BitmapPlusTests
    {
        /// <summary>
        /// Lists the pixels whose red channel is 255 as "x,y", row by row, so expected strings are
        /// ordered by y and then by x; untouched pixels of a new Bitmap are zero and never appear.
        /// </summary>
        static string Marked(Filter.BitmapPlus bmp)
        {
            return string.Join(" ", Enumerable.Range(0, bmp._bmp.Height).SelectMany(y => Enumerable.Range(0, bmp._bmp.Width)
                .Where(x => bmp._bmp.GetPixel(x, y).R == 255).Select(x => x + "," + y)));
        }

        [Fact]
        public void LockedPixelsAreReadAndWrittenInPlace()
        {
            Filter.BitmapPlus bmp = new Filter.BitmapPlus(3, 2);
            bmp.BeginAccess();
            bmp.SetPixel(2, 1, Color.FromArgb(10, 20, 30));
            Assert.Equal(Color.FromArgb(10, 20, 30), bmp.GetPixel(2, 1));
            bmp.EndAccess();
            // A second EndAccess must not throw, and reads afterwards still see the written
            // colour.
            bmp.EndAccess();
            Assert.Equal(Color.FromArgb(10, 20, 30), bmp.GetPixel(2, 1));
            Assert.Equal(Color.FromArgb(10, 20, 30), bmp._bmp.GetPixel(2, 1));
        }

        [Fact]
        public void LinesAreDrawnBetweenTheirPointsWhicheverComesFirst()
        {
            Filter.BitmapPlus bmp = new Filter.BitmapPlus(new Bitmap(5, 4));
            bmp.BeginAccess();
            // From (0, 0) to (4, 2): one pixel a column and one a row of the slope 1/2.
            bmp.DrawLine(0, 0, 4, 2, Color.Red);
            bmp.EndAccess();
            // At x 1 and 3 the line is halfway between rows, and the pixel goes to the
            // lower-numbered row, 0 and 1.
            Assert.Equal("0,0 1,0 2,1 3,1 4,2", Marked(bmp));

            bmp = new Filter.BitmapPlus(new Bitmap(5, 4));
            bmp.BeginAccess();
            // The same line from its end, and one falling to the right from (0, 3) to (3, 0).
            bmp.DrawLine(4, 2, 0, 0, Color.Red);
            bmp.DrawLine(0, 3, 3, 0, Color.Red);
            bmp.EndAccess();
            // Reversed, the first line gives the same five pixels; the falling line adds 3,0 2,1
            // 1,2 0,3, merged here in row order.
            Assert.Equal("0,0 1,0 3,0 2,1 3,1 1,2 4,2 0,3", Marked(bmp));

            bmp = new Filter.BitmapPlus(5, 4);
            bmp.BeginAccess();
            // Through points: vertical, right to left, and from lower right to upper left.
            bmp.DrawLine(new System.Drawing.Point(3, 1), new System.Drawing.Point(3, 3), Color.Red);
            bmp.DrawLine(new System.Drawing.Point(1, 0), new System.Drawing.Point(0, 0), Color.Red);
            bmp.DrawLine(new System.Drawing.Point(2, 3), new System.Drawing.Point(0, 1), Color.Red);
            bmp.EndAccess();
            // Vertical gives 3,1 3,2 3,3, right to left gives 0,0 1,0, and the diagonal gives 0,1
            // 1,2 2,3.
            Assert.Equal("0,0 1,0 0,1 3,1 1,2 3,2 2,3 3,3", Marked(bmp));
        }
    }
}
