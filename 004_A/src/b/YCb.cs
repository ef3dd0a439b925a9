/*
 * Stores an int matrix from RO.G, either square or with separate row and column counts; p writes a
 * cell, and Pf reads one directly or by two segments' A() indices.
 */
using System.Runtime.CompilerServices;

namespace b
{
	internal sealed class YCb
	{
		private int[][] C;
		
		public YCb(int size)
		{
			C = ((int[][]) RO.G(typeof(int), size, size));
		}
		
		public YCb(int rows, int columns)
		{
			C = ((int[][]) RO.G(typeof(int), rows, columns));
		}
		
		public void p(int row, int column, int value)
		{
			C[row][column] = value;
		}
		
		public int Pf(int row, int column)
		{
			return C[row][column];
		}
		
		public int Pf(YCR first, YCR second)
		{
			return Pf(first.A(), second.A());
		}
	}
}
