/*
 * Runs a compaction pass on each of two YCq objects. For each one, it stores edge lengths and
 * weights in temporary maps, runs YiV unless skipPreparation is set, and collects each node's
 * segment value with k(). It then raises one edge weight per qualifying segment to 20000, calls
 * Ep.Y, writes the results back into the segments with c, and releases all temporary maps.
 */
namespace b
{
	internal sealed class Yip : YiE
	{
		private bool skipPreparation;

		public void ba(Yin source, YCq first, YCq second)
		{
			Rf.l(this, 3, "Simplex Compaction");

			a(first);
			a(second);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			skipPreparation = value;
		}

		public void a(YCq compaction)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = compaction.c();

			Yz edgeWeights = graph.fx();
			Yz edgeLengths = graph.fx();
			Rb segmentMap = graph.fY();
			Rb nodeLists = graph.fY();
			RR nodeCursor = graph.fu();

			while (nodeCursor.h)
			{
				nodeLists.j(nodeCursor.d, new RU());
				nodeCursor.G();
			}

			Rq edgeCursor = graph.fp();
			while (edgeCursor.h)
			{
				Yh edge = edgeCursor.S;
				// Lengths and weights are read before YiV runs.
				edgeLengths.T(edge, RO.HC(compaction.jM(edge)));
				edgeWeights.T(edge, compaction.Y(edge));
				edgeCursor.G();
			}

			if (!skipPreparation)
			{
				YiV preparation = new YiV();
				preparation.Wx(compaction);
			}

			nodeCursor = graph.fu();
			while (nodeCursor.h)
			{
				segmentMap.T(nodeCursor.d, compaction.jM(nodeCursor.d).k());
				nodeCursor.G();
			}

			nodeCursor = graph.fu();
			while (nodeCursor.h)
			{
				RL node = nodeCursor.d;
				YCR segment = compaction.jM(node);
				YCL plug = compaction.jD(segment);
				// Applies only when the plug's Q is this node's own segment object. In that case
				// the edge returned by node.t(plug.L.f()) gets weight 20000.
				if (plug != null && (object)plug.Q == (object)segment)
				{
					Yh edge = node.t(plug.L.f());
					edgeWeights.T(edge, 20000);
				}

				nodeCursor.G();
			}

			Ep.Y(graph, segmentMap, edgeWeights, edgeLengths);

			nodeCursor = graph.fu();
			while (nodeCursor.h)
			{
				YCR segment = compaction.jM(nodeCursor.d);
				segment.c(segmentMap.T(nodeCursor.d));
				nodeCursor.G();
			}

			graph.kv(segmentMap);
			graph.kv(nodeLists);
			graph.kX(edgeWeights);
			graph.kX(edgeLengths);
		}
	}
}
