/*
 * Abstract base for a unit of work. F computes an MBE result from a graph and stores it in akt,
 * which L reads back, and subclasses also implement V. Each instance carries an id fixed at
 * construction and an enabled flag that starts false.
 */
namespace A
{
    internal abstract class TVS
    {
        public const int akr = 0;
        public const int aks = 1;
        protected MBE akt;
        protected int T;
        private bool enabled;
        private int id;

        public TVS(int S)
        {
            id = S;
            enabled = false;
        }

        public abstract void F(FZE S);

        [System.Runtime.CompilerServices.SpecialName]
        public virtual int P()
        {
            return id;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual MBE L()
        {
            return akt;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool S()
        {
            return enabled;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void S(bool S)
        {
            enabled = S;
        }

        public abstract void V();

        internal virtual void S(MBE S)
        {
            akt = S;
        }
    }
}
