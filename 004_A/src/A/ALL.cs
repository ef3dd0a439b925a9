namespace A
{
	/// <summary> Computes for each node the reciprocal of its largest
	/// distance to the other nodes of the graph.
	/// </summary>
	internal class ALL
	{
		public ALL()
		{}
		
		protected internal static void M(zaldaNia.jalsaTro.Algorithms.Graph graph, VMM measure, LMM infoOwner, bool undirected)
		{
			double[] distances = new double[graph.LL];
			int j = 0;
			// init the array with the edge costs
			for (MMM e = graph.IL(); e.R; e.H())
				distances[j++] = infoOwner.D(e.TM);
			int l = graph.NL;
			double[][] dm = (double[][]) HYO.M(typeof(double), l, l);
			// compute matrix of distances
			OOM.Z(graph, undirected, distances, dm);
			// bottle neck of the algorithm.
			double max;
			
			// for each node write the reciprocal of the max on its row
			IMM it = graph.KL();
			for (int row = 0; row != l; row++)
			{
				// Zero is the starting maximum, so a node with no positive distance gets 1/0,
				// which is positive infinity in double.
				max = 0;
				int col = 0;
				// get max on row
				for (; ; ) // foreach column
				{
					if (col == l)
						break;
					if (dm[row][col] > max)
						max = dm[row][col];
					col++;
				}
				// Rows follow the node iteration order, which must match the order of rows in the
				// distance matrix.
				measure.R(it.JM, 1 / max);
				it.H();
			}
		}
		
		protected internal static void M(zaldaNia.jalsaTro.Algorithms.Graph graph, VMM measure, bool undirected)
		{
			int n = graph.NL;
			double[] dists = new double[n];
			
			for (IMM it = graph.KL(); it.R; )
			{
				DLM v = it.JM;
				double max = 0;
				// Runs one single-source pass per node and reuses dists across nodes.
				OOM.M(graph, v, undirected, dists);
				for (int j = 0; j < graph.NL; j++)
					if (dists[j] > max)
						max = dists[j];
				// we will write the reciprocal of the maximal distance
				measure.R(v, 1d / max);
				it.H();
			}
		}
	}
}
