namespace i
{
	/// <summary>
	/// Holds int.MaxValue for unrelated pairs and 0 on the diagonal once ComputeLongestPaths has
	/// filled it. Indices are not checked beyond the array bounds.
	/// </summary>
	internal sealed class DistanceMatrix
	{
		private int[][] m_values;

		public DistanceMatrix(int n)
		{
			m_values = (int[][])NP.m(typeof(int), n, n);
		}

		public DistanceMatrix(int n1, int n2)
		{
			m_values = (int[][])NP.m(typeof(int), n1, n2);
		}

		public void Set(int i, int j, int n)
		{
			m_values[i][j] = n;
		}

		// Gets the distance between the variables with index i and j.
		// Returns MAX_VALUE if they are not related in any way.
		public int Get(int i, int j)
		{
			return m_values[i][j];
		}

		public int Get(ConstraintVariable v1, ConstraintVariable v2)
		{
			return Get(v1.Index(), v2.Index());
		}
	}
}
