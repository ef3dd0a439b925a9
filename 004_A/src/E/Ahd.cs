/*
 * Prepares edge constraints on graph P before the base RO runs. First, each edge that bsd.V does
 * not exclude takes one inset value chosen by its AhQ direction, divided by O, and stores it on
 * the edge and on its bsd.qf counterpart. Then edges are grouped by the node their Ahv.K border
 * info names. Each group with a known size gets two AhG constraints between two of its corner
 * nodes: one for width along > and one for height along _.
 */
using System;

namespace E
{
	internal sealed class Ahd:xG
	{
		public override void RO()
		{
			Ax insetsProvider = P.Mf(Ahv.V);
			if (insetsProvider != null)
			{
				for (Yo edgeCursor = P.SS(); edgeCursor.r; edgeCursor.v())
				{
					Az edge = edgeCursor.l;
					if (bsd.V(edge))
					{
						continue;
					}
					jh insets = jA.sD(insetsProvider.E(edge));
					AhQ direction = bsd.B(edge);
					if (insets == null)
					{
						continue;
					}
					// At most one of the two values can be non-zero: ^ and > set the lateral
					// inset, _ and < set the forward one, and H leaves both at 0.
					double lateralInset = 0.0;
					double forwardInset = 0.0;
					if (direction.qH(AhQ.E))
					{
						lateralInset = insets.q;
					}
					if (direction.qH(AhQ.x))
					{
						lateralInset = insets.l;
					}
					if (direction.qH(AhQ.V))
					{
						forwardInset = insets.H;
					}
					if (direction.qH(AhQ.w))
					{
						forwardInset = insets.a;
					}
					forwardInset = Acj.J(forwardInset / O, 'ʊ', 704);
					lateralInset = Acj.J(lateralInset / O, '½', 247);
					bsd.K(edge, jA.sU(forwardInset));
					bsd.K(bsd.qf(edge), jA.sU(forwardInset));
					bsd.F(edge, jA.sU(lateralInset));
					bsd.F(bsd.qf(edge), jA.sU(lateralInset));
				}
			}
			Ax sizeProvider = P.Mf(nI.S);
			Ax borderInfoProvider = P.Mf(Ahv.K);
			if (sizeProvider != null && borderInfoProvider != null)
			{
				// groupNodes keeps the group nodes in first-seen order, and groupEdges maps each
				// of them to its edges.
				YM groupNodes = new YM();
				Yv groupEdges = P.SP();
				for (Yo edgeCursor = P.SS(); edgeCursor.r; edgeCursor.v())
				{
					Az edge = edgeCursor.l;
					YG groupNode = (YG)borderInfoProvider.E(edge);
					if (bsd.V(edge) || groupNode == null)
					{
						continue;
					}
					YW edgeList = (YW)groupEdges.E(groupNode);
					if (edgeList == null)
					{
						edgeList = new YW(edge);
						groupEdges.v(groupNode, edgeList);
						groupNodes.Add(groupNode);
					}
					else
					{
						edgeList.Add(edge);
					}
				}
				for (Yu nodeCursor = groupNodes.r(); nodeCursor.r; nodeCursor.v())
				{
					YG groupNode = nodeCursor.y;
					YW edgeList = (YW)groupEdges.E(groupNode);
					As size = (As)sizeProvider.E(groupNode);
					// Groups whose node has no size get no constraints.
					if (size == null)
					{
						continue;
					}
					int width = jA.sU(Acj.J(size.t / O, 'Ϭ', 934));
					int height = jA.sU(Acj.J(size.H / O, 'ȯ', 613));
					SnF corners = FindCornerNodes(edgeList);
					// A corner that no edge matched stays null and is passed on as null.
					bsd.a(new AhG(corners.O, corners.K, width, 1, AhQ.x));
					bsd.a(new AhG(corners.O, corners.K, height, 1, AhQ.V));
				}
				P.SF(groupEdges);
			}
			base.RO();
		}

		/// <summary>
		/// For each edge's m node, BE.i builds a pattern string from the directions of the node's
		/// outgoing edges. The pattern is checked against pairs of directions in both orders. A
		/// later node that matches the same pair replaces an earlier one.
		/// </summary>
		private SnF FindCornerNodes(YW edges)
		{
			SnF corners = new SnF();
			for (Yo edgeCursor = edges.s(); edgeCursor.r; edgeCursor.v())
			{
				Az edge = edgeCursor.l;
				YG node = edge.m;
				string pattern = string.Empty;
				for (Yo outCursor = node.OO(); outCursor.r; outCursor.v())
				{
					Az outEdge = outCursor.l;
					AhQ direction = bsd.B(outEdge);
					pattern = BE.i<object, object>(pattern, direction, 905, 921);
				}
				if (Acp.SAq.a<string, string>(pattern, ">_", 'ú', 140) || Acp.SAq.a<string, string>(pattern, "_>", 'ͦ', 784))
				{
					corners.O = node;
				}
				else if (pattern.Equals("<_") || Acp.SAq.a<string, string>(pattern, "_<", '̲', 836))
				{
					corners.Y = node;
				}
				else if (Acp.SAq.a<string, string>(pattern, ">^", 'Ț', 620) || pattern.Equals("^>"))
				{
					corners.g = node;
				}
				else if (Acp.SAq.a<string, string>(pattern, "<^", ';', 77) || Acp.SAq.a<string, string>(pattern, "^<", 'Ŏ', 312))
				{
					corners.K = node;
				}
			}
			return corners;
		}

		/// <summary>
		/// Four node slots filled by FindCornerNodes; RO reads O and K.
		/// </summary>
		internal sealed class SnF
		{
			internal YG O;
			internal YG Y;
			internal YG K;
			internal YG g;
		}
	}
}
