/*
 * Hands out evenly spaced positions in two independent sequences for the items in the lazily
 * created list X. One sequence starts at cgs + B and steps by E; the other starts at J + l and
 * steps by U. rl and rC return the next position and advance. Y rewinds both cursors, and every
 * setter calls Y, so a spacing change restarts both sequences. f0 and f1 give the last position
 * for rG() items, and f2 and f3 add w and R to it; with no items each returns its origin, cgs or
 * J. Am pairs the abstract AZ and rU.
 */
namespace K {
internal abstract class oEE : tw {
    protected double J;
    protected double cgs;
    protected double B;
    protected double w;
    protected double R;
    private double nextEdgeCoordinate;
    private double nextNodeCoordinate;
    protected double U = 10;
    protected double l = 20;
    public abstract of AE(double p0, double p1);
    public abstract double AZ(double p0, double p1);
    public abstract double rU(double p0, double p1);
    protected double E = 10;
    public oEE() {
        // Field initializers have already run, so with the defaults the cursors start at 0 and 20.
        Y();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double f0() {
        int count = rG();
        if (count < 1) {
            return cgs;
        }
        // Equals what the count-th call to rl returns after Y: with cgs 0, B 5, E 10 and three
        // items, 0 + 5 + 2 * 10 = 25.
        return cgs + B + (count - 1) * E;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double f1() {
        int count = rG();
        if (count < 1) {
            return J;
        }
        return J + l + (count - 1) * U;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double f2() {
        int count = rG();
        if (count < 1) {
            return cgs;
        }
        return cgs + B + (count - 1) * E + w;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual double f3() {
        int count = rG();
        if (count < 1) {
            return J;
        }
        return J + l + (count - 1) * U + R;
    }
    public virtual void Y() {
        this.nextEdgeCoordinate = this.cgs + this.B;
        this.nextNodeCoordinate = this.J + this.l;
    }
    public virtual double rl() {
        double ret = nextEdgeCoordinate;
        this.nextEdgeCoordinate = this.nextEdgeCoordinate + this.E;
        return ret;
    }
    public virtual double rC() {
        double ret = nextNodeCoordinate;
        this.nextNodeCoordinate = this.nextNodeCoordinate + this.U;
        return ret;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void f6(double value) {
        this.B = value;
        Y();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void f7(double value) {
        this.l = value;
        Y();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void f8(double value) {
        this.cgs = value;
        Y();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void f9(double value) {
        // Sets the step and w together; ga can override w afterwards.
        this.E = this.w = value;
        Y();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void ga(double value) {
        this.w = value;
        Y();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void gb(double value) {
        this.J = value;
        Y();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void gc(double value) {
        this.U = R = value;
        Y();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual void gd(double value) {
        this.R = value;
        Y();
    }
    public virtual void Sp(YE e) {
        gg().k(e);
    }
    public virtual int rG() {
        // Treats a list that was never created as empty instead of creating it.
        if (X == null) {
            return 0;
        }
        return X.j;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public virtual Yi gg() {
        if (X == null) {
            X = new Yi();
        }
        return X;
    }
    public virtual of Am(double b, double c) {
        return new of(AZ(b, c), rU(b, c));
    }
    public virtual void Sw(YE e) {
        gg().x(e);
    }
}
}
