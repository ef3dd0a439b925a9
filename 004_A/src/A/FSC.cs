/*
 * Adds an edge to the Graph taken from an AGS and records it in that AGS's ZSC faces. The public S
 * picks one of four paths. An edge whose O equals its G is added directly and planarInfo.O is
 * called. A null crossing list goes to P, and an empty list goes to the protected S, which
 * searches for a common face. Otherwise the edge becomes a chain of new edges through one node per
 * crossed edge. Each path returns the edges it added.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class FSC
	{
		private AGS planarInfo;
		private Graph graph;

		public FSC(AGS info)
		{
			planarInfo = info;
			graph = info.Q();
		}

		public virtual UBE S(UBE crossedEdges, ABE edge)
		{
			return S(crossedEdges, null, null, edge);
		}

		public virtual UBE S(UBE crossedEdges, ABE previousEdge, ABE nextEdge, ABE edge)
		{
			if (edge.O == edge.G)
			{
				graph.OE(edge);
				planarInfo.P(null, edge);
				planarInfo.O();
				UBE loopResult = new UBE();
				loopResult.M(edge);
				return loopResult;
			}
			if (crossedEdges == null)
			{
				return P(previousEdge, nextEdge, edge);
			}
			if (crossedEdges.Count == 0)
			{
				return S(previousEdge, nextEdge, edge);
			}
			KSE source = edge.O;
			KSE target = edge.G;
			ABE predecessor = previousEdge;
			ABE successor = nextEdge;
			ZSC face = null;
			ABE newEdge = null;
			UBE result = new UBE();
			KSE current = source;
			if (previousEdge != null)
			{
				face = planarInfo.G(previousEdge);
			}
			else
			{
				// With no previousEdge, the starting face is the face of the first crossed edge if
				// that face has an edge whose O is source; otherwise it is the face of
				// planarInfo.U of that edge.
				ABE firstEdge = crossedEdges.JS();
				if (planarInfo.G(firstEdge).S(current))
				{
					face = planarInfo.G(firstEdge);
				}
				else
				{
					face = planarInfo.G(planarInfo.U(firstEdge));
				}
			}
			// For each crossed edge, an edge is added from the current node to the node from
			// planarInfo.I. That node then becomes current. For example, two crossed edges produce
			// source→d1, d1→d2 and d2→target.
			YBE edgeCursor = crossedEdges.DS();
			while (edgeCursor.O)
			{
				ABE crossedEdge = edgeCursor.PE;
				if (planarInfo.W(crossedEdge))
				{
					crossedEdge = planarInfo.U(crossedEdge);
				}
				KSE dummy = planarInfo.I(crossedEdge);
				UBE inEdges = new UBE(dummy.DE());
				UBE outEdges = new UBE(dummy.JE());
				if (crossedEdge == predecessor)
				{
					predecessor = outEdges.JS();
				}
				else if (planarInfo.U(crossedEdge) == predecessor)
				{
					predecessor = outEdges.HS();
				}
				if (crossedEdge == successor)
				{
					successor = outEdges.JS();
				}
				else if (planarInfo.U(crossedEdge) == successor)
				{
					successor = outEdges.HS();
				}
				newEdge = graph.ZE(current, dummy);
				result.M(newEdge);
				planarInfo.S(face, newEdge, predecessor, null);
				// Both are cleared so that only a face found by the search below is carried to the
				// next insertion; if none matches, the next call gets a null face.
				predecessor = null;
				face = null;
				YBE inCursor = inEdges.DS();
				// A face qualifies when the entry reached by LE after the in-edge, inside that
				// face's edge list, is one of the node's out-edges. That in-edge becomes the next
				// predecessor.
				while (inCursor.O && face == null)
				{
					ZSC candidate = planarInfo.G(inCursor.PE);
					YBE faceCursor = candidate.S();
					while (faceCursor.O && faceCursor.PE != inCursor.PE)
					{
						faceCursor.G();
					}
					faceCursor.LE();
					if (outEdges.Contains(faceCursor.PE))
					{
						predecessor = inCursor.PE;
						face = candidate;
					}
					inCursor.G();
				}
				current = dummy;
				edgeCursor.G();
			}
			newEdge = graph.ZE(current, target);
			result.M(newEdge);
			planarInfo.S(face, newEdge, predecessor, successor);
			// The resulting chain is recorded against the original edge twice: once as an array
			// and once as a UBE tagged with HSC.P.
			ABE[] edgeArray = new ABE[result.Count];
			planarInfo.S(edge, (ABE[])result.GE(edgeArray));
			planarInfo.S(edge, result, HSC.P);
			return result;
		}

		protected virtual UBE P(ABE previousEdge, ABE nextEdge, ABE edge)
		{
			UBE result = new UBE();
			graph.OE(edge);
			planarInfo.S(edge, previousEdge, nextEdge);
			result.M(edge);
			return result;
		}

		protected virtual UBE S(ABE previousEdge, ABE nextEdge, ABE edge)
		{
			UBE result = new UBE();
			YBE faceCursor = null;
			KSE source = edge.O;
			KSE target = edge.G;
			graph.OE(edge);
			MBE faces = new MBE();
			ZSC face = null;
			if (previousEdge != null)
			{
				face = planarInfo.G(previousEdge);
			}
			else if (nextEdge != null)
			{
				face = planarInfo.G(nextEdge);
			}
			else
			{
				KSE start;
				KSE end;
				// With no neighbour edge given, the search starts from whichever end has the
				// smaller VE. It collects the faces of that end's JE edges, skipping edge itself,
				// which graph.OE has just added.
				if (source.VE < target.VE)
				{
					start = source;
					end = target;
				}
				else
				{
					start = target;
					end = source;
				}
				YBE edgeCursor = start.JE();
				while (edgeCursor.O)
				{
					if (edgeCursor.PE != edge)
					{
						faces.M(planarInfo.G(edgeCursor.PE));
					}
					edgeCursor.G();
				}
				JU iterator = faces.JE();
				while (iterator.O)
				{
					ZSC candidate = (ZSC)iterator.SE;
					faceCursor = candidate.S();
					while (faceCursor.O)
					{
						// The loop does not stop at a match, so the face of the last edge whose G
						// is the other end wins.
						if (faceCursor.PE.G == end)
						{
							face = planarInfo.G(faceCursor.PE);
						}
						faceCursor.G();
					}
					iterator.G();
				}
			}
			if (face == null)
			{
				// The edge already passed to graph.OE is handed to graph.YE before the exception
				// is thrown.
				graph.YE(edge);
				throw new Exception("No common face found !");
			}
			planarInfo.S(face, edge, previousEdge, nextEdge);
			result.M(edge);
			return result;
		}
	}
}
