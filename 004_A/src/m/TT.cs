/*
 * Mutable rectangle whose four stored values M, ej, ek and i are returned by m, a, t and w. The
 * constructors and the methods K, o, p, u, q and r all end in P, which passes each value through
 * Wi.yE before storing it, so P is the one place where stored values change. Combining with
 * another eJ goes through the static eJ.R and eJ.H, with the result written into a new TT, into a
 * clone of this, or into this instance itself.
 */
namespace m
{
   public class TT : eJ
   {
      public TT(int x, int y, int width, int height)
      {
         K(x, y, width, height);
      }

      public TT(int width, int height) : this(0, 0, width, height)
      {
      }

      public TT(TT other) : this(other.M, other.ej, other.ek, other.i)
      {
      }

      public TT() : this(0, 0, 0, 0)
      {
      }

      internal virtual void o(int width, int height)
      {
         // Keeps the current location (m, a) and replaces only width and height.
         P(m, a, width, height);
      }

      public virtual void p(int x, int y)
      {
         P(x, y, t, w);
      }

      public override void P(double x, double y, double width, double height)
      {
         M = Wi.yE(x);
         ej = Wi.yE(y);
         ek = Wi.yE(width);
         i = Wi.yE(height);
      }

      public virtual void r(TT other)
      {
         K(other.M, other.ej, other.ek, other.i);
      }

      public virtual void K(int x, int y, int width, int height)
      {
         P(x, y, width, height);
      }

      public virtual void u(int dx, int dy)
      {
         // Grows by dx on the left and right and by dy on the top and bottom, so the center stays
         // put. For example, (10, 10, 20, 20) with u(5, 5) becomes (5, 5, 30, 30), and negative
         // values shrink it.
         P(m - dx, a - dy, t + 2 * dx, w + 2 * dy);
      }

      public virtual void q(int dx, int dy)
      {
         P(m + dx, a + dy, t, w);
      }

      public virtual void y(int x, int y)
      {
         base.y(x, y);
      }

      public virtual void x(TT other)
      {
         // Writes the result straight into this instance, unlike c, which fills a new TT.
         eJ.R(this, other, this);
      }

      public virtual bool d(int x, int y)
      {
         return base.d(x, y);
      }

      public virtual bool h(int x, int y, int width, int height)
      {
         return base.h(x, y, width, height);
      }

      public virtual bool PO(TT other)
      {
         return base.PO(other);
      }

      public override eJ n(eJ other)
      {
         var result = new TT();
         eJ.H(this, other, result);
         return result;
      }

      public virtual TT Intersection(TT other)
      {
         return (TT)n(other);
      }

      public virtual bool PP(TT other)
      {
         return base.PP(other);
      }

      public override eJ c(eJ other)
      {
         var result = new TT();
         eJ.R(this, other, result);
         return result;
      }

      public virtual TT A(TT other)
      {
         // Starts from a clone of this, so the result has whatever runtime type Clone produces.
         var result = (TT)this.Clone();
         eJ.R(this, other, result);
         return result;
      }

      public override bool Equals(object obj)
      {
         // Any eJ, not only a TT, compares equal when its m, a, t and w all match.
         if (!ReferenceEquals(obj, this))
         {
            if (!(obj is eJ))
               return false;
            var other = (eJ)obj;
            return other.m == m && other.a == a && other.t == t && other.w == w;
         }
         return true;
      }

      public override double m
      {
         get
         {
            return M;
         }
      }

      public override double a
      {
         get
         {
            return ej;
         }
      }

      public override double w
      {
         get
         {
            return i;
         }
      }

      public override double t
      {
         get
         {
            return ek;
         }
      }

      public override bool W
      {
         get
         {
            // A width or height of zero or less counts as empty.
            return t <= 0 || w <= 0;
         }
      }

      public virtual TT J
      {
         get
         {
            return new TT(M, ej, ek, i);
         }
      }

      public virtual eJ L
      {
         get
         {
            return new pF(m, a, t, w);
         }
      }

      public override object Clone()
      {
         return new TT(M, ej, ek, i);
      }
   }
}
