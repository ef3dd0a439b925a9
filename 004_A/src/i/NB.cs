namespace i
{
	using System.Collections.Generic;
	using Bw;
	using IEnumerator = System.Collections.IEnumerator;
	
	
	/// <summary>
	/// List of NF items, also enumerable as NF.
	/// </summary>
	public  class NB : LF, IEnumerable<NF>
	{
        public NB()
        {
        }
		
		public  NB(NM a):base(a)
		{
		}
		
		public  NB(NM a, Lh b):base(a, b)
		{
		}
		
		public  NB(BB a):base(a)
		{
		}
		
		/// <summary>
		/// Items go to E in index order; an empty array adds nothing and a null array throws
		/// NullReferenceException.
		/// </summary>
		public  NB(NF[] a)
		{
			int i = 0;
			while (i < a.Length)
			{
				E(a[i]);
				i++;
			}
		}
		
		public  NB(NF a)
		{
			E(a);
		}
		
		/// <summary>
		/// Copies through the source's own w() cursor, so a subclass overriding w decides what gets
		/// copied.
		/// </summary>
		public  NB(NB a):this(a.w())
		{
		}
		
        internal sealed class NodeCursor : jC, NM
		{
			/// <summary> Get the element which this cursor returns at the current location. </summary>
            public NF Node
            {
                get
                {
                    return (NF) X;
                }
				
            }

	        /// <summary> Move the internal data location to the next element. </summary>
			public  void  Pe()
			{
				this.Ph();
				if (!D)
				{
					this.Pk();
				}
			}

	        /// <summary> Move the internal data location to the previous element. </summary>
	        public  void  PZ()
			{
				this.PP();
				if (!D)
				{
					PV();
				}
			}
			
			internal NodeCursor(NB a):base(a)
			{
				m = a;
			}
		}
		
		public  virtual NM w()
		{
			return new NodeCursor(this);
		}
		
		public virtual NF s()
		{
			return (NF) m;
		}
		
		public virtual NF J()
		{
			return (NF) u();
		}
		
		public virtual NF[] U()
		{
			return (NF[]) u(new NF[B]);
		}

        public IEnumerator<NF> GetEnumerator()
        {
	        return new UY<NF>(V());
        }
	}
}
