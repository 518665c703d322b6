/*
 * Resamples every frame of a volume by per-axis scale factors, using trilinear interpolation, into
 * a newly allocated outimage with the same dimensions.
 */
using System.Windows.Forms;

namespace K
{
    public class SizeChange
    {
        /// <summary>
        /// 画像のサイズを変更する処理
        /// </summary>

        public static void XYZ(float[] image, double iscale,double jscale,double kscale, Data data, ref float[] outimage)
        {
            Affine affine = new Affine();

            double cx, cy, cz;
            // Progress advances once per frame. The ref parameter is then replaced by a new array,
            // so the caller's previous array is not written to. Its length, Data.p(width, height,
            // slice, maxframe), exceeds the largest index used.
            data.prog.Maximum = data.maxframe;
            data.prog.Value = 0;

            //変更後の格納場所を作る
            outimage = new float[Data.p(data.width, data.height, data.slice, data.maxframe, data)];
            float val;
            for (int frame = 1; frame <= data.maxframe; frame++)
            {
                for (int k = 0; k < data.slice; k++)
                {
                    for (int j = 0; j < data.height; j++)
                    {
                        // Loops and writes follow the unscaled dimensions; scaling only moves
                        // where each voxel samples from.
                        for (int i = 0; i < data.width; i++)
                        {
                            val = 0;
                            // Scaling maps output voxel (i, j, k) to source (i × iscale, j ×
                            // jscale, k × kscale). With iscale 2, output column 10 reads source
                            // column 20, so factors above 1 shrink the content and factors below 1
                            // enlarge it.
                            affine.SetMatrixScale(iscale, jscale, kscale);
                            affine.ConvertCoordinate(i, j, k, out cx, out cy, out cz);
                            // Clamping to size-2 keeps the +1 neighbour index in range. The edges
                            // repeat the last valid sample instead of going to 0. An axis of size 1
                            // is clamped to 0, and its +1 neighbour is itself. x reaches the last
                            // column, whose +1 neighbour is itself too.
                            if (cx < 0)
                                cx = 0;
                            if (cx > (data.width - 1))
                                cx = data.width - 1;
                            if (cy < 0)
                                cy = 0;
                            if (cy > (data.height - 2))
                                cy = System.Math.Max(0, data.height - 2);
                            if (cz < 0)
                                cz = 0;
                            if (cz > (data.slice - 2))
                                cz = System.Math.Max(0, data.slice - 2);
                            if (k < 0 || k >= data.slice - 1 || j < 0 || j >= data.height - 1)
                                val = 0;
                            // Truncation equals floor here because the coordinates are already
                            // clamped to at least 0. The Min calls keep the upper neighbours
                            // inside the volume.
                            int value_k1 = (int)cz;
                            int value_k2 = System.Math.Min((int)cz + 1, data.slice - 1);
                            int value_j1 = (int)cy;
                            int value_j2 = System.Math.Min((int)cy + 1, data.height - 1);
                            int value_i1 = (int)cx;
                            int value_i2 = System.Math.Min((int)cx + 1, data.width - 1);
                            // a1 and a2 interpolate along z at rows j1 and j2 of column i1, and
                            // val2 blends them along y.
                            double a1 = (image[Data.p(value_i1, value_j1, value_k2, frame, data)] - image[Data.p(value_i1, value_j1 , value_k1, frame, data)]) * (cz - value_k1) + image[Data.p(value_i1, value_j1, value_k1, frame,data)];
                            double a2 = (image[Data.p(value_i1, value_j2, value_k2, frame, data)] - image[Data.p(value_i1, value_j2, value_k1, frame, data)]) * (cz - value_k1) + image[Data.p(value_i1, value_j2, value_k1, frame,data)];
                            double val2 = (a2 - a1) * (cy - value_j1) + a1;
                            // The same in the next column, and the two columns blend by cx.
                            double a3 = (image[Data.p(value_i2, value_j1, value_k2, frame, data)] - image[Data.p(value_i2, value_j1 , value_k1, frame, data)]) * (cz - value_k1) + image[Data.p(value_i2, value_j1, value_k1, frame,data)];
                            double a4 = (image[Data.p(value_i2, value_j2, value_k2, frame, data)] - image[Data.p(value_i2, value_j2, value_k1, frame, data)]) * (cz - value_k1) + image[Data.p(value_i2, value_j2, value_k1, frame,data)];
                            double val3 = (a4 - a3) * (cy - value_j1) + a3;
                            // For example, val2 10 and val3 20 with cx 4.25 give 10 + 10 × 0.25 =
                            // 12.5.
                            val = (float)((val3 - val2) * (cx - value_i1) + val2);
                            outimage[(Data.p(i,j,k,frame,data))] = val;
                        }
                    }
                }
                data.prog.Value = frame;
                Application.DoEvents();
            }
            data.prog.Value = 0;
        }
    }
}
