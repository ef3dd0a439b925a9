/*
 * Scores a clustering of an edge array; each scorer is an LTA subclass whose rf takes the edges, a
 * clustering and the cluster count. TxU counts edges whose b and w map through clustering.J to the
 * same cluster. TxQ divides that count by the edge total. Txy builds a modularity-style score from
 * the per-cluster tables that rx returns. TxD, which Gc creates, blends TxQ, Txe and Txy with
 * fixed weights, and rj counts how many cursor items fall into each cluster.
 */
using System.Security.Permissions;
using ZaldaniaGraph=zaldaNia.jalsaTro.Algorithms.Graph;

namespace p
{
	internal abstract partial class LTA
	{

		#region Nested type: TxD

		private sealed class TxD : p.LTA
		{
			private readonly double coverageWeight;
			private readonly double otherWeight;
			private readonly double modularityWeight;
			private readonly TxQ coverage = new TxQ();
			private readonly Txe otherMeasure = new Txe();
			private readonly Txy modularity = new Txy();


			internal TxD(double coverageWeight, double otherWeight, double modularityWeight)
			{
				this.coverageWeight = coverageWeight;
				this.otherWeight = otherWeight;
				this.modularityWeight = modularityWeight;
			}


			internal override double rf(LZ[] edges, Lc clustering, int clusterCount)
			{
				// Weighted sum of the three scores. With Gc's weights 0.2, 0.4, 0.4 and scores
				// 1.0, 0.5, 0.25, the result is 0.2 + 0.2 + 0.1 = 0.5.
				return (coverageWeight*coverage.rf(edges, clustering, clusterCount) + otherWeight*otherMeasure.rf(edges, clustering, clusterCount) + modularityWeight*modularity.rf(edges, clustering, clusterCount));
			}
		}

		#endregion

		#region Nested type: TxQ

		private sealed class TxQ : p.LTA
		{
			internal override double rf(LZ[] edges, Lc clustering, int clusterCount)
			{
				// An empty edge array gives 0 instead of dividing by zero.
				if(edges.Length == 0)
				{
					return 0.0d;
				}
				double innerCount = GG().rf(edges, clustering, clusterCount);
				return (innerCount/edges.Length);
			}
		}

		#endregion

		#region Nested type: Txe

		private sealed partial class Txe : p.LTA
		{
		}

		#endregion

		#region Nested type: Txy

		private sealed class Txy : p.LTA
		{
			internal override double rf(LZ[] edges, Lc clustering, int clusterCount)
			{
				if(edges.Length == 0)
				{
					return - 0.5d;
				}
				double result = 0.0d;
				double[][] counts = rx(edges, clustering, clusterCount);
				for(int cluster = 0; cluster < clusterCount; cluster++)
				{
					// Adds the cluster's inner-edge share and subtracts the square of its degree
					// share over 2m. With 4 edges, 2 of them inner and 1 crossing for a cluster,
					// this is 2/4 - 25/64 = 0.109375.
					result += counts[0][cluster] / edges.Length;
					double sum = (2.0d * counts[0][cluster] + counts[1][cluster]);
					result -= sum * sum / (4.0d * edges.Length * edges.Length);
				}
				return result;
			}
		}

		#endregion

		#region Nested type: TxU

		private sealed class TxU : p.LTA
		{
			internal override double rf(LZ[] edges, Lc clustering, int clusterCount)
			{
				int count = 0;
				for(int index = 0; index < edges.Length; index++)
				{
					LZ edge = edges[index];
					if(clustering.J(edge.b) == clustering.J(edge.w))
					{
						count++;
					}
				}
				return count;
			}
		}

		#endregion

		internal abstract double rf(LZ[] edges, Lc clustering, int clusterCount);


		internal static LTA Gc()
		{
			return new TxD(0.2, 0.4, 0.4);
		}


		internal static LTA GG()
		{
			return new TxU();
		}


		internal static int[] rj(ZaldaniaGraph graph, Lc clustering, int clusterCount)
		{
			int[] sizes = new int[clusterCount];
			ng cursor = graph.gp();
			while(((LU)cursor).u)
			{
				// J must return values in 0..clusterCount-1, or the array index throws.
				sizes[clustering.J(cursor.u)]++;
				// next
				cursor.s();
			}
			return sizes;
		}

		
		internal static double[][] rx(LZ[] edges, Lc clustering, int clusterCount)
		{
			double[][] counts = ((double[][]) (nS.u(typeof(double), 2, clusterCount)));
			for(int index = 0; index < edges.Length; index++)
			{
				LZ edge = edges[index];
				if(clustering.J(edge.b) != clustering.J(edge.w))
				{
					// A crossing edge is counted once in row 1 for each of its two clusters, while
					// an inner edge counts once in row 0.
					counts[1][clustering.J(edge.b)]++;
					counts[1][clustering.J(edge.w)]++;
					continue;
				}
				counts[0][clustering.J(edge.b)]++;
			}
			return counts;
		}
		

		protected LTA ()
		{

		}
    }
}
