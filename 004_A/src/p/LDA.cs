/*
 * Holds one cell: an edge list filled through a(LZ), an int bends, and a nullable cost that starts
 * at 10. Y() returns T.A minus 2, and ToString prints the edges followed by =bends[cost].
 */
using System;

namespace p
{
	internal sealed partial class LDA
	{
		private int bends;
		private System.Nullable<int> cost;
		
		public LDA()
		{
			cost = new System.Nullable<int>(10);
			T = new nk();
		}
		
		public System.Nullable<int> b()
		{
			return cost;
		}
		
		public void a(System.Nullable<int> c)
		{
			cost = c;
		}
		
		public int a()
		{
			return bends;
		}
		
		public void a(int c)
		{
			bends = c;
		}
		
		public void a(LZ c)
		{
			T.Add(c);
		}
		
		public nL U()
		{
			return T.e();
		}
		
		public int Y()
		{
			return T.A - 2;
		}
		
		public override string ToString()
		{
			string c = string.Empty;
			nL ii = U();
			while (ii.u)
			{
				c += ii.X + (" ");
				ii.s();
			}
			return c + '=' + bends + '[' + cost + ']';
		}
	}
}
