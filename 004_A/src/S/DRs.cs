/*
 * Represents one of four directions with index 0 to 3 plus a special value S with index 1000,
 * shown as ^, >, _, < and +. H and M return the five shared instances, so code compares them by
 * reference. The methods c and h step the index by one in either direction and d by two, wrapping
 * modulo 4; S maps to itself.
 */
using System;

namespace S
{
    // 4 direction space here
    class DRs
    {
        public static readonly DRs A = new DRs(0);
        public static readonly DRs ckj = new DRs(1);
        public static readonly DRs T = new DRs(2);
        public static readonly DRs ckk = new DRs(3);
        public static readonly DRs S = new DRs(1000);

        private int index;

        /// <summary>
        /// Folds the value into 0 to 3 by steps of 4, so 5 becomes 1 and -1 becomes 3; 1000 stays
        /// as is.
        /// </summary>
        internal DRs(int x)
        {
            if (x != 1000)
            {
                while (x > 3)
                    x-=4;

                while (x < 0)
                    x+=4;
            }

            this.index = x;
        }

        static private readonly string[] Names = new string[] { "^", ">", "_", "<" };
        static private readonly char[] Symbols = new char[] { '^', '>', '_', '<' };

        /// <summary>
        /// Folds type the same way and returns the shared instance; H(-2) gives T and H(7) gives
        /// ckk.
        /// </summary>
        public static DRs H(int type)
        {
            if( type != 1000 )
            {
                while( type < 0 )
                    type += 4;

                while( type > 3 )
                    type -= 4;
            }

            switch( type )
            {
                case 0: return A;
                case 2: return T;
                case 1: return ckj;
                case 3: return ckk;
                case 1000: return S;
            }
            throw new Exception("Invalid number in direction construction: " + type);
        }

        /// <summary>
        /// Maps each symbol to its index; any other character throws.
        /// </summary>
        public static DRs M(char n)
        {
            int type = -1;
            switch(n)
            {
                case '^' : type = 0; break;
                case '>' : type = 1; break;
                case '_' : type = 2; break;
                case '<' : type = 3; break;
                case '+' : type = 1000; break;
                default: throw new Exception("Direction Constructor: Invalid character: " + n );
            }

            return H(type);
        }

        static private double Epsilon = 0.0001;

        /// <summary>
        /// Difference from this to vp, turned into 1 to 3; an equal direction gives 2. Example:
        /// this = ckk (3), vp = A (0) gives -3, then 1.
        /// </summary>
        internal int Cu(DRs vp)
        {
            int hu = vp.index - index;

            switch (hu)
            {
                case 0:
                case 4: return 2;
            }

            if (hu < 0)
                hu += 4;

            return hu;
        }

        /// <summary>
        /// Steps ^ to &gt;, &gt; to _, _ to &lt; and &lt; to ^.
        /// </summary>
        public DRs c()
        {
            if (this == S)
                return H(index);

            int qh = index + 1;

            while( qh > 3 )
                qh -= 4;

            return H(qh);
        }

        /// <summary>
        /// Applies c n times; n of 0 or less returns this, and Cl(2) on A gives T.
        /// </summary>
        public DRs Cl(int n)
        { 
            DRs axu;

            if (this == S)
                return H(index);
             
            for (axu = this; n > 0; n--)
                axu = axu.c();
            return axu;
        }

        /// <summary>
        /// Steps the other way, ^ to &lt; and &gt; to ^.
        /// </summary>
        public DRs h()
        {
            if (this == S)
                return H(index);
            
            int dW = index - 1;
 
            while (dW < 0)
                dW += 4;
            
            return H(dW);
        }

        public DRs Cu(int n)
        {
            DRs xd;

            if (this == S)
                return H(index);
             
            for (xd = this; n > 0; n--)
                xd = xd.h();
            return xd;
        }

        /// <summary>
        /// Opposite direction; ^ and _ swap, as do &gt; and &lt;.
        /// </summary>
        public DRs d()
        {
            if (this == S)
                return S;

            int e = index + 2;

            while( e > 3 )
                e -= 4;
            
            return H(e);
        }
   
        /// <summary>
        /// True for &gt; and &lt;, while g is true for ^ and _; S gives false for both.
        /// </summary>
        public bool a()
        {
            int f = B();
            return ( f==ckj.B() || f==ckk.B() );
        }
 
        public bool g()
        {
            int h = B();
            return ( h == A.B() || h == T.B() );
        }

        /// <summary>
        /// True when both indexes have the same parity, so A with T gives 0 + 2 = 2 and true, A
        /// with ckj gives 1 and false; any sum with S is at least 1000 and gives false.
        /// </summary>
        public bool E(DRs y)
        {
            int H = index + y.index;
            return( H<1000 ? H % 2  == 0 :  false );
        }
 
        /// <summary>
        /// Compares indexes but returns false whenever either side is S, even for S against S.
        /// </summary>
        public bool Cl(DRs v)
        {
            if( this == S )
                return false;

            if( v == S )
                return false;

            return index == v.B();

        }

        public int B()
        {
            return index;
        }

        public int Y()
        {
            return index;
        }

        /// <summary>
        /// FindCorners in DRq builds its strings from ToString, so Names and Symbols must stay in
        /// index order.
        /// </summary>
        public char Q()
        {
            if( this == S )
                return '+';
            return Symbols[index];
        }

        public override string ToString()
        {
            if( this == S )
                return "+";
            return Names[index];
        }

    }
}
