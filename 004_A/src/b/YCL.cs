/*
 * Holds a weighted pair of YCR segments: b() and c() return the first and second segment, and a()
 * returns the weight given at construction.
 */
using System.Runtime.CompilerServices;

namespace b
{
	internal sealed class YCL
	{
		protected internal YCR Q;
		
		protected internal YCR L;
		
		protected double weight;
		
		public YCR b()
		{
			return Q;
		}
		
		public YCR c()
		{
			return L;
		}
		
		public double a()
		{
			return weight;
		}
		
		public YCL(YCR first, YCR second, double value)
		{
			Q = first;
			L = second;
			weight = value;
		}
	}
}
