/*
 * Collection variant whose enumeration walks the Hg array f when it is set and otherwise falls
 * back to the base cdz enumerator; cX is overridden to do nothing.
 */
namespace k
{
    internal sealed class cjW : cdz
    {
        internal Hg[] f;
        public cjW()
        {
            this.f = null;
        }
        protected override void cX()
        {
        }
        internal override Hz cc()
        {
            if (this.f == null)
            {
                return base.cc();
            }
            return new cjW.ArrayEnumerator(this);
        }
        private sealed class ArrayEnumerator : Hz
        {
            readonly cjW owner;
            internal int position;
            public ArrayEnumerator(cjW owner)
            {
                this.owner = owner;
                position = 0;
            }
            public bool HasNext
            {
                get
                {
                    return position < owner.f.Length;
                }
            }
            public object X()
            {
                position++;
                return owner.f[position - 1];
            }
            public void S()
            {
            }
        }
    }
}
