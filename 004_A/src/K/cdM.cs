/*
 * Links a source cdO to a target cdO and takes its number from the source. It also keeps a marked
 * flag and an optional cdp entry: v marks the edge and releases the entry, m clears the mark, and
 * qb(int) and R compare the target's lowLink with a value.
 */
namespace k
{
    internal sealed class cdM : cde
    {
        private cdO source;
        private cdO target;
        private cdp entry;
        private bool marked;
        internal cdM(cdO source, cdO target)
        {
            this.source = source;
            this.target = target;
        }
        public override string ToString()
        {
            if (N != null)
            {
                return NF.xH.n(new object[] { this.cV(), "^", this.target.cV(), ": ", cFz.DQL.G<object>(N, 'ŝ', 338) }, 364, 'ŵ');
            }
            return this.cV() + "^" + this.target.cV();
        }
        internal override string cI()
        {
            return Hg.FH.Fs.C<object, object, object>(this.cV(), "^", this.target.cV(), 'Ɂ', 'Ⱦ');
        }
        internal override cdO cG()
        {
            return this.source;
        }
        internal cdO i()
        {
            return this.target;
        }
        internal void Q()
        {
            N.H();
            if (target != null)
            {
                target.C().n();
            }
        }
        /// <summary>
        /// Detaches the edge from its cdp entry by calling s on it; entry is then nulled, so a
        /// second call skips s.
        /// </summary>
        internal void v()
        {
            this.marked = true;
            if (entry != null)
            {
                entry.s();
            }
            entry = null;
        }
        internal void m()
        {
            this.marked = false;
        }
        internal void qb(cdp value)
        {
            this.entry = value;
        }
        internal override int cV()
        {
            return source.cV();
        }
        /// <summary>
        /// True when the target's lowLink is below value; for example, lowLink 2 with value 4 gives
        /// true.
        /// </summary>
        internal bool qb(int value)
        {
            return target.SY() < value;
        }
        internal bool R(int value)
        {
            return target.SY() == value;
        }
        internal override bool cr()
        {
            return marked;
        }
    }
}
