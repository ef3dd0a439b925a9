using System;
using zaldaNia.Algorithms.Geometry;

/// <summary>
/// A affine transformation of the plane, supporting translation, scaling,
/// rotation, shearing, and concatenation.
/// </summary>
internal class AffineTransform : Object, ICloneable {
    /// <summary>
    /// Row-major 2x3 matrix: x' = m00*x + m01*y + m02, y' = m10*x + m11*y + m12.
    /// </summary>
    private double m00;
    private double m10;
    private double m01;
    private double m11;
    private double m02;
    private double m12;

    /// <summary>
    /// Default constructor returning an instance that parameterizes
    /// the identity transformation.
    /// </summary>
    public AffineTransform() {
        m00 = 1.0; m11 = 1.0;
    }

    /// <summary>
    /// Constructor with the six parameters for defining a <code>AffineTransform</code>.
    /// </summary>
    /// <param name="m00">
    /// the x-Transform parameter that sets the x scale by multiplying it
    /// with the x-coordinate.
    /// </param>
    /// <param name="m10">
    /// the y-Transform parameter that couples the x-coordinate into the
    /// y-coordinate scaling. This value is used to perform transform rotations.
    /// </param>
    /// <param name="m01">
    /// the x-Transform parameter that couples the y-coordinate into the
    /// x-coordinate scaling. This value is used to perform transform rotations.
    /// </param>
    /// <param name="m11">
    /// the y-Transform parameter that multiplies the y-coordinate to define
    /// the y scale of the transform.
    /// </param>
    /// <param name="m02">
    /// the x-Transform parameter that defines the x-coordinate translation.
    /// </param>
    /// <param name="m12">
    /// the y-Transform parameter that defines the y-coordinate translation.
    /// </param>
    public AffineTransform(double m00, double m10, double m01, double m11,
                          double m02, double m12) {
        this.m00 = m00;
        this.m10 = m10;
        this.m01 = m01;
        this.m11 = m11;
        this.m02 = m02;
        this.m12 = m12;
    }

    /// <summary>
    /// Constructor from array with six parameters.
    /// </summary>
    public AffineTransform(double[] matrix6) {
        this.m00 = matrix6[0];
        this.m10 = matrix6[1];
        this.m01 = matrix6[2];
        this.m11 = matrix6[3];
        this.m02 = matrix6[4];
        this.m12 = matrix6[5];
    }

    /// <summary>
    /// Constructor for copying another instance.
    /// </summary>
    public AffineTransform(AffineTransform tx) {
        // Copies through GetMatrix, so a subclass that overrides it decides the copied values.
        double[] matrix = new double[6];
        tx.GetMatrix(matrix);
        this.m00 = matrix[0];
        this.m10 = matrix[1];
        this.m01 = matrix[2];
        this.m11 = matrix[3];
        this.m02 = matrix[4];
        this.m12 = matrix[5];
    }

    /// <summary>
    /// Creates a translation transformer instance.
    /// </summary>
    public static AffineTransform CreateTranslation(double tx, double ty) {
        return new AffineTransform(1.0, 0.0, 0.0, 1.0, tx, ty);
    }

    /// <summary>
    /// Creates a scale transformer instance.
    /// </summary>
    public static AffineTransform CreateScale(double sx, double sy) {
        return new AffineTransform(sx, 0.0, 0.0, sy, 0.0, 0.0);
    }

    /// <summary>
    /// Concatenates this transform with another one.
    /// </summary>
    public virtual void Concatenate(AffineTransform tx) {
        double[] mtx = new double[6];
        tx.GetMatrix(mtx);
        // Computes this * tx, so tx is applied to a point first and the old transform after it.
        double M00 = m00 * mtx[0] + m01 * mtx[1];
        // For example, a scale of 2 concatenated with a translation (3, 0) sends x to 2*(x+3), not
        // 2*x+3.
        double M10 = m10 * mtx[0] + m11 * mtx[1];
        double M01 = m00 * mtx[2] + m01 * mtx[3];
        double M11 = m10 * mtx[2] + m11 * mtx[3];
        double M02 = m00 * mtx[4] + m01 * mtx[5] + m02;
        double M12 = m10 * mtx[4] + m11 * mtx[5] + m12;
        // All six results are computed before any field is written, because each formula reads the
        // old values.
        double[] matrix = new double[6];
        matrix[0] = M00;
        matrix[1] = M10;
        matrix[2] = M01;
        matrix[3] = M11;
        matrix[4] = M02;
        matrix[5] = M12;
        m00 = matrix[0];
        m10 = matrix[1];
        m01 = matrix[2];
        m11 = matrix[3];
        m02 = matrix[4];
        m12 = matrix[5];
    }

    /// <summary>
    /// Concatenates this transform with a translation.
    /// </summary>
    public virtual void Translate(double tx, double ty) {
        this.Concatenate(new AffineTransform(1.0, 0.0, 0.0, 1.0, tx, ty));
    }

    /// <summary>
    /// Concatenates this transform with a scaling.
    /// </summary>
    public virtual void Scale(double sx, double sy) {
        this.Concatenate(new AffineTransform(sx, 0.0, 0.0, sy, 0.0, 0.0));
    }

    /// <summary>
    /// Concatenates this transform with a rotation around the
    /// originating point.
    /// </summary>
    public virtual void Rotate(double theta) {
        double cost = Math.Cos(theta);
        double sint = Math.Sin(theta);
        // Values within 1e-15 of zero become exactly 0, so quarter turns give exact matrices
        // instead of about 6e-17.
        if (Math.Abs(sint) < 1E-015) {
            sint = 0;
        }
        if (Math.Abs(cost) < 1E-015) {
            cost = 0;
        }
        this.Concatenate(new AffineTransform(cost, sint, -sint,
                                            cost, 0.0, 0.0));
    }

    /// <summary>
    /// Transforms a given source point and eventually store it in a
    /// given destination point.
    /// </summary>
    public virtual Point2D Transform(Point2D src, Point2D dest) {
        double sx = src.X;
        double sy = src.Y;
        // The result is built before dest is written, so dest may be the same object as src.
        Point2D dst = new Point2D(this.m00 * sx + m01 * sy + m02,
                                       m10 * sx + m11 * sy + m12);
        if (dest != null) {
            dest.SetLocation(dst.X, dst.Y);
            return dest;
        }
        return dst;
    }

    /// <summary>
    /// Transforms an array of source points and eventually stores
    /// them in the specified destination point.
    /// </summary>
    public virtual void TransformPoints(double[] srcPos, int srcOffset,
                                        double[] destPos, int destOffset,
                                        int numPosition) {
        int incr;
        int s, d;
        // When the destination overlaps the source at a later offset, the points are processed
        // from the end, so no source pair is overwritten before it is read.
        if (srcPos == destPos &&
            srcOffset < destOffset &&
            destOffset < srcOffset + numPosition * 2) {
            // Starts at the last x,y pair; each point takes two doubles.
            s = srcOffset + numPosition * 2 - 2;
            d = destOffset + numPosition * 2 - 2;
            incr = -2;
        } else {
            s = srcOffset;
            d = destOffset;
            incr = 2;
        }

        for (int i = 0; i < numPosition; i++) {
            double x = srcPos[s];
            double y = srcPos[s + 1];
            destPos[d] = x * m00 + y * m01 + m02;
            destPos[d + 1] = x * m10 + y * m11 + m12;
            s += incr;
            d += incr;
        }
    }

    /// <summary>
    /// Returns a six element wide array containing the parameters 
    /// defining this AfflineTransform instance.
    /// </summary>
    public virtual void GetMatrix(double[] res) {
        // An array of length 6 gets all parameters, length 4 only the linear part; any other
        // length is left untouched.
        if (res.Length == 6) {
            res[0] = m00;
            res[1] = m10;
            res[2] = m01;
            res[3] = m11;
            res[4] = m02;
            res[5] = m12;
        } else {
            if (res.Length == 4) {
                res[0] = m00;
                res[1] = m10;
                res[2] = m01;
                res[3] = m11;
            }
        }
    }

    /// <summary>
    /// Creates a clone of this instance.
    /// </summary>
    public virtual System.Object Clone() {
        return new AffineTransform(m00, m10, m01, m11, m02, m12);
    }

    /// <summary>
    /// Computes the <c>hashCode</c> for this instance.
    /// </summary>
    /// <returns>
    /// the hash code value for the current instance
    /// </returns>
    /// <seealso cref="Object.GetHashCode()"/>
    public override int GetHashCode() {
        int hash = 23;
        // 851 equals 37 * 23, so the line matches the usual seed-times-prime pattern with the
        // initial 23.
        hash = 851 + Point2D.DoubleHash(m00);
        hash = 37 * hash + Point2D.DoubleHash(m10);
        hash = 37 * hash + Point2D.DoubleHash(m01);
        hash = 37 * hash + Point2D.DoubleHash(m11);
        hash = 37 * hash + Point2D.DoubleHash(m02);
        hash = 37 * hash + Point2D.DoubleHash(m12);
        return hash;
    }

    /// <summary>
    /// Compares this instance to another <c>Object</c>.
    /// <para>
    /// This instance is equal to
    /// an <c>Object</c> if the other object is an <c>AffineTransform</c>
    /// and if their parameters are the same.
    /// </para>
    /// </summary>
    /// <param name="other">
    /// the <c>Object</c> to compare to this instance
    /// </param>
    /// <returns>true, if the other object is an <c>AffineTransform</c>
    /// and their parameters are the same.
    /// <see cref="Object.Equals(Object)"/>
    /// </returns>
    public override bool Equals(object other) {
        // Compares with ==, so NaN parameters make two transforms unequal unless they are the same
        // object.
        if (this == other) {
            return true;
        }

        if (!(other is AffineTransform)) {
            return false;
        }
        AffineTransform matrix = (AffineTransform)other;
        double[] parm = new double[6];
        matrix.GetMatrix(parm);
        return m00 == parm[0] &&
            m10 == parm[1] &&
            m01 == parm[2] &&
            m11 == parm[3] &&
            m02 == parm[4] &&
            m12 == parm[5];

    }

    /// <summary>
    /// Concatenates this instance with a shear transform.
    /// </summary>
    /// <param name="shx">
    /// The factor by which coordinates are shifted towards the
    /// positive Y axis direction according to their X coordinate.
    /// </param>
    /// <param name="shy">
    /// The factor by which coordinates are shifted towards the
    /// positive X axis direction according to their Y coordinate.
    /// </param>
    public virtual void Shear(double shx, double shy) {
        Concatenate(new AffineTransform(1.0, shx, shy, 1.0, 0.0, 0.0));
    }

    /// <summary>
    /// Creates a string representative for this instance.
    /// </summary>
    /// <returns>
    /// the string representation for this instance
    /// </returns>
    public override System.String ToString() {
        // The matrix is printed row by row: m00, m01, m02, then m10, m11, m12.
        return GetType().FullName + "[[" + m00 + "," + m01 + "," + m02 + "],[" + m10 + "," + m11 + "," + m12 + "]]";
    }
}
