namespace A
{
    internal class OGS : HGS
    {
        /// <summary>
        /// Set only through F; the constructor leaves it null.
        /// </summary>
        private KGS state;

        public OGS()
        {
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool V()
        {
            return true;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void F(KGS S)
        {
            this.state = S;
        }

        public virtual bool D(KSE S)
        {
            return this.state.R(S);
        }

        public virtual int H(KSE S)
        {
            return 0;
        }

        public virtual int U(KSE S)
        {
            return 0;
        }

        public virtual bool J(KSE S)
        {
            return false;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual double I()
        {
            return 1.0;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual int Z()
        {
            return 1;
        }

        public virtual bool Q()
        {
            return false;
        }

        public virtual int O(KSE S)
        {
            return 0;
        }

        public virtual int G(KSE S)
        {
            return 0;
        }

        public virtual void M()
        {
        }
    }
}
