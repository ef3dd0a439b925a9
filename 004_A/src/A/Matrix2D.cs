/*
 * Stores an affine 2D transform as six doubles and applies it to points and coordinate arrays. A
 * point (x, y) maps to (m00*x + m01*y + m02, m10*x + m11*y + m12). Translate, Scale, Rotate and
 * Shear each build a small matrix and pass it to Concatenate. Concatenate multiplies that matrix
 * on the right of the current one, so the newest operation is applied to points first. Arrays
 * exchanged with the array constructor and GetMatrix use the order m00, m10, m01, m11, m02, m12.
 */
using System;

namespace A {
  /// <summary>
  /// Represents an affine two-dimensional transformation.
  /// This implementation of the transformation matrix has three rows and three columns, of which the third row remains (0,0,1) all the time.
  /// </summary>
  internal class Matrix2D : ICloneable {
    private double m00;
    private double m10;
    private double m01;
    private double m11;
    private double m02;
    private double m12;

    public Matrix2D() {
      m00 = 1.0d;
      m10 = 0.0d;
      m01 = 0.0d;
      m11 = 1.0d;
      m02 = 0.0d;
      m12 = 0.0d;
    }

    public Matrix2D(double m00, double m10, double m01, double m11, double m02, double m12) {
      this.m00 = m00;
      this.m10 = m10;
      this.m01 = m01;
      this.m11 = m11;
      this.m02 = m02;
      this.m12 = m12;
    }

    /// <summary>
    /// Reads the first six entries in the same order GetMatrix writes them. A shorter array throws
    /// IndexOutOfRangeException, and any entries after the sixth are ignored.
    /// </summary>
    public Matrix2D(double[] values) {
      m00 = values[0];
      m10 = values[1];
      m01 = values[2];
      m11 = values[3];
      m02 = values[4];
      m12 = values[5];
    }

    public Matrix2D(Matrix2D other) {
      double[] array = new double[6];
      other.GetMatrix(array);
      m00 = array[0];
      m10 = array[1];
      m01 = array[2];
      m11 = array[3];
      m02 = array[4];
      m12 = array[5];
    }

    public static Matrix2D GetTranslateInstance(double tx, double ty) {
      return new Matrix2D(1.0d, 0.0d, 0.0d, 1.0d, tx, ty);
    }

    public static Matrix2D GetScaleInstance(double sx, double sy) {
      return new Matrix2D(sx, 0.0d, 0.0d, sy, 0.0d, 0.0d);
    }

    /// <summary>
    /// Replaces this matrix with this times other. For example, a translation by (5, 0)
    /// concatenated with a scale by 2 gives m00 = m11 = 2 and m02 = 5, so (1, 1) becomes (7, 2): it
    /// is scaled first and then moved. All six results go into a temporary array before any field
    /// is overwritten, because each result reads the old m00, m01, m10 and m11.
    /// </summary>
    public virtual void Concatenate(Matrix2D other) {
      double[] array = new double[6];
      other.GetMatrix(array);
      double[] result = new double[6];
      result[0] = m00 * array[0] + m01 * array[1];
      result[1] = m10 * array[0] + m11 * array[1];
      result[2] = m00 * array[2] + m01 * array[3];
      result[3] = m10 * array[2] + m11 * array[3];
      result[4] = m00 * array[4] + m01 * array[5] + m02;
      result[5] = m10 * array[4] + m11 * array[5] + m12;
      m00 = result[0];
      m10 = result[1];
      m01 = result[2];
      m11 = result[3];
      m02 = result[4];
      m12 = result[5];
    }

    public virtual void Translate(double tx, double ty) {
      Concatenate(new Matrix2D(1.0d, 0.0d, 0.0d, 1.0d, tx, ty));
    }

    public virtual void Scale(double sx, double sy) {
      Concatenate(new Matrix2D(sx, 0.0d, 0.0d, sy, 0.0d, 0.0d));
    }

    public virtual QY Transform(QY point, QY result) {
      double x = point.F;
      double y = point.V;
      QY transformed = new QY.ZY(m00 * x + m01 * y + m02, m10 * x + m11 * y + m12);
      if (result == null) {
        return transformed;
      }
      result.L(transformed.F, transformed.V);
      return result;
    }

    /// <summary>
    /// Reads count (x, y) pairs from source and writes the transformed pairs to target. When both
    /// are the same array and the target range starts inside the source range, after its start, the
    /// loop runs backwards from the last pair. With offsets 0 and 2 and a count of 2, a forward
    /// pass would overwrite source[2..3] before reading it.
    /// </summary>
    public virtual void Transform(double[] source, int sourceOffset, double[] target, int targetOffset, int count) {
      int step;
      int sourceIndex;
      int targetIndex;
      if (source == target) {
        if (sourceOffset < targetOffset && targetOffset < sourceOffset + count * 2) {
          step = -2;
          sourceIndex = sourceOffset + count * 2 - 2;
          targetIndex = targetOffset + count * 2 - 2;
        } else {
          step = 2;
          sourceIndex = sourceOffset;
          targetIndex = targetOffset;
        }
      } else {
        sourceIndex = sourceOffset;
        targetIndex = targetOffset;
        step = 2;
      }
      for (int i = 0; i < count; i++) {
        double x = source[sourceIndex];
        double y = source[sourceIndex + 1];
        target[targetIndex] = x * m00 + y * m01 + m02;
        target[targetIndex + 1] = x * m10 + y * m11 + m12;
        sourceIndex += step;
        targetIndex += step;
      }
    }

    public virtual void Rotate(double theta) {
      double cos = Math.Cos(theta);
      double sin = Math.Sin(theta);
      // Values with magnitude below 1E-15 are snapped to zero, so a quarter turn such as theta =
      // π/2 gives exact zero entries instead of about 6E-17 from Math.Cos.
      if (Math.Abs(sin) < 1E-15) {
        sin = 0.0d;
      }
      if (Math.Abs(cos) < 1E-15) {
        cos = 0.0d;
      }
      Concatenate(new Matrix2D(cos, sin, -sin, cos, 0.0d, 0.0d));
    }

    /// <summary>
    /// A length-6 array receives all six entries and a length-4 array only the linear part m00,
    /// m10, m01, m11. An array of any other length is left untouched.
    /// </summary>
    public virtual void GetMatrix(double[] values) {
      if (values.Length == 6) {
        values[0] = m00;
        values[1] = m10;
        values[2] = m01;
        values[3] = m11;
        values[4] = m02;
        values[5] = m12;
      } else if (values.Length == 4) {
        values[0] = m00;
        values[1] = m10;
        values[2] = m01;
        values[3] = m11;
      }
    }

    public virtual object Clone() {
      return new Matrix2D(m00, m10, m01, m11, m02, m12);
    }

    public override int GetHashCode() {
      int hash = 23;
      hash = 37 * hash + QY.S(m00);
      hash = 37 * hash + QY.S(m10);
      hash = 37 * hash + QY.S(m01);
      hash = 37 * hash + QY.S(m11);
      hash = 37 * hash + QY.S(m02);
      return 37 * hash + QY.S(m12);
    }

    /// <summary>
    /// All six entries are compared with exact double equality, so two matrices that differ only by
    /// rounding are unequal.
    /// </summary>
    public override bool Equals(object obj) {
      if (this == obj) {
        return true;
      }
      if (obj is Matrix2D) {
        double[] array = new double[6];
        ((Matrix2D)obj).GetMatrix(array);
        if (m00 == array[0]) {
          return m10 == array[1] && m01 == array[2] && m11 == array[3] && m02 == array[4] && m12 == array[5];
        }
        return false;
      }
      return false;
    }

    public virtual void Shear(double shy, double shx) {
      Concatenate(new Matrix2D(1.0, shy, shx, 1.0, 0.0d, 0.0d));
    }

    public override string ToString() {
      string[] array = new string[14];
      array[0] = GetType().FullName;

      array[1] = "[[";
      array[2] = m00.ToString();
      array[3] = ",";
      array[4] = m01.ToString();
      array[5] = ",";
      array[6] = m02.ToString();
      array[7] = "],[";
      array[8] = m10.ToString();
      array[9] = ",";
      array[10] = m11.ToString();
      array[11] = ",";
      array[12] = m12.ToString();
      array[13] = "]]";
      return string.Concat(array);
    }
  }
}
