/*
 * Rotates every frame of a volume about its centre, around one axis at a time, and writes the
 * result into outimage. For each output voxel, the loop coordinates are shifted so the centre is 0
 * and passed through an Affine rotation. The resulting source position is sampled from inimage by
 * bilinear interpolation within the plane of rotation. Source positions that land outside the
 * margin give 0, and progress is reported per slice on data.prog.
 */
using System.Windows.Forms;

namespace K
{
    public class Rotate
    {
        public static void Z(float[] inimage, int degree, Data data,ref float[] outimage)
        {
            Affine affine = new Affine();

            double cx, cy, cz;
            data.prog.Maximum = data.slice * data.maxframe;
            data.prog.Value = 0;
            float val;

            for (int frame = 1; frame <= data.maxframe; frame++)
            {
                for (int k = 0; k < data.slice; k++)
                {
                    // i and j start at minus half the size, so the rotation turns about the image
                    // centre rather than the corner.
                    for (int j = -data.height / 2; j < data.height / 2-1; j++)
                    {
                        for (int i = -data.width / 2; i < data.width / 2-1; i++)
                        {
                            int outside = 0;
                            affine.SetMatrixZRotate(degree);

                            // The loop position goes through the matrix to find where to read
                            // from. k is kept as the slice, so cz is not used for indexing.
                            affine.ConvertCoordinate(i, j, k, out cx, out cy, out cz);
                            
                            
                            //回転させたら外側の値が0になるようにする処理
                            if (cx <-data.width/2 || cx > (data.width / 2)-3 || cy < -data.height/2 || cy > (data.height / 2)-3)
                                outside = 1;
                            // After the outside check, clamping to -size/2 through size/2-3 keeps
                            // floor+1 plus the half-size offset inside the image, at most at
                            // size-2.
                            if (cx < -data.width / 2)
                                cx = -data.width / 2;
                            if (cx > (data.width / 2) - 3)
                                cx = (data.width / 2) - 3;
                            if (cy < -data.height / 2)
                                cy = -data.height / 2;
                            if (cy > (data.height / 2)-3)
                                cy = (data.height / 2)-3;
                            if (cz < 0)
                                cz = 0;
                            if (cz > (data.slice-2))
                                cz = (data.slice-2);
                            
                            int value_i1 = (int)System.Math.Floor(cx);
                            int value_i2 = value_i1 + 1;
                            int value_j1 = (int)System.Math.Floor(cy);
                            int value_j2 = value_j1 + 1;
                            // a1 blends the two pixels of row j1 by the fraction of cx, a2 does
                            // the same for row j2, and val then blends the two rows by the
                            // fraction of cy. With cx 10.3 on a 64-wide image, columns 42 and 43
                            // are read with weights 0.7 and 0.3.
                            double a1 = (inimage[Data.p(value_i2 + (data.width / 2), value_j1 + (data.height / 2), k, frame, data)] - inimage[Data.p(value_i1 + (data.width / 2), value_j1 + (data.height / 2), k, frame, data)]) * (cx - value_i1) + inimage[Data.p(value_i1 + (data.width / 2), value_j1 + (data.height / 2), k, frame, data)];
                            double a2 = (inimage[Data.p(value_i2 + (data.width / 2), value_j2 + (data.height / 2), k, frame, data)] - inimage[Data.p(value_i1 + (data.width / 2), value_j2 + (data.height / 2), k, frame, data)]) * (cx - value_i1) + inimage[Data.p(value_i1 + (data.width / 2), value_j2 + (data.height / 2), k, frame, data)];
                            val = (float)((a2 - a1) * (cy - value_j1) + a1);
                            if (outside == 1)
                                val = 0;
                            if (i >= -data.width / 2 && i < data.width / 2 && j >= -data.height / 2 && j < data.height / 2)
                                outimage[Data.p(i + data.width / 2, j + data.height / 2, k, frame, data)] = val;
                            
                        }

                    }
                    // With slice 10, slice 4 of frame 2 shows 14.
                    data.prog.Value = k + ((frame - 1) * data.slice);

                }
                Application.DoEvents();
            }
            data.prog.Value = 0;
        }

        public static void X(float[] inimage, int degree, Data data, ref float[] outimage)
        {
            Affine affine = new Affine();

            double cx, cy, cz;
            data.prog.Maximum = data.slice * data.maxframe;
            data.prog.Value = 0;
            float val;
            for (int frame = 1; frame <= data.maxframe; frame++)
            {
                // The x rotation turns the y-z plane, so j and k are centred and i runs over the
                // plain column range.
                for (int k = -data.slice/2; k < data.slice/2-1; k++)
                {
                    for (int j = -data.height/2; j < data.height/2-1; j++)
                    {
                        for (int i = 0; i < data.width; i++)
                        {
                            int outside = 0;
                            affine.SetMatrixXRotate(degree);
                            // cy = cos·j - sin·k and cz = sin·j + cos·k, while cx equals i. The
                            // clamp on cx does not affect the read, which uses i.
                            affine.ConvertCoordinate(i, j, k, out cx, out cy, out cz);
                            
                            if(cz<-data.slice/2 || cz>(data.slice/2)-3 || cy<-data.height/2 || cy>(data.height/2) - 3)
                                outside = 1;
                            if (cx < 0)
                                cx = 0;
                            if (cx > (data.width-2))
                                cx = (data.width-2);
                            if (cy < -data.height / 2)
                                cy = -data.height / 2;
                            if (cy >(data.height/2) - 3)
                                cy = (data.height/2) - 3;
                            if (cz < -data.slice/2)
                                cz = -data.slice/2;
                            if (cz >(data.slice/2) - 3)
                                cz = (data.slice/2) - 3;
                            // Interpolation here runs along z first, then along y. The half-size
                            // offsets turn the centred coordinates back into array indexes.
                            int value_k1 = (int)System.Math.Floor(cz);
                            int value_k2 = value_k1 + 1;
                            int value_j1 = (int)System.Math.Floor(cy);
                            int value_j2 = value_j1 + 1;
                            double a1 = (inimage[Data.p(i, value_j1 + (data.height / 2), value_k2 + (data.slice/2), frame, data)] - inimage[Data.p(i, value_j1 + (data.height / 2), value_k1 + (data.slice / 2), frame, data)]) * (cz - value_k1) + inimage[Data.p(i, value_j1 + (data.height / 2), value_k1 + (data.slice / 2), frame, data)];
                            double a2 = (inimage[Data.p(i, value_j2 + (data.height / 2), value_k2 + (data.slice / 2), frame, data)] - inimage[Data.p(i, value_j2 + (data.height / 2), value_k1 + (data.slice / 2), frame, data)]) * (cz - value_k1) + inimage[Data.p(i, value_j2 + (data.height / 2), value_k1 + (data.slice / 2), frame, data)];
                            val = (float)((a2 - a1) * (cy - value_j1) + a1);
                            if (outside == 1)
                                val = 0;
                            if (k >= -data.slice / 2 && k < data.slice / 2 && j >= -data.height / 2 && j < data.height / 2)
                                outimage[Data.p(i, j + data.height / 2, k + (data.slice/2), frame, data)] = val;
                            
                        }
                    }
                    // k starts at -slice/2, so adding slice/2 makes the count start at 0 within
                    // each frame.
                    data.prog.Value =  k + (data.slice/2) + (data.slice * (frame-1));
                }

                Application.DoEvents();
            }
            data.prog.Value = 0;
        }
    }
}
