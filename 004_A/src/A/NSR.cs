/*
 * Reverses edges against a layering: L flips each edge whose source lies on a higher layer than
 * its target and returns those edges, while R flips every edge of a given list.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{

	public class NSR
	{
		public NSR() {
		}

		public static YXR L(Graph graph, KRR layers) {
			YXR reversedEdges = new YXR();
			for (PXR cursor = graph.GA(); cursor.Q; ) {
				OXR edge = cursor.UR;
				if (layers.F(edge.Q) > layers.F(edge.P)) {
					graph.PR(edge);
					reversedEdges.RR(edge);
				}
				cursor.P();
			}
			return reversedEdges;
		}

		public virtual void R(Graph graph, YXR edges) {
			for (PXR cursor = edges.ZA(); cursor.Q; cursor.P()) {
				graph.PR(cursor.UR);
			}
		}
	}
}
