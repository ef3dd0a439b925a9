/*
 * Holds a pair of MWS lists together with a numeric type, an SGS direction, a group index and two
 * boolean flags, each exposed through getter and setter methods. Apart from the flags, only type
 * can change after construction; the lists, direction and group index are fixed by the
 * constructor. ToString renders the type as one of two labels followed by the direction.
 */
namespace A
{
    internal class SWS
    {
        public const int bfu = 0; 
        public const int bfv = 1;
        
        public const int bfw = 0;
        public const int bfx = 1;
        public const int bfy = 2;

        private MWS firstList;
        private MWS secondList;
        private int type;
        private SGS direction;
        
        private int groupIndex;
        
        /// <summary>
        /// firstFlag is read by K and written by S(bool), while secondFlag is read by S() and
        /// written by P(bool). The overload names do not follow the field order, so check which
        /// accessor is meant. Both flags start false.
        /// </summary>
        private bool firstFlag;
        private bool secondFlag;

        public SWS (MWS first, MWS second, int type, SGS direction,
            int groupIndex)
        {
            this.firstList = first;
            this.secondList = second;
            this.type = type;
            this.direction = direction;
            this.groupIndex = groupIndex;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int R()
        {
            return type;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void S(int S)
        {
            type = S;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int L()
        {
            return groupIndex;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual SGS T()
        {
            return direction;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual MWS F()
        {
            return firstList;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual MWS P()
        {
            return secondList;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool K()
        {
            return firstFlag;
        }
            
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void S(bool S)
        {
            firstFlag = S;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool S()
        {
            return secondFlag;
        }
            
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void P(bool S)
        {
            secondFlag = S;
        }

        /// <summary>
        /// Returns a string representation of this instance.
        /// </summary>		
        public override string ToString()
        {
            string cn;

            // Only the value 1 prints as KONKAVE; 0, 2 or any other type prints as KONVEX, so for
            // type 1 the result starts with type=KONKAVE dir=.
            if (type == 1)
            {
                cn = "KONKAVE";
            } 
            else
            {
                cn = "KONVEX"; 
            }  
            string tn = cn;

            object[] p1 = new object[4];
            p1[0] = "type=";
            p1[1] = tn;
            p1[2] = " dir=";
            // string.Concat writes the direction through its ToString, and a null direction adds
            // nothing after dir=.
            p1[3] = direction;
            return string.Concat(p1);
        }
    }
}
