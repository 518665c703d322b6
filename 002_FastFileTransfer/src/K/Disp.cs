/*
 * Turns volume data stored in flat float arrays into pictures shown in WinForms PictureBox
 * controls. The outputs are grey single slices, 2x enlarged slices, grids of slice tiles, tiles
 * tinted by one or two masks or by integer labels, red-over-grey fusions of two volumes, a map of
 * peak frames, and two polar maps whose sector values come from text files in data.dir. Most
 * methods create a new Bitmap, call BeginAccess on a Filter.BitmapPlus wrapper, map each value
 * linearly from data.min..data.max to 0..255 with clamping, call SetPixel and EndAccess, then
 * assign and Refresh. Outside PhaseROI and the polar maps, voxel (i, j, k) sits at i + j*width +
 * k*width*height.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace K {
    /// <summary>
    /// Holds only static drawing routines and no fields, so nothing carries over between calls;
    /// each call builds a fresh Bitmap, and most calls end by replacing picbox.Image with it. The
    /// Data argument supplies the geometry (width, height, slice, xn, yn) and the display window
    /// (min, max) used by the grey-scale mappings.
    /// </summary>
    public class Disp {
        /// <summary>
        /// Draws one slice at native size in grey. The slice index selects the block of
        /// width*height values starting at slice*width*height, so slice must lie in 0..data.slice-1
        /// and image must hold that block. Values at data.min become black, values at data.max
        /// white, and values outside the window saturate.
        /// </summary>
        public static void Image(float[] image, int slice, PictureBox picbox, Data data) {
            // The bitmap is exactly one slice in size; bitmap pixel (i, j) is voxel (i, j) of the
            // slice, with no scaling or offset.
            Bitmap bmp = new Bitmap(data.width, data.height);
            int pix;
            // All pixel writes go through this wrapper and happen between BeginAccess and
            // EndAccess; the Bitmap is assigned to the PictureBox only after EndAccess has been
            // called.
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            //変更のロック
            bmpd.BeginAccess();

            // Rows run in the outer loop and columns in the inner one, so the array is read in
            // increasing address order: i + j*width walks one full row before moving to the next.
            for (int j = 0; j < data.height; j++) {
                for (int i = 0; i < data.width; i++) {
                    // Linear window: (value - min) * 255 / (max - min), truncated toward zero by
                    // the int cast. Example with min 0 and max 1000: a value of 500 gives 127.5,
                    // stored as 127; a value of 1200 gives 306, which the next lines clamp to 255.
                    pix = (int)((image[i + j * data.width + slice * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                    // The clamps are needed because Color.FromArgb throws for components outside
                    // 0..255. With the window above, a value of -10 gives -2.55, which the cast
                    // turns into -2 and this line raises to 0.
                    if (pix < 0) pix = 0;
                    if (pix > 255) pix = 255;
                    // Equal red, green and blue components give a neutral grey of that brightness.
                    Color col = Color.FromArgb(pix, pix, pix);
                    bmpd.SetPixel(i, j, col);
                }
            }
            //変更のロックを解除する
            bmpd.EndAccess();
            // Refresh makes the control invalidate and redraw at once, so the new bitmap is on
            // screen before the method returns.
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Uses the same grey mapping as Image, but every voxel becomes a 2x2 block of identical
        /// pixels, so the slice appears at twice its size without interpolation.
        /// </summary>
        public static void Image2(float[] image, int slice, PictureBox picbox, Data data) {
            // Doubling both dimensions leaves room for the blocks: voxel (i, j) covers bitmap
            // columns 2i..2i+1 and rows 2j..2j+1.
            Bitmap bmp = new Bitmap(data.width * 2, data.height * 2);
            int pix;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);

            bmpd.BeginAccess();

            for (int j = 0; j < data.height; j++) {
                for (int i = 0; i < data.width; i++) {
                    // Same index and window as Image; the value is computed once per voxel and
                    // reused for all four pixels of its block.
                    pix = (int)((image[i + j * data.width + slice * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                    if (pix < 0) pix = 0;
                    if (pix > 255) pix = 255;
                    Color col = Color.FromArgb(pix, pix, pix);
                    // k and l each take 0 and 1, so four pixels are written. Example: voxel (3, 5)
                    // fills (6, 10), (6, 11), (7, 10) and (7, 11).
                    for (int k = 0; k <= 1; k++) {
                        for (int l = 0; l <= 1; l++) {
                            bmpd.SetPixel(i * 2 + k, j * 2 + l, col);
                        }
                    }
                }
            }

            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Lays out every slice of the volume as a grid of tiles, xn tiles per row, filling row by
        /// row from the top left in slice order. Each tile is one slice at native size in the same
        /// grey window as Image.
        /// </summary>
        public static void Images(float[] image, PictureBox picbox, Data data) {
            // The bitmap holds xn*yn tiles of width by height pixels. Tile k goes to column k mod
            // xn and row k / xn, so data.slice must not exceed xn*yn for every tile to land inside
            // the bitmap.
            Bitmap bmp = new Bitmap(data.width * data.xn, data.height * data.yn);
            int pix;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            bmpd.BeginAccess();
            for (int k = 0; k < data.slice; k++) {
                // Horizontal offset of tile k, equal to (k mod xn) * width. k*width/(width*xn) is
                // the integer row number k / xn, and subtracting that many full bitmap widths
                // leaves the column position. Example with width 64, xn 4 and k 6: 384 - 256*1 =
                // 128, the third column.
                int smoveX = k * data.width - (data.width * data.xn) * (k * data.width / (data.width * data.xn));
                // Vertical offset is the integer row number times the tile height. With xn 4,
                // slices 4..7 share row 1 and start height pixels down.
                int smoveY = k / data.xn * data.height;
                for (int j = 0; j < data.height; j++) {
                    for (int i = 0; i < data.width; i++) {
                        // Reads voxel (i, j) of slice k. The loop order matches the layout, so
                        // each tile copies one contiguous block of width*height values.
                        pix = (int)((image[i + j * data.width + k * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                        if (pix < 0) pix = 0;
                        if (pix > 255) pix = 255;
                        Color col = Color.FromArgb(pix, pix, pix);
                        // The tile offsets move the slice's own coordinates into its grid cell.
                        bmpd.SetPixel(i + smoveX, j + smoveY, col);
                    }
                }
            }
            bmpd.EndAccess();

            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Reslices the volume along x. For each column index i it builds one tile whose horizontal
        /// axis is the slice number k and whose vertical axis is the row j, then lays those tiles
        /// out in the xn-wide grid used by Images.
        /// </summary>
        public static void ImagesS(float[] image, PictureBox picbox, Data data) {
            Bitmap bmp = new Bitmap(data.width * data.xn, data.height * data.yn);
            int pix;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            bmpd.BeginAccess();
            // There is one tile per x position, so data.width tiles in all, and the grid of xn*yn
            // cells must hold that many.
            for (int i = 0; i < data.width; i++) {
                // Uses the same offset formula as Images with i in place of k: tile i goes to
                // column i mod xn and row i / xn, with tiles data.width pixels apart horizontally
                // and data.height pixels apart vertically.
                int smoveX = i * data.width - (data.width * data.xn) * (i * data.width / (data.width * data.xn));
                int smoveY = i / data.xn * data.height;
                for (int j = 0; j < data.height; j++) {
                    // Within a tile the slice number k runs across and fills data.slice columns,
                    // while the spacing between tiles set above stays data.width.
                    for (int k = 0; k < data.slice; k++) {
                        // The voxel is still read at (i, j, k) in the volume layout; only the
                        // placement on screen swaps the roles of i and k.
                        pix = (int)((image[i + j * data.width + k * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                        if (pix < 0) pix = 0;
                        if (pix > 255) pix = 255;
                        Color col = Color.FromArgb(pix, pix, pix);
                        // Example with width 64, xn 4 and i 5: smoveX is 320 - 256 = 64 and smoveY
                        // is one tile height, so voxel (5, j, k) lands at (64 + k, height + j).
                        bmpd.SetPixel(k + smoveX, j + smoveY, col);
                    }
                }
            }
            bmpd.EndAccess();

            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Shows the inclusive slice range fromk..tok as 2x enlarged tiles, xn/2 tiles per row, so
        /// the bitmap keeps the size of the native-size grid from Images. Each tile uses the grey
        /// window of Image and the 2x2 blocks of Image2.
        /// </summary>
        public static void Images2(float[] image, int fromk, int tok, PictureBox picbox, Data data) {
            // A width of xn*width holds xn/2 enlarged tiles of 2*width each, and a height of
            // yn*height holds yn/2 rows of 2*height each, so at most (xn/2)*(yn/2) slices fit.
            Bitmap bmp = new Bitmap(data.width * data.xn, data.height * data.yn);
            int pix;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            bmpd.BeginAccess();
            // Both ends are included, so tok - fromk + 1 slices are drawn. k indexes the whole
            // volume, while k - fromk gives the tile's place in the grid.
            for (int k = fromk; k <= tok; k++) {
                // Tile row is (k - fromk) divided by the xn/2 tiles per row, times the enlarged
                // tile height. xn must be at least 2 because xn/2 is a divisor here. Example with
                // xn 4 and k - fromk = 3: 3/2 = 1, so smoveY = 2*height.
                int smoveY = (k - fromk) / (data.xn / 2) * data.height * 2;
                // Column offset is the tile's running position times 2*width, minus smoveY*xn/2 to
                // wrap back to the row start. That subtraction equals row*(xn/2)*2*width only when
                // height equals width and xn is even. Example with width = height = 64, xn 4 and k
                // - fromk = 3: 384 - 128*4/2 = 128, the second column.
                int smoveX = (k - fromk) * data.width * 2 - smoveY * data.xn / 2;
                for (int j = 0; j < data.height; j++) {
                    for (int i = 0; i < data.width; i++) {
                        // The read uses the absolute slice k, so fromk and tok must lie inside
                        // 0..data.slice-1.
                        pix = (int)((image[i + j * data.width + k * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                        if (pix < 0) pix = 0;
                        if (pix > 255) pix = 255;
                        Color col = Color.FromArgb(pix, pix, pix);
                        // m and n each take 0 and 1 and fill the 2x2 block of voxel (i, j) at (2i,
                        // 2j) inside the tile; n here is a loop counter, not a slice index.
                        for (int m = 0; m <= 1; m++) {
                            for (int n = 0; n <= 1; n++) {
                                bmpd.SetPixel(i * 2 + m + smoveX, j * 2 + n + smoveY, col);
                            }
                        }
                    }
                }
            }
            bmpd.EndAccess();

            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Draws all slices on the native-size tile grid of Images and tints red the voxels whose
        /// roi entry equals 1. roi must share the image's layout and length, because both are read
        /// at the same index.
        /// </summary>
        public static void ImagesROI(float[] image, int[] roi, PictureBox picbox, Data data) {
            Bitmap bmp = new Bitmap(data.width * data.xn, data.height * data.yn);
            int pix, pixR, pixG, pixB;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            //b変更のロック
            bmpd.BeginAccess();
            for (int k = 0; k < data.slice; k++) {
                int smoveX = k * data.width - (data.width * data.xn) * (k * data.width / (data.width * data.xn));
                int smoveY = k / data.xn * data.height;
                for (int j = 0; j < data.height; j++) {
                    for (int i = 0; i < data.width; i++) {
                        pix = (int)((image[i + j * data.width + k * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                        if (pix < 0) pix = 0;
                        if (pix > 255) pix = 255;
                        // Every pixel starts as the plain grey; only marked voxels are recoloured
                        // below.
                        pixB = pix;
                        pixG = pixR = pix;
                        // Only the exact value 1 counts as marked; 0, 2 or negative entries all
                        // leave the voxel grey.
                        if (roi[i + j * data.width + k * data.width * data.height] == 1) {
                            // Compresses the grey into 0..205 so that adding 50 to red cannot pass
                            // 255. Example: grey 100 becomes 100*205/255 = 80 in integer
                            // arithmetic, giving red 130 with green and blue 80; grey 255 gives
                            // red 255 with green and blue 205.
                            pix = pix * (255 - 50) / 255;
                            pixR = pix + 50;
                            pixG = pixB = pix;
                        }
                        Color col = Color.FromArgb(pixR, pixG, pixB);
                        bmpd.SetPixel(i + smoveX, j + smoveY, col);
                    }
                }
            }
            //変更のロックを解除する
            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Marks two masks at once on the tile grid of Images. Voxels whose roi1 entry is 1 are
        /// tinted red and those whose roi2 entry is 1 are tinted blue; both masks must match the
        /// image layout.
        /// </summary>
        public static void ImagesROI(float[] image, int[] roi1, int[] roi2, PictureBox picbox, Data data) {
            Bitmap bmp = new Bitmap(data.width * data.xn, data.height * data.yn);
            int pix, pixR, pixG, pixB;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            //変更のロック
            bmpd.BeginAccess();
            // Tile offsets and voxel index are the same as in Images.
            for (int k = 0; k < data.slice; k++) {
                int smoveX = k * data.width - (data.width * data.xn) * (k * data.width / (data.width * data.xn));
                int smoveY = k / data.xn * data.height;
                for (int j = 0; j < data.height; j++) {
                    for (int i = 0; i < data.width; i++) {
                        pix = (int)((image[i + j * data.width + k * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                        if (pix < 0) pix = 0;
                        if (pix > 255) pix = 255;
                        // Starts from the plain grey so that voxels in neither mask stay neutral.
                        pixB = pix;
                        pixG = pixR = pix;
                        if (roi1[i + j * data.width + k * data.width * data.height] == 1) {
                            // The darkened value goes into pixX instead of overwriting pix, so the
                            // roi2 test below still starts from the undarkened grey.
                            int pixX = pix * (255 - 50) / 255;
                            pixR = pixX + 50;
                            pixG = pixB = pixX;
                        }
                        // Runs after the roi1 test and assigns all three components, so a voxel
                        // marked in both masks ends up blue, not a mix. Example: grey 200 in both
                        // masks gives pixX 160 and the final colour (160, 160, 210).
                        if (roi2[i + j * data.width + k * data.width * data.height] == 1) {
                            int pixX = pix * (255 - 50) / 255;
                            pixB = pixX + 50;
                            pixG = pixR = pixX;
                        }
                        Color col = Color.FromArgb(pixR, pixG, pixB);
                        bmpd.SetPixel(i + smoveX, j + smoveY, col);
                    }
                }
            }
            //変更のロックを解除する
            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Combines the 2x tiled range layout of Images2 with the single red mask of ImagesROI.
        /// Only slices fromk..tok are shown, and roi is read at the same absolute index as the
        /// image.
        /// </summary>
        public static void ImagesROI2(float[] image, int[] roi, int fromk, int tok, PictureBox picbox, Data data) {
            Bitmap bmp = new Bitmap(data.width * data.xn, data.height * data.yn);
            int pix, pixR, pixG, pixB;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            //変更のロック
            bmpd.BeginAccess();
            for (int k = fromk; k <= tok; k++) {
                // Uses the row and column formulas of Images2 with the same conditions: xn at
                // least 2, and an even xn with height equal to width for the column wrap to land
                // exactly.
                int smoveY = (k - fromk) / (data.xn / 2) * data.height * 2;
                int smoveX = (k - fromk) * data.width * 2 - smoveY * data.xn / 2;
                for (int j = 0; j < data.height; j++) {
                    for (int i = 0; i < data.width; i++) {
                        pix = (int)((image[i + j * data.width + k * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                        if (pix < 0) pix = 0;
                        if (pix > 255) pix = 255;
                        pixB = pix;
                        pixG = pixR = pix;
                        // Marked voxels are darkened into 0..205 and get 50 added to red, as in
                        // ImagesROI. pix can be overwritten here because no later test reads it.
                        if (roi[i + j * data.width + k * data.width * data.height] == 1) {
                            pix = pix * (255 - 50) / 255;
                            pixR = pix + 50;
                            pixG = pixB = pix;
                        }
                        Color col = Color.FromArgb(pixR, pixG, pixB);
                        // The chosen colour, tinted or grey, goes to all four pixels of the
                        // enlarged voxel.
                        for (int m = 0; m <= 1; m++) {
                            for (int n = 0; n <= 1; n++) {
                                bmpd.SetPixel(i * 2 + m + smoveX, j * 2 + n + smoveY, col);
                            }
                        }
                    }
                }
            }
            //変更のロックを解除する
            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Draws one time frame of a four-dimensional series as a native-size tile grid with a red
        /// mask overlay. image and roi hold consecutive frames of width*height*slice values each,
        /// and frame selects the block shown.
        /// </summary>
        public static void FrameROI(float[] image, int[] roi, int frame, PictureBox picbox, Data data) {
            Bitmap bmp = new Bitmap(data.width * data.xn, data.height * data.yn);
            int pix, pixR, pixG, pixB;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            //変更のロック
            bmpd.BeginAccess();

            // The loop covers every grid cell, xn*yn of them, rather than data.slice, and reads
            // cell n as slice n of the frame, so the grid always shows xn*yn slices.
            for (int n = 0; n < data.xn * data.yn; n++) {
                // Offsets as in Images: cell n goes to column n mod xn and row n / xn.
                int smoveX = n * data.width - (data.width * data.xn) * (n * data.width / (data.width * data.xn));
                int smoveY = n / data.xn * data.height;
                for (int j = 0; j < data.height; j++) {
                    for (int i = 0; i < data.width; i++) {
                        // Flat index of voxel (i, j) in slice n of the chosen frame, with a frame
                        // stride of width*height*slice. Example with 64x64 slices, 20 slices per
                        // frame, frame 2, n 3 and i = j = 0: 3*4096 + 2*4096*20 = 176128.
                        int pos = i + j * data.width + n * data.width * data.height + frame * data.width * data.height * data.slice;
                        pix = (int)((image[pos] - data.min) * 255 / (data.max - data.min));
                        if (pix < 0) pix = 0;
                        if (pix > 255) pix = 255;
                        pixB = pix;
                        pixG = pixR = pix;
                        // The mask is read at the same pos, so roi must hold the same frames in
                        // the same order as image.
                        if (roi[pos] == 1) {
                            // This overlay uses a stronger tint than ImagesROI: grey is compressed
                            // into 0..175 and red gets 80 added. Example: grey 255 becomes 175,
                            // giving (255, 175, 175); grey 0 gives (80, 0, 0).
                            pix = pix * (255 - 80) / 255;
                            pixR = pix + 80;
                            pixG = pixB = pix;
                        }
                        Color col = Color.FromArgb(pixR, pixG, pixB);
                        bmpd.SetPixel(i + smoveX, j + smoveY, col);
                    }
                }
            }
            //変更のロックを解除する
            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Tints voxels by integer label so that different regions get different colours, on the
        /// native-size tile grid of Images. Only row 0 of the two-dimensional roi array is read,
        /// and its second index is the image's flat voxel index.
        /// </summary>
        public static void ImagesColorROI(float[] image, int[,] roi, PictureBox picbox, Data data) {
            Bitmap bmp = new Bitmap(data.width * data.xn, data.height * data.yn);
            int pix, pixR, pixG, pixB;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            //変更のロック
            bmpd.BeginAccess();
            for (int k = 0; k < data.slice; k++) {
                int smoveX = k * data.width - (data.width * data.xn) * (k * data.width / (data.width * data.xn));
                int smoveY = k / data.xn * data.height;
                for (int j = 0; j < data.height; j++) {
                    for (int i = 0; i < data.width; i++) {
                        pix = (int)((image[i + j * data.width + k * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                        if (pix < 0) pix = 0;
                        if (pix > 255) pix = 255;
                        pixB = pix;
                        pixG = pixR = pix;
                        // A label of 0 or below leaves the voxel grey; any positive label is
                        // coloured.
                        if (roi[0, i + j * data.width + k * data.width * data.height] > 0) {
                            // Labels start at 1, so num is 0-based. Its base-4 digits choose the
                            // steps: the lowest digit sets the red step, the next the blue step
                            // and the third the green step.
                            int num = roi[0, i + j * data.width + k * data.width * data.height] - 1;
                            // The grey is compressed into 0..175 so that the offsets below stay
                            // inside the colour range. Example: label 1 gives num 0 and no
                            // offsets, so the voxel is only darkened; label 17 gives num 16, which
                            // adds 20 to green alone.
                            var pixX = pix * (255 - 80) / 255;
                            pixR = pixX + 20 * (num % 4);
                            pixB = pixX + 20 * ((num / 4) % 4);
                            // Each offset is 0, 20, 40 or 60, so the channels stay within 0..235;
                            // from label 65 on the steps repeat. Example: label 7 gives num 6,
                            // which adds 40 to red, 20 to blue and 0 to green.
                            pixG = pixX + 20 * (num / 16 - num / 64 * 4);
                        }
                        Color col = Color.FromArgb(pixR, pixG, pixB);
                        bmpd.SetPixel(i + smoveX, j + smoveY, col);
                    }
                }
            }
            //変更のロックを解除する
            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Shows the slice range fromk..tok as 2x enlarged tiles, as in Images2, and paints every
        /// voxel whose edge entry equals 1 in solid red, hiding its grey value.
        /// </summary>
        public static void ImagesEdge2(float[] image, int[] edge, int fromk, int tok, PictureBox picbox, Data data) {
            Bitmap bmp = new Bitmap(data.width * data.xn, data.height * data.yn);
            int pix;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            bmpd.BeginAccess();
            for (int k = fromk; k <= tok; k++) {
                int smoveY = (k - fromk) / (data.xn / 2) * data.height * 2;
                int smoveX = (k - fromk) * data.width * 2 - smoveY * data.xn / 2;
                for (int j = 0; j < data.height; j++) {
                    for (int i = 0; i < data.width; i++) {
                        pix = (int)((image[i + j * data.width + k * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                        if (pix < 0) pix = 0;
                        if (pix > 255) pix = 255;
                        Color col = Color.FromArgb(pix, pix, pix);
                        // The override replaces the grey before the block is written, so all four
                        // pixels of an edge voxel are red; edge entries other than 1 leave the
                        // grey.
                        if (edge[i + j * data.width + k * data.width * data.height] == 1) col = Color.Red;
                        for (int m = 0; m <= 1; m++) {
                            for (int n = 0; n <= 1; n++) {
                                bmpd.SetPixel(i * 2 + m + smoveX, j * 2 + n + smoveY, col);
                            }
                        }
                    }
                }
            }
            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Overlays one slice of a second volume on the same slice of a first at 2x size. image1
        /// gives a grey base whose brightness is limited by transparency, and image2 adds to red
        /// only within the remaining headroom. The loops cover cdata's width and height, but each
        /// image is indexed with its own width and height.
        /// </summary>
        public static void FusionImage2(float[] image1, Data data1, float[] image2, Data data2, int slice, int transparency, PictureBox picbox, Data cdata) {
            // The bitmap size, like the loop bounds, comes from cdata and not from either image.
            Bitmap bmp = new Bitmap(cdata.width * 2, cdata.height * 2);
            var pix1 = 0;
            var pix2 = 0;
            var pixR = 0;
            var pixG = 0;
            var pixB = 0;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);

            bmpd.BeginAccess();

            for (int j = 0; j < cdata.height; j++) {
                for (int i = 0; i < cdata.width; i++) {
                    // Share of the 0..255 range given to image1, as a percentage. Example:
                    // transparency 60 gives (int)153.0 = 153, leaving 102 for image2. transparency
                    // must stay within 0..100, or the two parts no longer fit in 0..255 and
                    // Color.FromArgb throws.
                    var maxVal = (int)(255.0 * transparency / 100.0);
                    // image1 is windowed with data1's min and max into 0..maxVal rather than
                    // 0..255, and its slice offset uses data1's own width and height.
                    pix1 = (int)((image1[i + j * data1.width + slice * data1.width * data1.height] - data1.min) * maxVal / (data1.max - data1.min));
                    if (pix1 < 0) pix1 = 0;
                    if (pix1 > maxVal) pix1 = maxVal;
                    pixB = pix1;
                    pixG = pixR = pix1;
                    // image2 is windowed with data2's range into the headroom 0..255-maxVal, so
                    // the sum below cannot pass 255.
                    pix2 = (int)((image2[i + j * data2.width + slice * data2.width * data2.height] - data2.min) * (255 - maxVal) / (data2.max - data2.min));
                    if (pix2 < 0) pix2 = 0;
                    if (pix2 > 255 - maxVal) pix2 = 255 - maxVal;
                    // Red carries both images, and green and blue carry only image1. Example with
                    // transparency 60: image1 at data1.max and image2 at data2.max give (255, 153,
                    // 153); image2 at data2.min leaves a plain grey of 153.
                    pixR = pix1 + pix2;
                    pixG = pixB = pix1;
                    Color col = Color.FromArgb(pixR, pixG, pixB);
                    // Each fused voxel becomes a 2x2 block with no tile offset, because only one
                    // slice is drawn.
                    for (int m = 0; m <= 1; m++) {
                        for (int n = 0; n <= 1; n++) {
                            bmpd.SetPixel(i * 2 + m, j * 2 + n, col);
                        }
                    }
                }
            }

            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Fuses every slice of two volumes on the native-size tile grid of Images and splits the
        /// colour range as FusionImage2 does. Loop bounds, tile geometry and the voxel index all
        /// come from cdata, while each image keeps its own display window from data1 and data2.
        /// </summary>
        public static void FusionImages(float[] image1, Data data1, float[] image2, Data data2, int transparency, PictureBox picbox, Data cdata) {
            int pix1, pix2, pixR, pixG, pixB;
            Bitmap bmp = new Bitmap(cdata.width * cdata.xn, cdata.height * cdata.yn);
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            //変更のロックを開始する
            bmpd.BeginAccess();
            for (int k = 0; k < cdata.slice; k++) {
                int smoveX = k * cdata.width - (cdata.width * cdata.xn) * (k * cdata.width / (cdata.width * cdata.xn));
                int smoveY = k / cdata.xn * cdata.height;
                for (int j = 0; j < cdata.height; j++) {
                    for (int i = 0; i < cdata.width; i++) {
                        int maxVal = (int)(255.0 * transparency / 100.0);
                        // Both images are indexed with cdata's width and height, so both arrays
                        // must already share cdata's geometry; only min and max come from data1.
                        pix1 = (int)((image1[i + j * cdata.width + k * cdata.width * cdata.height] - data1.min) * maxVal / (data1.max - data1.min));
                        if (pix1 < 0) pix1 = 0;
                        if (pix1 > maxVal) pix1 = maxVal;
                        pixB = pix1;
                        pixG = pixR = pix1;
                        // image2 uses the same cdata index with data2's window, scaled into the
                        // headroom left by image1.
                        pix2 = (int)((image2[i + j * cdata.width + k * cdata.width * cdata.height] - data2.min) * (255 - maxVal) / (data2.max - data2.min));
                        if (pix2 < 0) pix2 = 0;
                        if (pix2 > 255 - maxVal) pix2 = 255 - maxVal;
                        // Red holds the sum, at most maxVal + (255 - maxVal) = 255, while green
                        // and blue stay at image1's grey.
                        pixR = pix1 + pix2;
                        pixG = pixB = pix1;
                        Color col = Color.FromArgb(pixR, pixG, pixB);
                        bmpd.SetPixel(i + smoveX, j + smoveY, col);
                    }
                }
            }
            //変更のロックを解除する
            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Draws two mask overlays like the two-mask ImagesROI, but any nonzero entry counts as
        /// marked and the tint is stronger: grey is compressed into 0..175, and 80 is added to red
        /// for roi1 or to blue for roi2.
        /// </summary>
        public static void TwoROI(float[] image, int[] roi1, int[] roi2, PictureBox picbox, Data data) {
            Bitmap bmp = new Bitmap(data.width * data.xn, data.height * data.yn);
            int pix, pixR, pixG, pixB;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            //変更のロック
            bmpd.BeginAccess();
            for (int k = 0; k < data.slice; k++) {
                int smoveX = k * data.width - (data.width * data.xn) * (k * data.width / (data.width * data.xn));
                int smoveY = k / data.xn * data.height;
                for (int j = 0; j < data.height; j++) {
                    for (int i = 0; i < data.width; i++) {
                        pix = (int)((image[i + j * data.width + k * data.width * data.height] - data.min) * 255 / (data.max - data.min));
                        if (pix < 0) pix = 0;
                        if (pix > 255) pix = 255;
                        pixB = pix;
                        pixG = pixR = pix;
                        // Any nonzero value marks the voxel, so masks holding labels or 255 work
                        // here, unlike the == 1 test in ImagesROI.
                        if (roi1[i + j * data.width + k * data.width * data.height] != 0) {
                            // Example: grey 128 gives pixX = 128*175/255 = 87, so a roi1 voxel
                            // becomes (167, 87, 87).
                            int pixX = pix * (255 - 80) / 255;
                            pixR = pixX + 80;
                            pixG = pixB = pixX;
                        }
                        // Tested last and setting all three components, so roi2 wins where both
                        // masks mark a voxel.
                        if (roi2[i + j * data.width + k * data.width * data.height] != 0) {
                            int pixX = pix * (255 - 80) / 255;
                            pixB = pixX + 80;
                            pixG = pixR = pixX;
                        }
                        Color col = Color.FromArgb(pixR, pixG, pixB);
                        bmpd.SetPixel(i + smoveX, j + smoveY, col);
                    }
                }
            }
            //変更のロックを解除する
            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }

        /// <summary>
        /// Colours a plane by the frame at which each position peaks. image holds frames of
        /// height*slice values at j + k*height + f*height*slice, and each position gets the frame
        /// of its largest value in 1..maxframe. Bright positions (grey above 120) are tinted red
        /// when that frame is at least threframe and blue when it is earlier.
        /// </summary>
        public static void PhaseROI(float[] image, int threframe, PictureBox picbox, Data data) {
            //// ピーク判定
            int[] peak = new int[data.height * data.slice];
            // First pass: peak[j + k*height] receives the frame number of that position's maximum.
            for (var k = 0; k < data.slice; k++) {
                for (var j = 0; j < data.height; j++) {
                    // The search starts at 0, so a position whose values are all 0 or negative
                    // keeps peak 0, the default of the new array.
                    float maxVal = 0;
                    // Frames are counted from 1 and frame 0 is never searched, so image must hold
                    // maxframe + 1 frames.
                    for (var f = 1; f <= data.maxframe; f++) {
                        // Strict greater-than keeps the earliest frame when two frames share the
                        // maximum.
                        if (image[j + k * data.height + f * data.height * data.slice] > maxVal) {
                            maxVal = image[j + k * data.height + f * data.height * data.slice];
                            peak[j + k * data.height] = f;
                        }
                    }
                }
            }

            // Upper end of the display window, replacing data.max: the largest value anywhere in
            // image over all frames, truncated to int.
            int maxpeak = (int)image.Max();

            // The bitmap is height pixels wide and slice pixels tall; position j runs across and k
            // runs down.
            Bitmap bmp = new Bitmap(data.height, data.slice);
            int pix, pixR, pixG, pixB;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            //変更のロック
            bmpd.BeginAccess();

            for (int k = 0; k < data.slice; k++) {
                for (int j = 0; j < data.height; j++) {
                    // Only frame 1 is displayed, because the offset height*slice selects its
                    // block. Example with data.min 0 and maxpeak 1000: a value of 600 gives grey
                    // 153.
                    pix = (int)((image[j + k * data.height + data.height * data.slice] - data.min) * 255 / (maxpeak - data.min));
                    if (pix < 0) pix = 0;
                    if (pix > 255) pix = 255;
                    pixB = pix;
                    pixG = pixR = pix;
                    // Both tints apply only above grey 120, so dim positions stay grey whatever
                    // their peak frame. A peak at or after threframe gives a red tint, with grey
                    // compressed into 0..205 and 50 added.
                    if (peak[j + k * data.height] >= threframe && pix > 120) {
                        int pixX = pix * (255 - 50) / 255;
                        pixR = pixX + 50;
                        pixG = pixB = pixX;
                    }
                    // A peak before threframe gives a blue tint with the same compression; when
                    // threframe is positive, this includes positions left at 0 by the search.
                    if (peak[j + k * data.height] < threframe && pix > 120) {
                        int pixX = pix * (255 - 50) / 255;
                        pixB = pixX + 50;
                        pixG = pixR = pixX;
                    }
                    Color col = Color.FromArgb(pixR, pixG, pixB);
                    // Pixel (j, k) matches the bitmap orientation chosen above.
                    bmpd.SetPixel(j, k, col);
                }
            }

            //変更のロックを解除する
            bmpd.EndAccess();
            picbox.Image = bmp;
            picbox.Refresh();
        }


        /// <summary>
        /// Draws a polar map of up to 39 values read one per line from the file rSUV in data.dir;
        /// each sector's colour comes from Col.ColBar.C with data.color. flg 0 draws a colour bar
        /// and rings at 10, 40, 70 and 100 pixels scaled to the given max. flg 1 draws rings at 25,
        /// 50, 75 and 100 pixels further left, scaled to the file's own maximum.
        /// </summary>
        public static void PolarMAP(Data data, int flg, double max, PictureBox picbox) {
            // Entries 1..39 are filled from the file, while entry 0 stays 0 and is never drawn.
            // Sectors use indices 10, 11..14, 21..26 and 31..36.
            double[] suv = new double[40];
            // Opened with Shift-JIS and without byte-order-mark detection. A missing file throws
            // from the constructor, since only the per-line parsing below is inside try.
            StreamReader reader = new StreamReader(data.dir + "\\rSUV", System.Text.Encoding.GetEncoding("SHIFT-JIS"), false);
            for (int i = 1; i < 40; i++) {
                try {
                    // Negative values are stored as their absolute value. Past the end of the file
                    // ReadLine returns null and double.Parse throws, so a short file leaves the
                    // remaining entries at 0.
                    suv[i] = Math.Abs(double.Parse(reader.ReadLine()));
                } catch (Exception) {
                    suv[i] = 0;
                }
            }
            reader.Close();

            // Top-left corner of the colour bar; the tick marks and labels drawn after the bitmap
            // use the same origin.
            int baraX = 10;
            int baraY = 50;

            // Fixed 640x640 canvas. Pixels outside the bar and the disc are never written and keep
            // the Bitmap's initial value.
            Bitmap bmp = new Bitmap(640, 640);
            int num;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            bmpd.BeginAccess();

            // flg selects the layout; a value other than 0 or 1 leaves the bitmap empty, though
            // the labels are still drawn afterwards.
            if (flg == 0) {
                // The disc's bounding square starts at (baseX, baseY) and spans 2*size pixels, so
                // its centre is at (500, 150) and it stays inside the canvas.
                int baseX = 400;
                int baseY = 50;
                int size = 100;
                // The bar is 20 pixels wide and 256 tall. Row j gets index 255 - j, so index 255
                // is at the top (y = baraY) and index 0 at the bottom (y = baraY + 255).
                for (int j = 0; j <= 255; j++) {
                    for (int i = 0; i < 20; i++) {
                        Color col = Col.ColBar.C(data.color, 255 - j);
                        bmpd.SetPixel(i + baraX, j + baraY, col);
                    }
                }
                // Each file value becomes a 0..255 colour index relative to the max argument.
                int[] colorIndex = new int[40];
                for (int i = 1; i < 40; i++) {
                    // Example with max 5: a value of 2 gives 255/5*2 = 102, and a value of 7 gives
                    // 357, clamped to 255.
                    colorIndex[i] = (int)(255.0 / max * suv[i]);
                    if (colorIndex[i] < 0) colorIndex[i] = 0;
                    if (colorIndex[i] > 255) colorIndex[i] = 255;
                }

                // The outer counter y drives the horizontal position xb and the inner counter x
                // the vertical position yb, so the names are swapped relative to the screen axes;
                // each pixel of the 200x200 square is visited once.
                for (int y = 1; y <= size * 2; y++) {
                    for (int x = 1; x <= size * 2; x++) {
                        // xa, ya is the disc centre. px and py are the pixel's offsets from it,
                        // with py negated so that up is positive as on ordinary maths axes.
                        double xa = baseX + size;
                        double ya = baseY + size;
                        double xb = baseX + y;
                        double yb = baseY + x;
                        double px = xb - xa;
                        double py = (yb - ya) * (-1.0);
                        // Radius from the centre, which selects the ring. The tests below take
                        // Asin of |py|/dis, the angle above or below the horizontal, and combine
                        // it with the signs of px and py to find the quadrant.
                        double dis = Math.Sqrt(px * px + py * py);
                        // Centre disc of radius 10, entry 10. It is tested without Asin, so even
                        // the exact centre, where dis is 0, is painted.
                        if (dis < size / 10.0) {
                            num = colorIndex[10];
                            Color col = Col.ColBar.C(data.color, num);
                            bmpd.SetPixel((int)xb, (int)yb, col);
                        }

                        // First ring, 10 to 40 pixels: four 90-degree sectors centred on the axes
                        // and split at 45 degrees. Entry 11 is the top, 12 the left, 13 the bottom
                        // and 14 the right; each pixel matches exactly one of the eight tests
                        // because each quadrant is halved by the 45-degree test.
                        if (dis >= size / 10.0 && dis < size * 4.0 / 10.0) {
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 4.0) {
                                num = colorIndex[11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 4.0) {
                                num = colorIndex[11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            // Left quadrant halves: less than 45 degrees above horizontal here and
                            // less than 45 degrees below it in the next test both take entry 12.
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 4.0) {
                                num = colorIndex[12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 4.0) {
                                num = colorIndex[12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 4.0) {
                                num = colorIndex[13];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 4.0) {
                                num = colorIndex[13];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 4.0) {
                                num = colorIndex[14];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 4.0) {
                                num = colorIndex[14];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                        }

                        // Second ring, 40 to 70 pixels: six 60-degree sectors split at 60 degrees
                        // from horizontal. Going anticlockwise from the positive x axis, 26 covers
                        // 0..60 degrees, 21 covers 60..120, 22 covers 120..180, 23 covers
                        // 180..240, 24 covers 240..300 and 25 covers 300..360.
                        if (dis >= size * 4.0 / 10.0 && dis < size * 7.0 / 10.0) {
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 3.0) {
                                num = colorIndex[21];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 3.0) {
                                num = colorIndex[21];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 3.0) {
                                num = colorIndex[22];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 3.0) {
                                num = colorIndex[23];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 3.0) {
                                num = colorIndex[24];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 3.0) {
                                num = colorIndex[24];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 3.0) {
                                num = colorIndex[25];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 3.0) {
                                num = colorIndex[26];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                        }
                        // Outer ring, 70 to 100 pixels: the same six-sector split as the ring
                        // above, with entries 31..36 in the same order. Pixels 100 or more from
                        // the centre are left untouched.
                        if (dis >= size * 7.0 / 10.0 && dis < size) {
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 3.0) {
                                num = colorIndex[31];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 3.0) {
                                num = colorIndex[31];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 3.0) {
                                num = colorIndex[32];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 3.0) {
                                num = colorIndex[33];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 3.0) {
                                num = colorIndex[34];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 3.0) {
                                num = colorIndex[34];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 3.0) {
                                num = colorIndex[35];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 3.0) {
                                num = colorIndex[36];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                        }
                    }
                }
            }

            // Alternative layout: same sector scheme with equal ring widths of 25 pixels and the
            // disc centred at (300, 150). No colour bar is drawn in this branch.
            if (flg == 1) {
                int baseX = 200;
                int baseY = 50;
                int size = 100;
                // The max argument is replaced by the largest file value, so the colours span the
                // data's own range and the labels drawn later follow this value.
                max = suv.Max();
                int[] colorIndex = new int[40];
                for (int i = 1; i < 40; i++) {
                    colorIndex[i] = (int)(255.0 / max * suv[i]);
                    if (colorIndex[i] < 0) colorIndex[i] = 0;
                    if (colorIndex[i] > 255) colorIndex[i] = 255;
                }

                for (int y = 1; y <= size * 2; y++) {
                    for (int x = 1; x <= size * 2; x++) {
                        double xa = baseX + size;
                        double ya = baseY + size;
                        double xb = baseX + y;
                        double yb = baseY + x;
                        double px = xb - xa;
                        double py = (yb - ya) * (-1.0);
                        double dis = Math.Sqrt(px * px + py * py);
                        // Centre disc of radius 25, entry 10, also tested without Asin.
                        if (dis < size / 4.0) {
                            num = colorIndex[10];
                            Color col = Col.ColBar.C(data.color, num);
                            bmpd.SetPixel((int)xb, (int)yb, col);
                        }

                        // 25 to 50 pixels: four sectors as in the flg 0 first ring, entries
                        // 11..14.
                        if (dis >= size / 4.0 && dis < size * 2.0 / 4.0) {
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 4.0) {
                                num = colorIndex[11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 4.0) {
                                num = colorIndex[11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 4.0) {
                                num = colorIndex[12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 4.0) {
                                num = colorIndex[12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 4.0) {
                                num = colorIndex[13];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 4.0) {
                                num = colorIndex[13];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 4.0) {
                                num = colorIndex[14];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 4.0) {
                                num = colorIndex[14];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                        }

                        // 50 to 75 pixels: six 60-degree sectors, entries 21..26, in the same
                        // order as for flg 0.
                        if (dis >= size * 2.0 / 4.0 && dis < size * 3.0 / 4.0) {
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 3.0) {
                                num = colorIndex[21];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 3.0) {
                                num = colorIndex[21];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 3.0) {
                                num = colorIndex[22];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 3.0) {
                                num = colorIndex[23];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 3.0) {
                                num = colorIndex[24];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 3.0) {
                                num = colorIndex[24];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 3.0) {
                                num = colorIndex[25];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 3.0) {
                                num = colorIndex[26];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                        }
                        // 75 to 100 pixels: entries 31..36.
                        if (dis >= size * 3.0 / 4.0 && dis < size) {
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 3.0) {
                                num = colorIndex[31];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 3.0) {
                                num = colorIndex[31];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 3.0) {
                                num = colorIndex[32];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 3.0) {
                                num = colorIndex[33];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 3.0) {
                                num = colorIndex[34];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 3.0) {
                                num = colorIndex[34];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 3.0) {
                                num = colorIndex[35];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 3.0) {
                                num = colorIndex[36];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel((int)xb, (int)yb, col);
                            }
                        }
                    }
                }
            }

            //変更のロックを解除する
            //変更のロックを解除する
            bmpd.EndAccess();
            // The bitmap is shown and painted before the labels because Refresh redraws the
            // control at once; text drawn first would be covered by that redraw.
            picbox.Image = bmp;
            picbox.Refresh();

            String strBuf;         //文字列描画用
            Graphics grp;          //描画オブジェクト

            // The labels are drawn on the control's screen surface, not into bmp, so they last
            // only until the PictureBox repaints, for instance after a resize or after being
            // covered.
            grp = picbox.CreateGraphics();                      //オブジェクト取得
            Font fnt = new Font("century", 10);

            // Ticks sit just right of the bar at heights matching colour indices 0, 50, 100, 150,
            // 200 and 255; the zero tick marks the bar's bottom row.
            strBuf = "0.00";
            grp.DrawLine(Pens.White, 20 + baraX, 255 + baraY, 25 + baraX, 255 + baraY);
            grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, 255 + baraY - 10);
            // Label = max * index / 255, the inverse of the colour index formula. Example with max
            // 5: index 50 reads 0.98, index 100 reads 1.96, and the top label reads 5.00.
            strBuf = (max * 50 / 255.0).ToString("0.00");
            grp.DrawLine(Pens.White, 20 + baraX, 205 + baraY, 25 + baraX, 205 + baraY);
            grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, 205 + baraY - 10);
            strBuf = (max * 100 / 255.0).ToString("0.00");
            grp.DrawLine(Pens.White, 20 + baraX, 155 + baraY, 25 + baraX, 155 + baraY);
            grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, 155 + baraY - 10);
            strBuf = (max * 150 / 255.0).ToString("0.00");
            grp.DrawLine(Pens.White, 20 + baraX, 105 + baraY, 25 + baraX, 105 + baraY);
            grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, 105 + baraY - 10);
            strBuf = (max * 200 / 255.0).ToString("0.00");
            grp.DrawLine(Pens.White, 20 + baraX, 55 + baraY, 25 + baraX, 55 + baraY);
            grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, 55 + baraY - 10);
            strBuf = (max * 255 / 255.0).ToString("0.00");
            grp.DrawLine(Pens.White, 20 + baraX, baraY, 25 + baraX, baraY);
            grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, baraY - 10);
            // Uses the file's largest value in both layouts, independent of the max argument, so
            // for flg 0 it can differ from the top scale label.
            strBuf = "max SUV = " + suv.Max().ToString("0.00");
            grp.DrawString(strBuf, fnt, Brushes.White, baraX, baraY - 40);

            // Graphics and Font are released explicitly; Pens.White and Brushes.White are shared
            // system objects and are not disposed.
            grp.Dispose();                                      //オブジェクト解放
            fnt.Dispose();
        }


        /// <summary>
        /// Finer polar map with ten rings, each 10 pixels wide, and values read from rxSUV in
        /// data.dir. Ring 0 has 4 sectors, rings 1..3 have 12 sectors of 30 degrees and rings 4..9
        /// have 18 sectors of 20 degrees. Only flg 0 draws anything, and the bitmap is shown and
        /// labelled inside that branch.
        /// </summary>
        public static void PolarMAPX(Data data, int flg, double max, PictureBox picbox) {
            // Indexed [ring, sector] with sectors counted from 1. Column 0 is never filled, and
            // rings with fewer sectors leave their higher columns unused.
            double[,] suvX = new double[10, 20];
            StreamReader readerX = new StreamReader(data.dir + "\\rxSUV", System.Text.Encoding.GetEncoding("SHIFT-JIS"), false);
            // The file is read ring by ring, always 19 lines per ring whatever the ring's sector
            // count, so ring r, sector s is value number r*19 + s of the file. Example: ring 4,
            // sector 3 is the 79th value.
            for (int i = 0; i < 10; i++) {
                for (int j = 1; j < 20; j++) {
                    try {
                        // As in PolarMAP, negative numbers are stored as their magnitude, and a
                        // line that fails to parse, or a missing line at the end of the file,
                        // becomes 0.
                        suvX[i, j] = Math.Abs(double.Parse(readerX.ReadLine()));
                    } catch (Exception) {
                        suvX[i, j] = 0;
                    }
                }
            }
            readerX.Close();

            int baraX = 10;
            int baraY = 50;

            Bitmap bmp = new Bitmap(640, 640);
            int num;
            global::Filter.BitmapPlus bmpd = new global::Filter.BitmapPlus(bmp);
            bmpd.BeginAccess();

            // For any other flg the method ends after reading the file, and the PictureBox is left
            // unchanged.
            if (flg == 0) {
                // Same position and size as the flg 0 layout of PolarMAP: centre at (500, 150),
                // radius 100.
                int baseX = 400;
                int baseY = 50;
                int size = 100;
                // Colour bar identical to PolarMAP's, with index 255 at the top.
                for (int j = 0; j <= 255; j++) {
                    for (int i = 0; i < 20; i++) {
                        Color col = Col.ColBar.C(data.color, 255 - j);
                        bmpd.SetPixel(i + baraX, j + baraY, col);
                    }
                }
                int[,] colorIndex = new int[10, 20];
                for (int i = 0; i < 10; i++) {
                    for (int j = 1; j < 20; j++) {
                        // Each cell is scaled by the max argument and clamped to 0..255; this
                        // method has no file-maximum variant.
                        colorIndex[i, j] = (int)(255.0 / max * suvX[i, j]);
                        if (colorIndex[i, j] < 0) colorIndex[i, j] = 0;
                        if (colorIndex[i, j] > 255) colorIndex[i, j] = 255;
                    }
                }
                // As in PolarMAP, the outer counter drives the horizontal pixel and the inner one
                // the vertical pixel.
                for (int y = 1; y <= size * 2; y++) {
                    for (int x = 1; x <= size * 2; x++) {
                        // Integer pixel coordinates are kept so that SetPixel can take them
                        // directly; only the offsets px and py are doubles for the trigonometry.
                        int basexa = baseX + size;
                        int baseya = baseY + size;
                        int basexb = baseX + y;
                        int baseyb = baseY + x;
                        double px = basexb - basexa;
                        double py = (baseyb - baseya) * (-1.0);
                        double dis = Math.Sqrt(px * px + py * py);
                        double pi = Math.PI;
                        // Ring 0, radius under 10: four sectors split at 45 degrees, as in
                        // PolarMAP's first ring, with entry 1 at the top, 2 left, 3 bottom and 4
                        // right. This ring uses Asin, so at the exact centre 0/0 gives NaN, every
                        // comparison fails and that single pixel stays unpainted.
                        if (dis < size / 10.0) {
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 4.0) {
                                num = colorIndex[0, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= Math.PI / 4.0) {
                                num = colorIndex[0, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 4.0) {
                                num = colorIndex[0, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 4.0) {
                                num = colorIndex[0, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 4.0) {
                                num = colorIndex[0, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= Math.PI / 4.0) {
                                num = colorIndex[0, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < Math.PI / 4.0) {
                                num = colorIndex[0, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < Math.PI / 4.0) {
                                num = colorIndex[0, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                        }

                        // Rings 1..3 share one 12-sector scheme split at 30 and 60 degrees from
                        // horizontal. Sector 1 covers 90..120 degrees anticlockwise from the
                        // positive x axis, and the numbers continue anticlockwise: 2 is 120..150
                        // and 3 is 150..180, up to 10 at 0..30, 11 at 30..60 and 12 at 60..90.
                        if (dis >= size / 10.0 && dis < size * 2.0 / 10.0) {
                            // Left of the vertical axis and at least 60 degrees above horizontal
                            // gives sector 1. The middle band of each quadrant needs both a lower
                            // and an upper bound on the angle.
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[1, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi / 6.0 && Math.Asin(py / dis) < pi * 2.0 / 6.0) {
                                num = colorIndex[1, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < pi / 6.0) {
                                num = colorIndex[1, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 6.0) {
                                num = colorIndex[1, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi / 6.0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 6.0) {
                                num = colorIndex[1, 5];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[1, 6];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[1, 7];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 6.0 && Math.Asin(py * (-1.0) / dis) >= pi / 6.0) {
                                num = colorIndex[1, 8];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 6.0) {
                                num = colorIndex[1, 9];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < pi / 6.0) {
                                num = colorIndex[1, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi / 6.0 && Math.Asin(py / dis) < pi * 2.0 / 6.0) {
                                num = colorIndex[1, 11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[1, 12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                        }
                        // Ring 2, 20 to 30 pixels, with the same 12 sectors.
                        if (dis >= size * 2.0 / 10.0 && dis < size * 3.0 / 10.0) {
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[2, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi / 6.0 && Math.Asin(py / dis) < pi * 2.0 / 6.0) {
                                num = colorIndex[2, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < pi / 6.0) {
                                num = colorIndex[2, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 6.0) {
                                num = colorIndex[2, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi / 6.0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 6.0) {
                                num = colorIndex[2, 5];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[2, 6];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[2, 7];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 6.0 && Math.Asin(py * (-1.0) / dis) >= pi / 6.0) {
                                num = colorIndex[2, 8];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 6.0) {
                                num = colorIndex[2, 9];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < pi / 6.0) {
                                num = colorIndex[2, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi / 6.0 && Math.Asin(py / dis) < pi * 2.0 / 6.0) {
                                num = colorIndex[2, 11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[2, 12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                        }
                        // Ring 3, 30 to 40 pixels, with the same 12 sectors.
                        if (dis >= size * 3.0 / 10.0 && dis < size * 4.0 / 10.0) {
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[3, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi / 6.0 && Math.Asin(py / dis) < pi * 2.0 / 6.0) {
                                num = colorIndex[3, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < pi / 6.0) {
                                num = colorIndex[3, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 6.0) {
                                num = colorIndex[3, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi / 6.0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 6.0) {
                                num = colorIndex[3, 5];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[3, 6];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[3, 7];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 6.0 && Math.Asin(py * (-1.0) / dis) >= pi / 6.0) {
                                num = colorIndex[3, 8];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 6.0) {
                                num = colorIndex[3, 9];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < pi / 6.0) {
                                num = colorIndex[3, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi / 6.0 && Math.Asin(py / dis) < pi * 2.0 / 6.0) {
                                num = colorIndex[3, 11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 6.0) {
                                num = colorIndex[3, 12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                        }
                        // Rings 4..9 use 18 sectors of 20 degrees split at multiples of pi/9.
                        // Sector 1 straddles the top (80..100 degrees) and sector 10 the bottom
                        // (260..280 degrees), so each appears in two tests, one on each side of
                        // the vertical axis. The rest run anticlockwise, from 2 at 100..120 to 18
                        // at 60..80.
                        if (dis >= size * 4.0 / 10.0 && dis < size * 5.0 / 10.0) {
                            // ring is the first index into colorIndex. The next five rings repeat
                            // this block with ring 5..9.
                            int ring = 4;
                            // Left half of sector 1: px below 0 and at least 80 degrees above
                            // horizontal, that is 90..100 degrees.
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 1.0 / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 5];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 6];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 7];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 8];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 9];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            // Left half of sector 10: 80 degrees or more below horizontal, that is
                            // 260..270 degrees; the next test takes the right half, 270..280.
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 1.0 / 9.0) {
                                num = colorIndex[ring, 13];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 14];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            // Right of the axis and less than 20 degrees above horizontal gives
                            // sector 15, 0..20 degrees, where the count crosses the positive x
                            // axis.
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 15];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 16];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 17];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 18];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            // Right half of sector 1, 80..90 degrees, closing the circle.
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                        }
                        // Radius 50 to 60. Example: a pixel here at 210 degrees falls in sector 7
                        // and shows the value read as number 5*19 + 7 = 102 of the file.
                        if (dis >= size * 5.0 / 10.0 && dis < size * 6.0 / 10.0) {
                            int ring = 5;
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 1.0 / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 5];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 6];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 7];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 8];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 9];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 1.0 / 9.0) {
                                num = colorIndex[ring, 13];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 14];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 15];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 16];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 17];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 18];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                        }
                        // Radius 60 to 70. Every ring here is exactly size/10 wide, so the tenth
                        // ring ends at size.
                        if (dis >= size * 6.0 / 10.0 && dis < size * 7.0 / 10.0) {
                            int ring = 6;
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 1.0 / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 5];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 6];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 7];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 8];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 9];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 1.0 / 9.0) {
                                num = colorIndex[ring, 13];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 14];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 15];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 16];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 17];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 18];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                        }
                        // Radius 70 to 80. Example: a pixel straight below the centre has px 0 and
                        // an angle of 90 degrees below horizontal, so it falls in sector 10 and
                        // reads colorIndex[7, 10], value number 143 of the file.
                        if (dis >= size * 7.0 / 10.0 && dis < size * 8.0 / 10.0) {
                            int ring = 7;
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 1.0 / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 5];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 6];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 7];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 8];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 9];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 1.0 / 9.0) {
                                num = colorIndex[ring, 13];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 14];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 15];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 16];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 17];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 18];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                        }
                        // Radius 80 to 90.
                        if (dis >= size * 8.0 / 10.0 && dis < size * 9.0 / 10.0) {
                            int ring = 8;
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 1.0 / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 5];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 6];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 7];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 8];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 9];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 1.0 / 9.0) {
                                num = colorIndex[ring, 13];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 14];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 15];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 16];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 17];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 18];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                        }
                        // Radius 90 up to but excluding 100; pixels at 100 or beyond keep their
                        // initial value.
                        if (dis >= size * 9.0 / 10.0 && dis < size) {
                            int ring = 9;
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 2];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 3];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) >= pi * 1.0 / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 4];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 5];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 6];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 7];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 8];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 9];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px < 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 10];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 4.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 11];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 3.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 12];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi * 2.0 / 9.0 && Math.Asin(py * (-1.0) / dis) >= pi * 1.0 / 9.0) {
                                num = colorIndex[ring, 13];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py < 0 && Math.Asin(py * (-1.0) / dis) < pi / 9.0) {
                                num = colorIndex[ring, 14];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) < pi / 9.0) {
                                num = colorIndex[ring, 15];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi / 9.0 && Math.Asin(py / dis) < pi * 2.0 / 9.0) {
                                num = colorIndex[ring, 16];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 2.0 / 9.0 && Math.Asin(py / dis) < pi * 3.0 / 9.0) {
                                num = colorIndex[ring, 17];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 3.0 / 9.0 && Math.Asin(py / dis) < pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 18];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                            if (px >= 0 && py >= 0 && Math.Asin(py / dis) >= pi * 4.0 / 9.0) {
                                num = colorIndex[ring, 1];
                                Color col = Col.ColBar.C(data.color, num);
                                bmpd.SetPixel(basexb, baseyb, col);
                            }
                        }
                    }
                }


                //変更のロックを解除する
                //変更のロックを解除する
                bmpd.EndAccess();
                // Still inside the flg 0 branch: the bitmap is shown and painted before the labels
                // are drawn over it.
                picbox.Image = bmp;
                picbox.Refresh();

                String strBuf;         //文字列描画用
                Graphics grp;          //描画オブジェクト

                // Same label layout as PolarMAP, drawn directly on the control and lost at its
                // next repaint.
                grp = picbox.CreateGraphics();                      //オブジェクト取得
                Font fnt = new Font("century", 10);

                strBuf = "0.00";
                grp.DrawLine(Pens.White, 20 + baraX, 255 + baraY, 25 + baraX, 255 + baraY);
                grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, 255 + baraY - 10);
                // Labels follow max * index / 255 with the max argument, matching the colour
                // scaling above.
                strBuf = (max * 50 / 255.0).ToString("0.00");
                grp.DrawLine(Pens.White, 20 + baraX, 205 + baraY, 25 + baraX, 205 + baraY);
                grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, 205 + baraY - 10);
                strBuf = (max * 100 / 255.0).ToString("0.00");
                grp.DrawLine(Pens.White, 20 + baraX, 155 + baraY, 25 + baraX, 155 + baraY);
                grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, 155 + baraY - 10);
                strBuf = (max * 150 / 255.0).ToString("0.00");
                grp.DrawLine(Pens.White, 20 + baraX, 105 + baraY, 25 + baraX, 105 + baraY);
                grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, 105 + baraY - 10);
                strBuf = (max * 200 / 255.0).ToString("0.00");
                grp.DrawLine(Pens.White, 20 + baraX, 55 + baraY, 25 + baraX, 55 + baraY);
                grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, 55 + baraY - 10);
                strBuf = (max * 255 / 255.0).ToString("0.00");
                grp.DrawLine(Pens.White, 20 + baraX, baraY, 25 + baraX, baraY);
                grp.DrawString(strBuf, fnt, Brushes.White, 30 + baraX, baraY - 10);
                // Largest value over the whole array. Starting at 0 is enough because every stored
                // entry is a magnitude or 0.
                double maxSUV = 0;
                foreach (var d in suvX) {
                    if (maxSUV < d) maxSUV = d;
                }
                strBuf = "max SUV = " + maxSUV.ToString("0.00");
                grp.DrawString(strBuf, fnt, Brushes.White, baraX, baraY - 40);

                // Graphics and Font are disposed here; the shared white pen and brush are not.
                grp.Dispose();                                      //オブジェクト解放
                fnt.Dispose();
            }
        }
    }
}
