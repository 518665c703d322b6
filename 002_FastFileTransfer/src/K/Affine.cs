/*
 * Holds a 4×4 homogeneous transform and applies it to 3-D points. Each SetMatrix method discards
 * the current matrix and builds a fresh rotation, scale or translation, so transforms are never
 * composed. Callers set one and then call ConvertCoordinate, which multiplies the matrix by the
 * column vector (x, y, z, 1). The Rotate and SizeChange routines each create one instance and
 * reset it for every voxel.
 */
using System;

namespace K
{
    class Affine
    {
        /// <summary>
        /// Row-major: the first index is the output row and the second the input component, with
        /// column 3 holding the translation.
        /// </summary>
        private double[,] matrix;

        /// <summary>
        /// Starts as the identity, so ConvertCoordinate returns the point unchanged until a setter
        /// is called.
        /// </summary>
        public Affine()
        {
            this.matrix = new double[4, 4];
            this.matrix[0, 0] = 1;
            this.matrix[1, 1] = 1;
            this.matrix[2, 2] = 1;
            this.matrix[3, 3] = 1;
        }


        /// <summary>
        /// Arguments are taken row by row: a11 to a14 fill row 0, and a41 to a44 fill row 3.
        /// </summary>
        public Affine(
            double a11, double a12, double a13, double a14,
            double a21, double a22, double a23, double a24,
            double a31, double a32, double a33, double a34,
            double a41, double a42, double a43, double a44)
        {
            this.matrix = new double[4, 4];
            this.matrix[0, 0] = a11;
            this.matrix[0, 1] = a12;
            this.matrix[0, 2] = a13;
            this.matrix[0, 3] = a14;

            this.matrix[1, 0] = a21;
            this.matrix[1, 1] = a22;
            this.matrix[1, 2] = a23;
            this.matrix[1, 3] = a24;

            this.matrix[2, 0] = a31;
            this.matrix[2, 1] = a32;
            this.matrix[2, 2] = a33;
            this.matrix[2, 3] = a34;

            this.matrix[3, 0] = a41;
            this.matrix[3, 1] = a42;
            this.matrix[3, 2] = a43;
            this.matrix[3, 3] = a44;
        }


        private double ConvertAngleToRadian(double angle)
        {
            // Degrees to radians: 90 becomes π/2, about 1.5708.
            return angle * Math.PI / 180;
        }


        /// <summary>
        /// Rotation about the x axis: x passes through, while y and z mix by the angle.
        /// </summary>
        public void SetMatrixXRotate(double angle)
        {
            this.matrix = new double[4, 4];
            this.matrix[0, 0] = 1;
            this.matrix[1, 1] = Math.Cos(this.ConvertAngleToRadian(angle));
            this.matrix[1, 2] = -Math.Sin(this.ConvertAngleToRadian(angle));
            this.matrix[2, 1] = Math.Sin(this.ConvertAngleToRadian(angle));
            this.matrix[2, 2] = Math.Cos(this.ConvertAngleToRadian(angle));
            this.matrix[3, 3] = 1;
        }


        public void SetMatrixYRotate(double angle)
        {
            this.matrix = new double[4, 4];
            this.matrix[0, 0] = Math.Cos(this.ConvertAngleToRadian(angle));
            this.matrix[0, 2] = Math.Sin(this.ConvertAngleToRadian(angle));
            this.matrix[1, 1] = 1;
            this.matrix[2, 0] = -Math.Sin(this.ConvertAngleToRadian(angle));
            this.matrix[2, 2] = Math.Cos(this.ConvertAngleToRadian(angle));
            this.matrix[3, 3] = 1;
        }


        /// <summary>
        /// For 90 degrees, cos is about 0 and sin is 1, so (1, 0, 0) maps to roughly (0, 1, 0).
        /// </summary>
        public void SetMatrixZRotate(double angle)
        {
            this.matrix = new double[4, 4];
            this.matrix[0, 0] = Math.Cos(this.ConvertAngleToRadian(angle));
            this.matrix[0, 1] = -Math.Sin(this.ConvertAngleToRadian(angle));
            this.matrix[1, 0] = Math.Sin(this.ConvertAngleToRadian(angle));
            this.matrix[1, 1] = Math.Cos(this.ConvertAngleToRadian(angle));
            this.matrix[2, 2] = 1;
            this.matrix[3, 3] = 1;
        }


        public void SetMatrixScale(double s1, double s2, double s3)
        {
            this.matrix = new double[4, 4];
            this.matrix[0, 0] = s1;
            this.matrix[1, 1] = s2;
            this.matrix[2, 2] = s3;
            this.matrix[3, 3] = 1;
        }


        /// <summary>
        /// With t = (2, 3, 4), the origin maps to (2, 3, 4), because the 1 in the homogeneous
        /// vector picks up column 3.
        /// </summary>
        public void SetMatrixTranslate(double t1, double t2, double t3)
        {
            this.matrix = new double[4, 4];
            this.matrix[0, 0] = 1;
            this.matrix[0, 3] = t1;
            this.matrix[1, 1] = 1;
            this.matrix[1, 3] = t2;
            this.matrix[2, 2] = 1;
            this.matrix[2, 3] = t3;
            this.matrix[3, 3] = 1;
        }


        /// <summary>
        /// Row 3 is never read, so no perspective division is done and only the affine part is
        /// returned.
        /// </summary>
        public void ConvertCoordinate(double x, double y, double z,
            out double cx, out double cy, out double cz)
        {
            cx = this.matrix[0, 0] * x + this.matrix[0, 1] * y
                + this.matrix[0, 2] * z + this.matrix[0, 3] * 1;

            cy = this.matrix[1, 0] * x + this.matrix[1, 1] * y
                + this.matrix[1, 2] * z + this.matrix[1, 3] * 1;

            cz = this.matrix[2, 0] * x + this.matrix[2, 1] * y
                + this.matrix[2, 2] * z + this.matrix[2, 3] * 1;
        }

    }
}
