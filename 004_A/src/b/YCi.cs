/*
 * Holds one candidate separation between two segments in one YCq, built by YCU.B; Y() applies it
 * through B(from, to), and d() reports whether from has orientation 1.
 */
using System.Runtime.CompilerServices;

namespace b
{
	internal sealed class YCi
	{
		private YCR from;
		private YCR to;
		private YCq segments;
		
		public void Y()
		{
			segments.B(from, to);
		}
		
		public bool d()
		{
			return from.b();
		}
		
		public YCR b()
		{
			return from;
		}
		
		public YCR c()
		{
			return to;
		}
		
		public YCi(YCR from, YCR to, YCq segments)
		{
			this.from = from;
			this.to = to;
			this.segments = segments;
		}
		
		override public string ToString()
		{
			return from + " -> " + to;
		}
	}
}
