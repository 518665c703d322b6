using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using K;

namespace Tests
{
    /// <summary>
    /// Input the tests hand to K, as its callers do: a Data with a ProgressBar, and a folder for
    /// the files that K writes.
    /// </summary>
    static class KTest
    {
        public static Data NewData(int width, int height, int slice, int maxframe = 1)
        {
            Data data = new Data();
            data.width = width;
            data.height = height;
            data.slice = slice;
            data.maxframe = maxframe;
            data.prog = new ProgressBar();
            return data;
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ktest-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            return folder;
        }

        public static Color Pixel(PictureBox picbox, int x, int y)
        {
            return ((Bitmap)picbox.Image).GetPixel(x, y);
        }

        public static Color Gray(int level)
        {
            return Color.FromArgb(level, level, level);
        }
    }
}
