/*
 * Vertex record for a graph walk. It holds a number, the Hg it stands for, two bounds low and
 * lowLink that start equal to that number, a cdU link, and several lists of edges and links. Kz
 * splices a cdM edge out and joins its neighbours with a new cda link, and L marks every edge
 * stored in cts. The int overloads of Tw, TJ, qI and qV test low, lowLink and the head entries
 * against a given number.
 */
namespace k
{
    internal sealed class cdO : cde
    {
        private Hg node;
        private int index;
        private int low;
        private int lowLink;
        private cdr entries;
        private cdU link;
        internal cdO(Hg node, int index, cdU link)
        {
            // Fields get defaults first and are then overwritten from the arguments, so index, low
            // and lowLink all begin as the given index.
            this.index = -1;
            this.low = int.MaxValue;
            this.lowLink = int.MaxValue;
            this.node = null;
            this.entries = new cdr();
            this.ctv = new cN();
            this.ctw = new cN();
            this.m = null;
            this.node = node;
            this.index = index;
            this.lowLink = index;
            this.low = index;
            this.link = link;
        }
        public override string ToString()
        {
            if (this.N != null)
            {
                return jQ.h(this.cV(), 'ɜ', 520) + ": " + cFz.DQL.G<object>(this.N, '\u0382', 909);
            }
            return System.Convert.ToString(this.cV());
        }
        internal override string cI()
        {
            return jQ.h(this.cV(), '\u00AD', 249);
        }
        internal override cdO cG()
        {
            return this;
        }
        internal cdp qI(cdM edge)
        {
            return entries.qr(edge);
        }
        internal cdp Tw(cdM edge)
        {
            return entries.qG(edge);
        }
        internal cdr Y()
        {
            return entries;
        }
        internal cN O()
        {
            return ctv;
        }
        /// <summary>
        /// Both owners, both slots and next are read before cda.m creates the joined link. Next is
        /// then re-attached to secondOwner, at slot 0 via Tz or at slot 1 via TJ, and only after
        /// that is the edge marked through v. The new link's value is the sum of the two old ch
        /// values, so 3 and 4 give 7.
        /// </summary>
        internal cdU Kz(cdM edge, int side, int otherSide)
        {
            cdU first = edge.m(side);
            if (first == null)
            {
                iN.KU.h<string, System.IO.TextWriter>(NF.xH.R(463, 'ǖ'), "Error!", 'Η', '·');
            }
            cde firstOwner = first.qX((cde) edge);
            int firstSlot = firstOwner.cl(first, side ^ 1);
            cdU second = m(otherSide);
            cde secondOwner = second.qX((cde) this);
            cdU next = secondOwner.k();
            int secondSlot = secondOwner.cl(second, otherSide ^ 1);
            cdU result = cda.m(firstOwner, secondOwner, firstSlot, secondSlot, first.ch() + second.ch());
            if (next != null)
            {
                if (secondSlot == 0)
                {
                    secondOwner.Tz(next);
                }
                else if (secondSlot == 1)
                {
                    secondOwner.TJ(next);
                }
            }
            edge.v();
            // edge.Q runs only when the two side indices match; otherSide then selects qK for 0
            // and qN for anything else.
            if (side == otherSide)
            {
                edge.Q();
            }
            if (otherSide == 0)
            {
                N.qK(edge.W());
            }
            else
            {
                N.qN(edge.W());
            }
            return result;
        }
        internal void qV(cdM edge)
        {
            if (cts == null)
            {
                cts = new cN();
            }
            cts.Add(edge);
        }
        /// <summary>
        /// Every edge collected through qV(cdM) is passed to N.qN and then marked; nothing happens
        /// if none were ever added.
        /// </summary>
        internal void L()
        {
            if (cts != null)
            {
                Hz enumerator = cts.N();
                while (enumerator.W)
                {
                    cdM edge = (cdM) enumerator.X();
                    N.qN(edge.W());
                    edge.v();
                }
            }
        }
        internal cN B()
        {
            return this.cts;
        }
        internal override int cV()
        {
            return this.index;
        }
        /// <summary>
        /// Resets the number and both bounds together, which keeps the constructor's rule that they
        /// start equal, and swaps in the new link.
        /// </summary>
        internal void cl(int value, cdU newLink)
        {
            this.index = value;
            this.low = value;
            this.lowLink = value;
            this.link = newLink;
        }
        internal Hg R()
        {
            return this.node;
        }
        internal cdU C()
        {
            return this.link;
        }
        /// <summary>
        /// Returns -1 when there is no link; otherwise returns the number of the object that
        /// link.qX gives back for this vertex.
        /// </summary>
        internal int Z()
        {
            if (this.link == null)
            {
                return -1;
            }
            return this.link.qX((cde) this).cV();
        }
        /// <summary>
        /// low is first folded with value through cK.U, and then lowLink is pulled down to low when
        /// low is smaller, so lowLink never ends above low after this call.
        /// </summary>
        internal void qU(int value)
        {
            this.low = cK.U(this.low, value, 846, 'Ͷ');
            this.lowLink = System.Math.Min(this.low, this.lowLink);
        }
        internal void Tz(int value)
        {
            this.lowLink = cK.U(this.lowLink, value, 534, 'Ȯ');
        }
        internal int SY()
        {
            return this.lowLink;
        }
        internal void qV(cdU item)
        {
            this.ctv.q(item);
        }
        internal cN Se()
        {
            return this.ctw;
        }
        internal cdU Sg()
        {
            return (cdU) this.ctv.u;
        }
        internal void qI(cdU item)
        {
            this.ctw.q(item);
        }
        /// <summary>
        /// Returns -1 for an empty ctw, else the number reached through Q of its u element; Sk
        /// returns int.MaxValue for the same empty case.
        /// </summary>
        internal int SO()
        {
            if (this.ctw.H)
            {
                return -1;
            }
            return ((cdU) this.ctw.u).Q().cV();
        }
        internal int Sk()
        {
            if (this.ctw.H)
            {
                return int.MaxValue;
            }
            return ((cdU) this.ctw.N).Q().cV();
        }
        internal cdU SL()
        {
            if (this.ctw.H)
            {
                return null;
            }
            cdU item = (cdU) this.ctw.F();
            return item;
        }
        internal cdU Sn()
        {
            if (this.ctw.H)
            {
                return null;
            }
            return (cdU) this.ctw.u;
        }
        /// <summary>
        /// True at once when low is below value. Otherwise it defers to the head edge from
        /// entries.p() and returns false if there is none. For low 5 and value 5, the answer
        /// depends on whether that edge's target lowLink is under 5.
        /// </summary>
        internal bool Tw(int value)
        {
            if (low >= value)
            {
                if (entries.p() == null)
                {
                    return false;
                }
                return entries.p().qb(value);
            }
            return true;
        }
        internal bool qU(cdM edge)
        {
            return this.entries.p() == edge;
        }
        internal bool TJ(int value)
        {
            return entries.j() != null && this.entries.j().R(value);
        }
        internal bool qI(int value)
        {
            return this.TJ(value) || this.SO() == value;
        }
        /// <summary>
        /// True only when value matches neither the TJ edge nor SO, and Tw is also false.
        /// </summary>
        internal bool qV(int value)
        {
            return !this.qI(value) && !this.Tw(value);
        }
        internal void qV(Hd item)
        {
            if (m == null)
            {
                m = new cN();
            }
            m.Add(item);
        }
        internal cN Sa()
        {
            return this.m;
        }
        internal void qV(cN list)
        {
            m = list;
        }
    }
}
