/*
 * A mutable vector of three doubles, read through ex, ez, e1 and written through ey, e0, e2.
 * Arithmetic methods change this instance in place, except vv, which writes the difference into a
 * caller-supplied vector and returns it, and the distance and dot-product methods, which only
 * read.
 */
using System;

namespace B {
  internal sealed class DMK : DMG {
    #region Member fields
    double n, J, X;
    #endregion

    #region Constructor
    public DMK() {
    }

    public DMK(double x, double y, double z) {
      ey(x);
      e0(y);
      e2(z);
    }
    #endregion

    #region Methods
    public void vD() {
      n = 0;
      J = 0;
      X = 0;
    }

    public double vk() {
      return Math.Sqrt(n*n + J*J + X*X);
    }

    public DMG vv(DMU other, DMG ret) {
      ret.ey(n - other.ex());
      ret.e0(J - other.ez());
      ret.e2(X - other.e1());
      return ret;
    }

    public double IL(DMU other) {
      return Math.Sqrt((n - other.ex())*(n - other.ex()) + (J - other.ez())*(J - other.ez()) + (X - other.e1())*(X - other.e1()));
    }

    /// <summary>
    /// Squared distance, the same sum IL takes the root of.
    /// </summary>
    public double Im(DMU other) {
      return (n - other.ex())*(n - other.ex()) + (J - other.ez())*(J - other.ez()) + (X - other.e1())*(X - other.e1());
    }

    /// <summary>
    /// A null argument is ignored rather than added.
    /// </summary>
    public void IH(DMU d) {
      if(d==null) {
        return;
      }
      n += d.ex();
      J += d.ez();
      X += d.e1();
    }

    public void JF(double dx, double dy, double dz) {
      n += dx;
      J += dy;
      X += dz;
    }

    /// <summary>
    /// Adds other scaled by factor; factor -1 subtracts it.
    /// </summary>
    public void vs(DMU other, double factor) {
      n += other.ex()*factor;
      J += other.ez()*factor;
      X += other.e1()*factor;
    }

    public double IC(DMU v2) {
      return n*v2.ex() + J*v2.ez() + X*v2.e1();
    }

    public void Iu(double f) {
      n *= f;
      J *= f;
      X *= f;
    }

    public bool eu() {
      return(n==0 && J==0 && X==0);
    }

    /// <summary>
    /// Scales to unit length, or leaves a zero vector unchanged.
    /// </summary>
    public void vo() {
      II(1.0);
    }

    /// <summary>
    /// Keeps the direction; a zero vector stays zero. Example: (3, 4, 0) with rad 10 has length 5,
    /// factor 2, giving (6, 8, 0).
    /// </summary>
    public void II(double rad) {
      double val = vk();
      if(val==0) {
        return;
      }
      double factor = rad/val;
      n *= factor;
      J *= factor;
      X *= factor;
    }
    #endregion

    #region Properties
    public double ex() {
      return n;
    }

    public void ey(double n) {
      this.n = n;
    }

    public double ez() {
      return J;
    }

    public void e0(double J) {
      this.J = J;
    }

    public double e1() {
      return X;
    }

    public void e2(double X) {
      this.X = X;
    }

    public void JN(double x, double y, double z) {
      ey(x);
      e0(y);
      e2(z);
    }

    public override String ToString() {
      return "Point3F{" + "x=" + n + ", y=" + J + ", z=" + X + '}';
    }
    #endregion
  }
}
