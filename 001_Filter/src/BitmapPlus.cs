/*
 * Wraps a GDI+ Bitmap so that pixels can be read and written straight through a pointer into its
 * locked 24-bit buffer. BeginAccess locks the bitmap and EndAccess unlocks it; the two share the
 * _img lock state with every pixel method. GetPixel falls back to the slower Bitmap.GetPixel when
 * no lock is held. SetPixel and both DrawLine overloads dereference _img directly, so they must be
 * called between BeginAccess and EndAccess, with coordinates inside the image.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Filter
{
    public unsafe class BitmapPlus
    {
        public Bitmap _bmp = null;
        /// <summary>
        /// Holds the active lock, or null when none is held; its Scan0 and Stride locate each
        /// pixel.
        /// </summary>
        BitmapData _img = null;
        public BitmapPlus(Bitmap original)
        {
            // The caller's bitmap is stored by reference, so pixel writes land in that same
            // object.
            _bmp = original;
        }

        public BitmapPlus(int width, int height)
        {
            _bmp = new Bitmap(width, height);
        }

        public void BeginAccess()
        {
            // In Format24bppRgb each pixel takes three bytes in blue, green, red order, and each
            // row takes Stride bytes, which can exceed Width * 3 because of row padding.
            _img = _bmp.LockBits(new Rectangle(0, 0, _bmp.Width, _bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
        }
        public void EndAccess()
        {
            // Returns without action when no lock is held, so calling it twice or before
            // BeginAccess does nothing.
            if (_img == null)
                return;

            _bmp.UnlockBits(_img);
            _img = null;
        }

        /// <summary>
        /// Not recommended for multiple pixel access, use BeginAccess and EndAccess instead for optimization
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            if (_img == null)
            {
                return _bmp.GetPixel(x, y);
            }

            byte* ptr = (byte*)_img.Scan0;
            // Byte offset of the pixel: 3 bytes per column plus Stride per row, e.g. x=2, y=1 with
            // Stride 12 gives 6 + 12 = 18.
            int idx = x * 3 + _img.Stride * y;

            byte blue = *(ptr + idx);
            byte green = *(ptr + idx + 1);
            byte red = *(ptr + idx + 2);

            return Color.FromArgb(red, green, blue);
        }

        public void SetPixel(int x, int y, Color col)
        {
            // Performs no bounds check, so x and y must lie inside the bitmap.
            byte* ptr = (byte*)_img.Scan0;
            int idx = x * 3 + _img.Stride * y;

            *(ptr + idx + 0) = col.B;
            *(ptr + idx + 1) = col.G;
            *(ptr + idx + 2) = col.R;
        }

        public void DrawLine(int x1, int y1, int x2, int y2, Color col)
        {
            byte* ptr = (byte*)_img.Scan0;

            // When the start lies right of the end, the two points are swapped, so the loops below
            // run from left to right; the rows run from the smaller y to the larger.
            if (x1 > x2)
            {
                int t = x1; x1 = x2; x2 = t;
                t = y1; y1 = y2; y2 = t;
            }

            // Draws in two passes whose union leaves no gaps. The first pass picks, for each row
            // y, the column where (y - y1) / slope, truncated, equals x - x1, which covers steep
            // lines. The second picks, for each column, the row y1 + (int)(slope * (x - x1)),
            // which covers shallow lines. For (0,0) to (4,2) the slope is 0.5: the second pass
            // sets rows 0,0,1,1,2 at x=0..4, and the first sets x=0, 2, 4 at y=0, 1, 2.
            if (x1 != x2)
            {
                double slope = (double)(y2 - y1) / (x2 - x1);
                for (int x = x1; x <= x2; x++)
                {
                    for (int y = System.Math.Min(y1, y2); y <= System.Math.Max(y1, y2); y++)
                    {
                        if (x - x1 == (int)((y - y1) / slope))
                        {
                            int idx = x * 3 + _img.Stride * y;
                            *(ptr + idx + 0) = col.B;
                            *(ptr + idx + 1) = col.G;
                            *(ptr + idx + 2) = col.R;
                        }
                    }
                }
                // Horizontal lines are drawn by this pass, since y1 equals y2 and the test holds
                // at every x.
                for (int y = System.Math.Min(y1, y2); y <= System.Math.Max(y1, y2); y++)
                {
                    for (int x = x1; x <= x2; x++)
                    {
                        if (y == y1 + (int)(slope * (x - x1)))
                        {
                            int idx = x * 3 + _img.Stride * y;
                            *(ptr + idx + 0) = col.B;
                            *(ptr + idx + 1) = col.G;
                            *(ptr + idx + 2) = col.R;
                        }
                    }
                }
            }
            else if (x1 == x2)
            {
                // A vertical line: the inner loop runs once at x1, so every row from the smaller y
                // to the larger is set.
                for (int y = System.Math.Min(y1, y2); y <= System.Math.Max(y1, y2); y++)
                {
                    for (int x = x1; x <= x2; x++)
                    {
                        if (x == x1)
                        {
                            int idx = x * 3 + _img.Stride * y;
                            *(ptr + idx + 0) = col.B;
                            *(ptr + idx + 1) = col.G;
                            *(ptr + idx + 2) = col.R;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The points are bound at run time, so any object whose X and Y convert to int works; a
        /// missing member throws at the call. The drawing steps below follow the integer overload.
        /// </summary>
        public void DrawLine(dynamic p1, dynamic p2, Color col)
        {
            byte* ptr = (byte*)_img.Scan0;

            int x1 = p1.X;
            int x2 = p2.X;
            int y1 = p1.Y;
            int y2 = p2.Y;

            if (x1 > x2)
            {
                int t = x1; x1 = x2; x2 = t;
                t = y1; y1 = y2; y2 = t;
            }

            if (x1 != x2)
            {
                double slope = (double)(y2 - y1) / (x2 - x1);
                for (int x = x1; x <= x2; x++)
                {
                    for (int y = System.Math.Min(y1, y2); y <= System.Math.Max(y1, y2); y++)
                    {
                        if (x - x1 == (int)((y - y1) / slope))
                        {
                            int idx = x * 3 + _img.Stride * y;
                            *(ptr + idx + 0) = col.B;
                            *(ptr + idx + 1) = col.G;
                            *(ptr + idx + 2) = col.R;
                        }
                    }
                }
                for (int y = System.Math.Min(y1, y2); y <= System.Math.Max(y1, y2); y++)
                {
                    for (int x = x1; x <= x2; x++)
                    {
                        if (y == y1 + (int)(slope * (x - x1)))
                        {
                            int idx = x * 3 + _img.Stride * y;
                            *(ptr + idx + 0) = col.B;
                            *(ptr + idx + 1) = col.G;
                            *(ptr + idx + 2) = col.R;
                        }
                    }
                }
            }
            else if (x1 == x2)
            {
                for (int y = System.Math.Min(y1, y2); y <= System.Math.Max(y1, y2); y++)
                {
                    for (int x = x1; x <= x2; x++)
                    {
                        if (x == x1)
                        {
                            int idx = x * 3 + _img.Stride * y;
                            *(ptr + idx + 0) = col.B;
                            *(ptr + idx + 1) = col.G;
                            *(ptr + idx + 2) = col.R;
                        }
                    }
                }
            }
        }
    }
}
