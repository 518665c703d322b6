/*
 * Wraps a Bitmap for per-pixel access. Between BeginAccess and EndAccess the pixels are locked as
 * 24-bit BGR and read or written through raw pointers; outside them, GetPixel falls back to
 * Bitmap.GetPixel. SetPixel uses the locked buffer, so it belongs between those two calls.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace K
{
    public class BitmapPlus
    {

        Bitmap _bmp = null;
        BitmapData _img = null;

        public BitmapPlus(Bitmap original)
        {
            _bmp = original;
        }

        public void BeginAccess()
        {
            _img = _bmp.LockBits(new Rectangle(0, 0, _bmp.Width, _bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
        }
        public void EndAccess()
        {
            if (_img != null)
            {
                _bmp.UnlockBits(_img);
                _img = null;
            }
        }
        public unsafe Color GetPixel(int x, int y)
        {
            if (_img == null)
            {
                return _bmp.GetPixel(x, y);
            }
            else
            {
                byte* p = (byte*)_img.Scan0.ToPointer();
                // Each pixel is three bytes and each row is Stride bytes, so pixel (10, 2) in a
                // 640-wide image with stride 1920 sits at byte 30 + 3840 = 3870.
                p += x * 3 + _img.Stride * y;
                byte b = p[0], g = p[1], r = p[2];
                return Color.FromArgb(r, g, b);
            }
        }
        public unsafe void SetPixel(int x, int y, Color col)
        {
            byte* p = (byte*)_img.Scan0.ToPointer();
            p += x * 3 + _img.Stride * y;
            p[0] = col.B;
            p[1] = col.G;
            p[2] = col.R;
        }
    }



}
