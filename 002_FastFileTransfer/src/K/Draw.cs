/*
 * Paints straight onto a PictureBox through a short-lived Graphics object. It draws a small yellow
 * cross at a pixel, a yellow segment between two Point values, or a red polyline of per-frame
 * counts scaled to the box.
 */
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace K
{
    public class Draw
    {
        public static void Closs(int xp, int yp, PictureBox picbox)
        {
            Graphics g = picbox.CreateGraphics();
            // Each arm reaches two pixels either side of the centre, so the cross spans 5 by 5
            // pixels.
            g.DrawLine(Pens.Yellow, xp - 2, yp, xp + 2, yp);
            g.DrawLine(Pens.Yellow, xp, yp - 2, xp, yp + 2);
            g.Dispose();
        }

        public static void Line(Point p1, Point p2, PictureBox picbox)
        {
            Graphics g = picbox.CreateGraphics();
            g.DrawLine(Pens.Yellow, p1.i, p1.j, p2.i, p2.j);
            g.Dispose();
        }

        public static void EFline(int[] count, Data data, PictureBox picbox)
        {
            int height, width;
            int margin = 10;
            width = picbox.Width - margin * 2;
            height = picbox.Height - margin * 2;
            int max = count.Max();
            int nframe = data.maxframe;

            Graphics g = picbox.CreateGraphics();
            Pen pen = new Pen(Color.Red, 2);
            for (int i = 1; i < data.maxframe; i++)
            {
                // Frame i maps to x = i / nframe * width, and its count to y = count / max *
                // height, measured down from the top edge. For example, width 180, nframe 30 and i
                // 15 give x = 90.
                g.DrawLine(pen, (float)i / (float)nframe * width, (float)count[i] / (float)max * height, (float)(i + 1) / (float)nframe * width, (float)count[i + 1] / (float)max * height);
            }
            g.Dispose();
            pen.Dispose();
        }
    }
}
