/*
 * Holds an axis-aligned rectangle in four fields: D and fd for position, fe and P for size. The
 * double-valued Hl properties i, Q, R and S read these fields back. Every mutator ends in the g
 * override, which passes each coordinate through SC.Eb before storing it, so the constructors, s,
 * j, u, h and X share one store path. Combining operations call the static Hl.K and Hl.U helpers
 * and write into a fresh Se, a clone, or this instance itself.
 */
#pragma warning disable 109
namespace
E {
    public partial class Se : Hl {

        public Se(int px, int py, int w, int h)
            : base() {
            // Construction goes through the virtual s and then g, so an override of either in a
            // subclass already runs here.
            s(px, py, w, h);
        }

        public Se(int w, int h)
            : this(0, 0, w, h) {
        }

        /// <summary>
        /// Copies the four raw stored fields of r, not its double properties.
        /// </summary>
        public Se(Se r)
            : this(r.D, r.fd, r.fe, r.P) {
        }

        public Se()
            : this(0, 0, 0, 0) {
        }

        /// <summary>
        /// Changes only the size: the current position is read back through i and Q and passed to g
        /// unchanged.
        /// </summary>
        internal virtual void j(int w, int h) {
            g(((Hl)this).i, Q, w, h);
        }

        /// <summary>
        /// Moves the rectangle while keeping its current width R and height S.
        /// </summary>
        public virtual void u(int px, int py) {
            g(px, py, R, S);
        }

        public override void g(double px, double py, double w, double h) {
            D = SC.Eb(px);
            fd = SC.Eb(py);
            fe = SC.Eb(w);
            P = SC.Eb(h);
        }

        public virtual void setRect(Se r) {
            s(r.D, r.fd, r.fe, r.P);
        }

        public virtual void s(int px, int py, int w, int h) {
            g(px, py, w, h);
        }

        /// <summary>
        /// Grows the rectangle by dw on both the left and right sides and by dh on both the top and
        /// bottom. For x=10, w=20 and dw=3 the result is x=7, w=26. Negative amounts shrink it the
        /// same way.
        /// </summary>
        public virtual void h(int dw, int dh) {
            g(((Hl)this).i - dw, Q - dh,
               R + 2 * dw,
               S + 2 * dh);
        }

        /// <summary>
        /// Offsets the position by dx and dy and leaves the size as it is.
        /// </summary>
        public virtual void X(int dx, int dy) {
            g(((Hl)this).i + dx, Q + dy, R, S);
        }

        public virtual void I(int newx, int newy) {
            base.I(newx, newy);
        }

        /// <summary>
        /// Passes this as both the first operand and the destination of Hl.K, so the result
        /// overwrites this rectangle in place.
        /// </summary>
        public virtual void Z(Se r) {
            Hl.K(this, r, this);
        }

        public virtual bool e(int x, int y) {
            return base.e((double)x, (double)y);
        }

        public virtual bool e(int x, int y, int w, int h) {
            return base.e((double)x, (double)y, (double)w, (double)h);
        }

        public virtual bool gP(Se r) {
            return base.gP((Hl)r);
        }

        /// <summary>
        /// Writes the Hl.U result into a new Se, so neither operand is modified. L only casts this
        /// result back to Se.
        /// </summary>
        public override Hl T(Hl r) {
            Se destRect=new Se();
            Hl.U(this, r, destRect);
            return destRect;
        }

        public virtual Se L(Se r) {
            return (Se)T(r);
        }

        public virtual bool gg(Se r) {
            return base.gg((Hl)r);
        }

        /// <summary>
        /// Writes the Hl.K result into a new empty Se, leaving both operands unchanged.
        /// </summary>
        public override Hl c(Hl r) {
            Se destRect=new Se();
            Hl.K(this, r, destRect);
            return destRect;
        }

        /// <summary>
        /// Uses the same Hl.K combination as c, but the destination starts as a Clone of this
        /// rather than an empty Se.
        /// </summary>
        public virtual Se w(Se r) {
            Se res = (Se)Clone();
            Hl.K(this, r, res);
            return res;
        }

        /// <summary>
        /// Equality accepts any Hl, not only Se, and compares the four double values exactly.
        /// </summary>
        public override bool Equals(object o) {
            if (o == this) {
                return true;
            }
            if (!(o is Hl)) {
                return false;
            }
            Hl p = (Hl)o;
            if (p.i != ((Hl)this).i) {
                return false;
            }
            if (p.Q != Q) {
                return false;
            }
            if (p.R != R) {
                return false;
            }
            return p.S == S;
        }

        public override double i {
            get {
                return D;
            }
        }

        public override double Q {
            get {
                return fd;
            }
        }

        public override double S {
            get {
                return P;
            }
        }

        public override double R {
            get {
                return fe;
            }
        }

        /// <summary>
        /// Counts as empty when either dimension is zero or negative, so a 0-by-5 or a 5-by-(-1)
        /// rectangle is empty.
        /// </summary>
        public override bool M {
            get {
                return R <= 0d || S <= 0d;
            }
        }

        /// <summary>
        /// Returns a separate Se built from the stored fields, so changing the copy leaves this one
        /// untouched.
        /// </summary>
        public virtual Se k {
            get {
                return new Se(D, fd, fe, P);
            }
        }

        /// <summary>
        /// Builds an Hl.Xl from the double property values.
        /// </summary>
        public virtual Hl y {
            get {
                return new Hl.Xl(((Hl)this).i, Q, R, S);
            }
        }

        public override object Clone() {
            return new Se(D, fd, fe, P);
        }
    }
}
