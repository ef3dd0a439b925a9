/*
 * Compacts the horizontal and vertical representations separately. For each one, edge weights,
 * minimum lengths and node coordinates are gathered into graph maps and passed to TT.m. The
 * results are written back to each node's segment before the maps are released.
 */
namespace l {
	internal sealed class nsX : nsQ {
		private bool skipPreparation;
		public void DB(nsC graph, nOK horizontal, nOK vertical) {
			DQ.j(this, 3, "Simplex Compaction");
			a(horizontal);
			a(vertical);
		}
		public void a(bool value) {
			skipPreparation = value;
		}
		public void a(nOK representation) {
			zaldaNia.jalsaTro.Algorithms.Graph graph = representation.c();
			Ds weights = graph.EM();
			Ds minLengths = graph.EM();
			DC coordinates = graph.EX();
			DC lists = graph.EX();
			DM nodes = graph.Eu();
			while (nodes.r) {
				lists.U(nodes.c, new De());
				nodes.e();
			}
			Di edges = graph.EC();
			while (edges.r) {
				minLengths.g(edges.T, DT.aY(representation.ap(edges.T)));
				weights.g(edges.T, representation.Y(edges.T));
				edges.e();
			}
			// Weights and minimum lengths are read before the optional nsw preparation, and
			// coordinates after it.
			if (!skipPreparation) {
				nsw preparation = new nsw();
				preparation.m(representation);
			}
			DM coordinateNodes = graph.Eu();
			while (coordinateNodes.r) {
				coordinates.g(coordinateNodes.c, representation.ap(coordinateNodes.c).k());
				coordinateNodes.e();
			}
			DM segmentNodes = graph.Eu();
			while (segmentNodes.r) {
				DH node = segmentNodes.c;
				nMf segment = representation.ap(node);
				nMD link = representation.aD(segment);
				// When a node's segment is the Y end of its nMD link, the edge toward link.G.f()
				// gets a fixed weight of 20000, replacing the weight taken from Y.
				if (link != null && link.Y == segment) {
					Dp edge = node.o(link.G.f());
					weights.g(edge, 20000);
				}
				segmentNodes.e();
			}
			TT.m(graph, coordinates, weights, minLengths);
			DM resultNodes = graph.Eu();
			while (resultNodes.r) {
				nMf segment = representation.ap(resultNodes.c);
				segment.c(coordinates.R(resultNodes.c));
				resultNodes.e();
			}
			graph.nk(coordinates);
			graph.nk(lists);
			graph.nr(weights);
			graph.nr(minLengths);
		}
	}
}
