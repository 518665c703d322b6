/*
 * Finds peak regions and per-region uptake values in 3-D volumes. Each volume is a flat float
 * array indexed as column + row·width + slice·width·height, and a time series adds
 * frame·width·height·slice to that index. MaxBloodPoint scans cube averages to pick a voxel and a
 * frame, and stores them in point. The mask methods (threshold, edge, labelling, split, enlarge)
 * read and write 0/1 arrays in the same layout. The MaxSUV methods take the highest cube mean in
 * each labelled area, scale it by dose, decay and weight, and write text files to data.dir. Every
 * method reads its dimensions and the cube half-size vn from data.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace K
{
    /// <summary>
    /// Has only static methods and no fields, so all state passes through the parameters and the
    /// shared data object.
    /// </summary>
    public class Seek
    {
        /// <summary>
        /// Runs three passes. The first finds the voxel with the highest early-minus-delayed cube
        /// mean. The second picks the frame whose three-frame window is brightest at that voxel.
        /// The third searches the whole volume again in that window. The point fields are filled
        /// crosswise: point.i gets the column, point.j the row and point.k the slice.
        /// </summary>
        public static void MaxBloodPoint(float[] originalimage, float[] earlyimage, float[] delayedimage, Data data, Point point)
        {
            point.count = 0;
            float sum;
            // Number of voxels in the (2vn+1)³ cube, for example 27 when vn is 1 and 125 when vn
            // is 2. Each term is divided by it, so the summed values are cube means.
            float space = (data.vn * 2 + 1) * (data.vn * 2 + 1) * (data.vn * 2 + 1);

            // The maximum is twice the number of slices scanned, and the two volume scans each
            // fill one half. For example, with slice 50 and vn 1 the maximum is 96, the first pass
            // shows 1 to 48, and the third pass shows 48 to 95.
            data.prog.Maximum = (data.slice - data.vn * 2) * 2;
            data.prog.Value = 0;

            // Keeping vn voxels away from every border keeps the cube inside the volume. Here i is
            // the slice, j the row and k the column.
            for (int i = data.vn; i < data.slice - data.vn; i++)
            {
                for (int j = data.vn; j < data.height - data.vn; j++)
                {
                    for (int k = data.vn; k < data.width - data.vn; k++)
                    {
                        sum = 0;
                        for (int vi = -data.vn; vi <= data.vn; vi++)
                        {
                            for (int vj = -data.vn; vj <= data.vn; vj++)
                            {
                                for (int vk = -data.vn; vk <= data.vn; vk++)
                                {
                                    // Summing (d + space/2)/space over all space voxels gives the
                                    // mean of d plus space/2. For example, with vn 1 and every
                                    // difference equal to 10, the result is 27·(10 + 13.5)/27 =
                                    // 23.5.
                                    sum += (earlyimage[k + vk + (j + vj) * data.width + (i + vi) * data.width * data.height] - delayedimage[k + vk + (j + vj) * data.width + (i + vi) * data.width * data.height] + space / 2) / space;
                                }
                            }
                        }
                        // Because count starts at 0 and the test is strict, only sums above 0 are
                        // recorded, and on a tie the voxel found first in scan order stays.
                        if (point.count < sum)
                        {
                            point.count = sum;
                            point.i = k;
                            point.j = j;
                            point.k = i;
                        }
                    }
                }
                data.prog.Value = i;
                // Lets the form repaint the progress bar between slices, and also lets other UI
                // events run while the scan is still in progress.
                Application.DoEvents();
            }

            // Clears the first pass's maximum so that the frame search compares only frame values.
            point.count = 0;
            // Starting at frame 3 keeps the window frame−1 at 2 or more. The upper bound is 2/3 of
            // data.maxframe in integer arithmetic. For example, 30 frames gives a search over
            // frames 3 to 20, which reads frames 2 to 21.
            for (int maxframe = 3; maxframe <= data.maxframe * 2 / 3; maxframe++)
            {
                sum = 0;
                // In this loop the names are swapped relative to the first pass: k walks the
                // slices and i the columns, matching the crosswise point fields.
                for (int k = point.k - data.vn; k <= point.k + data.vn; k++)
                {
                    for (int j = point.j - data.vn; j <= point.j + data.vn; j++)
                    {
                        for (int i = point.i - data.vn; i <= point.i + data.vn; i++)
                        {
                            sum += (originalimage[i + j * data.width + k * data.width * data.height + (maxframe - 1) * data.width * data.height * data.slice] + space / 2) / space;
                            sum += (originalimage[i + j * data.width + k * data.width * data.height + (maxframe) * data.width * data.height * data.slice] + space / 2) / space;
                            sum += (originalimage[i + j * data.width + k * data.width * data.height + (maxframe + 1) * data.width * data.height * data.slice] + space / 2) / space;
                        }
                    }
                }
                // Averaging over the three frames gives the window's mean cube value plus space/2,
                // the same scale the third pass uses.
                sum /= 3;
                if (point.count < sum)
                {
                    point.count = sum;
                    point.frame = maxframe;
                }
            }

            // count is not reset here, so it still holds the best window value at the old point. A
            // voxel replaces the point only if its value in the same three frames is strictly
            // higher. point.frame keeps the frame chosen at the old location.
            for (int i = data.vn; i < data.slice - data.vn; i++)
            {
                for (int j = data.vn; j < data.height - data.vn; j++)
                {
                    for (int k = data.vn; k < data.width - data.vn; k++)
                    {
                        sum = 0;
                        for (int vi = -data.vn; vi <= data.vn; vi++)
                        {
                            for (int vj = -data.vn; vj <= data.vn; vj++)
                            {
                                for (int vk = -data.vn; vk <= data.vn; vk++)
                                {
                                    // Sums the cube around (k, j, i) as the first pass does, so
                                    // each frame contributes the cube mean plus space/2.
                                    sum += (originalimage[k + vk + (j + vj) * data.width + (i + vi) * data.width * data.height + (point.frame - 1) * data.width * data.height * data.slice] + space / 2) / space;
                                    sum += (originalimage[k + vk + (j + vj) * data.width + (i + vi) * data.width * data.height + (point.frame) * data.width * data.height * data.slice] + space / 2) / space;
                                    sum += (originalimage[k + vk + (j + vj) * data.width + (i + vi) * data.width * data.height + (point.frame + 1) * data.width * data.height * data.slice] + space / 2) / space;
                                }
                            }
                        }
                        sum /= 3;
                        if (point.count < sum)
                        {
                            point.count = sum;
                            point.i = k;
                            point.j = j;
                            point.k = i;
                        }
                    }
                }
                // Adds slice − 3vn so that this pass fills the second half of the progress range
                // set above.
                data.prog.Value = (i) + data.slice - data.vn * 3;
                Application.DoEvents();
            }
            // Clears the bar once both scans have finished.
            data.prog.Value = 0;
        }

        /// <summary>
        /// threshold is a percentage of data.max, and 100.0 forces floating division, so 40 becomes
        /// 0.4 rather than the integer 0. A cell is set to 1 only when its value is strictly above
        /// the cut. For example, with max 2000 the cut is 800, so 800 gives 0 and 800.5 gives 1.
        /// area must hold at least image.Length entries.
        /// </summary>
        public static void AreaHigherThreshold(float[] image, int threshold, Data data, ref int[] area)
        {
            int j=0;
            foreach (float x in image)
            {
                int y=0;
                if (x > threshold / 100.0 * data.max)
                    y = 1;

                area[j] = y;
                j++;
            }
        }

        /// <summary>
        /// Marks each voxel equal to exactly 1 that has at least one of its four in-slice
        /// neighbours equal to exactly 0; neighbours in other slices are not checked. The outermost
        /// slices, rows and columns are never written, so those cells keep whatever values edge
        /// already held.
        /// </summary>
        public static void Edge(float[] image, Data data, ref int[] edge)
        {
            for (int k = 1; k < data.slice - 1; k++)
            {
                for (int j = 1; j < data.height - 1; j++)
                {
                    for (int i = 1; i < data.width - 1; i++)
                    {
                        if (image[i + j * data.width + k * data.width * data.height] == 1 &&
                            (image[i - 1 + j * data.width + k * data.width * data.height] == 0 ||
                            image[i + 1 + j * data.width + k * data.width * data.height] == 0 ||
                            image[i + (j - 1) * data.width + k * data.width * data.height] == 0 ||
                            image[i + (j + 1) * data.width + k * data.width * data.height] == 0
                            ))
                            edge[i + j * data.width + k * data.width * data.height] = 1;
                        else
                            edge[i + j * data.width + k * data.width * data.height] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Grows a 6-connected region through the inroi cells equal to 1, starting from the voxel
        /// in point. The seed is set even when inroi is 0 there, and any 1s already in outroi also
        /// spread. The loop stops after a full sweep that adds nothing.
        /// </summary>
        public static void Labelling(int[] inroi, Point point, Data data, ref int[] outroi)
        {
            outroi[point.i + point.j * data.width + point.k * data.width * data.height] = 1;
            while (true)
            {
                int labellingNews = 0;
                // The sweep runs in increasing index order, so growth toward higher indices can
                // cross many voxels in one sweep, while growth toward lower indices moves one
                // voxel per sweep. Border voxels can be labelled from an inner neighbour but never
                // spread further, because the loops skip them.
                for (int k = 1; k < data.slice - 1; k++)
                {
                    for (int j = 1; j < data.height - 1; j++)
                    {
                        for (int i = 1; i < data.width - 1; i++)
                        {
                            int n = i + j * data.width + k * data.width * data.height;
                            if (outroi[n] == 1)
                            {
                                if (inroi[n + 1] == 1 && outroi[n + 1] == 0) { outroi[n + 1] = 1; labellingNews++; }
                                if (inroi[n - 1] == 1 && outroi[n - 1] == 0) { outroi[n - 1] = 1; labellingNews++; }
                                if (inroi[n + data.width] == 1 && outroi[n + data.width] == 0) { outroi[n + data.width] = 1; labellingNews++; }
                                if (inroi[n - data.width] == 1 && outroi[n - data.width] == 0) { outroi[n - data.width] = 1; labellingNews++; }
                                if (inroi[n + data.width * data.height] == 1 && outroi[n + data.width * data.height] == 0) { outroi[n + data.width * data.height] = 1; labellingNews++; }
                                if (inroi[n - data.width * data.height] == 1 && outroi[n - data.width * data.height] == 0) { outroi[n - data.width * data.height] = 1; labellingNews++; }
                            }
                        }
                    }
                }
                if (labellingNews == 0)
                    break;
            }
        }

        public static void SetTwoROIformOneROI(float[] image, int[] roi, int middlek, Data data, ref int[] dividedroi)
        {
            // The cut is based on the highest value in the whole image array, truncated to an
            // integer.
            int max = (int)image.Max();

            double percent = 1.0;

            int[,] pixelROI = new int[data.width, data.height];

            int[,] roi2 = new int[data.width, data.height];

            // Only the five slices from middlek−2 to middlek+2 are processed, so they must exist.
            // A slice where no cut splits the mask leaves its dividedroi cells unchanged.
            for (int k = middlek - 2; k <= middlek + 2; k++)
            {
                // Raises the cut from 50% of max in steps of 2% while it stays below 100%,
                // stopping at the first cut that splits the slice.
                for (percent = 0.50; percent < 1; percent += 0.02)
                {
                    for (int j = 0; j < data.height; j++)
                    {
                        for (int i = 0; i < data.width; i++)
                        {
                            int n2 = i + j * data.width + k * data.width * data.height;
                            // A pixel stays in the mask only if it lies inside roi and is strictly
                            // above the cut. For example, with max 2000 at 0.62, that means above
                            // 1240.
                            if (roi[n2] == 1 && image[n2] > max * percent)
                            {
                                pixelROI[i, j] = 1;
                            }
                            else
                                pixelROI[i, j] = 0;
                        }
                    }

                    int m = 0;
                    int n = 0;
                    // Takes a seed pixel from the mask by scanning row by row; both loops stop
                    // once m is no longer zero.
                    for (int j = 0; j < data.height; j++)
		            {
                        if (m != 0)
                        {
                            break;
                        }
                        for (int i = 0; i < data.width; i++)
		                {
                            if (m != 0)
                            {
                                break;
                            }
                            if (pixelROI[i, j] == 1)
                            {
                                m = i; n = j;
                            }
                        }
                    }
                    // A fresh array for each cut keeps the fill from the previous cut from
                    // carrying over.
                    roi2 = new int[data.width, data.height];
                    // With no masked pixel nothing is seeded, both counts are 0 and the slice is
                    // not split at this cut.
                    roi2[m, n] = pixelROI[m, n];
                    // A 4-connected flood fill within the slice. Only interior pixels spread, so
                    // pixels reached only through the image border are not added.
                    while (true)
                    {
                        int isnew = 0;
                        for (int j = 1; j < data.height - 1; j++)
                        {
                            for (int i = 1; i < data.width - 1; i++)
                            {
                                if (roi2[i, j] == 1)
                                {
                                    if (pixelROI[i + 1, j] == 1 && roi2[i + 1, j] == 0) { roi2[i + 1, j] = 1; isnew++; }
                                    if (pixelROI[i - 1, j] == 1 && roi2[i - 1, j] == 0) { roi2[i - 1, j] = 1; isnew++; }
                                    if (pixelROI[i, j + 1] == 1 && roi2[i, j + 1] == 0) { roi2[i, j + 1] = 1; isnew++; }
                                    if (pixelROI[i, j - 1] == 1 && roi2[i, j - 1] == 0) { roi2[i, j - 1] = 1; isnew++; }
                                }
                            }
                        }
                        if (isnew == 0)
                            break;
                    }

                    int sumOfPixelROI = 0;
                    int sumOfROI2 = 0;
                    for (int j = 0; j < data.height; j++)
                    {
                        for (int i = 0; i < data.width; i++)
                        {
                            sumOfPixelROI += pixelROI[i, j];
                            sumOfROI2 += roi2[i, j];
                        }
                    }
                    // A fill smaller than the mask means some masked pixels are not connected to
                    // the seed. The whole mask for this cut, with all parts set to 1, is then
                    // written into slice k, and the cut loop ends. For example, a 180-pixel mask
                    // with a 110-pixel fill is written.
                    if (sumOfPixelROI != sumOfROI2)
                    {
                        for (int j = 0; j < data.height; j++)
                        {
                            for (int i = 0; i < data.width; i++)
                            {
                                dividedroi[i + j * data.width + k * data.width * data.height] = pixelROI[i, j];
                            }
                        }
                        break;
                    }
                }                
            }            
        }

        /// <summary>
        /// Grows both regions one 6-connected layer at a time into voxels that neither region
        /// holds, and lowers the intensity threshold as v rises. The caller's roi1 and roi2 are
        /// never written, because the parameters are later reassigned to copies.
        /// </summary>
        public static void EnlargeTwoROI(float[] image, int[] roi1, int[] roi2, Data data, out int[] outroi1, out int[] outroi2)
        {
            float[] image1 = new float[data.width * data.height * data.slice];
            float[] image2 = new float[data.width * data.height * data.slice];
            outroi1 = new int[data.width * data.height * data.slice];
            outroi2 = new int[data.width * data.height * data.slice];
            
            float threshold1 = 0;
            float threshold2 = 0;
            int dot1 = 0;
            int dot2 = 0;

            // Totals the intensities and counts the voxels in each region to get its mean.
            for (int k = 0; k < data.slice; k++)
            {
                for (int j = 0; j < data.height; j++)
                {
                    for (int i = 0; i < data.width; i++)
                    {
                        int n = i + j * data.width + k * data.width * data.height;
                        if (roi1[n] == 1)
                        {
                            image1[n] = image[n];
                            threshold1 += image[n];
                            dot1++;
                        }
                        if (roi2[n] == 1)
                        {
                            image2[n] = image[n];
                            threshold2 += image[n];
                            dot2++;
                        }
                    }
                }
            }

            // An empty region makes this 0/0, which for float is NaN, and the NaN carries into the
            // shared threshold.
            threshold1 /= dot1;
            threshold2 /= dot2;

            // Both regions use the mean of the two region means. For example, means of 1200 and
            // 800 give 1000 for each region.
            float threshold = (threshold1 + threshold2) / 2;
            threshold2 = threshold1 = threshold;

            // The outputs start as copies of the inputs, so voxels not added later keep their
            // original labels.
            outroi1 = roi1.ToArray();
            outroi2 = roi2.ToArray();

            // v is the fraction the threshold is lowered by. step starts at 0.01 and the contact
            // count below can change it; the loop ends when v reaches 1 or the break fires.
            for (double step = 0.01, v = 0; v < 1; v += step)
            {
                int end = 0;
                // Adding 0.5 before the cast rounds a positive value to the nearest integer. For
                // example, a threshold of 1234 at v = 0.1 gives 1111.1, which becomes 1111.
                int th1 = (int)(threshold1 - threshold1 * v+0.5);
                int th2 = (int)(threshold2 - threshold2 * v+0.5);

                // roi1 and roi2 are refreshed only after both repetitions, so each repetition
                // tests against the same regions. Each v therefore adds one layer, and end is
                // counted across both repetitions.
                for (int rep = 0; rep < 2; rep++)
                {
                    for (int k = 1; k < data.slice - 1; k++)
                    {
                        for (int j = 1; j < data.height - 1; j++)
                        {
                            for (int i = 1; i < data.width - 1; i++)
                            {
                                // A candidate voxel lies in neither input region, touches roi1
                                // through a face, and is brighter than th1.
                                if (roi1[i + j * data.width + k * data.width * data.height] == 0 && roi2[i + j * data.width + k * data.width * data.height] == 0
                                    && (
                                        roi1[(i - 1) + j * data.width + k * data.width * data.height] == 1 ||
                                        roi1[(i + 1) + j * data.width + k * data.width * data.height] == 1 ||
                                        roi1[i + (j - 1) * data.width + k * data.width * data.height] == 1 ||
                                        roi1[i + (j + 1) * data.width + k * data.width * data.height] == 1 ||
                                        roi1[i + j * data.width + (k + 1) * data.width * data.height] == 1 ||
                                        roi1[i + j * data.width + (k - 1) * data.width * data.height] == 1
                                        )
                                    )
                                    if (image[i + j * data.width + k * data.width * data.height] > th1)
                                        outroi1[i + j * data.width + k * data.width * data.height] = 1;

                                // Counts voxels of the grown first region that share a face with
                                // the second region; this contact count steers the step size.
                                if (outroi1[i + j * data.width + k * data.width * data.height] == 1
                                    && (
                                        roi2[(i - 1) + j * data.width + k * data.width * data.height] == 1 ||
                                        roi2[(i + 1) + j * data.width + k * data.width * data.height] == 1 ||
                                        roi2[i + (j - 1) * data.width + k * data.width * data.height] == 1 ||
                                        roi2[i + (j + 1) * data.width + k * data.width * data.height] == 1 ||
                                        roi2[i + j * data.width + (k + 1) * data.width * data.height] == 1 ||
                                        roi2[i + j * data.width + (k - 1) * data.width * data.height] == 1
                                        )
                                    )
                                    end++;
                            }
                        }
                    }
                    for (int k = 1; k < data.slice - 1; k++)
                    {
                        for (int j = 1; j < data.height - 1; j++)
                        {
                            for (int i = 1; i < data.width - 1; i++)
                            {
                                // The same growth rule for the second region, using th2.
                                if (roi2[i + j * data.width + k * data.width * data.height] == 0 && roi1[i + j * data.width + k * data.width * data.height] == 0
                                    && (
                                        roi2[(i - 1) + j * data.width + k * data.width * data.height] == 1 ||
                                        roi2[(i + 1) + j * data.width + k * data.width * data.height] == 1 ||
                                        roi2[i + (j - 1) * data.width + k * data.width * data.height] == 1 ||
                                        roi2[i + (j + 1) * data.width + k * data.width * data.height] == 1 ||
                                        roi2[i + j * data.width + (k + 1) * data.width * data.height] == 1 ||
                                        roi2[i + j * data.width + (k - 1) * data.width * data.height] == 1
                                        )
                                    )
                                    if (image[i + j * data.width + k * data.width * data.height] > th2)
                                        outroi2[i + j * data.width + k * data.width * data.height] = 1;
                            }
                        }
                    }
                }
                // The checks run in order, so the last one that matches wins. An end of 75 sets
                // step to 0.04, an end of 100 sets it back to 0.02, and an end of 30 or less
                // leaves the step unchanged. Above 120 the loop stops before the refresh, so the
                // outputs keep this round's growth.
                if (end > 30) step = 0.02;
                if (end > 60) step = 0.04;
                if (end > 90) step = 0.02;
                if (end > 120) break;
                // Copies, rather than shared references, keep the next round's writes to the
                // outputs from changing the arrays being tested.
                roi1 = outroi1.ToArray();
                roi2 = outroi2.ToArray();
            }
        }
        /// <summary>
        /// RegionalROI is indexed by area number and voxel index, and one voxel may belong to
        /// several areas. For each area, the method keeps the highest cube sum over the voxels
        /// labelled in that area. Only areas 10 to 36 are converted and written as values.
        /// </summary>
        public static void MaxSUVinROI(float[] image, int[,] RegionalROI, Data data)
        {
            // The array is sized 40 so that area numbers index it directly; entries 0 and 37 to 39
            // are never set.
            float[] rSUV = new float[40];
            float sum=0;
            int space = (data.vn * 2 + 1) * (data.vn * 2 + 1) * (data.vn * 2 + 1);

            data.prog.Maximum = (data.slice - data.vn * 2) * 2;
            data.prog.Value = 0;

            for (int i = data.vn; i < data.slice - data.vn; i++)
            {
                for (int j = data.vn; j < data.height - data.vn; j++)
                {
                    for (int k = data.vn; k < data.width - data.vn; k++)
                    {
                        int n = k + j * data.width + i * data.width * data.height;
                        for (int area = 1; area <= 36; area++)
                        {
                            // Adds up the raw cube here; the sum is divided by space only after
                            // the maximum is found.
                            if (RegionalROI[area, n] > 0)
                            {
                                sum = 0;
                                for (int vi = -data.vn; vi <= data.vn; vi++)
                                {
                                    for (int vj = -data.vn; vj <= data.vn; vj++)
                                    {
                                        for (int vk = -data.vn; vk <= data.vn; vk++)
                                        {
                                            sum += image[k + vk + (j + vj) * data.width + (i + vi) * data.width * data.height];
                                        }
                                    }
                                }
                                // Starting at 0, an area with no labelled voxel, or only
                                // non-positive sums, stays at 0.
                                if (rSUV[area] < sum)
                                {
                                    rSUV[area] = sum;
                                }
                            }
                        }
                    }
                }
                data.prog.Value = i;
                Application.DoEvents();
            }

            // Only areas 10 to 36 are turned into means. Areas 1 to 9 keep their raw sums and are
            // not converted, so their rSUVC entries stay 0.
            for (int area = 10; area <= 36; area++)
                rSUV[area] /= space;
            data.prog.Value = 0;
            double[] rSUVC = new double[40];
            int delay = data.studydate - data.RI.start;
            for (int area = 10; area <= 36; area++)
            {
                // rSUVC = cube mean · weight · 1000 / (dosage · 0.5^(delay/halflife)). For
                // example, a mean of 5 with weight 60, dosage 370 and delay equal to halflife
                // gives 300000/185 ≈ 1621.6.
                rSUVC[area] = rSUV[area] / (data.RI.dosage * System.Math.Pow(0.5, (delay) / data.RI.halflife) / (data.patient.weight * 1000.0));
            }

            // Writes tab-separated text lines of area number and value in Shift-JIS, replacing any
            // existing file, for areas whose value is above 0.
            StreamWriter sw = new StreamWriter(data.dir + "\\rSUV.xls", false, Encoding.GetEncoding("SHIFT-JIS"));
            for (int area = 10; area <= 36; area++)
            {
                if (rSUVC[area] > 0)
                {
                    string line = area.ToString() + "\t" + rSUVC[area].ToString();
                    sw.WriteLine(line);
                }
            }
            sw.Close();

            // Writes one value per line for indices 1 to 39, zeros included, so line n holds area
            // n.
            StreamWriter sw2 = new StreamWriter(data.dir + "\\rSUV", false, Encoding.GetEncoding("SHIFT-JIS"));
            for (int area = 1; area < 40; area++)
            {
                sw2.WriteLine(rSUVC[area]);
            }
            sw2.Close();
        }
        /// <summary>
        /// The same procedure as MaxSUVinROI, with labels indexed by area1 from 0 to 9, area2 from
        /// 1 to 19, and voxel. All 190 pairs are converted; area2 index 0 is never used.
        /// </summary>
        public static void MaxSUVinROIX(float[] image, int[, ,] RegionalROI, Data data)
        {
            float[,] rxSUV = new float[10, 20];
            float sum;
            int space = (data.vn * 2 + 1) * (data.vn * 2 + 1) * (data.vn * 2 + 1);

            data.prog.Maximum = (data.slice - data.vn * 2) * 2;
            data.prog.Value = 0;

            for (int i = data.vn; i < data.slice - data.vn; i++)
            {
                for (int j = data.vn; j < data.height - data.vn; j++)
                {
                    for (int k = data.vn; k < data.width - data.vn; k++)
                    {
                        int n = k + j * data.width + i * data.width * data.height;
                        for (int area1 = 0; area1 < 10; area1++)
                        {
                            for (int area2 = 1; area2 < 20; area2++)
                            {
                                if (RegionalROI[area1, area2, n] > 0)
                                {
                                    sum = 0;
                                    for (int vi = -data.vn; vi <= data.vn; vi++)
                                    {
                                        for (int vj = -data.vn; vj <= data.vn; vj++)
                                        {
                                            for (int vk = -data.vn; vk <= data.vn; vk++)
                                            {
                                                sum += image[k + vk + (j + vj) * data.width + (i + vi) * data.width * data.height];
                                            }
                                        }
                                    }
                                    if (rxSUV[area1,area2] < sum)
                                    {
                                        rxSUV[area1, area2] = sum;
                                    }
                                }
                            }
                        }
                    }
                }
                data.prog.Value = i;
                Application.DoEvents();
            }

            // Turns each pair's maximum cube sum into a cube mean before scaling.
            for (int area1 = 0; area1 < 10; area1++)
                for (int area2 = 1; area2 < 20; area2++)
                    rxSUV[area1, area2] /= space;
            data.prog.Value = 0;
            double[,] rxSUVC = new double[10, 20];
            int delay = data.studydate - data.RI.start;
            for (int area1 = 0; area1 < 10; area1++)
                for (int area2 = 1; area2 < 20; area2++)
                {
                    rxSUVC[area1, area2] = rxSUV[area1, area2] / (data.RI.dosage * System.Math.Pow(0.5, (delay) / data.RI.halflife) / (data.patient.weight * 1000.0));
                }

            // Writes lines of area1, area2 and value, separated by tabs, only for pairs whose
            // value is above 0.
            StreamWriter sw = new StreamWriter(data.dir + "\\rxSUV.xls", false, Encoding.GetEncoding("SHIFT-JIS"));
            for (int area1 = 0; area1 < 10; area1++)
                for (int area2 = 1; area2 < 20; area2++)
                    if (rxSUVC[area1, area2] > 0)
                    {
                        string line = area1.ToString() + "\t" + area2.ToString() + "\t" + rxSUVC[area1,area2].ToString();
                        sw.WriteLine(line);
                    }
            sw.Close();

            // Writes 190 lines in area1-major order, zeros included, so each line's position
            // identifies its pair.
            StreamWriter sw2 = new StreamWriter(data.dir + "\\rxSUV", false, Encoding.GetEncoding("SHIFT-JIS"));
            for (int area1 = 0; area1 < 10; area1++)
                for (int area2 = 1; area2 < 20; area2++)
                    sw2.WriteLine(rxSUVC[area1, area2]);
            sw2.Close();
        }
    }
}
