/*
 * Tracks a finished flag for edges and a finished state for nodes on top of KGS. Edge flags live
 * in BWS records that TE creates bound to this instance. The ABE overloads of S and P cast
 * whatever K returns for an edge to BWS, so they rely on those records being BWS. Node state is an
 * int read with K and written with S, where 3 means finished.
 */
namespace A
{
    internal class EWS : KGS
    {
        private const int FinishedState = 3;

        public EWS (zaldaNia.jalsaTro.Algorithms.Graph S) : base (S)
        {
        }
            
        public virtual bool S (ABE S)
        {
            EWS.BWS idp 
                = (EWS.BWS) K(S);
            return idp.S();
        }
        
        public virtual void P (ABE S)
        {
            EWS.BWS idp
                = (EWS.BWS) K(S);
            idp.S(true);
        }
        
        protected override KGS.RGS TE ()
        {
            return new EWS.BWS (this);
        }
        
        public virtual bool S (KSE S)
        {
            return K(S) == FinishedState;
        }
        
        public virtual void P (KSE S)
        {
            this.S(S, FinishedState);
        }

        public class BWS : KGS.RGS
        {
            private readonly EWS owner;
            internal BWS(EWS S)
                : base(S)
            {
                owner = S;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool S()
            {
                return finished;
            }
            
            [System.Runtime.CompilerServices.SpecialName]
            public virtual void S(bool S)
            {
                finished = S;
            }

            /// <summary>
            /// Starts false, so an edge reads as unfinished until P sets it.
            /// </summary>
            private bool finished;
        }
    }
}
