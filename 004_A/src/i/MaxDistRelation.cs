namespace i
{
	// Holds a relation between two ConstraintVariables in the max-dist graph
	// (cf. Sugiyamas paper)
	internal sealed class MaxDistRelation
	{
		protected internal ConstraintVariable m_first;
		protected internal ConstraintVariable m_second;
		protected double m_distance;

		public MaxDistRelation(ConstraintVariable u, ConstraintVariable v, double dist)
		{
			m_first = u;
			m_second = v;
			m_distance = dist;
		}

		public ConstraintVariable First
		{
			get { return m_first; }
		}

		public ConstraintVariable Second
		{
			get { return m_second; }
		}

		public double Distance
		{
			get { return m_distance; }
		}
	}
}
