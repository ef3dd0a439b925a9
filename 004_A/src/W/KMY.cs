/*
 * Reroutes an edge of a layout through a sequence of crossed edges, replacing it with a chain of
 * new edges through the dummy node of each crossing. HT first handles three cases: a self-loop is
 * hidden and returned alone, a null crossing list goes to r and an empty one to v. Otherwise it
 * walks the crossings in order, inserting each new edge into the face it leaves and then finding,
 * at the dummy node, the face the next new edge must enter.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal sealed partial class KMY
	{
		private KYu layout;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		public KMY(KYu a)
		{
			layout = a;
			graph = a.k();
		}

		public se L(se a, Kz b)
		{
			return HT(a, null, null, b);
		}

		/// <summary>
		/// With two crossed edges the result holds three new edges: source to first dummy, first
		/// dummy to second dummy, second dummy to target.
		/// </summary>
		public se HT(se crossedEdges, Kz firstEdge, Kz lastEdge, Kz edge)
		{
			if (ReferenceEquals(edge.F, edge.j)) {
				graph.HW(edge);
				layout.S(null, edge);
				((KcX)layout).I();
				se single = new se();
				single.Add(edge);
				return single;
			}
			if (crossedEdges == null) {
				return r(firstEdge, lastEdge, edge);
			}
			if (crossedEdges.W == 0) {
				return v(firstEdge, lastEdge, edge);
			}

			sH source = edge.F;
			sH target = edge.j;
			Kz before = firstEdge;
			Kz after = lastEdge;
			Kwo face = null;
			Kz created = null;
			se result = new se();

			//connect source with proper resultEdge
			sH current = source;
			// Without firstEdge, the start face is the face of the first crossed edge when it
			// contains the source, otherwise the face of that edge's reverse.
			if (firstEdge != null) {
				face = layout.S(firstEdge);
			} else {
				Kz firstCrossed = crossedEdges.u();
				if (layout.S(firstCrossed).@if(current)) {
					face = layout.S(firstCrossed);
				} else {
					face = layout.S(layout.v(firstCrossed));
				}
			}

			for (sK crossed = crossedEdges.d(); crossed.W; crossed.V()) {
				Kz crossedEdge = crossed.D;
				if (layout.mm(crossedEdge)) {
					// Each crossing is handled in one orientation: when mm holds, the reverse from
					// layout.v is used, which is why the before and after checks compare against
					// both directions.
					crossedEdge = layout.v(crossedEdge);
				}
				sH dummy = layout.kT(crossedEdge);
				se incoming = new se(dummy.Jl());
				se outgoing = new se(dummy.JJ());

				// If the edge given as firstEdge or lastEdge is itself being crossed, it is
				// swapped for an outgoing edge of the dummy: u for the edge itself, L for its
				// reverse.
				if (ReferenceEquals(crossedEdge, before)) {
					before = outgoing.u();
				} else if (ReferenceEquals(layout.v(crossedEdge), before)) {
					before = outgoing.L();
				}

				if (ReferenceEquals(crossedEdge, after)) {
					after = outgoing.u();
				} else if (ReferenceEquals(layout.v(crossedEdge), after)) {
					after = outgoing.L();
				}

				created = graph.c(current, dummy);
				result.Add(created);
				layout.F(face, created, before, null);
				before = null;
				face = null;

				// Searches the faces of the dummy's incoming edges for one in which the edge one
				// HE step from that incoming edge is outgoing; that face and incoming edge become
				// where the next new edge is inserted.
				for (sK inEdges = incoming.d(); inEdges.W && face == null; inEdges.V()) {
					Kwo candidate = layout.S(inEdges.D);
					sK faceEdges = candidate.A();
					while (faceEdges.W && !ReferenceEquals(faceEdges.D, inEdges.D)) {
						faceEdges.V();
					}
					faceEdges.HE();
					if (outgoing.Contains(faceEdges.D)) {
						before = inEdges.D;
						face = candidate;
					}
				}

				current = dummy;
			}

			created = graph.c(current, target);
			result.Add(created);
			layout.F(face, created, before, after);

			Kz[] parts = new Kz[result.W];
			layout.XD(edge, (Kz[])result.X(parts));
			layout.pR(edge, result, KXK.Hn);
			return result;
		}

		/// <summary>
		/// Null-crossings case: hides the edge, hands it and the two neighbor edges to layout.pR,
		/// and returns a list holding only that edge.
		/// </summary>
		private se r(Kz a, Kz b, Kz c)
		{
			se d = new se();
			graph.HW(c);
			layout.pR(c, a, b);
			d.Add(c);
			return d;
		}
	}
}
