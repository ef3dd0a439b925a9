/*
 * Puts an edge back into the embedding's graph, either whole inside one face or split along a
 * route of crossed edges. A self-loop is handled first; an empty route goes to x and a null route
 * to S. Otherwise the edge is replaced by a chain of parts through the dummy node of each
 * crossing, each part embedded in the face it runs through. Every path returns the edges that now
 * stand for the input edge; startEdge and endEdge are the anchors passed to embedding.E at the
 * chain's ends and may be null.
 */
using l;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal sealed class nCw
	{
		private niK embedding;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		public nCw(niK source)
		{
			embedding = source;
			graph = source.k();
		}
		public De E(De route, Dp edge)
		{
			return this.na(route, null, null, edge);
		}

		public De na(De route, Dp startEdge, Dp endEdge, Dp edge)
		{
			// A self-loop is hidden and given to the embedding with a null partner; the result is
			// the edge alone.
			if (edge.d == edge.A)
			{
				graph.nf(edge);
				embedding.G((Dp)null, edge);
				((nfV)embedding).F();
				De single = new De();
				single.Add(edge);
				return single;
			}
			if (route != null)
			{
				if (route.i == 0)
				{
					return this.x(startEdge, endEdge, edge);
				}
				DH source = edge.d;
				DH target = edge.A;
				Dp before = startEdge;
				Dp after = endEdge;
				nif face = null;
				Dp part = null;
				De parts = new De();
				DH current = source;
				// Without a start edge, the first face is the first crossed edge's face if it
				// contains the source node, else the face of its reverse.
				if (startEdge == null)
				{
					Dp firstCrossed = route.P();
					if (embedding.Y(firstCrossed).Qj(current))
					{
						face = embedding.Y(firstCrossed);
					}
					else
					{
						face = embedding.Y(embedding.G(firstCrossed));
					}
				}
				else
				{
					face = embedding.Y(startEdge);
				}
				Di crossed = route.u();
				while (crossed.r)
				{
					Dp crossing = crossed.T;
					// Crossings are normalised through IH and G, so Ta is always asked about the
					// same direction of a crossed edge.
					if (embedding.IH(crossing))
					{
						crossing = embedding.G(crossing);
					}
					DH dummy = embedding.Ta(crossing);
					De incoming = new De(dummy.WR());
					De outgoing = new De(dummy.WM());
					// An anchor that was the crossed edge or its reverse is moved to an out-edge
					// of the dummy, P() or m() depending on which direction matched.
					if (crossing == before)
					{
						before = outgoing.P();
					}
					else if (embedding.G(crossing) == before)
					{
						before = outgoing.m();
					}
					if (crossing == after)
					{
						after = outgoing.P();
					}
					else if (embedding.G(crossing) == after)
					{
						after = outgoing.m();
					}
					part = graph.U(current, dummy);
					parts.Add(part);
					// Only the first part uses the start anchor; after this, before and face come
					// from the search below.
					embedding.E(face, part, before, null);
					before = null;
					face = null;
					// The next face belongs to an incoming edge at the dummy whose next edge in
					// that face is one of the dummy's outgoing edges. That incoming edge anchors
					// the next part; if none qualifies, face stays null.
					Di candidates = incoming.u();
					while (candidates.r && face == null)
					{
						nif candidateFace = embedding.Y(candidates.T);
						Di faceEdges = candidateFace.r();
						while (faceEdges.r && faceEdges.T != candidates.T)
						{
							faceEdges.e();
						}
						faceEdges.nH();
						if (outgoing.Contains(faceEdges.T))
						{
							before = candidates.T;
							face = candidateFace;
						}
						candidates.e();
					}
					current = dummy;
					crossed.e();
				}
				part = graph.U(current, target);
				parts.Add(part);
				// The last part is anchored on after, and all the parts are then registered as
				// replacing edge.
				embedding.E(face, part, before, after);
				Dp[] array = new Dp[parts.i];
				embedding.sl(edge, (Dp[])parts.s(array));
				embedding.Dg(edge, parts, 0);
				return parts;
			}
			return this.S(startEdge, endEdge, edge);
		}

		protected De S(Dp startEdge, Dp endEdge, Dp edge)
		{
			De result = new De();
			graph.nf(edge);
			embedding.Dg(edge, startEdge, endEdge);
			result.Add(edge);
			return result;
		}

		/// <summary>
		/// Hides edge, then chooses the face to put it back into. When startEdge or endEdge is
		/// given, the face comes from that anchor. Otherwise it is a face reached through an
		/// out-edge of the endpoint with the smaller H that also holds an edge ending at the other
		/// endpoint; the last match wins. If no face is found, the edge is restored and an
		/// exception is thrown.
		/// </summary>
		protected De x(Dp startEdge, Dp endEdge, Dp edge)
		{
			De result = new De();
			DH source = edge.d;
			DH target = edge.A;
			graph.nf(edge);
			nH faces = new nH();
			nif face = null;
			if (startEdge == null && endEdge == null)
			{
				DH from = target;
				DH to = source;
				if (source.H < target.H)
				{
					from = source;
					to = target;
				}
				Di outEdges = from.WM();
				while (outEdges.r)
				{
					if (outEdges.T != edge)
					{
						faces.Add(embedding.Y(outEdges.T));
					}
					outEdges.e();
				}
				ng faceCursor = faces.K();
				while (faceCursor.r)
				{
					nif candidate = (nif)faceCursor.t;
					Di faceEdges = candidate.r();
					while (faceEdges.r)
					{
						if (faceEdges.T.A == to)
						{
							face = embedding.Y(faceEdges.T);
						}
						faceEdges.e();
					}
					faceCursor.e();
				}
			}
			else if (startEdge == null)
			{
				face = embedding.Y(endEdge);
			}
			else
			{
				face = embedding.Y(startEdge);
			}
			if (face == null)
			{
				graph.z(edge);
				throw new System.Exception("No common face found !");
			}
			embedding.E(face, edge, startEdge, endEdge);
			result.Add(edge);
			return result;
		}
	}
}
