/*
 * Inserts an edge into a planar embedding, either whole inside one face or split along a path of
 * crossed edges into a chain of new edges. P dispatches by input: a self-loop is hidden and handed
 * to embedding.P, a null path goes to Sk and an empty path to Sq. Otherwise each path edge yields
 * a node joined by a new edge from the previous one. before and after name neighbouring edges for
 * the insertion and are remapped as the edges they refer to are crossed.
 */
using System;

using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace S
{
	internal sealed class DXX
	{
		private DuC embedding;

		private Graph graph;

		public DXX(DuC a)
		{
			embedding = a;
			graph = a.k();
		}

		public eM U(eM a, Dz b)
		{
			return P(a, null, null, b);
		}

		public eM P(eM a, Dz b, Dz c, Dz d)
		{
			// When source equals target, the edge is hidden and returned alone, with no routing.
			if ((object) d.c == (object) d.J)
			{
				graph.Op(d);
				embedding.P((Dz) null, d);
				embedding.g();
				eM tmpList = new eM();
				tmpList.Add(d);
				return tmpList;
			}
			if (a == null)
			{
				return Sk(b, c, d);
			}
			if (((DX) a).c == 0)
			{
				return Sq(b, c, d);
			}

			eP source = d.c;
			eP target = d.J;
			Dz before = b;
			Dz after = c;
			DRG face = null;
			Dz link = null;
			eM links = new eM();
			eP current = source;
			// The first face is the one holding before; without it, the face of the first path
			// edge or of its twin is used, whichever contains the source.
			if (b != null)
			{
				face = embedding.v(b);
			}
			else
			{
				Dz firstEdge = a.J();
				if (embedding.v(firstEdge).Ck(current))
				{
					face = embedding.v(firstEdge);
				}
				else
				{
					face = embedding.v(((DLq) embedding).H(firstEdge));
				}
			}

			eD path = a.c();
			while (path.L)
			{
				Dz pathEdge = path.h;
				// Path edges are turned to one direction through their twin before their node is
				// looked up.
				if (embedding.K(pathEdge))
				{
					pathEdge = ((DLq) embedding).H(pathEdge);
				}
				eP node = embedding.yG(pathEdge);
				eM inEdges = new eM(node.v());
				eM outEdges = new eM(node.I());
				// If before or after is the crossed edge in either direction, it is replaced by an
				// out-edge of the new node, taken with J or H depending on which direction
				// matched.
				if ((object) pathEdge == (object) before)
				{
					before = outEdges.J();
				}
				else if ((object) ((DLq) embedding).H(pathEdge) == (object) before)
				{
					before = outEdges.H();
				}
				if ((object) pathEdge == (object) after)
				{
					after = outEdges.J();
				}
				else if ((object) ((DLq) embedding).H(pathEdge) == (object) after)
				{
					after = outEdges.H();
				}
				// before is used for this segment and then cleared; the face search below may set
				// it again for the next one.
				link = graph.Q(current, node);
				links.Add(link);
				embedding.Q(face, link, before, null);
				before = null;
				face = null;
				// The next face is that of an in-edge of node whose following face edge, after Ob,
				// is an out-edge of node. That in-edge becomes before.
				eD candidates = inEdges.c();
				while (candidates.L && face == null)
				{
					DRG candidateFace = embedding.v(candidates.h);
					eD faceEdges = candidateFace.Q();
					while (faceEdges.L && (object) faceEdges.h != (object) candidates.h)
					{
						((Df) faceEdges).h();
					}
					faceEdges.Ob();
					if (outEdges.Contains(faceEdges.h))
					{
						before = candidates.h;
						face = candidateFace;
					}
					((Df) candidates).h();
				}
				current = node;
				((Df) path).h();
			}

			// The last segment reaches target and is the only one inserted with after.
			link = graph.Q(current, target);
			links.Add(link);
			embedding.Q(face, link, before, after);
			Dz[] linkArray = new Dz[((DX) links).c];
			// The chain is registered against d through wu and SV before it is returned.
			embedding.wu(d, (Dz[]) (object) links.w((System.Array) linkArray));
			embedding.SV(d, links, default(DnD));
			return links;
		}

		/// <summary> add a single directed edge to the outer face containing the brother.
		/// 
		/// </summary>
		protected eM Sk(Dz a, Dz b, Dz c)
		{
			eM a6 = new eM();
			// remove ghost node
			graph.Op(c);
			// Only embedding.SV is told of the edge, together with a and b; no face is searched.
			E_SV(c, a, b);

			a6.Add(c);
			return a6;
		}

		private void E_SV(Dz c, Dz a, Dz b)
		{
			embedding.SV(c, a, b);
		}

		protected eM Sq(Dz a, Dz b, Dz c)
		{
			eM a6 = new eM();
			eD faceEdges = null;

			eP source = c.c;
			eP target = c.J;

			graph.Op(c);

			DX faces = new DX();
			DRG face = null;

			// When a neighbour edge is given, its face is used, preferring a over b.
			if (a != null || b != null)
			{
				if (a == null)
				{
					face = embedding.v(b);
				}
				else
				{
					face = embedding.v(a);
				}
			}
			else
			{
				// Otherwise the endpoint with the smaller e is lower (on a tie, target is lower).
				// Each face of lower's other out-edges is scanned for an edge into upper, and a
				// later match replaces an earlier one.
				eP lower;
				eP upper;
				if (source.e >= target.e)
				{
					lower = target;
					upper = source;
				}
				else
				{
					lower = source;
					upper = target;
				}
				eD edges = lower.I();
				while (edges.L)
				{
					if ((object) edges.h != (object) c)
					{
						faces.Add(embedding.v(edges.h));
					}
					((Df) edges).h();
				}
				Df cursor = faces.H();
				while (cursor.L)
				{
					DRG candidate = (DRG) cursor.N;
					faceEdges = candidate.Q();
					while (faceEdges.L)
					{
						if ((object) faceEdges.h.J == (object) upper)
						{
							face = embedding.v(faceEdges.h);
						}
						((Df) faceEdges).h();
					}
					cursor.h();
				}
			}

			// c was hidden above, so it is restored before the throw.
			if (face == null)
			{
				graph.z(c);
				throw new System.Exception("No common face found !");
			}

			embedding.Q(face, c, a, b);
			a6.Add(c);
			return a6;
		}
	}
}
