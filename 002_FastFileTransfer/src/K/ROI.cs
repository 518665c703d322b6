/*
 * Builds and splits regions of interest in a volume stored as flat arrays indexed x + y * width +
 * z * width * height. Most work is limited to slices hp.apexk through hp.basek. EnlargeEdge
 * thickens an edge mask into discs, SetThreshold keeps bright voxels per slice band, and TrimRVROI
 * cuts a mask along two interpolated trim lines, storing per-slice trim points and a centre in the
 * shared HeartPoint. SetRVRegionalROI, SetConicROI, SetLVRegionalROI and SetLVXRegionalROI then
 * read hp.center, which TrimRVROI fills, to label voxels by slice band and by angle around that
 * centre. SaveROI writes a finished mask out byte by byte.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace K
{
    /// <summary>
    /// Holds no state of its own: each method takes its arrays plus the HeartPoint and Data
    /// descriptors, and writes results into the ref array or into fields of hp.
    /// </summary>
    public class ROI
    {
        /*--- Save ROI-File as Binary Code ---*/
        public static void SaveROI(int[] roi, Data data)
        {
            // FileMode.Create creates the file or truncates an existing one. Each int is cast to a
            // byte, so one byte per voxel is written holding the value's low 8 bits; for example,
            // label 11 stays 11 and 300 becomes 44.
            BinaryWriter bw = new BinaryWriter(new FileStream(data.filename, FileMode.Create));
            foreach (int i in roi) bw.Write((byte)i);
            bw.Close();
        }

        /*--- Enlarge ROI of Edge to cover an widely area ---*/
        public static void EnlargeEdge(int[] edge, int r, HeartPoint hp, Data data, ref int[] roi)
        {
            // The square scanned around each edge voxel is one pixel wider than needed, but the
            // disc test below still limits the marked area to the disc.
            int tr = r + 1;

            // Only slices apexk..basek are scanned. Each voxel whose edge value is exactly 1
            // stamps a disc into roi on its own slice, and nothing is ever cleared, so roi ends as
            // the union of its old marks and all the discs.
            for (int k = hp.apexk; k <= hp.basek; k++)
                for (int j = 0; j < data.height; j++)
                    for (int i = 0; i < data.width; i++)
                        if (edge[i + j * data.width + k * data.width * data.height] == 1)
                            for (int m = -tr; m <= tr; m++)
                                for (int n = -tr; n <= tr; n++)
                                {
                                    int x = m + i, y = n + j;
                                    // Offsets that fall outside the image are clamped to the
                                    // nearest border row or column. The part of a disc hanging off
                                    // the image is therefore piled onto border pixels rather than
                                    // dropped.
                                    if (x < 0) x = 0;
                                    if (x > data.width - 1) x = data.width - 1;
                                    if (y < 0) y = 0;
                                    if (y > data.height - 1) y = data.height - 1;
                                    // Marks the disc of offsets with m*m + n*n < r*r. For example,
                                    // r = 3 marks the 25 offsets closer than 3.
                                    if (m * m + n * n < r * r) roi[x + y * data.width + k * data.width * data.height] = 1;
                                }
        }

        /*--- Trimming the ROI containing RV as excluding false border ---*/
        public static void TrimRVROI(int[] roi, HeartPoint hp, Data data, ref int[] troi)
        {
            // Allocates fresh per-slice Point arrays on hp, replacing any earlier ones. Slices
            // outside apexk..basek keep freshly constructed Points, and later steps still read
            // them.
            hp.trim1 = new Point[data.slice];
            hp.trim2 = new Point[data.slice];
            hp.center = new Point[data.slice];
            for (int k = 0; k < data.slice; k++) { hp.trim1[k] = new Point(); hp.trim2[k] = new Point(); hp.center[k] = new Point(); }
            
            for (int k = hp.apexk; k <= hp.basek; k++)
            {
                // Interpolates trim points linearly between the apex and base points with integer
                // division. For example, tapex1 at i 10, k 2 and tbase1 at i 19, k 11 give a
                // divisor of 10, so k 2 yields 10 + 1*10/10 = 11 and k 11 yields 10 + 10*10/10 =
                // 20.
                hp.trim1[k].i = hp.tapex1.i + (int)((k - hp.tapex1.k + 1) * (hp.tbase1.i - hp.tapex1.i + 1) / (hp.tbase1.k - hp.tapex1.k + 1));
                hp.trim1[k].j = hp.tapex1.j + (int)((k - hp.tapex1.k + 1) * (hp.tbase1.j - hp.tapex1.j + 1) / (hp.tbase1.k - hp.tapex1.k + 1));
                hp.trim2[k].i = hp.tapex2.i + (int)((k - hp.tapex2.k + 1) * (hp.tbase2.i - hp.tapex2.i + 1) / (hp.tbase2.k - hp.tapex2.k + 1));
                hp.trim2[k].j = hp.tapex2.j + (int)((k - hp.tapex2.k + 1) * (hp.tbase2.j - hp.tapex2.j + 1) / (hp.tbase2.k - hp.tapex2.k + 1));
            }

            // On every slice, roi is copied into troi only where x < trim1.i and y < trim2.j.
            // Voxels outside that rectangle keep whatever troi already held.
            for (int k = 0; k < data.slice; k++)
                for (int j = 0; j < data.height; j++)
                    for (int i = 0; i < data.width; i++)
                    {
                        if (i < hp.trim1[k].i && j < hp.trim2[k].j) troi[i + j * data.width + k * data.width * data.height] = roi[i + j * data.width + k * data.width * data.height];
                    }

            for (int k = hp.apexk; k <= hp.basek; k++)
            {
                // tk2 is the angle of the line from trim2 to trim1, measured with image rows
                // flipped so that up is positive. If the two trim points coincide, the result is
                // 0/0 and gives NaN, and then the comparison below never clears anything.
                double k1 = hp.trim1[k].i - hp.trim2[k].i;
                double k2 = hp.trim2[k].j - hp.trim1[k].j;
                double tk1 = Math.Sqrt(k1 * k1 + k2 * k2);
                double tk2 = Math.Asin(k2 / tk1);
                // These loops cover a fixed 64 by 64 slice, whatever data.width and data.height
                // are.
                for (int j = 0; j < 64; j++)
                {
                    for (int i = 0; i < 64; i++)
                    {
                        k1 = i - hp.trim2[k].i;
                        k2 = hp.trim2[k].j - j;
                        tk1 = Math.Sqrt(k1 * k1 + k2 * k2);
                        // Clears troi voxels right of and above trim2 whose angle from trim2 is
                        // below tk2, which is the wedge between trim2's row and the line to trim1.
                        // At trim2 itself tk1 is 0, the ratio is NaN, and that voxel is kept.
                        if (k1 >= 0 && k2 >= 0 && Math.Asin(k2 / tk1) < tk2) troi[i + j * data.width + k * data.width * data.height] = 0;
                    }
                }
            }

            
            for (int k = hp.apexk; k <= hp.basek; k++)
            {
                // If trim2.i is already past 63, this loop does not run and center keeps its
                // freshly constructed value.
                for (int i = hp.trim2[k].i; i < 64; i++)
                {
                    // At the last column the centre falls back to (63, trim2.j), unless that column
                    // meets the condition below.
                    if (i == 63) 
                    {
                        hp.center[k].i = 63; hp.center[k].j = hp.trim2[k].j;
                    }
                    // Finds the first column on trim2's row that is at least as far from trim2 as
                    // from trim1. For example, trim2 = (10, 30) and trim1 = (20, 20) reduce to 20i
                    // >= 400, so center = (20, 30), which is 10 from both points.
                    if ((i - hp.trim2[k].i) * (i - hp.trim2[k].i) >= (hp.trim2[k].j - hp.trim1[k].j) * (hp.trim2[k].j - hp.trim1[k].j) + (i - hp.trim1[k].i) * (i - hp.trim1[k].i))
                    {
                        hp.center[k].i = i; hp.center[k].j = hp.trim2[k].j;
                        break;
                    }
                }
            }
        }

        /*--------------- Set Region of ROI of RV -----------------*/
        public static void SetThreshold(float[] image, int[] originalroi, int threshold, HeartPoint hp, Data data, ref int[] roi)
        {
            // Splits apexk..basek into three bands of about n/3 slices each, rounded, with n =
            // basek - apexk + 1. For example, apexk 5 and basek 14 give n 10 and a band size of 3,
            // so the bands are 5..7, 8..10 and 11..14.
            int basal = hp.apexk + (int)((hp.basek - hp.apexk + 1) / 3.0 + 0.5) - 1, mid1 = basal + 1, mid2 = mid1 + (int)((hp.basek - hp.apexk + 1) / 3.0 + 0.5) - 1, apical = mid2 + 1, end = hp.basek;

            // Only max[1] to max[3] are used, one per band. Each starts at 0, so a band with no
            // positive in-mask value keeps a maximum of 0.
            float[] max = new float[5];
            for (int k = hp.apexk; k <= basal; k++)
                for (int j = 0; j < data.height; j++)
                    for (int i = 0; i < data.width; i++)
                        if (originalroi[i + j * data.width + k * data.width * data.height] == 1 && image[i + j * data.width + k * data.width * data.height] > max[1])
                            max[1] = image[i + j * data.width + k * data.width * data.height];
            for (int k = mid1; k <= mid2; k++)
                for (int j = 0; j < data.height; j++)
                    for (int i = 0; i < data.width; i++)
                        if (originalroi[i + j * data.width + k * data.width * data.height] == 1 && image[i + j * data.width + k * data.width * data.height] > max[2])
                            max[2] = image[i + j * data.width + k * data.width * data.height];
            for (int k = apical; k <= end; k++)
                for (int j = 0; j < data.height; j++)
                    for (int i = 0; i < data.width; i++)
                        if (originalroi[i + j * data.width + k * data.width * data.height] == 1 && image[i + j * data.width + k * data.width * data.height] > max[3])
                            max[3] = image[i + j * data.width + k * data.width * data.height];

            float local = 0;
            for (int k = hp.apexk; k <= hp.basek; k++)
            {
                if (k <= basal) local = max[1];
                else if (k <= mid2) local = max[2];
                else local = max[3];
                for (int j = 0; j < data.height; j++)
                    for (int i = 0; i < data.width; i++)
                    {
                        // Each voxel in apexk..basek is overwritten with 1 or 0, and other slices
                        // are untouched. The cutoff is truncated to an int; for example, a band
                        // maximum of 850 with threshold 40 gives 340, and only in-mask voxels
                        // above 340 are kept.
                        if (originalroi[i + j * data.width + k * data.width * data.height] == 1 && image[i + j * data.width + k * data.width * data.height] > (int)((double)local * threshold / 100.0)) roi[i + j * data.width + k * data.width * data.height] = 1;
                        else roi[i + j * data.width + k * data.width * data.height] = 0;
                    }
            }
        }

        /*--------------- Set Regional ROI of RV -----------------*/
        public static void SetRVRegionalROI(int[] roi, HeartPoint hp, Data data, ref int[] rroi)
        {
            // Uses the same three-band split as SetThreshold. The first band gets a single label
            // and the other two are split into angular sectors.
            int s1 = hp.apexk, e1 = s1 + (int)((hp.basek - hp.apexk + 1) / 3.0 + 0.5) - 1;
            int s2 = e1 + 1, e2 = s2 + (int)((hp.basek - hp.apexk + 1) / 3.0 + 0.5) - 1;
            int s3 = e2 + 1, e3 = hp.basek;

            // Here i runs over rows and j over columns, the reverse of the other methods, and the
            // voxel index is built to match. Voxels not in roi keep their old rroi value.
            for (int m = s1; m <= e1; m++)
                for (int i = 0; i < data.height; i++)
                    for (int j = 0; j < data.width; j++)
                    {
                        if (roi[j + i * data.width + m * data.width * data.height] == 1)
                        {
                            rroi[j + i * data.width + m * data.width * data.height] = 11;
                        }
                    }
            for (int m = s2; m <= e2; m++)
            {
                // r1 is the angle of trim1 above the centre's row, taking the centre-to-trim2
                // distance as the radius. When the ratio falls outside -1..1, Asin returns NaN and
                // neither sector test below succeeds.
                double r1 = Math.Asin(((double)hp.center[m].j - hp.trim1[m].j) / ((double)hp.center[m].i - hp.trim2[m].i));
                for (int i = 0; i < data.height; i++)
                    for (int j = 0; j < data.width; j++)
                    {
                        if (roi[j + i * data.width + m * data.width * data.height] == 1)
                        {
                            double r2 = j - hp.center[m].i, r3 = (i - hp.center[m].j) * -1, r4 = Math.Sqrt(r2 * r2 + r3 * r3);
                            // Only voxels left of or on the centre column and on or above its row
                            // are labelled: an angle from the horizontal of at least r1/2 gives
                            // 21, and at most r1/2 gives 22. A voxel exactly on r1/2 ends as 22
                            // because that test runs second, and the centre voxel (r4 = 0, NaN) is
                            // never relabelled.
                            if (r2 <= 0 && r3 >= 0 && Math.Asin(r3 / r4) >= r1 / 2)
                            {
                                rroi[j + i * data.width + m * data.width * data.height] = 21;
                            }
                            if (r2 <= 0 && r3 >= 0 && Math.Asin(r3 / r4) <= r1 / 2)
                            {
                                rroi[j + i * data.width + m * data.width * data.height] = 22;
                            }
                        }
                    }
            }
            for (int m = s3; m <= e3; m++)
            {
                double r1 = Math.Asin(((double)hp.center[m].j - hp.trim1[m].j) / ((double)hp.center[m].i - hp.trim2[m].i));
                for (int i = 0; i < data.height; i++)
                    for (int j = 0; j < data.width; j++)
                    {
                        if (roi[j + i * data.width + m * data.width * data.height] == 1)
                        {
                            double r2 = j - hp.center[m].i, r3 = (i - hp.center[m].j) * -1, r4 = Math.Sqrt(r2 * r2 + r3 * r3);
                            // Splits the same upper-left quadrant into three sectors at r1/3 and
                            // 2r1/3, labelled 31, 32 and 33 from steep to shallow; exact boundary
                            // angles go to the later label. For example, r1 = 0.9 gives cutoffs
                            // 0.3 and 0.6, so a voxel at angle 0.45 becomes 32.
                            if (r2 <= 0 && r3 >= 0 && Math.Asin(r3 / r4) >= r1 * 2 / 3)
                            {
                                rroi[j + i * data.width + m * data.width * data.height] = 31;
                            }
                            if (r2 <= 0 && r3 >= 0 && Math.Asin(r3 / r4) <= r1 * 2 / 3 && Math.Asin(r3 / r4) >= r1 / 3)
                            {
                                rroi[j + i * data.width + m * data.width * data.height] = 32;
                            }
                            if (r2 <= 0 && r3 >= 0 && Math.Asin(r3 / r4) <= r1 / 3)
                            {
                                rroi[j + i * data.width + m * data.width * data.height] = 33;
                            }
                        }
                    }
            }
        }
        /*--------------- Set Conic ROI -----------------*/
        public static void SetConicROI(float[] image, int threshold, HeartPoint hp, Data data, ref int[] croi)
        {
            #region Setting dif
            int[] dif = new int[data.slice];
            // For each slice, samples 20 pixels along the centre's row starting at the centre.
            // dif[k] becomes the offset of the first sample below threshold/1000 of their maximum;
            // for example, a maximum of 500 and threshold 300 give a cutoff of 150. If no sample
            // drops below the cutoff, dif[k] stays 0.
            for (int k = hp.apexk; k <= hp.basek; k++)
            {
                List<float> temp = new List<float>();
                for (int i = hp.center[k].i; i < hp.center[k].i + 20; i++) //max distance
                {
                    temp.Add(image[i + hp.center[k].j * data.width + k * data.width * data.height]);
                }
                for (int i = hp.center[k].i; i < hp.center[k].i + 20; i++)
                {
                    if (image[i + hp.center[k].j * data.width + k * data.width * data.height] < (int)((double)temp.Max() * threshold / 1000.0))
                    {
                        dif[k] = i - hp.center[k].i;
                        break;
                    }
                }
            }
            #endregion
            #region Median Filter
            int[] med = new int[5];
            // Replaces each inner slice's dif with the median of itself and its two neighbours;
            // for example, 5, 12, 6 sort to 12, 6, 5 and give 6. dif[k - 1] has already been
            // filtered when slice k is processed, and the end slices are never filtered.
            for (int k = hp.apexk + 1; k <= hp.basek - 1; k++) 
            {
                med[1] = dif[k - 1]; med[2] = dif[k]; med[3] = dif[k + 1];

                int n = 3, i;
                // Selection sort in descending order over med[1..3], swapping the largest
                // remaining value into place; med[0] and med[4] are never used.
                for (i = 1; i < n; i++)
                {
                    int max = 0, mxid = 0;
                    for (int j = i; j <= n; j++)
                    {
                        if (med[j] >= max)
                        {
                            max = med[j]; mxid = j;
                        }
                    }
                    int swap = med[i];
                    med[i] = med[mxid];
                    med[mxid] = swap;
                }
                dif[k] = med[2];
            }
            #endregion
            int plus = 8;
            for (int k = hp.apexk; k <= hp.basek; k++)//SET ROI
            {
                for (int j = 0; j < data.height; j++)
                    for (int i = 0; i < data.width; i++)
                    {
                        int temp = (i - hp.center[k].i) * (i - hp.center[k].i) + (j - hp.center[k].j) * (j - hp.center[k].j);
                        // Marks the disc of squared radius dif², then clears the inner disc of
                        // radius dif - 8 when dif > 8, leaving a ring 8 pixels thick. For example,
                        // dif 12 keeps distances from 4 up to 12; dif 8 or less keeps the full
                        // disc, and dif 0 marks nothing.
                        if (temp < dif[k] * dif[k]) croi[i + j * data.width + k * data.width * data.height] = 1;
                        if (dif[k] > plus && temp < (dif[k] - plus) * (dif[k] - plus)) croi[i + j * data.width + k * data.width * data.height] = 0;
                    }
            }
        }
        
        /*--------------- Set Regional ROI of f-LV -----------------*/
        public static void SetLVRegionalROI(int[] roi, HeartPoint hp, Data data, ref int[,] rroi)
        {
            // asep3 and isep3 are the absolute angles from the horizontal of hp.asep and hp.isep,
            // each measured from the centre of its own slice. They serve as left-side sector edges
            // in the two later bands in place of a fixed angle.
            double asep = hp.asep.i - hp.center[hp.asep.k].i, asep2 = (hp.asep.j - hp.center[hp.asep.k].j) * -1, asep3 = Math.Abs(Math.Asin(asep2 / Math.Sqrt(asep * asep + asep2 * asep2)));
            double isep = hp.isep.i - hp.center[hp.isep.k].i, isep2 = (hp.isep.j - hp.center[hp.isep.k].j) * -1, isep3 = Math.Abs(Math.Asin(isep2 / Math.Sqrt(isep * isep + isep2 * isep2)));
            // The two slices apexk and apexk+1 form their own band, and s1..basek is split into
            // thirds. For example, apexk 5 and basek 16 give bands 5..6, 7..9, 10..12 and 13..16.
            int s1 = hp.apexk + 2, e1 = s1 + (int)((hp.basek - s1 + 1) / 3.0 + 0.5) - 1;
            int s2 = e1 + 1, e2 = s2 + (int)((hp.basek - s1 + 1) / 3.0 + 0.5) - 1;
            int s3 = e2 + 1, e3 = hp.basek;

            //apical
            for (int k = hp.apexk; k < s1; k++)
                for (int i = 0; i < data.height; i++)
                    for (int j = 0; j < data.width; j++)
                    {
                        if (roi[j + i * data.width + k * data.width * data.height] == 1)
                        {
                            rroi[10, j + i * data.width + k * data.width * data.height] = 1;
                        }
                    }

            //basal
            double pi = Math.PI;
            for (int k = s1; k <= e1; k++)
                for (int i = 0; i < data.height; i++)
                    for (int j = 0; j < data.width; j++)
                    {
                        if (roi[j + i * data.width + k * data.width * data.height] == 1)
                        {
                            // temp2 flips the row direction so up is positive, and Asin(|temp2| /
                            // temp3) is the angle from the horizontal, 0 to pi/2. The centre voxel
                            // gives NaN and gets no flag.
                            double temp1 = j - hp.center[k].i, temp2 = (i - hp.center[k].j) * -1, temp3 = Math.Sqrt(temp1 * temp1 + temp2 * temp2);
                            // Four exclusive 90° sectors split at 45° from the horizontal: row 11
                            // is the cone around up, 12 around left, 13 around down and 14 around
                            // right. A voxel exactly at 45° goes to 11 or 13.
                            if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi / 4) rroi[11, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi / 4) rroi[11, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < pi / 4) rroi[12, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi / 4) rroi[12, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi / 4) rroi[13, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi / 4) rroi[13, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi / 4) rroi[14, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < pi / 4) rroi[14, j + i * data.width + k * data.width * data.height] = 1;
                        }
                    }

            //MID1
            for (int k = s2; k <= e2; k++)
                for (int i = 0; i < data.height; i++)
                    for (int j = 0; j < data.width; j++)
                    {
                        if (roi[j + i * data.width + k * data.width * data.height] == 1)
                        {
                            double temp1 = j - hp.center[k].i, temp2 = (i - hp.center[k].j) * -1, temp3 = Math.Sqrt(temp1 * temp1 + temp2 * temp2);
                            // Six exclusive sectors: on the right they split at 60° from the
                            // horizontal, and on the left at asep3 above and isep3 below. From up
                            // they run 21 (up), 22 (upper left), 23 (lower left), 24 (down), 25
                            // (lower right) and 26 (upper right); for example, with asep3 = 0.5,
                            // offset (-3, up 2) has angle 0.588 and becomes 21.
                            if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi / 3) rroi[21, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= asep3) rroi[21, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < asep3) rroi[22, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < isep3) rroi[23, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= isep3) rroi[24, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi / 3) rroi[24, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi / 3) rroi[25, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < pi / 3) rroi[26, j + i * data.width + k * data.width * data.height] = 1;
                        }
                    }

            //MID2
            for (int k = s3; k <= e3; k++)
                for (int i = 0; i < data.height; i++)
                    for (int j = 0; j < data.width; j++)
                    {
                        if (roi[j + i * data.width + k * data.width * data.height] == 1)
                        {
                            double temp1 = j - hp.center[k].i, temp2 = (i - hp.center[k].j) * -1, temp3 = Math.Sqrt(temp1 * temp1 + temp2 * temp2);
                            // Same six-sector rule as the previous band, with flags written to
                            // rows 31 to 36.
                            if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi / 3) rroi[31, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= asep3) rroi[31, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < asep3) rroi[32, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < isep3) rroi[33, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= isep3) rroi[34, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi / 3) rroi[34, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi / 3) rroi[35, j + i * data.width + k * data.width * data.height] = 1;
                            if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < pi / 3) rroi[36, j + i * data.width + k * data.width * data.height] = 1;
                        }
                    }
        }
        
        /*--------------- Set Regional ROI of f-LV in Extended X-Degree (1<X<10) -----------------*/
        public static void SetLVXRegionalROI(int[] roi, HeartPoint hp, Data data, ref int[,,] rroix)
        {
            // Reallocates rroix as [band, label, voxel], so any earlier contents are discarded and
            // every flag starts at 0; the labels written run from 1 to 18.
            rroix = new int[10, 20, data.width * data.height * data.slice];
            double pi = Math.PI;
            int[] s = new int[10];
            int[] e = new int[10];

            // Band 0 is apexk and apexk+1, and the slices from s[1] to basek are split into nine
            // bands ending at s[1] + round(m * d), with d = (basek - s[1]) / 9. For example, apexk
            // 5 and basek 32 give d ≈ 2.78, so e[1] = 10 and e[2] = 13.
            s[0] = hp.apexk; e[0] = s[0] + 1;
            s[1] = e[0] + 1; int rest = hp.basek - s[1]; double d = rest / 9.0;
            e[1] = s[1] + (int)(d + 0.5); s[2] = e[1] + 1;
            e[2] = s[1] + (int)(d * 2 + 0.5); s[3] = e[2] + 1;
            e[3] = s[1] + (int)(d * 3 + 0.5); s[4] = e[3] + 1;
            e[4] = s[1] + (int)(d * 4 + 0.5); s[5] = e[4] + 1;
            e[5] = s[1] + (int)(d * 5 + 0.5); s[6] = e[5] + 1;
            e[6] = s[1] + (int)(d * 6 + 0.5); s[7] = e[6] + 1;
            e[7] = s[1] + (int)(d * 7 + 0.5); s[8] = e[7] + 1;
            e[8] = s[1] + (int)(d * 8 + 0.5); s[9] = e[8] + 1;
            e[9] = hp.basek;

            // Band 0 uses the same four 45°-split quadrants as SetLVRegionalROI, labelled 1 (up),
            // 2 (left), 3 (down) and 4 (right).
            for (int i = 0; i < 1; i++)
                for (int k = s[i]; k <= e[i]; k++)
                    for (int j = 0; j < data.height; j++)
                        for (int h = 0; h < data.width; h++)
                        {
                            if (roi[h + j * data.width + k * data.width * data.height] == 1)
                            {
                                double temp1 = h - hp.center[k].i, temp2 = (j - hp.center[k].j) * -1, temp3 = Math.Sqrt(temp1 * temp1 + temp2 * temp2);
                                int pos = h + j * data.width + k * data.width * data.height;
                                if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi / 4) rroix[i, 1, pos] = 1;
                                if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi / 4) rroix[i, 1, pos] = 1;
                                if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < pi / 4) rroix[i, 2, pos] = 1;
                                if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi / 4) rroix[i, 2, pos] = 1;
                                if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi / 4) rroix[i, 3, pos] = 1;
                                if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi / 4) rroix[i, 3, pos] = 1;
                                if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi / 4) rroix[i, 4, pos] = 1;
                                if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < pi / 4) rroix[i, 4, pos] = 1;
                            }
                        }
            for (int i = 1; i < 4; i++)
                for (int k = s[i]; k <= e[i]; k++)
                    for (int j = 0; j < data.height; j++)
                        for (int h = 0; h < data.width; h++)
                        {
                            if (roi[h + j * data.width + k * data.width * data.height] == 1)
                            {
                                double temp1 = h - hp.center[k].i, temp2 = (j - hp.center[k].j) * -1, temp3 = Math.Sqrt(temp1 * temp1 + temp2 * temp2);
                                int pos = h + j * data.width + k * data.width * data.height;
                                // Bands 1 to 3 use twelve 30° sectors running counterclockwise
                                // with up positive. Labels 1 to 3 cover the upper left from steep
                                // to shallow, 4 to 6 the lower left, 7 to 9 the lower right from
                                // steep to shallow, and 10 to 12 the upper right.
                                if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi * 2 / 6) rroix[i, 1, pos] = 1;
                                if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi / 6 && Math.Asin(temp2 / temp3) < pi * 2 / 6) rroix[i, 2, pos] = 1;
                                if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < pi / 6) rroix[i, 3, pos] = 1;
                                if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi / 6) rroix[i, 4, pos] = 1;
                                if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi / 6 && Math.Asin(-temp2 / temp3) < pi * 2 / 6) rroix[i, 5, pos] = 1;
                                if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi * 2 / 6) rroix[i, 6, pos] = 1;
                                if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi * 2 / 6) rroix[i, 7, pos] = 1;
                                if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi * 2 / 6 && Math.Asin(-temp2 / temp3) >= pi / 6) rroix[i, 8, pos] = 1;
                                if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi / 6) rroix[i, 9, pos] = 1;
                                if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < pi / 6) rroix[i, 10, pos] = 1;
                                if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi / 6 && Math.Asin(temp2 / temp3) < pi * 2 / 6) rroix[i, 11, pos] = 1;
                                if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi * 2 / 6) rroix[i, 12, pos] = 1;
                            }
                        }
            for (int i = 4; i < 10; i++)
                for (int k = s[i]; k <= e[i]; k++)
                    for (int j = 0; j < data.height; j++)
                        for (int h = 0; h < data.width; h++)
                        {
                            if (roi[h + j * data.width + k * data.width * data.height] == 1)
                            {
                                double temp1 = h - hp.center[k].i, temp2 = (j - hp.center[k].j) * -1, temp3 = Math.Sqrt(temp1 * temp1 + temp2 * temp2);
                                int pos = h + j * data.width + k * data.width * data.height;
                                // Bands 4 to 9 use eighteen 20° sectors. Labels 1 to 5 run down
                                // the upper left, 6 to 10 the lower left, 10 to 14 the lower right
                                // and 15 to 18 up the upper right; the split between 5 and 6 lies
                                // on the left horizontal and between 14 and 15 on the right.
                                if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi * 4 / 9) rroix[i, 1, pos] = 1;
                                if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi * 3 / 9 && Math.Asin(temp2 / temp3) < pi * 4 / 9) rroix[i, 2, pos] = 1;
                                if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi * 2 / 9 && Math.Asin(temp2 / temp3) < pi * 3 / 9) rroix[i, 3, pos] = 1;
                                if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi * 1 / 9 && Math.Asin(temp2 / temp3) < pi * 2 / 9) rroix[i, 4, pos] = 1;
                                if (temp1 < 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < pi / 9) rroix[i, 5, pos] = 1;
                                if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi / 9) rroix[i, 6, pos] = 1;
                                if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi / 9 && Math.Asin(-temp2 / temp3) < pi * 2 / 9) rroix[i, 7, pos] = 1;
                                if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi * 2 / 9 && Math.Asin(-temp2 / temp3) < pi * 3 / 9) rroix[i, 8, pos] = 1;
                                if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi * 3 / 9 && Math.Asin(-temp2 / temp3) < pi * 4 / 9) rroix[i, 9, pos] = 1;
                                if (temp1 < 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi * 4 / 9) rroix[i, 10, pos] = 1;
                                // The right-side wedge within 10° of straight down joins label 10,
                                // so label 10 is the 20° wedge centred on down.
                                if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) >= pi * 4 / 9) rroix[i, 10, pos] = 1;
                                if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi * 4 / 9 && Math.Asin(-temp2 / temp3) >= pi * 3 / 9) rroix[i, 11, pos] = 1;
                                if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi * 3 / 9 && Math.Asin(-temp2 / temp3) >= pi * 2 / 9) rroix[i, 12, pos] = 1;
                                if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi * 2 / 9 && Math.Asin(-temp2 / temp3) >= pi * 1 / 9) rroix[i, 13, pos] = 1;
                                if (temp1 >= 0 && temp2 < 0 && Math.Asin(-temp2 / temp3) < pi / 9) rroix[i, 14, pos] = 1;
                                if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) < pi / 9) rroix[i, 15, pos] = 1;
                                if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi / 9 && Math.Asin(temp2 / temp3) < pi * 2 / 9) rroix[i, 16, pos] = 1;
                                if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi * 2 / 9 && Math.Asin(temp2 / temp3) < pi * 3 / 9) rroix[i, 17, pos] = 1;
                                if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi * 3 / 9 && Math.Asin(temp2 / temp3) < pi * 4 / 9) rroix[i, 18, pos] = 1;
                                // The right-side wedge within 10° of straight up joins label 1, so
                                // label 1 is the 20° wedge centred on up.
                                if (temp1 >= 0 && temp2 >= 0 && Math.Asin(temp2 / temp3) >= pi * 4 / 9) rroix[i, 1, pos] = 1;
                            }
                        }
        }
    }
}
