/*
 * CMa builds a network with a source node labelled S and a sink labelled T. It adds nodes for
 * vertices, groups, faces and corners, joined by edges that carry a cost and a value, then calls
 * bir.k over it and writes the flows back. t fills graph, hashMap, list and finalList and returns
 * the total value leaving S. k turns each edge's flows into a number set through r.sA and a string
 * stored in originalEdges. U, q, X, R, bio and bendConnectors are filled in t and released in k,
 * so t must run before k.
 */
using System;
using System.Text;

namespace H
{

	internal class CMa : tn
	{

		protected static readonly int? bot = 2;

		protected YG bou;
		protected YM e;
		protected bool P;
		private YY bendConnectors;
		private YG bendEdges;

		private YY initialMap;

		private YY bendSides;

		public CMa()
		{
			e = new KHA();
		}


		public virtual void a(YY map)
		{
			initialMap = map;
		}

		public virtual void b(YY map)
		{
			bendSides = map;
		}

		public virtual void a(YM p)
		{
			e = p;
		}

		public virtual void a(YG p)
		{
			bou = p;
		}

		public virtual void a(bool p)
		{
			P = p;
		}

		/// <summary>
		/// bendEdges is created before c runs and released after it, so whatever is written into it
		/// lasts only for this call. Without an initial map, a temporary one is filled through r.T
		/// from the first edge of W.AP() and released once c returns.
		/// </summary>
		public override void Ob()
		{
			c(false);
			bendEdges = W.AH();
			if (initialMap == null)
			{
				YY ty = W.AO();
				c(ty);
				r.T(ty,W.AP().v,zn.U);
				W.vI(ty);
			}
			else
			{
				c(initialMap);
			}
			W.vy(bendEdges);
		}

		protected override int t(zaldaNia.jalsaTro.Algorithms.Graph graph, YY hashMap, YE list, Ya[] nodeArray, YG hashGraph, YE finalList)
		{
			U = W.AO();
			q = W.AO();
			X = W.AO();
			bio = W.AO();
			R = W.AO();
			bendConnectors = W.AO();
			YY neighborcluster = W.AO();
			CMU zv2 = r.T();
			H = graph.AO();
			bip = graph.AO();
			Ya hashNode1 = graph.H();
			hashGraph.I(hashNode1, "S");
			Ya hashNode2 = graph.H();
			hashGraph.I(hashNode2, "T");
			nodeArray[0] = hashNode1;
			nodeArray[1] = hashNode2;
			// num totals the values put on every edge that leaves S and becomes the return value.
			int num = 0;
			YY dummyToOriginal = W.AO();
			// For each edge in bendSides, this finds the info at edge.R whose first listed edge is
			// the reversed edge and records a side code. Index 0 is stored as 1 and index 2 as 2;
			// any other index is stored as 0.
			if (bendSides != null)
			{
				for (YU edgeCursor = W.AP(); edgeCursor.g; edgeCursor.e())
				{
					YC edge = edgeCursor.v;
					if (!bendSides.Pk(edge))
					{
						continue;
					}
					Cf infos = (Cf)bou.D(edge.R);
					YC reversed = r.uJ(edge);
					for (Co infoCursor = infos.n(); infoCursor.g; infoCursor.e())
					{
						CMP info = (CMP)infoCursor.T;
						if (info.C().v != reversed)
						{
							continue;
						}
						if (info.a() == 0)
						{
							dummyToOriginal.A(edge, 1);
						}
						else if (info.a() == 2)
						{
							dummyToOriginal.A(edge, 2);
						}
						else
						{
							dummyToOriginal.A(edge, 0);
						}
					}
				}
			}

			for (YK nodeCursor = W.z(); nodeCursor.g; nodeCursor.e())
			{
				Ya node = nodeCursor.u;
				if (!r.uh(node))
				{
					continue;
				}
				// Only the first two edges of an info with index 0 are used; with no such info,
				// secondEdge stays null.
				YC secondEdge = null;
				YC firstEdge = null;
				Cf infos = (Cf)bou.D(node);
				for (Co infoCursor = infos.n(); infoCursor.g; infoCursor.e())
				{
					CMP info = (CMP)infoCursor.T;
					if (info.a() == 0)
					{
						YU cursor = info.C();
						firstEdge = cursor.v;
						cursor.n();
						secondEdge = cursor.v;
					}
				}
				// Two dummies are made, one for secondEdge and one for the edge r.o().lI gives
				// after it. The dummy matching firstEdge is fed from S with value 2, the dummies
				// are linked with value 1, and firstEdge is recorded in bendEdges.
				if (secondEdge != null)
				{
					Ya[] dummies = new Ya[2];
					YC edge = secondEdge;
					for (int index = 0; index < 2; index++)
					{
						dummies[index] = graph.H();
						neighborcluster.I(edge, dummies[index]);
						if (edge == firstEdge)
						{
							YC sourceEdge = graph.Q(hashNode1, dummies[index]);
							hashMap.I(sourceEdge, tn.O);
							list.Add(new CMG(sourceEdge, 2));
							num += 2;
						}
						edge = r.o().lI(edge);
					}
					YC link = graph.Q(dummies[1], dummies[0]);
					list.Add(new CMG(link, 1));
					bendEdges.I(node, firstEdge);
				}
				else
				{
					// With no index-0 info, each edge of the node gets its own dummy, fed from S
					// with value 1.
					Ya[] dummies = new Ya[2];
					int index = 0;
					for (YU cursor = node.G(); cursor.g; cursor.e())
					{
						YC edge = cursor.v;
						dummies[index] = graph.H();
						YC sourceEdge = graph.Q(hashNode1, dummies[index]);
						hashMap.I(sourceEdge, tn.O);
						list.Add(new CMG(sourceEdge, 1));
						num++;
						neighborcluster.I(edge, dummies[index]);
						index++;
					}
				}
			}

			for (YK nodeCursor = W.z(); nodeCursor.g; nodeCursor.e())
			{
				Ya node = nodeCursor.u;
				if (r.uh(node))
				{
					continue;
				}
				Ya vertex = graph.H();
				hashGraph.I(vertex, UK.a<object, object, object>("V(", node, ")", 'Ώ', 910));
				// Example: with node.C of 3 the supply starts at 1, and each group's excess is
				// then subtracted from it.
				int supply = 4 - node.C;
				if (bou != null)
				{
					Cf infos = (Cf)bou.D(node);
					for (Co infoCursor = infos.n(); infoCursor.g; infoCursor.e())
					{
						CMP info = (CMP)infoCursor.T;
						Ya group = graph.H();
						YC inEdge = graph.Q(group, vertex);
						hashMap.I(inEdge, info.b());
						list.Add(new CMG(inEdge, node.C));
						YC outEdge = graph.Q(vertex, group);
						hashMap.I(outEdge, info.b());
						list.Add(new CMG(outEdge, 3));
						// Example: index 1 with four listed edges gives S() = 2 and excess -1.
						// That yields a T edge with value 1 and raises supply by 1.
						int excess = info.a() - info.S();
						supply -= excess;
						if (excess > 0)
						{
							YC sourceEdge = graph.Q(hashNode1, group);
							hashMap.I(sourceEdge, tn.O);
							list.Add(new CMG(sourceEdge, excess));
							num += excess;
						}
						else if (excess < 0)
						{
							YC sinkEdge = graph.Q(group, hashNode2);
							hashMap.I(sinkEdge, tn.O);
							list.Add(new CMG(sinkEdge, -excess));
						}
						// The first listed edge is skipped and the rest attach to the group node.
						// The loop below then attaches any edge no group claimed to the vertex
						// node.
						YU edges = info.C();
						edges.e();
						while (edges.g)
						{
							neighborcluster.I(edges.v, group);
							edges.e();
						}
					}
				}
				for (YU cursor = node.G(); cursor.g; cursor.e())
				{
					YC edge = cursor.v;
					if (neighborcluster.D(edge) == null)
					{
						neighborcluster.I(edge, vertex);
					}
				}
				if (supply > 0)
				{
					YC sourceEdge = graph.Q(hashNode1, vertex);
					hashMap.I(sourceEdge, tn.O);
					list.Add(new CMG(sourceEdge, supply));
					num += supply;
				}
				if (supply < 0)
				{
					YC sinkEdge = graph.Q(vertex, hashNode2);
					hashMap.I(sinkEdge, tn.O);
					list.Add(new CMG(sinkEdge, -supply));
				}
			}

			int faceIndex = 0;
			for (CMV faceCursor = r.S(); faceCursor.g; faceCursor.e())
			{
				CMK face = faceCursor.f5();
				Ya faceNode = graph.H();
				hashGraph.I(faceNode, UK.a<object, object, object>("F(", faceIndex++, ")", 'ɿ', 638));
				// Faces other than r.y() balance toward 4: with k = 3 the face gets an S edge of
				// 1, with k = 6 a T edge of 2. The face r.y() always sends k + 4 to T, for example
				// 10 when k = 6.
				if (face.H().k < 4 && r.y() != face)
				{
					YC sourceEdge = graph.Q(hashNode1, faceNode);
					hashMap.I(sourceEdge, tn.O);
					list.Add(new CMG(sourceEdge, 4 - face.H().k));
					num += 4 - face.H().k;
				}
				if (face.H().k > 4 && r.y() != face)
				{
					YC sinkEdge = graph.Q(faceNode, hashNode2);
					hashMap.I(sinkEdge, tn.O);
					list.Add(new CMG(sinkEdge, face.H().k - 4));
				}
				if (r.y() == face)
				{
					YC sinkEdge = graph.Q(faceNode, hashNode2);
					hashMap.I(sinkEdge, tn.O);
					list.Add(new CMG(sinkEdge, face.H().k + 4));
				}
				zv2.sc(face, faceNode);
			}

			// This second pass is needed because the node of the opposite face must already be
			// stored in zv2.
			for (CMV faceCursor = r.S(); faceCursor.g; faceCursor.e())
			{
				CMK face = faceCursor.f5();
				Ya faceNode = (Ya)zv2.D(face);
				for (YU cursor = face.H(); cursor.g; cursor.e())
				{
					YC edge = cursor.v;
					CMK opposite = r.eP(r.uJ(edge));
					Ya oppositeNode = (Ya)zv2.D(opposite);
					YC faceEdge = graph.Q(faceNode, oppositeNode);
					hashMap.I(faceEdge, e.W(edge));
					X.I(edge, faceEdge);
					// Face-to-face edges get value int.MaxValue and cost e.W(edge), and X keeps
					// them per edge for k.
					list.Add(new CMG(faceEdge, int.MaxValue));
					Ya vertex = (Ya)neighborcluster.D(edge);
					YC vertexEdge = graph.Q(vertex, faceNode);
					hashMap.I(vertexEdge, tn.O);
					// The edge from the edge's neighborcluster node into the face gets value 3, or
					// 0 when r.uA(edge.J) holds; U keeps it per edge.
					if (!r.uA(edge.J))
					{
						list.Add(new CMG(vertexEdge, 3));
					}
					else
					{
						list.Add(new CMG(vertexEdge, 0));
					}
					U.I(edge, vertexEdge);
				}
			}

			YY nodeConnectors = W.AO();
			YE cornerNodes = new YE();
			for (YK nodeCursor = W.z(); nodeCursor.g; nodeCursor.e())
			{
				Ya node = nodeCursor.u;
				if (K(node))
				{
					continue;
				}
				// With biq set, nodes whose C is at most 4 get no corner structure.
				if (biq && node.C <= 4)
				{
					continue;
				}
				// Every edge of the node gets a corner node joined to its neighborcluster node
				// with value 1. q stores that connector and nodeConnectors stores the corner.
				YU cursor = node.G();
				for (; cursor.g; cursor.e())
				{
					YC edge = cursor.v;
					Ya corner = graph.H();
					Ya vertex = (Ya)neighborcluster.D(edge);
					hashGraph.I(corner, zY.t(new object[] { "H(", node.U, ",", hashGraph.D(zv2.D(r.eP(edge))), ")" }, 649, 727));
					nodeConnectors.I(edge, corner);
					YC connector = graph.Q(corner, vertex);
					hashMap.I(connector, tn.O);
					list.Add(new CMG(connector, 1));
					q.I(edge, connector);
				}
				// Starting from cursor.I(), the walk runs node.Y times and pairs each edge current
				// with the edge one Px step later. Each pair gets a left node fed from next's face
				// and a right node fed from current's face, both at cost e.W(current).
				cursor.I();
				YC next = cursor.v;
				YC current = null;
				YC previousLeft = null;
				YC previousRight = null;
				YC firstLeft = null;
				YC firstRight = null;
				YE groups = new YE();
				for (int index = 0; index < node.Y; index++)
				{
					cursor.Px();
					current = next;
					next = cursor.v;
					CMK nextFace = r.eP(next);
					CMK currentFace = r.eP(current);
					Ya left = graph.H();
					Ya right = graph.H();
					cornerNodes.Add(left);
					cornerNodes.Add(right);
					hashGraph.I(left, zY.t(new object[] { "NC-L (", current.R, ",", node, ")" }, 629, 555));
					hashGraph.I(right, zY.t(new object[] { "NC-R (", current.R, ",", node, ")" }, 690, 748));
					int cost = e.W(current);
					YC leftEdge = graph.Q((Ya)zv2.D(nextFace), left);
					hashMap.A(leftEdge, cost);
					list.Add(new CMG(leftEdge, 1));
					R.I(current, leftEdge);
					YC rightEdge = graph.Q((Ya)zv2.D(currentFace), right);
					hashMap.A(rightEdge, cost);
					list.Add(new CMG(rightEdge, 1));
					bio.I(current, rightEdge);
					YC leftLink = graph.Q(left, (Ya)nodeConnectors.D(current));
					hashMap.I(leftLink, tn.O);
					YC rightLink = graph.Q(right, (Ya)nodeConnectors.D(next));
					hashMap.I(rightLink, tn.O);
					// Consecutive left links and right links are chained through H and bip. After
					// the walk the last link is joined to the first, which closes one ring per
					// node.
					if (previousLeft != null)
					{
						bip.I(leftLink, previousLeft);
						H.I(previousLeft, leftLink);
					}
					if (previousRight != null)
					{
						H.I(rightLink, previousRight);
						bip.I(previousRight, rightLink);
					}
					previousRight = rightLink;
					previousLeft = leftLink;
					if (firstRight == null)
					{
						firstRight = previousRight;
					}
					if (firstLeft == null)
					{
						firstLeft = previousLeft;
					}
					// The two links are not added to list separately; they share one CMG with
					// value 1, and each node's groups reach finalList together.
					CMG group = new CMG(1);
					group.b(rightLink);
					group.b(leftLink);
					list.Add(group);
					groups.Add(group);
					// The recorded side picks the corner node. Side 2 picks left, side 1 picks
					// right and side 0 picks none. Any other code, including an edge with no
					// recorded side, throws.
					if (bendSides != null && bendSides.Pk(current) && r.uh(current.R))
					{
						Ya target;
						int side = dummyToOriginal.W(current);
						if (side == 2)
						{
							target = left;
						}
						else if (side == 1)
						{
							target = right;
						}
						else if (side == 0)
						{
							target = null;
						}
						else
						{
							throw new Exception(UK.w<object, object>("Cannot assign kandinsky bend !!!!! ", current, '\'', 38));
						}
						// The connector starts at the neighborcluster node of the edge r.o().lI
						// gives after the firstEdge recorded for current.R.
						if (target != null && current != null && bendEdges.D(current.R) != null)
						{
							Ya bendVertex = (Ya)neighborcluster.D(r.o().lI((YC)bendEdges.D(current.R)));
							YC bendEdge = graph.Q(bendVertex, target);
							hashMap.A(bendEdge, cost);
							list.Add(new CMG(bendEdge, 1));
							bendConnectors.I(current, bendEdge);
						}
					}
				}
				finalList.Add(groups);
				bip.I(firstLeft, previousLeft);
				H.I(previousLeft, firstLeft);
				H.I(firstRight, previousRight);
				bip.I(previousRight, firstRight);
			}

			// Costs for these nodes are set only now, because the U entries exist only after the
			// face pass. Each info's cost b() goes on the U edge of its second listed edge. The
			// cost of the index-2 info, or 1073741823 if there is none, goes on every bend
			// connector of the node's reversed edges.
			for (YK nodeCursor = W.z(); nodeCursor.g; nodeCursor.e())
			{
				Ya node = nodeCursor.u;
				if (!r.uh(node))
				{
					continue;
				}
				Cf infos = (Cf)bou.D(node);
				int bendCost = 1073741823;
				for (Co infoCursor = infos.n(); infoCursor.g; infoCursor.e())
				{
					CMP info = (CMP)infoCursor.T;
					int cost = CV.L((IConvertible)info.b());
					YU edges = info.C();
					edges.e();
					YC vertexEdge = (YC)U.D(edges.v);
					hashMap.A(vertexEdge, cost);
					if (info.a() == 2)
					{
						bendCost = cost;
					}
				}
				for (YU cursor = node.G(); cursor.g; cursor.e())
				{
					YC bendEdge = (YC)bendConnectors.D(r.uJ(cursor.v));
					if (bendEdge != null)
					{
						hashMap.A(bendEdge, bendCost);
					}
				}
			}

			for (int index = 0; index < cornerNodes.Count; index++)
			{
				Ya corner = (Ya)cornerNodes.F(index);
				// A corner node with C and Y of at most 1 whose corner.O edge has a positive
				// weight while corner.u has none has that weight moved onto corner.u.
				if (corner.C <= 1 && corner.Y <= 1 && hashMap.W(corner.O) > 0 && hashMap.W(corner.u) == 0)
				{
					hashMap.A(corner.u, hashMap.W(corner.O));
					hashMap.A(corner.O, 0);
				}
			}
			// Only the maps local to t are released here; the shared maps stay alive for k.
			W.vI(nodeConnectors);
			W.vI(neighborcluster);
			W.vI(dummyToOriginal);
			return num;
		}
								
		protected override double k(zaldaNia.jalsaTro.Algorithms.Graph graph, int id, YY originalEdge, Ya[] nodeArray, YE lstDummyNodeSource, YE lstDummyNodeTarget, YY originalEdges, YG hashGraph)
		{
			Cs cc = new Cs();
			YY validEdge = graph.AO();
			double result = -1.0;
			// bir.k writes per-edge flows into validEdge and uses bip and H from t; its result is
			// returned unchanged.
			result = bir.k(graph, nodeArray[0], nodeArray[1], originalEdge, validEdge, id, lstDummyNodeSource, lstDummyNodeTarget, bip, H);
			cc.X();
			YU hashMapCursor = W.AP();
			while (hashMapCursor.g)
			{
				YC sideEdge = hashMapCursor.v;
				YC originalEdgeInSideCopy = r.uJ(hashMapCursor.v);
				StringBuilder hashNodeOutput = new StringBuilder();
				object node = R.D(sideEdge);
				object node2 = bio.D(sideEdge);
				// A missing R or bio entry counts as zero flow.
				int leftFlow = node == null ? 0 : validEdge.W(node);
				int rightFlow = node2 == null ? 0 : validEdge.W(node2);
				// The string records, in order: the edge's right and left flows, the X flows of
				// its reverse and of itself, then the reverse's left and right flows.
				tn.V(hashNodeOutput, rightFlow, '<');
				tn.V(hashNodeOutput, leftFlow, '>');
				int id2 = validEdge.W(X.D(sideEdge));
				int num3 = validEdge.W(X.D(originalEdgeInSideCopy));
				tn.V(hashNodeOutput, num3, '>');
				tn.V(hashNodeOutput, id2, '<');
				node = R.D(originalEdgeInSideCopy);
				node2 = bio.D(originalEdgeInSideCopy);
				int reverseLeftFlow = node == null ? 0 : validEdge.W(node);
				int reverseRightFlow = node2 == null ? 0 : validEdge.W(node2);
				tn.V(hashNodeOutput, reverseLeftFlow, '<');
				tn.V(hashNodeOutput, reverseRightFlow, '>');
				B += CVG.M<StringBuilder>(hashNodeOutput, '\u000B', 51);
				originalEdges.I(sideEdge, CKf.Q<object>(hashNodeOutput, 995, 'ν'));
				int vertexFlow = validEdge.W(U.D(sideEdge));
				int cornerFlow = 0;
				if (!K(sideEdge.J))
				{
					cornerFlow = validEdge.W(q.D(sideEdge));
				}
				// Example: a vertexFlow of 2 with a cornerFlow of 1 sets 2. cornerFlow stays 0
				// when K holds for sideEdge.J, since those nodes have no corner connector.
				r.sA(sideEdge, vertexFlow - cornerFlow + 1);
				hashMapCursor.e();
			}
			for (YK yk2 = W.z(); yk2.g; yk2.e())
			{
				Ya bendNode = yk2.u;
				if (!r.uh(bendNode))
				{
					continue;
				}
				for (YU edgeCursor = bendNode.G(); edgeCursor.g; edgeCursor.e())
				{
					YC reversedEdge = r.uJ(edgeCursor.v);
					if (bendSides == null || !bendSides.Pk(reversedEdge))
					{
						continue;
					}
					// A positive flow on a bend connector is added to bendEdge's current r.uQ
					// value. The edge's strings are then merged into its neighbour one Px step
					// away, and the edge's own strings are emptied.
					YC bendEdge = (YC)bendEdges.D(bendNode);
					YC connector = (YC)bendConnectors.D(reversedEdge);
					if (connector == null)
					{
						continue;
					}
					int flow = validEdge.W(connector);
					if (flow <= 0)
					{
						continue;
					}
					r.sA(bendEdge, r.uQ(bendEdge) + flow);
					YC edge = r.uJ(reversedEdge);
					string first = (string)originalEdges.D(reversedEdge);
					string second = (string)originalEdges.D(edge);
					YU around = bendNode.X(edge);
					around.Px();
					YC neighbor = around.v;
					YC neighborReversed = r.uJ(around.v);
					string neighborText = (string)originalEdges.D(neighbor);
					string neighborReversedText = (string)originalEdges.D(neighborReversed);
					originalEdges.I(neighbor, aB.m<string, string>(first, neighborText, 545, 512));
					originalEdges.I(neighborReversed, aB.m<string, string>(neighborReversedText, second, 439, 406));
					originalEdges.I(reversedEdge, string.Empty);
					originalEdges.I(edge, string.Empty);
				}
			}
			B /= 2;
			W.vI(U);
			W.vI(q);
			W.vI(X);
			W.vI(bio);
			W.vI(R);
			W.vI(bendConnectors);
			graph.vI(validEdge);
			return result;
		}

		/// <summary>
		/// Nodes for which this is true get no corner structure in t and no corner flow in k.
		/// </summary>
		private bool K(Ya node)
		{
			return r.uA(node) || r.uh(node);
		}

		/// <summary>
		/// Default cost source set by the constructor: every object costs 1 until a(YM) replaces
		/// it.
		/// </summary>
		private sealed class KHA : VW
		{
			public override int W(Object a)
			{
				return 1;
			}
		}

	}

	/// <summary>
	/// Holds an ordered edge list, an index that t treats specially when it is 0 or 2, and a cost
	/// b() that defaults to 10.
	/// </summary>
	internal sealed class CMP
	{

		public System.Nullable<int> b()
		{
			return shrinkedLength;
		}

		public void a(System.Nullable<int> i)
		{
			shrinkedLength = i;
		}

		public int a()
		{
			return surrogateIndex;
		}

		private int surrogateIndex;

		public void a(int v)
		{
			surrogateIndex = v;
		}

		public void a(YC node)
		{
			lstNodesPenetration.Add(node);
		}

		public YU C()
		{
			return lstNodesPenetration.f();
		}

		/// <summary>
		/// Example: five listed edges give 3; t subtracts this from the index to get a group's
		/// excess.
		/// </summary>
		public int S()
		{
			return lstNodesPenetration.o - 2;
		}

		private System.Nullable<int> shrinkedLength = (System.Nullable<int>) 10;

		public override string ToString()
		{
			string s = System.String.Empty;
			YU nodeCursor = C();
			while (nodeCursor.g)
			{
				s = UK.a<object, object, object>(s, nodeCursor.v, " ", 'ȋ', 522);
				nodeCursor.e();
			}
			return s = s + "=" + surrogateIndex + "[" + shrinkedLength + "]";
		}

		public CMP()
		{
			lstNodesPenetration = new YP();
		}

		private YP lstNodesPenetration;
	}
}
