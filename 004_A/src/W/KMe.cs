/*
 * Produces a depth-first post-order of a graph, optionally limited to edges that edgeFilter
 * accepts, starting from every node that has no accepted incoming edge. It uses an explicit stack
 * and a per-node state map from graph.Jh, released with OJ before returning.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal sealed class KMe
	{
		/// <summary>
		/// Unvisited is null, so nodes never written to the state map read as unvisited.
		/// </summary>
		private static readonly Object unvisited = null;
		private static readonly Object visiting = new object(), finished = new object();

		public static ss w(Graph graph, sp edgeFilter)
		{
			ss stack = new ss();
			ss order = new ss();

			si states = graph.Jh();
			sc nodes = graph.S();

			for (; nodes.W; nodes.V()) {
				sH node = nodes.I;
				int degree = 0;

				if (ReferenceEquals(edgeFilter, null)) {
					degree = node.I;
				} else {
					for (sK inEdges = node.Jl(); inEdges.W; inEdges.V()) {
						if (!edgeFilter.C(inEdges.D))
							continue;

						degree++;
					}
				}

				// Nodes that can be reached only from nodes with a nonzero count, such as a cycle
				// with no entry, never get into order.
				if (degree != 0)
					continue;

				stack.T(node);

				// A node is pushed back while marked visiting; when it is popped again its
				// successors are done, so it is marked finished and passed to order.b. Later pops
				// of a node that was pushed twice are skipped.
				while (!stack.h) {
					sH current = (sH)stack.m();
					if (ReferenceEquals(states.D(current), visiting)) {
						states.V(current, finished);
						order.b(current);
						continue;
					}

					if (!ReferenceEquals(states.D(current), unvisited))
						continue;

					states.V(current, visiting);
					stack.T(current);
					for (sK outEdges = current.JJ(); outEdges.W; outEdges.V()) {
						Kz edge = outEdges.D;
						if (!ReferenceEquals(edgeFilter, null) && !edgeFilter.C(edge))
							continue;

						sH target = edge.j;
						if (ReferenceEquals(states.D(target), unvisited))
							stack.T(target);
					}
				}
			}

			graph.OJ(states);

			return order;
		}
	}
}
