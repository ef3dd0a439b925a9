/*
 * Bucket queue of edges in categories 0 to size. top caches the highest bucket that may be
 * non-empty, so Qx and Qb only ever scan downward from it.
 */
namespace i
{
	sealed internal class LLa : LgQ
	{
		private int size;
		private int top;

		public LLa( int size )
		{
			this.size = size;
			top = - 1;
			i = new NB[size+1];
			for( int j = 0; j < size + 1; j++ )
				i[j] = new NB();
		}
		
		public NF Qx()
		{
			while( top >= 0 )
			{
				while( i[top].H )
				{
					top--;
					if( top < 0 )
						return null;
				}
				return i[top].J();
			}
			return null;
		}

		public void Mj(NF edge, int cat)
		{
			i[cat].ff(edge);
			if( cat > top ) 
				top = cat;
		}

		public void MD(NF edge, int cat)
		{
			// Leaves top unchanged, so Qx and Qb see this edge only once top is at or above cat.
			i[cat].Add(edge);
		}
		
		public bool Qb()
		{
			while(top >= 0)
			{
				if(!i[top].H)
					break;
				top--;
			}
			
			return top < 0;
		}
		
		public void QS()
		{
			for (int category = 0; category <= size; category++)
			{
                i[category].Clear();
			}
			top = - 1;
		}
	}
}
