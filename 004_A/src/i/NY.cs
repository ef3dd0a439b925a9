namespace i
{
	using System.Collections.Generic;
	using Bw;
	using IEnumerator = System.Collections.IEnumerator;
	
	
	/// <summary>
	/// List of Lz items, also enumerable as Lz.
	/// </summary>
	public  class NY:LF, IEnumerable<Lz>
	{
		public  NY()
		{
		}
		
		/// <summary>
		/// Items go to E in index order; an empty array adds nothing and a null array throws
		/// NullReferenceException.
		/// </summary>
		public  NY(Lz[] a)
		{
			int i = 0;
			while (i < a.Length)
			{
				E(a[i]);
				i++;
			}
		}
		
		public  NY(NL a):base(a)
		{
		}
		
		public  NY(NL a, Lh b):base(a, b)
		{
		}
		
		public  NY(BB a):base(a)
		{
		}
		
		public  NY(Lz a)
		{
			E(a);
		}
		
		/// <summary>
		/// Copies through the source's own w() cursor, so a subclass overriding w decides what gets
		/// copied.
		/// </summary>
		public  NY(NY a):this(a.w())
		{
		}
		
        internal sealed class EdgeCursor : jC, NL
		{
			/// <summary> Get the element which this cursor returns at the current location. </summary>
            public Lz Edge
            {
                get
                {
                    return (Lz) X;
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
	        public void  PZ()
			{
				this.PP();
				if (!D)
				{
					PV();
				}
			}
			
			internal EdgeCursor(NY a):base(a)
			{
				Y = a;
			}
		}
		
		public  virtual NL w()
		{
			return new EdgeCursor(this);
		}
		
		public  virtual Lz s()
		{
			return (Lz) m;
		}
		
		public  virtual Lz J()
		{
			return (Lz) u();
		}
		
		public  virtual Lz[] U()
		{
			return (Lz[]) u(new Lz[B]);
		}

        public IEnumerator<Lz> GetEnumerator()
        {
            return new UY<Lz>(V());
        }
	}
}
