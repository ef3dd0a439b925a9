/*
 * Wraps another position calculator and rescales the vector it returns by two weights: one from
 * the vector's own length, normalized into a range and passed through a distance curve, and one
 * from the calculator's time value passed through a time curve. JJ first checks whether the time
 * curve or the factor makes the result zero and, if so, returns the incoming vector untouched
 * without calling the wrapped calculator. Otherwise the length weight is applied, then the time
 * weight. The nested classes are the interchangeable curves used for both.
 */
using System;

namespace B {
  sealed class DME : DMR {
    /// <summary>
    /// Predefined functions for determining a mutli criteria programm' weight.
    /// </summary>
    public static readonly DME.VGl O = new DME.VGj();
    public static readonly DME.VGl T = new DME.VGz();
    public static readonly DME.VGl V = new DME.VSX();
    public static readonly DME.VGl A = new DME.VSV();
    public static readonly DME.VGl B = new DME.VSb();
    public static readonly DME.VGl F = new DME.VSd();
    public static readonly DME.VGl L = new DME.VSn();
    public static readonly DME.VGl P = new DME.VSq();
    public static readonly DME.VGl N = new DME.VSC();
    public static readonly DME.VGl W = new DME.VSk();
    public static readonly DME.VGl K = new DME.VSF();
    public static readonly DME.VGl D = new DME.VSA();
    public static readonly DME.VGl C = new DME.VSG();
    public static readonly DME.VGl y = new DME.VSS();
    /// <summary>
    /// All fourteen predefined curves, starting with the constant one.
    /// </summary>
    public static readonly DME.VGl[] btr = new DME.VGl[]{V, O, T, P, N, A, B, F, L, W, K, D, C, y};
    readonly double bts;
    readonly double btt;
    /// <summary>
    /// Width of the normalized range; zero is rejected because a(double) divides by it, while a
    /// negative width is accepted and reverses the range.
    /// </summary>
    private readonly double btu;
    /// <summary>
    /// Global multiplier on the weighted length; zero makes JJ skip the wrapped calculator and
    /// makes a(DMG) clear the vector.
    /// </summary>
    private double btv = 1.0;
    protected DMR M;
    protected DME.VGl x;
    /// <summary>
    /// Time curve; defaults to the constant curve V, so the time weight is 1 until a(VGl) changes
    /// it.
    /// </summary>
    protected DME.VGl z;
    public DME(DMR coreCalculator, DME.VGl modell, double startColumn, double endColumn) {
      this.z = V;
      this.M = coreCalculator;
      this.x = modell;
      this.btt = startColumn;
      this.bts = endColumn;
      this.btu = endColumn - startColumn;
      if(btu == 0) {
        throw new System.ArgumentException("Length must not be 0");
      }
    }

    public DME.VGl c() {
      return z;
    }

    public void a(DME.VGl coreTime) {
      this.z = coreTime;
    }

    /// <summary>
    /// Set optimal position for <code>node</code> into <code>estimatedPosition</code>.
    /// </summary>
    public DMU JJ(DMV layout, DMM calculator, DMG estimatedPosition) {
      // When the skip test holds, the vector is returned as passed in, not cleared.
      if(i(calculator)) {
        return estimatedPosition;
      }
      // The cast requires the wrapped calculator to return a DMG, because the weighting below
      // changes the vector in place.
      DMG pos = (DMG)(M.JJ(layout, calculator, estimatedPosition));
      a(pos);
      // Applied after the length weight, so the final length is curve(normalized length) * factor
      // * time weight.
      w(calculator, pos);
      return pos;
    }

    private void w(DMM calculator, DMG estimatedPosition) {
      estimatedPosition.Iu(Y(calculator.h()));
    }

    private bool i(DMM calculator) {
      return z.Ip(calculator.h()) || btv == 0;
    }

    // applies the weights to the position
    internal void a(DMG estimatedPosition) {
      if(btv == 0) {
        estimatedPosition.vD();
      } else {
        // Only the length changes; dividing by the norm and multiplying by the weight keeps the
        // direction. Example: length 10, range 0 to 20, Linear curve, factor 1 gives d = 0.5,
        // weight 0.5, scale 0.05, so the new length is 0.5.
        double norm = estimatedPosition.vk();
        // A zero vector is left as is, which avoids dividing by zero.
        if(norm != 0) {
          double weight = a(norm);
          if(weight == 0) {
            estimatedPosition.vD();
            return;
          }
          double factor = weight*btv/norm;
          estimatedPosition.ey(estimatedPosition.ex()*factor);
          estimatedPosition.e0(estimatedPosition.ez()*factor);
          estimatedPosition.e2(estimatedPosition.e1()*factor);
        }
      }
    }

    /// <summary>
    /// Normalizes so startColumn maps to 0 and endColumn to 1 before applying the distance curve.
    /// </summary>
    internal double a(double d) {
      return x.IT((d - btt)/(btu));
    }

    internal double Y(double time) {
      return z.IT(time);
    }

    internal double U() {
      return bts;
    }

    public DME.VGl f() {
      return x;
    }

    public double e() {
      return btv;
    }

    public void b(double btv) {
      this.btv = btv;
    }

    internal double E() {
      return btt;
    }

    public DMR d() {
      return M;
    }

    public override String ToString() {
      return "WeightedCalculator{" + "coreCalculator=" + M + ", factor=" + btv + ", model=" + x + ", timeModel=" + z + '}';
    }

    /// <summary>
    /// Returns d above 0 and 0 at or below it; values above 1 pass through unclamped.
    /// </summary>
    private sealed class VGj : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0.0;
        } else {
          return d;
        }
      }

      public bool Ip(double d) {
        return d<=0;
      }

      public string ak() {
        return "Linear";
      }

      #endregion
    }

    /// <summary>
    /// 1 - d below 1 and 0 from 1 on; for d below 0 the result exceeds 1.
    /// </summary>
    private sealed class VGz : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return 1 - d;
        }
      }

      public bool Ip(double d) {
        return d>=1;
      }

      public string ak() {
        return "Linear Neg";
      }

      #endregion
    }

    /// <summary>
    /// Always 1 and never reports zero.
    /// </summary>
    private sealed class VSX : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        return 1.0;
      }

      public bool Ip(double d) {
        return false;
      }

      public string ak() {
        return "Constant";
      }

      #endregion
    }

    /// <summary>
    /// d squared above 0; d = 0.5 gives 0.25.
    /// </summary>
    private sealed class VSV : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return d*d;
        }
      }

      public bool Ip(double d) {
        return d<=0;
      }

      public string ak() {
        return "Quad";
      }

      #endregion
    }

    /// <summary>
    /// (1 - d) squared below 1, falling from 1 at d = 0 to 0 at d = 1.
    /// </summary>
    private sealed class VSb : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return ((1 - d)*(1 - d));
        }
      }

      public bool Ip(double d) {
        return d>=1;
      }

      public string ak() {
        return "Quad Neg";
      }

      #endregion
    }

    private sealed class VSd : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return d*d*d;
        }
      }

      public bool Ip(double d) {
        return d<=0;
      }

      public string ak() {
        return "Cubic";
      }

      #endregion
    }

    private sealed class VSn : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return(1 - d)*(1 - d)*(1 - d);
        }
      }

      public bool Ip(double d) {
        return d>=1;
      }

      public string ak() {
        return "Cubic Neg";
      }

      #endregion
    }

    /// <summary>
    /// Square root of d above 0; d = 0.25 gives 0.5.
    /// </summary>
    private sealed class VSq : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return Math.Sqrt(d);
        }
      }

      public bool Ip(double d) {
        return d<=0;
      }

      public string ak() {
        return "Sqrt";
      }

      #endregion
    }

    /// <summary>
    /// Square root of (1 - d) below 1; d = 0.75 gives 0.5.
    /// </summary>
    private sealed class VSC : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return Math.Sqrt(1 - d);
        }
      }

      public bool Ip(double d) {
        return d>=1;
      }

      public string ak() {
        return "Sqrt Neg";
      }

      #endregion
    }

    /// <summary>
    /// Zero up to 0.5, then rises linearly to 1 at d = 1.
    /// </summary>
    private sealed class VSk : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return 2*d - 1;
        }
      }

      public bool Ip(double d) {
        return d<=0.5;
      }

      public string ak() {
        return "Linear 0.5";
      }

      #endregion
    }

    /// <summary>
    /// Falls from 1 at d = 0 to 0 at d = 0.5.
    /// </summary>
    private sealed class VSF : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return -2*d + 1;
        }
      }

      public bool Ip(double d) {
        return d>=0.5;
      }

      public string ak() {
        return "Linear 0.5 NEG";
      }
      #endregion
    }

    /// <summary>
    /// Zero up to 0.75, then 4d - 3, reaching 1 at d = 1.
    /// </summary>
    private sealed class VSA : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return 4*d - 3;
        }
      }

      public bool Ip(double d) {
        return d<=0.75;
      }


      public string ak() {
        return "Linear 0.75";
      }

      #endregion
    }

    /// <summary>
    /// Falls from 1 at d = 0 to 0 at d = 0.75.
    /// </summary>
    private sealed class VSG : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return -4*d/3 + 1;
        }
      }

      public bool Ip(double d) {
        return d>=0.75;
      }

      public string ak() {
        return "Linear 0.75 NEG";
      }

      #endregion
    }

    /// <summary>
    /// Halves at d = 1 and reaches 0 at d = 2.
    /// </summary>
    private sealed class VSS : DME.VGl {
      #region DME.VGl Members

      public double IT(double d) {
        if(Ip(d)) {
          return 0;
        } else {
          return 1 - d/2;
        }
      }

      public bool Ip(double d) {
        return d>=2;
      }

      public string ak() {
        return "Linear Dec 0.5";
      }

      #endregion
    }

    /// <summary>
    /// A weight curve over a normalized value: IT gives the weight, ak a display name. In every
    /// curve here, Ip is true exactly where IT takes its zero branch, which lets JJ skip work.
    /// </summary>
    public interface VGl {
      double IT(double coreIndicator);
      string ak();

      /// <summary>
      ///  Whether the function yields zero for the given value.
      /// </summary>
      bool Ip(double d);
    }
  }
}
