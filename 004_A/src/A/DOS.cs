/*
 * Stores an integer matrix of rows by columns, allocated through MAC.S, and reads or writes cells
 * either by index or by the L() indices of two segments.
 */
namespace A
{
	/// <summary>
	/// Implements a dependency matrix
	/// </summary>
	internal class DOS
	{
		private int[][] values;

		public DOS(int size)
		{
			values = (int[][]) MAC.S(typeof(int), size, size);
		}
		public DOS(int rows, int columns)
		{
			this.values = (int[][]) MAC.S(typeof(int), rows, columns);
		}
		public virtual void S(int row, int column, int value)
		{
			this.values[row][column] = value;
		}
		public virtual int S(int row, int column)
		{
			return this.values[row][column];
		}
		public virtual int S(WOS first, WOS second)
		{
			return this.S(first.L(), second.L());
		}
	}
}
