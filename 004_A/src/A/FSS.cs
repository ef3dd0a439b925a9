using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Assigns to each node of a graph the reciprocal of its greatest distance to the nodes of the graph.
	/// </summary>
	internal class FSS
	{
		/// <summary>
        /// Computes all node distances with the edge lengths given by <paramref name="oD"/> and
        /// stores for each node the reciprocal of the largest of its distances.
		/// </summary>
		/// <param name="graph"> the graph.
		/// </param>
		/// <param name="map"> receives the value for each node.
		/// </param>
		/// <param name="oD"> provides the length of each edge.
		/// </param>
		/// <param name="metric"> passed on to the distance computation.
		/// </param>
		protected internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE map, OBE oD, bool metric)
		{
			// Edge lengths are stored in the order of the edge enumeration, which the distance
			// computation indexes by.
			double[] edgeLengths = new double[graph.SS];
			int index = 0;
			YBE eo = graph.ZS();
			while (eo.O)
			{
				edgeLengths[index] = oD.D(eo.PE);
				index++;
				eo.G();
			}


			int n = graph.BS;
			double[][] distances = (double[][]) MAC.S(typeof(double), n, n);
			
			//get the distances between all pairs of nodes
			GSE.V(graph, metric, edgeLengths, distances); 
			
			REE en = graph.IS();
			int i = 0;
			// Row i of the distance matrix belongs to the i-th node of the enumeration, so both
			// advance together.
			while (i != n) {
				KSE kk = en.RE;
				double tmax = 0;
				for (int l = 0; l != n; l++)
				{
					if (distances[i][l] > tmax)
					{
						tmax = distances[i][l];
					}
				}
				

				// If all distances are zero, as for a single node, 1/0 stores positive infinity.
				map.O(kk, 1.0 / tmax); 
				en.G();
				i++;
			}
		}

		/// <summary>
        /// Computes the distances from each node and stores for each node the reciprocal
        /// of the largest of its distances.
		/// </summary>
		/// <param name="graph"> the graph.
		/// </param>
		/// <param name="map"> receives the value for each node.
		/// </param>
		/// <param name="metric"> passed on to the distance computation.
		/// </param>
		protected internal static void S(zaldaNia.jalsaTro.Algorithms.Graph graph, IEE map, bool metric)
		{
			// One buffer is reused for all sources; each call fills it with the distances from kk.
			double[] t = new double[graph.BS];
			
			REE k = graph.IS();
			while (k.O) {
				KSE kk = k.RE;
				double max = 0d;
				GSE.S(graph, kk, metric, t);
		  
				for(int i=0;i<graph.BS;++i){
					if(t[i] > max){
						max = t[i];
					}
				}
				// Zero max, as for an isolated node, gives positive infinity.
				map.O(kk, 1.0/max); 
				k.G();
			}

		}
	}
}
