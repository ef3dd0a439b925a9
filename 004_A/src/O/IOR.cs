/*
 * Computes a push vector from a point's offset to a center, does three-component vector
 * arithmetic, keeps graph nodes in integer-keyed buckets, and orders items for sorting. Axx reads
 * a position through hM and writes the push into a caller-supplied AxD, which the mutable Axy
 * implements. AxR holds nodes in buckets chained in base.F and keeps two maps: u goes from each
 * node to its entry inside its bucket, and bfv goes from each node to the chain cell holding that
 * bucket. Changing a node's key moves it one neighbouring bucket at a time. AxW is an IComparer
 * whose sbyte mode decides which node values and ranks set the order.
 */
using System;
using System.Collections;

namespace O
{
    /// <summary>
    /// Holds a scale, a range and a center, and W compares a position with that center. The
    /// accessors pair across names: a() reads scale but a(double) writes range, and b() reads range
    /// but b(double) writes scale, so check which field a call touches.
    /// </summary>
    internal class Axx : oy
    {
        private double scale;

        private double range;

        private AxA center;

        public Axx()
        {
            // Starts at a fresh Axy with all three components zero, so distances are measured from
            // the origin until a(AxA) is called.
            center = new Axy();
        }

        public virtual double a()
        {
            return scale;
        }

        public virtual void b(double d)
        {
            scale = d;
        }

        public virtual double b()
        {
            return range;
        }

        public virtual void a(double d)
        {
            range = d;
        }

        public virtual AxA c()
        {
            return center;
        }

        public virtual void a(AxA d)
        {
            center = d;
        }

        public virtual AxA W(hM d, oc e, AxD f)
        {
            // Only the first two components of the position and the center are used, and the third
            // output component is set to zero below.
            AxA position = d.gp();
            double dx = center.gh() - position.gh();
            double dy = center.gi() - position.gi();
            // distance is Ru.c applied to the squared planar difference. The checks below ensure
            // it is at least limit, and so positive, before it is used as a divisor.
            double distance = Ru.c(dx * dx + dy * dy, 271, 334);
            double limit = range - scale;
            // A non-positive scale or a non-positive limit returns f exactly as the caller passed
            // it, with no component written.
            if (scale <= 0d || limit <= 0d)
            {
                return f;
            }
            if (distance < limit)
            {
                return f;
            }
            // With range 10 and scale 2, limit is 8. A distance of 10 gives factor (10 - 8) / 2 =
            // 1, and a distance of 12 gives 2. Each scale unit beyond limit adds one to factor,
            // which multiplies the direction dx / distance, dy / distance.
            double factor = (distance - limit) / scale;
            double offsetX = dx / distance * factor;
            double offsetY = dy / distance * factor;
            f.hv(offsetX);
            f.hw(offsetY);
            f.hx(0d);
            return f;
        }
    }

    /// <summary>
    /// Mutable value in x, y and z; methods that modify it act on this instance in place. hR
    /// instead writes its result into the AxD the caller passes and returns it, so one output
    /// object can be reused across calls.
    /// </summary>
    internal sealed class Axy : AxD
    {
        private double x;

        private double y;

        private double z;

        public Axy()
        {
        }

        public Axy(double a, double b, double c)
        {
            hv(a);
            hw(b);
            hx(c);
        }

        public void MG()
        {
            x = 0d;
            y = 0d;
            z = 0d;
        }

        /// <summary>
        /// Passes the sum of squares of the three components to Ru.c, and Ja divides by this
        /// result.
        /// </summary>
        public double Mp()
        {
            return Ru.c(x * x + y * y + z * z, 780, 845);
        }

        /// <summary>
        /// Writes this minus a, component by component, into b and leaves this instance unchanged.
        /// For this (3, 4, 0) and a (1, 1, 0), b gets (2, 3, 0).
        /// </summary>
        public AxD hR(AxA a, AxD b)
        {
            b.hv(x - a.gh());
            b.hw(y - a.gi());
            b.hx(z - a.gj());
            return b;
        }

        /// <summary>
        /// Passes the same sum of squared differences that JD returns to Ru.c.
        /// </summary>
        public double JE(AxA a)
        {
            return Ru.c((x - a.gh()) * (x - a.gh()) + (y - a.gi()) * (y - a.gi()) + (z - a.gj()) * (z - a.gj()), 623, 558);
        }

        public double JD(AxA a)
        {
            return (x - a.gh()) * (x - a.gh()) + (y - a.gi()) * (y - a.gi()) + (z - a.gj()) * (z - a.gj());
        }

        /// <summary>
        /// A null argument leaves the components unchanged instead of throwing.
        /// </summary>
        public void JT(AxA a)
        {
            if (a == null)
            {
                return;
            }
            x += a.gh();
            y += a.gi();
            z += a.gj();
        }

        public void TV(double a, double b, double c)
        {
            x += a;
            y += b;
            z += c;
        }

        /// <summary>
        /// Adds a scaled by b. With b = -1 this subtracts a, and with b = 0 the value stays as it
        /// is.
        /// </summary>
        public void hC(AxA a, double b)
        {
            x += a.gh() * b;
            y += a.gi() * b;
            z += a.gj() * b;
        }

        /// <summary>
        /// Sum of component-wise products; this instance is not changed.
        /// </summary>
        public double Wz(AxA a)
        {
            return x * a.gh() + y * a.gi() + z * a.gj();
        }

        public void JM(double a)
        {
            x *= a;
            y *= a;
            z *= a;
        }

        /// <summary>
        /// Uses exact comparison, so -0.0 counts as zero, while any tiny nonzero or NaN component
        /// makes the result false.
        /// </summary>
        public bool hs()
        {
            if (x != 0.0)
            {
                return false;
            }
            if (y != 0.0)
            {
                return false;
            }
            if (z != 0.0)
            {
                return false;
            }
            return true;
        }

        public void MK()
        {
            Ja(1d);
        }

        /// <summary>
        /// Multiplies each component by a / Mp(). When Mp() returns exactly 0.0 nothing changes, so
        /// a zero value stays zero instead of filling with NaN.
        /// </summary>
        public void Ja(double a)
        {
            double length = Mp();
            if (!(length == 0.0))
            {
                double factor = a / length;
                x *= factor;
                y *= factor;
                z *= factor;
            }
        }

        public double gh()
        {
            return x;
        }

        public void hv(double a)
        {
            x = a;
        }

        public double gi()
        {
            return y;
        }

        public void hw(double a)
        {
            y = a;
        }

        public double gj()
        {
            return z;
        }

        public void hx(double a)
        {
            z = a;
        }

        public void Ty(double a, double b, double c)
        {
            hv(a);
            hw(b);
            hx(c);
        }

        public override string ToString()
        {
            // Passes the labels and the three components, in order, to Axp.Y and returns its
            // result.
            return Axp.Y(new object[] { "Point3F{x=", x, ", y=", y, ", z=", z, '}' }, 596, 598);
        }

        /// <summary>
        /// Runs a switch-driven loop that ends only when state reaches 6. The starting state 9
        /// falls to the default branch, which resets count and takes its next state from table.
        /// States 1, 2 and 4 increment count, and only state 2 writes b to a, cast to string, which
        /// throws InvalidCastException when b is not a string.
        /// </summary>
        internal static void I<T0, T1>(T0 a, T1 b, int c, char d) where T0 : System.IO.TextWriter where T1 : class
        {
            int count = 0;
            byte[] table = Ao.uK;
            char[] symbols = ARt.uf;
            int state = 9;
            while (state != 6)
            {
                switch (state)
                {
                    case 0:
                        state = 1;
                        break;
                    case 1:
                    case 2:
                    case 4:
                        if (state == 2)
                        {
                            a.Write((string)(object)b);
                        }
                        count++;
                        // d * d + d equals d times (d + 1), a product of consecutive integers, so
                        // it is always even even after wrapping. The next state therefore always
                        // comes from symbols.
                        state = (d * d + d) % 2 == 0 ? symbols[154] - 44956 : 8;
                        break;
                    case 3:
                    case 8:
                        state = 7;
                        break;
                    case 7:
                        // Chooses state 2, the writing branch, only when ((c ^ d) - 123) ^ count
                        // is zero, which is when count equals (c ^ d) - 123. Otherwise state 0
                        // leads back to state 1, which increments count again.
                        state = (((c ^ d) - 123) ^ count) == 0 ? 2 : 0;
                        break;
                    default:
                        count = 0;
                        state = table[284] - 229;
                        break;
                }
            }
        }
    }

    public partial class AxR : Qk
    {
        /// <summary>
        /// u and bfv are both created from bfw in the constructor and must change together, as d
        /// does. bfx counts the nodes currently held.
        /// </summary>
        internal Ds u;
        internal Ds bfv;
        internal zaldaNia.jalsaTro.Algorithms.Graph bfw;
        internal int bfx;

        /// <summary>
        /// Leaves base.F with no buckets; the overloads that take a Dx fill it through n.
        /// </summary>
        public AxR(zaldaNia.jalsaTro.Algorithms.Graph a)
        {
            bfw = a;
            u = a.pk();
            bfv = a.pk();
            base.F = new Al();
            bfx = 0;
        }

        public AxR(zaldaNia.jalsaTro.Algorithms.Graph a, Dx b, int c, int e)
            : this(a, b, c, e, null)
        {
        }

        public AxR(zaldaNia.jalsaTro.Algorithms.Graph a, Dx b, int c, int e, Dx f)
            : this(a)
        {
            n(b, c, e, f);
        }

        /// <summary>
        /// Builds one bucket for every key from b to c, including keys no node uses. It then places
        /// into the bucket for a.G(node) each node of bfw that e accepts, or every node when e is
        /// null. a.G must return a value in b..c, or the index into buckets is out of range. For b
        /// = 2 and c = 4, three buckets are built, and a node with key 3 goes to buckets[1].
        /// </summary>
        internal virtual void n(Dx a, int b, int c, Dx e)
        {
            DG[] buckets = new DG[c - b + 1];
            for (int index = b; index <= c; index++)
            {
                buckets[index - b] = new mus(index);
            }
            Do nodes = bfw.po();
            while (nodes.S)
            {
                ag node = nodes.C;
                if (e == null || e.z(node))
                {
                    u.u(node, buckets[a.G(node) - b].d(node));
                    bfx++;
                }
                nodes.R();
            }
            // Buckets go to base.F.f in ascending key order, so the chain holds consecutive keys,
            // and DN, L and n rely on this. bfv is filled here because a bucket's cell exists only
            // after f returns it.
            for (int index = 0; index < buckets.Length; index++)
            {
                DG bucket = buckets[index];
                AG cell = base.F.f(bucket);
                Do members = bucket.r();
                while (members.S)
                {
                    bfv.u(members.C, cell);
                    members.R();
                }
            }
        }

        /// <summary>
        /// Passes both maps made in the constructor to bfw.Gw, bfv first.
        /// </summary>
        public virtual void TR()
        {
            bfw.Gw(bfv);
            bfw.Gw(u);
        }

        public virtual bool h
        {
            get
            {
                return bfx == 0;
            }
        }

        /// <summary>
        /// True when a has a bucket cell recorded, which holds from insertion until Y, i, q or Tl
        /// clears it.
        /// </summary>
        public virtual bool TG(ag a)
        {
            return bfv.p(a) != null;
        }

        public virtual int n()
        {
            return bfx;
        }

        /// <summary>
        /// Inserts a with key b and creates any missing buckets one key at a time, so keys stay
        /// consecutive. If the bucket at base.F.F has key 5 and b is 3, buckets 4 and 3 are created
        /// and passed to base.F.d, and a joins bucket 3 at base.F.Y.
        /// </summary>
        public virtual void DN(ag a, int b)
        {
            bfx++;
            // When base.F.d holds, one new bucket for b is created and a is placed in it.
            if (base.F.d)
            {
                mus created = new mus(b);
                d(base.F.d(created), created.f(a), a);
                return;
            }
            mus bucket = (mus)base.F.F;
            if (bucket.g() > b)
            {
                while (bucket.g() > b)
                {
                    bucket = new mus(bucket.g() - 1);
                    base.F.d(bucket);
                }
                d(base.F.Y, bucket.f(a), a);
                return;
            }
            bucket = (mus)base.F.n;
            if (bucket.g() < b)
            {
                while (bucket.g() < b)
                {
                    bucket = new mus(bucket.g() + 1);
                    base.F.f(bucket);
                }
                d(base.F.L, bucket.f(a), a);
                return;
            }
            // Here b lies between the keys at both ends. The walk from base.F.Y through R() stops
            // at the bucket whose key equals b, relying on the consecutive keys kept above.
            AG cell = base.F.Y;
            while (cell != null)
            {
                bucket = (mus)cell.Y;
                if (bucket.g() == b)
                {
                    break;
                }
                cell = cell.R();
            }
            d(cell, bucket.f(a), a);
        }

        /// <summary>
        /// Argument order matters: a is the chain cell stored in bfv, and b is the bucket entry
        /// stored in u.
        /// </summary>
        private void d(AG a, AG b, ag c)
        {
            bfv.u(c, a);
            u.u(c, b);
        }

        /// <summary>
        /// Lowers a's key to b with one n(a) call per level. A key of 5 and b of 2 make three
        /// moves, through buckets 4, 3 and 2, while a b at or above the current key changes
        /// nothing. a must already be present, because the bucket is read from its cell.
        /// </summary>
        public virtual void DQ(ag a, int b)
        {
            _ = (AG)u.p(a);
            AG cell = (AG)bfv.p(a);
            mus bucket = (mus)cell.Y;
            for (int level = bucket.g(); level > b; level--)
            {
                n(a);
            }
        }

        /// <summary>
        /// Reads the key of the bucket held by a's cell. a must be present, since a null cell would
        /// be dereferenced.
        /// </summary>
        public virtual int TK(ag a)
        {
            AG cell = (AG)bfv.p(a);
            mus bucket = (mus)cell.Y;
            return bucket.g();
        }

        /// <summary>
        /// Raises a's key to b with one L call per level, mirroring DQ. A b at or below the current
        /// key changes nothing.
        /// </summary>
        public virtual void H(ag a, int b)
        {
            _ = (AG)u.p(a);
            AG cell = (AG)bfv.p(a);
            mus bucket = (mus)cell.Y;
            for (int level = bucket.g(); level < b; level++)
            {
                L(a);
            }
        }

        /// <summary>
        /// Calls base.F.n() while the bucket at base.F.F has d set, then returns that bucket's g().
        /// Unlike i, it leaves bfx and both maps untouched.
        /// </summary>
        public virtual ag D
        {
            get
            {
                while (((DG)base.F.F).d)
                {
                    base.F.n();
                }
                return ((DG)base.F.F).g();
            }
        }

        /// <summary>
        /// Clears both map entries for every node of bfw, not only the stored ones, then clears
        /// base.F and sets the count to zero.
        /// </summary>
        public virtual void Tl()
        {
            Do nodes = bfw.po();
            while (nodes.S)
            {
                u.u(nodes.C, null);
                bfv.u(nodes.C, null);
                nodes.R();
            }
            base.F.Clear();
            bfx = 0;
        }

        /// <summary>
        /// Removes a from its bucket and clears both of its map entries. The count bfx is
        /// decremented here.
        /// </summary>
        public virtual void Y(ag a)
        {
            bfx--;
            AG entry = (AG)u.p(a);
            AG cell = (AG)bfv.p(a);
            u.u(a, null);
            bfv.u(a, null);
            // The bucket itself stays in the chain. D, i and q skip buckets at the ends while
            // their d flag is set.
            DG bucket = (DG)cell.Y;
            bucket.e(entry);
        }

        public virtual ag TJ()
        {
            return i();
        }

        /// <summary>
        /// Skips buckets at base.F.F that have d set by calling base.F.n(). It then takes the node
        /// from that bucket's g(), decrements bfx and clears both of that node's map entries.
        /// </summary>
        public virtual ag i()
        {
            while (((DG)base.F.F).d)
            {
                base.F.n();
            }
            bfx--;
            ag node = ((DG)base.F.F).g();
            bfv.u(node, null);
            u.u(node, null);
            return node;
        }

        /// <summary>
        /// Works like i but from base.F.n, advancing with base.F.X().
        /// </summary>
        public virtual ag q()
        {
            while (((DG)base.F.n).d)
            {
                base.F.X();
            }
            bfx--;
            ag node = ((DG)base.F.n).g();
            bfv.u(node, null);
            u.u(node, null);
            return node;
        }

        /// <summary>
        /// Moves a into the bucket one key higher. That is the next cell's bucket when one exists,
        /// otherwise a new bucket with key + 1 added through base.F.f. The old bucket stays in the
        /// chain even if it is now empty.
        /// </summary>
        public virtual void L(ag a)
        {
            AG entry = (AG)u.p(a);
            AG cell = (AG)bfv.p(a);
            mus bucket = (mus)cell.Y;
            DG target = null;
            AG nextCell = cell.R();
            if (nextCell == null)
            {
                target = new mus(bucket.g() + 1);
                bfv.u(a, base.F.f(target));
            }
            else
            {
                target = (DG)nextCell.Y;
                bfv.u(a, nextCell);
            }
            // The old entry, read from u before any change, leaves the old bucket first. Only then
            // does u get the entry from target.d(a), so both maps again point into the same
            // bucket.
            bucket.e(entry);
            u.u(a, target.d(a));
        }

        /// <summary>
        /// Mirrors L toward lower keys. It uses the previous cell from cell.i(), or a new bucket
        /// with key - 1 passed to base.F.d.
        /// </summary>
        public virtual void n(ag a)
        {
            AG entry = (AG)u.p(a);
            AG cell = (AG)bfv.p(a);
            mus bucket = (mus)cell.Y;
            DG target = null;
            AG previousCell = cell.i();
            if (previousCell == null)
            {
                target = new mus(bucket.g() - 1);
                bfv.u(a, base.F.d(target));
            }
            else
            {
                target = (DG)previousCell.Y;
                bfv.u(a, previousCell);
            }
            bucket.e(entry);
            u.u(a, target.d(a));
        }
    }

    internal sealed partial class AxW : IComparer
    {
        /// <summary>
        /// values supplies K for DA ends or raw objects, and mode picks one of five orderings in
        /// Compare. Both fields take part in Equals and GetHashCode.
        /// </summary>
        protected Ds values;
        protected sbyte mode;

        public AxW(Ds a, sbyte b)
        {
            values = a;
            mode = b;
        }

        /// <summary>
        /// Mode 0 breaks ties through four keys: K of the d ends, then the v rank, then K of the M
        /// ends, then the i rank. Mode 1 runs the same steps starting from the M side. Modes 3 and
        /// 4 use only the i or the v rank, and mode 2 compares K of the arguments themselves. Any
        /// other mode throws InvalidOperationException.
        /// </summary>
        public int Compare(object a, object b)
        {
            switch (mode)
            {
                case 0:
                    {
                        DA first = (DA)a;
                        DA second = (DA)b;
                        // owner comes from a alone and is used to rank both arguments.
                        yW owner = (yW)first.u;
                        double nodeDelta = values.K(first.d) - values.K(second.d);
                        // A NaN difference passes this test but is neither above nor below zero.
                        // It returns 0, and the later tie-breaks are never reached.
                        if (nodeDelta != 0.0)
                        {
                            if (nodeDelta > 0.0)
                            {
                                return 1;
                            }
                            if (nodeDelta < 0.0)
                            {
                                return -1;
                            }
                            return 0;
                        }
                        double firstRank = v(RD.s(owner, first), owner.Kj(first));
                        double secondRank = v(RD.s(owner, second), owner.Kj(second));
                        double rankDelta = firstRank - secondRank;
                        if (rankDelta != 0.0)
                        {
                            if (rankDelta > 0.0)
                            {
                                return 1;
                            }
                            if (rankDelta < 0.0)
                            {
                                return -1;
                            }
                            return 0;
                        }
                        double oppositeDelta = values.K(first.M) - values.K(second.M);
                        if (oppositeDelta != 0.0)
                        {
                            if (oppositeDelta > 0.0)
                            {
                                return 1;
                            }
                            if (oppositeDelta < 0.0)
                            {
                                return -1;
                            }
                            return 0;
                        }
                        double firstOppositeRank = i(RD.w(owner, first), owner.Kd(first));
                        double secondOppositeRank = i(RD.w(owner, second), owner.Kd(second));
                        double oppositeRankDelta = firstOppositeRank - secondOppositeRank;
                        if (oppositeRankDelta > 0.0)
                        {
                            return 1;
                        }
                        if (oppositeRankDelta < 0.0)
                        {
                            return -1;
                        }
                        return 0;
                    }
                case 1:
                    {
                        DA first = (DA)a;
                        DA second = (DA)b;
                        yW owner = (yW)first.u;
                        double nodeDelta = values.K(first.M) - values.K(second.M);
                        if (nodeDelta != 0.0)
                        {
                            if (nodeDelta > 0.0)
                            {
                                return 1;
                            }
                            if (nodeDelta < 0.0)
                            {
                                return -1;
                            }
                            return 0;
                        }
                        double firstRank = i(RD.w(owner, first), owner.Kd(first));
                        double secondRank = i(RD.w(owner, second), owner.Kd(second));
                        double rankDelta = firstRank - secondRank;
                        if (rankDelta != 0.0)
                        {
                            if (rankDelta > 0.0)
                            {
                                return 1;
                            }
                            if (rankDelta < 0.0)
                            {
                                return -1;
                            }
                            return 0;
                        }
                        double oppositeDelta = values.K(first.d) - values.K(second.d);
                        if (oppositeDelta != 0.0)
                        {
                            if (oppositeDelta > 0.0)
                            {
                                return 1;
                            }
                            if (oppositeDelta < 0.0)
                            {
                                return -1;
                            }
                            return 0;
                        }
                        double firstOppositeRank = v(RD.s(owner, first), owner.Kj(first));
                        double secondOppositeRank = v(RD.s(owner, second), owner.Kj(second));
                        double oppositeRankDelta = firstOppositeRank - secondOppositeRank;
                        if (oppositeRankDelta > 0.0)
                        {
                            return 1;
                        }
                        if (oppositeRankDelta < 0.0)
                        {
                            return -1;
                        }
                        return 0;
                    }
                case 2:
                    {
                        // Mode 2 passes a and b to K as plain objects rather than as DA values.
                        double delta = values.K(a) - values.K(b);
                        if (delta > 0.0)
                        {
                            return 1;
                        }
                        if (delta < 0.0)
                        {
                            return -1;
                        }
                        return 0;
                    }
                case 3:
                    {
                        DA first = (DA)a;
                        DA second = (DA)b;
                        yW owner = (yW)first.u;
                        double firstRank = i(RD.w(owner, first), owner.Kd(first));
                        double secondRank = i(RD.w(owner, second), owner.Kd(second));
                        double delta = firstRank - secondRank;
                        if (delta > 0.0)
                        {
                            return 1;
                        }
                        if (delta < 0.0)
                        {
                            return -1;
                        }
                        return 0;
                    }
                case 4:
                    {
                        DA first = (DA)a;
                        DA second = (DA)b;
                        yW owner = (yW)first.u;
                        double firstRank = v(RD.s(owner, first), owner.Kj(first));
                        double secondRank = v(RD.s(owner, second), owner.Kj(second));
                        double delta = firstRank - secondRank;
                        if (delta > 0.0)
                        {
                            return 1;
                        }
                        if (delta < 0.0)
                        {
                            return -1;
                        }
                        return 0;
                    }
                default:
                    throw new InvalidOperationException(AAs.D<object, object>("Unknown mode ", mode, 856, '\u036d'));
            }
        }

        /// <summary>
        /// Maps a rank into separate bands. A null a gives 0; otherwise M, then w, then g are
        /// checked in that order. With b.H of 25 and b.v of 3, the results are 0.1003 for M,
        /// -0.1003 for w, -0.3025 for g and 0.0025 otherwise. While both values lie in 0 to 999 the
        /// bands don't overlap, so g sorts below w, below the plain case, below M.
        /// </summary>
        public static double v(RD a, AQ b)
        {
            if (a == null)
            {
                return 0.0;
            }
            double primary = (double)b.H;
            double secondary = b.v;
            if (a.M)
            {
                return 0.1 + secondary / 10000.0;
            }
            if (a.w)
            {
                return -0.1 - secondary / 10000.0;
            }
            if (a.g)
            {
                return -0.3 - primary / 10000.0;
            }
            return primary / 10000.0;
        }

        /// <summary>
        /// Two comparers are equal when their values references pass the != test as the same and
        /// their modes match.
        /// </summary>
        public override bool Equals(object a)
        {
            if (!(a is AxW))
            {
                return false;
            }
            if (this == a)
            {
                return true;
            }
            if (values != ((AxW)a).values)
            {
                return false;
            }
            if ((int)mode != ((AxW)a).mode)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Combines the NG.T result for values, or 0 when values is null, with mode through the
            // multiply-by-31 step.
            int hash = ((values != null) ? NG.T<object>(values, 17, 79) : 0);
            return 31 * hash + mode;
        }
    }
}
