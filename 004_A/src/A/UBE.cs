/*
 * Wraps the base collection MBE so that its items come back typed as ABE, with each accessor
 * casting what the base returns. The constructors fill the list from single items, an array, a
 * cursor (optionally with a filter), a source HG, or another UBE. The nested HBE is the cursor
 * that DS hands out, and it casts its current item the same way.
 */
namespace A
{
    public class UBE : MBE, System.Collections.Generic.IEnumerable<ABE>
    {
        public UBE()
        {
        }
        public UBE( params ABE[] items)
        {
            for (int i = 0; i<items.Length; i++)
            {
                I(items[i]);
            }
        }
        public UBE(YBE cursor):base((JU)cursor)
        {
        }
        public UBE(YBE cursor,OBE filter):base((JU)cursor, filter)
        {
        }
        public UBE(HG source):base( source)
        {
        }
        public UBE(ABE item)
        {
            I(item);
        }
        /// <summary>
        /// Copies a list by passing that list's own HBE cursor to the cursor constructor, so a null
        /// list throws before the base runs.
        /// </summary>
        public UBE(UBE list):this( list.DS())
        {
        }
        public virtual YBE DS()
        {
            return new HBE(this);
        }
        public virtual ABE JS()
        {
            return (ABE)W;
        }
        public virtual ABE HS()
        {
            return (ABE)CE;
        }
        public virtual ABE US()
        {
            return (ABE)BE();
        }
        public virtual ABE[] YS()
        {
            // Passes GE a new array of Count ABE slots and casts its result back to ABE[].
            return (ABE[])GE(new ABE[Count]);
        }
        public System.Collections.Generic.IEnumerator<ABE> GetEnumerator()
        {
            return (System.Collections.Generic.IEnumerator<ABE>)new MES.QES<ABE>(HE());
        }
        internal class HBE : MBE.QBE, YBE
        {
            private readonly UBE list;
            internal HBE(UBE list) : base(list)
            {
                this.list=list;
            }
            public virtual ABE PE
            {
                get
                {
                    return (ABE)SE;
                }
            }
            public virtual void LE()
            {
                G();
                // BE runs after G only while O is false.
                if (!O)BE();
            }
            public virtual void TE()
            {
                W();
                // EE runs after W only while O is false.
                if (!O)EE();
            }
        }
    }
}
