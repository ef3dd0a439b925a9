/*
 * Turns the representation's graph into a separate compaction graph, then maps compacted grid
 * positions back into a layout. Z builds the compaction graph: nodes that nodeModel.D accepts get
 * four corner nodes in an OWS proxy, and the others get one node in a GWS. The ends of original
 * edges are mapped to compaction nodes, rings of paired connector edges run around each node, and
 * constraints tie edge nodes to corners. S(IEE, FZE) then scales one position per compaction node
 * by gridDistance to place nodes and edge ends. The nodeProxies, sourceNodes, targetNodes and
 * edgeOffsets maps link the two calls, so Z must run first.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class WWS
	{
		/// <summary>
		/// Gives the four corner nodes standing for one original node; Z reads them in the order R,
		/// V, F, K as corners 0 to 3, and the constraint code picks pairs of them by direction.
		/// </summary>
		internal interface YWS
		{
			KSE R();

			KSE K();

			KSE F();

			KSE V();
		}

		/// <summary>
		/// Proxy for a node that nodeModel.D rejects: every accessor returns the one compaction
		/// node, so corner-to-corner pairs collapse and CreateEdgePair returns null for them.
		/// </summary>
		internal class GWS : WWS.YWS
		{
			internal KSE node;

			internal GWS(KSE node)
			{
				this.node = node;
			}

			public virtual KSE R()
			{
				return node;
			}

			public virtual KSE K()
			{
				return node;
			}

			public virtual KSE F()
			{
				return node;
			}

			public virtual KSE V()
			{
				return node;
			}
		}

		/// <summary>
		/// Proxy with four distinct corners; S, T, P and L set corner0, corner1, corner2 and
		/// corner3, which R, V, F and K return. All four stay null until CreateNodeProxies sets
		/// them.
		/// </summary>
		internal class OWS : WWS.YWS
		{
			internal KSE corner0;

			internal KSE corner3;

			internal KSE corner2;

			internal KSE corner1;

			public OWS()
			{
			}

			internal virtual void S(KSE corner)
			{
				corner0 = corner;
			}

			internal virtual void L(KSE corner)
			{
				corner3 = corner;
			}

			internal virtual void P(KSE corner)
			{
				corner2 = corner;
			}

			internal virtual void T(KSE corner)
			{
				corner1 = corner;
			}

			public virtual KSE R()
			{
				return corner0;
			}

			public virtual KSE K()
			{
				return corner3;
			}

			public virtual KSE F()
			{
				return corner2;
			}

			public virtual KSE V()
			{
				return corner1;
			}
		}

		/// <summary>
		/// Shared by every instance and set only together with debug by the static S(bool); it is
		/// passed as the flag on each connector edge pair.
		/// </summary>
		private static int debugValue;

		/// <summary>
		/// When true at the start of Z a debug view is created, and S(IEE, FZE) fills it with a 20
		/// by 20 shape and an index label per compaction node.
		/// </summary>
		private static bool debug;

		protected Graph graph;

		protected KGS representation;

		protected HGS nodeModel;

		protected Graph compactionGraph;

		protected LQE debugView;

		protected EWS compaction;

		protected MBE faces;

		protected int gridDistance;

		private bool postProcess;

		protected IEE nodeProxies;

		protected XBE sourceNodes;

		protected XBE targetNodes;

		protected XBE edgeOffsets;

		protected int totalEdgeLength;

		/// <summary>
		/// Replaced in the constructor by nodeModel.V(); when false, S(IEE, FZE) moves edge ends
		/// onto node borders taken from the layout.
		/// </summary>
		protected bool centerNodes = true;

		/// <summary>
		/// Width and height of the compacted drawing in grid units; -1 until S(IEE, FZE) has run.
		/// </summary>
		protected int width = -1;

		protected int height = -1;

		/// <summary>
		/// gridDistance is checked before the node model is built because models 0 to 2 receive it;
		/// a value below 1 or an unknown model type throws ArgumentException.
		/// </summary>
		public WWS(KGS representation, short nodeModelType, int gridDistance)
		{
			this.graph = representation.Q();
			this.representation = representation;
			this.gridDistance = gridDistance;
			if (this.gridDistance < 1)
			{
				throw new ArgumentException("Invalid grid distance !");
			}
			this.nodeModel = this.S(nodeModelType);
			if (this.nodeModel == null)
			{
				throw new ArgumentException("Invalid node model !");
			}
			this.centerNodes = this.nodeModel.V();
		}

		/// <summary>
		/// Maps model types 0 to 4 to node models, passing gridDistance to the first three; any
		/// other value yields null, which the constructor rejects.
		/// </summary>
		protected virtual HGS S(short nodeModelType)
		{
			switch (nodeModelType)
			{
			case 0:
				return new BXS(this.gridDistance);
			case 1:
				return new TWS(this.gridDistance);
			case 2:
				return new UGS(this.gridDistance);
			case 3:
				return new OGS();
			case 4:
				return new XWS();
			default:
				return null;
			}
		}

		/// <summary>
		/// Static switch for all instances; it has to be on before Z for the debug view to exist,
		/// since S(IEE, FZE) writes into that view whenever debug is set.
		/// </summary>
		public static void S(bool enabled)
		{
			if (enabled)
			{
				WWS.debugValue = 1;
				WWS.debug = true;
				return;
			}
			WWS.debugValue = 0;
			WWS.debug = false;
		}

		public virtual bool I()
		{
			return this.postProcess;
		}

		/// <summary>
		/// When enabled, S(IEE, FZE) runs MergeZeroLengthEdges after placing nodes and before
		/// computing edge end points.
		/// </summary>
		public virtual void P(bool enabled)
		{
			this.postProcess = enabled;
		}

		/// <summary>
		/// Null until Z has run.
		/// </summary>
		public virtual EWS F()
		{
			return this.compaction;
		}

		public virtual MBE V()
		{
			return this.faces;
		}

		/// <summary>
		/// The steps depend on their order: proxies before edge nodes (CreateEdgeNode reads
		/// proxies), both before constraint copying and the boundary rings, faces before
		/// AdjustFaceDirections and the outer-face choice, and zero offsets before J, which may
		/// overwrite them.
		/// </summary>
		public virtual void Z()
		{
			this.nodeModel.F(this.representation);
			// Per original node, the last connector created for it, or the closing connector for
			// an edgeless node (null when the pair collapsed); used later to find each cornered
			// node's compaction face.
			IEE firstEdges = this.graph.XS();
			ZSC outerFace = this.representation.H();
			ABE outerFaceEdge = outerFace.S().PE;
			// Weight given to both edges of every connector pair.
			double edgeWeight = 30d;
			// Maps each original edge to its compaction segment; the pairing loop and the
			// outer-face lookup read it.
			XBE edgeMap = this.graph.BC();
			this.compactionGraph = new Graph();
			if (WWS.debug)
			{
				this.debugView = new LQE();
			}
			this.compaction = new EWS(this.compactionGraph);
			this.nodeProxies = this.graph.XS();
			// nodeProxies must be filled before CreateEdgeNodes, CopyConstraints and the ring
			// loop, which all look proxies up.
			this.CreateNodeProxies();
			this.sourceNodes = this.graph.BC();
			this.targetNodes = this.graph.BC();
			this.CreateEdgeNodes();
			// The compaction object receives the copied constraints through its KGS side, with
			// endpoints moved onto corner nodes.
			this.CopyConstraints(this.representation, (KGS)this.compaction);
			// Indexed by edge.U; edges whose entry is true have their segment passed to
			// compaction.P.
			bool[] marked = this.representation.BE();
			HDC.T(this, 3, "-----> Create edges for nodes:");
			REE nodes = this.graph.IS();
			while (nodes.O)
			{
				YBE cursor = null;
				KSE node = nodes.RE;
				KSE[] corners = new KSE[4];
				// corners holds corner0, corner1, corner2 and corner3 in that order; for a GWS
				// proxy all four are the same node.
				WWS.YWS proxy = (WWS.YWS)this.nodeProxies.Q(node);
				corners[0] = proxy.R();
				corners[1] = proxy.V();
				corners[2] = proxy.F();
				corners[3] = proxy.K();
				// The ring starts at the edge S(node) picks; null for an edgeless node, which then
				// only gets corner-to-corner pairs.
				ABE firstEdge = this.S(node);
				if (firstEdge != null)
				{
					cursor = node.JE(firstEdge);
				}
				ABE edge = firstEdge;
				// Each side chains connectors from its starting corner through the edge nodes of
				// that side's edges to the next corner. Example: two edges on side 0 with edge
				// nodes e1 and e2 give pairs corner0 to e1, e1 to e2, and e2 to corner1.
				for (int side = 0; side < 4; side++)
				{
					bool sameSide = firstEdge != null;
					KSE previous = corners[side];
					int flag = WWS.debugValue;
					while (sameSide)
					{
						// An edge on another side ends this side's run; edge keeps it so the next
						// side starts with it.
						if (this.representation.M(edge) != side)
						{
							sameSide = false;
							continue;
						}
						KSE source = (KSE)this.sourceNodes.Q(edge);
						KSE target = (KSE)this.targetNodes.Q(edge);
						// Returns the backward edge of the pair, or null when previous equals
						// source, as with a GWS proxy whose single node is also the edge node.
						ABE connector = this.CreateEdgePair(node, previous, source, side, edgeWeight, flag);
						firstEdges.H(node, connector);
						previous = (KSE)this.sourceNodes.Q(edge);
						// Segment from this end's node to the far end's node, standing for the
						// original edge in the compaction graph.
						ABE segment = this.compactionGraph.ZE(source, target);
						if (marked[edge.U])
						{
							this.compaction.P(segment);
						}
						this.compaction.S(segment, this.representation.L(edge));
						this.compaction.S(segment, 1d);
						// Either the representation's F value with a floor of 1, or 1: an F value
						// of 0 gives 1, and 3 gives 3.
						if (this.representation.O(edge))
						{
							this.compaction.S(segment, Math.Max(this.representation.F(edge), 1));
						}
						else
						{
							this.compaction.S(segment, 1);
						}
						this.compaction.R(segment, this.representation.CE(edge));
						this.compaction.T(segment, this.representation.W(edge));
						edgeMap.H(edge, segment);
						// Steps cyclically to the next edge at node; reaching firstEdge again ends
						// the walk.
						cursor.LE();
						edge = cursor.PE;
						if (edge == firstEdge)
						{
							sameSide = false;
						}
					}
					// Side 3 closes the ring back to corner0; only an edgeless node records this
					// closing edge in firstEdges.
					if (side == 3)
					{
						ABE closingEdge = this.CreateEdgePair(node, previous, corners[0], 3, edgeWeight, WWS.debugValue);
						if (firstEdge == null)
						{
							firstEdges.H(node, closingEdge);
						}
					}
					else
					{
						this.CreateEdgePair(node, previous, corners[side + 1], side, edgeWeight, WWS.debugValue);
					}
				}
				nodes.G();
			}
			// The U comparison lets through only edges whose target index is below their source
			// index, and each one's segment is paired with the segment of the edge from
			// representation.D.
			YBE edges = this.graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (edge.G.U < edge.O.U)
				{
					ABE reverse = this.representation.D(edge);
					this.compaction.S((ABE)edgeMap.Q(edge), (ABE)edgeMap.Q(reverse));
				}
				edges.G();
			}
			HDC.T(this, 3, "Create Faces:");
			// Faces must exist before AdjustFaceDirections iterates them and before the outer face
			// is chosen from the segment of outerFaceEdge.
			this.compaction.K();
			this.AdjustFaceDirections();
			ABE outerEdge = (ABE)edgeMap.Q(outerFaceEdge);
			this.compaction.S(this.compaction.U(outerEdge));
			this.faces = new MBE();
			REE nodeCursor = this.graph.IS();
			// Collects, for every cornered node, the compaction face holding its firstEdges
			// connector.
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				if (this.nodeModel.D(node))
				{
					ABE firstEdge = (ABE)firstEdges.Q(node);
					ZSC face = this.compaction.U(firstEdge);
					this.faces.M(face);
				}
				nodeCursor.G();
			}
			this.AddNodeSizeConstraints();
			// Edges whose two ends both pass compaction.F and which fail compaction.O get the
			// value 0.
			YBE compactionEdges = this.compactionGraph.ZS();
			while (compactionEdges.O)
			{
				ABE edge = compactionEdges.PE;
				if (this.compaction.F(edge.O) && this.compaction.F(edge.G) && !this.compaction.O(edge))
				{
					this.compaction.S(edge, 0);
				}
				compactionEdges.G();
			}
			HDC.T(this, 3, "-----> Center Edges:");
			// Every original edge starts with offset 0; CenterEdges replaces these, while
			// AddSideOrderConstraints leaves them.
			this.edgeOffsets = this.graph.BC();
			YBE allEdges = this.graph.ZS();
			while (allEdges.O)
			{
				this.edgeOffsets.O(allEdges.PE, 0d);
				allEdges.G();
			}
			this.J();
			// The local maps are passed to graph.SC and graph.EC after their last use.
			this.graph.SC(edgeMap);
			this.graph.EC(firstEdges);
		}

		/// <summary>
		/// Adds each constraint of source to target after ConvertConstraint has moved its endpoints
		/// onto proxy corners.
		/// </summary>
		private void CopyConstraints(KGS source, KGS target)
		{
			JU constraints = source.I();
			while (constraints.O)
			{
				CGS constraint = (CGS)constraints.SE;
				target.S(this.ConvertConstraint(constraint));
				constraints.G();
			}
		}

		/// <summary>
		/// Picks corners by direction: bdc joins source corner3 to target corner0, bda joins source
		/// corner0 to target corner3, bdb joins source corner1 to target corner0, and any other
		/// direction joins source corner0 to target corner1. The T and S values and the direction
		/// are passed on as they are.
		/// </summary>
		private CGS ConvertConstraint(CGS constraint)
		{
			KSE source = constraint.R();
			KSE target = constraint.P();
			CGS converted;
			WWS.YWS sourceProxy = (WWS.YWS)this.nodeProxies.Q(source);
			WWS.YWS targetProxy = (WWS.YWS)this.nodeProxies.Q(target);
			SGS direction = constraint.L();
			if (direction == SGS.bdc)
			{
				converted = new CGS(sourceProxy.K(), targetProxy.R(), constraint.T(), constraint.S(), direction);
			}
			else if (direction == SGS.bda)
			{
				converted = new CGS(sourceProxy.R(), targetProxy.K(), constraint.T(), constraint.S(), direction);
			}
			else if (direction == SGS.bdb)
			{
				converted = new CGS(sourceProxy.V(), targetProxy.R(), constraint.T(), constraint.S(), direction);
			}
			else
			{
				converted = new CGS(sourceProxy.R(), targetProxy.V(), constraint.T(), constraint.S(), direction);
			}
			return converted;
		}

		/// <summary>
		/// nodeModel.Q() chooses between CenterEdges, which sets edge offsets and corner distances,
		/// and plain ordering constraints along each side.
		/// </summary>
		protected virtual void J()
		{
			if (this.nodeModel.Q())
			{
				this.CenterEdges();
				return;
			}
			this.AddSideOrderConstraints();
		}

		/// <summary>
		/// Corner nodes are created in order 0 to 3, and each is passed to compaction.P. A single
		/// node is passed to compaction.I when R or Z holds, twice when both do, and to
		/// compaction.BE when F holds.
		/// </summary>
		private void CreateNodeProxies()
		{
			REE nodes = this.graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (this.nodeModel.D(node))
				{
					WWS.OWS proxy = new WWS.OWS();
					KSE corner0 = this.compactionGraph.IE();
					this.compaction.P(corner0);
					proxy.S(corner0);
					KSE corner1 = this.compactionGraph.IE();
					this.compaction.P(corner1);
					proxy.T(corner1);
					KSE corner2 = this.compactionGraph.IE();
					this.compaction.P(corner2);
					proxy.P(corner2);
					KSE corner3 = this.compactionGraph.IE();
					this.compaction.P(corner3);
					proxy.L(corner3);
					this.nodeProxies.H(node, proxy);
				}
				else
				{
					KSE single = this.compactionGraph.IE();
					if (this.representation.R(node))
					{
						this.compaction.I(single);
					}
					if (this.representation.F(node))
					{
						this.compaction.BE(single);
					}
					if (this.representation.Z(node))
					{
						this.compaction.I(single);
					}
					this.nodeProxies.H(node, new WWS.GWS(single));
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Chooses the edge where a node's walk starts; usedSides requires each side value from
		/// representation.M to lie in 0 to 3.
		/// </summary>
		protected virtual ABE S(KSE node)
		{
			if (node.VE == 0)
			{
				return null;
			}
			short[] usedSides = new short[4];
			int firstSide = 4;
			ABE edge = null;
			YBE cursor = node.JE();
			while (cursor.O)
			{
				edge = cursor.PE;
				int side = this.representation.M(edge);
				usedSides[side] = 1;
				if (side < firstSide)
				{
					firstSide = side;
				}
				cursor.G();
			}
			// With edges on several sides, the cyclic search first passes an edge off firstSide
			// and then returns the next edge on firstSide, which opens that side's run. Example:
			// sides 1, 0, 0, 2 in cyclic order with firstSide 0 return the first side-0 edge.
			if (usedSides[0] + usedSides[1] + usedSides[2] + usedSides[3] != 1)
			{
				YBE circular = node.JE();
				bool searching = true;
				while (searching)
				{
					edge = circular.PE;
					if (this.representation.M(edge) != firstSide)
					{
						searching = false;
					}
					circular.LE();
				}
				searching = true;
				while (searching)
				{
					edge = circular.PE;
					if (this.representation.M(edge) == firstSide)
					{
						searching = false;
					}
					circular.LE();
				}
				return edge;
			}
			// With every edge on one side, the walk returns the first edge for which
			// representation.V gives 4.
			bool looking = true;
			YBE edgeCursor = node.JE();
			while (looking)
			{
				edge = edgeCursor.PE;
				if (this.representation.V(edge) == 4)
				{
					looking = false;
				}
				edgeCursor.LE();
			}
			return edge;
		}

		/// <summary>
		/// Adds a from-to and a to-from compaction edge, each carrying a direction string for the
		/// side, the weight and the flag, and links them through compaction.S. Returns the to-from
		/// edge, or null without creating anything when both ends are the same node.
		/// </summary>
		private ABE CreateEdgePair(KSE node, KSE from, KSE to, int side, double weight, int flag)
		{
			if (from.Equals(to))
			{
				return null;
			}
			SGS forward = SGS.S(side).L();
			SGS backward = SGS.S(side).V();
			ABE first = this.compactionGraph.ZE(from, to);
			this.compaction.S(first, forward.ToString());
			this.compaction.S(first, weight);
			this.compaction.S(first, flag);
			// When to already has edges, the back edge is created with the ZE overload, using the
			// adjacent edge after the first as reference together with EEE.S and EEE.P; otherwise
			// the two-argument ZE is used.
			YBE cursor = to.JE();
			ABE second;
			if (cursor.O)
			{
				cursor.G();
				ABE reference = cursor.PE;
				second = this.compactionGraph.ZE(to, reference, from, (ABE)null, EEE.S, EEE.P);
			}
			else
			{
				second = this.compactionGraph.ZE(to, from);
			}
			this.compaction.S(second, backward.ToString());
			this.compaction.S(second, weight);
			this.compaction.S(second, flag);
			this.compaction.S(first, second);
			return second;
		}

		/// <summary>
		/// Gives each edge a node at its own end, walking each node's edges from S(node) and
		/// stepping with representation.M().Q once per edge counted by EE. The second loop then
		/// sets each edge's targetNodes entry from the sourceNodes entry of the edge from
		/// representation.D, so sourceNodes must be complete first.
		/// </summary>
		private void CreateEdgeNodes()
		{
			REE nodes = this.graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				int[] sideCounts = this.representation.EE(node);
				ABE edge = this.S(node);
				for (int side = 0; side < 4; side++)
				{
					for (int i = 0; i < sideCounts[side]; i++)
					{
						KSE edgeNode = this.CreateEdgeNode(edge);
						this.sourceNodes.H(edge, edgeNode);
						edge = this.representation.M().Q(edge);
					}
				}
				nodes.G();
			}
			YBE edges = this.graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				ABE reverse = this.representation.D(edge);
				this.targetNodes.H(edge, this.sourceNodes.Q(reverse));
				this.targetNodes.H(reverse, this.sourceNodes.Q(edge));
				edges.G();
			}
		}

		/// <summary>
		/// A cornered node gets a fresh node per edge, flagged with compaction.D; otherwise all
		/// edges of the node share its single proxy node.
		/// </summary>
		private KSE CreateEdgeNode(ABE edge)
		{
			KSE edgeNode;
			if (this.nodeModel.D(edge.O))
			{
				edgeNode = this.compactionGraph.IE();
				this.compaction.D(edgeNode);
			}
			else
			{
				WWS.YWS proxy = (WWS.YWS)this.nodeProxies.Q(edge.O);
				edgeNode = proxy.R();
			}
			return edgeNode;
		}

		/// <summary>
		/// Ties corner0 to corner2 of each cornered node twice: in bdb with nodeModel.H and in bdc
		/// with nodeModel.U. The fourth value is 0 when nodeModel.J holds and 1 otherwise.
		/// </summary>
		private void AddNodeSizeConstraints()
		{
			REE nodes = this.graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (this.nodeModel.D(node))
				{
					WWS.YWS proxy = (WWS.YWS)this.nodeProxies.Q(node);
					KSE topLeft = proxy.R();
					KSE bottomRight = proxy.F();
					int fixedSize = this.nodeModel.J(node) ? 0 : 1;
					CGS horizontal = new CGS(topLeft, bottomRight, this.nodeModel.H(node), fixedSize, SGS.bdb);
					this.compaction.S(horizontal);
					CGS vertical = new CGS(topLeft, bottomRight, this.nodeModel.U(node), fixedSize, SGS.bdc);
					this.compaction.S(vertical);
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Rewrites each face edge's value from compaction.M relative to the direction of the edge
		/// before it. The walk starts at the face's second edge, with the first edge as
		/// predecessor, and stops on reaching the second edge again, so each edge is handled once
		/// in order around the face.
		/// </summary>
		private void AdjustFaceDirections()
		{
			QSC faceCursor = this.compaction.J();
			while (faceCursor.O)
			{
				ZSC face = faceCursor.FE();
				YBE cursor = face.S();
				ABE previous = cursor.PE;
				cursor.G();
				ABE first = cursor.PE;
				do
				{
					ABE edge = cursor.PE;
					SGS previousDirection = this.compaction.SE(previous).T();
					int turn = previousDirection.P();
					int direction = this.compaction.M(edge);
					this.compaction.P(edge, SGS.S(direction - turn).P());
					previous = edge;
					cursor.LE();
				}
				while (cursor.PE != first);
				faceCursor.G();
			}
		}

		/// <summary>
		/// For each side of a cornered node that has edges, orders them as firstHalf, middle edge,
		/// secondHalf. Consecutive edge nodes are chained with value 1, 1 constraints whose
		/// direction is '&gt;' when side.F() holds and '_' otherwise. Example: edges a, m, b give
		/// constraints a to m and m to b.
		/// </summary>
		private void AddSideOrderConstraints()
		{
			HDC.T(this, 1, "Do not center edges !");
			REE nodes = this.graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (this.nodeModel.D(node))
				{
					int[][] edgeCounts = this.representation.L(node);
					for (int sideIndex = 0; sideIndex < 4; sideIndex++)
					{
						SGS side = SGS.S(sideIndex);
						int[] counts = edgeCounts[sideIndex];
						int count = counts[0] + counts[1] + counts[2];
						if (count == 0)
						{
							continue;
						}
						UBE firstHalf = new UBE();
						UBE secondHalf = new UBE();
						ABE middleEdge = this.S(node, side, firstHalf, secondHalf, counts);
						UBE sideEdges = new UBE();
						sideEdges.D((JU)firstHalf.DS());
						sideEdges.M(middleEdge);
						sideEdges.D((JU)secondHalf.DS());
						char direction = side.F() ? '>' : '_';
						ABE current = null;
						YBE cursor = sideEdges.DS();
						while (cursor.O)
						{
							ABE previous = current;
							current = cursor.PE;
							if (previous != null)
							{
								KSE previousNode = (KSE)this.sourceNodes.Q(previous);
								KSE currentNode = (KSE)this.sourceNodes.Q(current);
								CGS constraint = new CGS(previousNode, currentNode, 1, 1, SGS.S(direction));
								this.compaction.S(constraint);
							}
							cursor.G();
						}
					}
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Spreads each side's edges over grid slots around a middle edge, adding constraints from
		/// edge nodes to corners and writing offsets into edgeOffsets.
		/// </summary>
		private void CenterEdges()
		{
			OBE portConstraints = this.representation.Q().RE(NUS.F);
			OBE insetData = this.representation.Q().RE(JWS.bgs);
			bool usePortConstraints = this.nodeModel is BXS && portConstraints != null;
			REE nodes = this.graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (this.nodeModel.D(node))
				{
					WWS.YWS proxy = (WWS.YWS)this.nodeProxies.Q(node);
					int[][] edgeCounts = this.representation.L(node);
					for (int sideIndex = 0; sideIndex < 4; sideIndex++)
					{
						SGS side = SGS.S(sideIndex);
						int[] counts = edgeCounts[sideIndex];
						int count = counts[0] + counts[1] + counts[2];
						if (count == 0)
						{
							continue;
						}
						UBE firstHalf = new UBE();
						UBE secondHalf = new UBE();
						ABE middleEdge = this.S(node, side, firstHalf, secondHalf, counts);
						secondHalf.WE();
						int length = 0;
						int offset = 0;
						if (side.F())
						{
							offset = this.nodeModel.O(node);
							length = this.nodeModel.H(node);
						}
						if (side.S())
						{
							offset = this.nodeModel.G(node);
							length = this.nodeModel.U(node);
						}
						// Example: offset 3 with resolution 2 gives slots = ceil(1.5) = 2.
						int resolution = MAC.S(this.nodeModel.I());
						int slots = MAC.S(Math.Ceiling((double)offset / (double)resolution));
						int firstInset = offset;
						int secondInset = offset;
						int firstSlots = slots;
						int secondSlots = slots;
						// Insets widen the reserved margins in units of gridDistance / resolution.
						// With gridDistance 10 and resolution 2 the unit is 5, so an inset of 12
						// adds floor(2.4) = 2, and both slot counts are then recomputed from the
						// widened values.
						if (insetData != null && this.representation.R(node))
						{
							JWS.DWS insets = (JWS.DWS)insetData.Q(node);
							if (insets != null)
							{
								double unit = (double)this.gridDistance / (double)resolution;
								if (side.F())
								{
									firstInset += MAC.S(Math.Floor(insets.L() / unit));
									secondInset += MAC.S(Math.Floor(insets.P() / unit));
								}
								else if (side.S())
								{
									firstInset += MAC.S(Math.Floor(insets.S() / unit));
									secondInset += MAC.S(Math.Floor(insets.V() / unit));
								}
							}
							firstSlots = MAC.S(Math.Ceiling((double)firstInset / (double)resolution));
							secondSlots = MAC.S(Math.Ceiling((double)secondInset / (double)resolution));
						}
						// First slot for the spread edges is half of what the side length leaves
						// after both margins, and never below 0: length 8 with 2 slots on each
						// side gives 2.
						int start = Math.Max(0, MAC.S(Math.Floor((length - firstSlots - secondSlots) * 0.5)));
						// start is passed as the number of grid slots and firstSlots as the first
						// position; the summed insets matter only when start is 0.
						this.DistributeEdges(firstHalf, proxy, length, start, resolution, secondInset + firstInset, firstSlots, true);
						if (middleEdge != null)
						{
							// Port constraints apply only with a BXS model and an entry for this
							// node.
							if (usePortConstraints && portConstraints.Q(node) != null)
							{
								ZDE constraintData = (ZDE)portConstraints.Q(node);
								AHE portConstraint = constraintData.Q;
								// leading is true for bda and bdb, after the side is replaced by
								// side.T() when representation.Q(middleEdge) holds.
								SGS middleSide = this.representation.Q(middleEdge) ? side.T() : side;
								bool leading = middleSide == SGS.bda || middleSide == SGS.bdb;
								// Example with start 2 and slots 2: both distances begin at 4.
								// With neither TE nor RE, a leading side gets 0 before and 8
								// after, and other sides the reverse; with TE but not RE the roles
								// swap; with RE both stay 4.
								int before = start + slots;
								int after = start + slots;
								if (!portConstraint.TE && !portConstraint.RE)
								{
									before = leading ? 0 : 2 * before;
									after = leading ? 2 * after : 0;
								}
								else if (portConstraint.TE && !portConstraint.RE)
								{
									before = leading ? 2 * before : 0;
									after = leading ? 0 : 2 * after;
								}
								this.AddEdgeNodeConstraints(middleEdge, proxy, before, after);
							}
							else
							{
								this.AddEdgeNodeConstraints(middleEdge, proxy, start + firstSlots, start + secondSlots);
							}
						}
						this.DistributeEdges(secondHalf, proxy, length, start, resolution, secondInset + firstInset, firstSlots, false);
					}
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Splits the edges into gridSlots + 1 groups whose sizes sum to the edge count: ceil(n /
		/// gridSlots) per inner group, about half that at each end, then one less in each of the
		/// first surplus groups. Example: 5 edges over 2 slots give perGroup 3, surplus 1, sizes 2,
		/// 3, 1 and then 1, 3, 1, with spacing resolution / 3.
		/// </summary>
		private void DistributeEdges(UBE edges, WWS.YWS proxy, int length, int gridSlots, int resolution, int insets, int firstSlot, bool forward)
		{
			int edgeCount = edges.Count;
			if (edgeCount == 0)
			{
				return;
			}
			int direction = forward ? 1 : -1;
			int[] groupSizes = new int[gridSlots + 1];
			double spacing = 1d;
			if (gridSlots > 0)
			{
				int perGroup = MAC.S(Math.Ceiling((double)edgeCount / (double)gridSlots));
				int surplus = perGroup * gridSlots - edgeCount;
				groupSizes[0] = MAC.S(Math.Ceiling(perGroup * 0.5));
				groupSizes[gridSlots] = MAC.S(Math.Floor(perGroup * 0.5));
				for (int i = 1; i < gridSlots; i++)
				{
					groupSizes[i] = perGroup;
				}
				for (int i = 0; i < surplus; i++)
				{
					groupSizes[i]--;
				}
				spacing = (double)resolution / (double)perGroup;
			}
			else
			{
				// With no slots, every edge goes into one group spread over the side length less
				// the insets. Example: length 4, resolution 2, insets 2 and 3 edges give spacing
				// (8 - 2) / 6 = 1; length 0 gives spacing 0.
				groupSizes[0] = edgeCount;
				if (length != 0)
				{
					spacing = (length * resolution - insets) / (edgeCount * 2d);
				}
				else
				{
					spacing = 0d;
				}
			}
			YBE cursor = edges.DS();
			int end = firstSlot + gridSlots;
			for (int group = 0; group < groupSizes.Length; group++)
			{
				double offset = 0d;
				// Group 0 starts at offset 0 and inner groups at minus half their span. The last
				// group always starts at minus its full size times spacing, so with no slots, 3
				// edges at spacing 1 get -3, -2, -1.
				if (group > 0)
				{
					offset = -MAC.S(Math.Ceiling((groupSizes[group] - 1) / 2d)) * spacing;
				}
				if (group == groupSizes.Length - 1)
				{
					offset = -groupSizes[group] * spacing;
				}
				for (int i = 0; i < groupSizes[group]; i++)
				{
					ABE edge = cursor.PE;
					// Forward groups sit at firstSlot + group and backward ones at firstSlot + 2 *
					// gridSlots - group, so firstSlot 2 and gridSlots 2 put backward group 0 at 6;
					// the after distance is length minus that position.
					int position = end - direction * (gridSlots - group);
					this.AddEdgeNodeConstraints(edge, proxy, position, length - position);
					cursor.G();
					// The offset is multiplied by direction and written for both the edge and the
					// edge from representation.D.
					this.edgeOffsets.O(edge, direction * offset);
					this.edgeOffsets.O(this.representation.D(edge), direction * offset);
					offset += spacing;
				}
			}
		}

		/// <summary>
		/// Places the edge's own end node between two corners, using before and after as the
		/// values. bdd uses corner0 and corner3 in bdc, bdb uses corner1 and corner2 in bdc, bda
		/// uses corner0 and corner1 in bdb, and bdc uses corner3 and corner2 in bdb. When several
		/// tests pass, the last one wins.
		/// </summary>
		private void AddEdgeNodeConstraints(ABE edge, WWS.YWS proxy, int before, int after)
		{
			CGS first = null;
			CGS second = null;
			KSE edgeNode = (KSE)this.sourceNodes.Q(edge);
			SGS side = this.representation.SE(edge);
			if (side.P(SGS.bdd))
			{
				first = new CGS(proxy.R(), edgeNode, before, 1, SGS.bdc);
				second = new CGS(edgeNode, proxy.K(), after, 1, SGS.bdc);
			}
			if (side.P(SGS.bdb))
			{
				first = new CGS(proxy.V(), edgeNode, before, 1, SGS.bdc);
				second = new CGS(edgeNode, proxy.F(), after, 1, SGS.bdc);
			}
			if (side.P(SGS.bda))
			{
				first = new CGS(proxy.R(), edgeNode, before, 1, SGS.bdb);
				second = new CGS(edgeNode, proxy.V(), after, 1, SGS.bdb);
			}
			if (side.P(SGS.bdc))
			{
				first = new CGS(proxy.K(), edgeNode, before, 1, SGS.bdb);
				second = new CGS(edgeNode, proxy.F(), after, 1, SGS.bdb);
			}
			this.compaction.S(first);
			this.compaction.S(second);
		}

		/// <summary>
		/// Splits one side's edges in walk order from S(node): the first counts[2] go to leading,
		/// the next becomes the middle edge when counts[1] is 1, and the rest go to trailing.
		/// Example: counts 2, 1, 1 put one edge in leading, one in the middle and two in trailing.
		/// </summary>
		protected virtual ABE S(KSE node, SGS side, UBE firstHalf, UBE secondHalf, int[] counts)
		{
			firstHalf.Clear();
			secondHalf.Clear();
			ABE middleEdge = null;
			YBE cursor = node.JE(this.S(node));
			int found = 0;
			int total = counts[0] + counts[1] + counts[2];
			if (total == 0)
			{
				return null;
			}
			UBE leading = new UBE();
			UBE trailing = new UBE();
			while (found < total)
			{
				ABE edge = cursor.PE;
				if (this.representation.SE(edge).P(side))
				{
					if (found < counts[2])
					{
						leading.M(edge);
					}
					else if (found == counts[2] && counts[1] == 1)
					{
						middleEdge = edge;
					}
					else
					{
						trailing.M(edge);
					}
					found++;
				}
				cursor.LE();
			}
			// For bdd and bdc, both lists pass through WE and swap roles, so the trailing edges
			// fill firstHalf.
			if (side.P(SGS.bdd) || side.P(SGS.bdc))
			{
				leading.WE();
				trailing.WE();
				firstHalf.D((JU)trailing.DS());
				secondHalf.D((JU)leading.DS());
			}
			else
			{
				firstHalf.D((JU)leading.DS());
				secondHalf.D((JU)trailing.DS());
			}
			// Without a middle edge, one is taken from the larger half, or from secondHalf on a
			// tie.
			if (middleEdge == null)
			{
				if (firstHalf.Count > secondHalf.Count)
				{
					middleEdge = firstHalf.HS();
					firstHalf.ME(firstHalf.TE);
				}
				else
				{
					middleEdge = secondHalf.JS();
					secondHalf.ME(secondHalf.LE);
				}
			}
			return middleEdge;
		}

		/// <summary>
		/// Reads one RY per compaction node from positions. The bounding box gives width and height
		/// in grid units, nodes are sized and centred in their corner box, and edge ends are set
		/// from their end nodes plus scaled offsets.
		/// </summary>
		public virtual void S(IEE positions, FZE layout)
		{
			HDC.T(this, "Grid: " + this.gridDistance);
			double scaleX = this.gridDistance;
			double scaleY = this.gridDistance;
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			REE compactionNodes = this.compactionGraph.IS();
			while (compactionNodes.O)
			{
				KSE node = compactionNodes.RE;
				RY position = (RY)positions.Q(node);
				// Coordinates pass through MAC.S before the minimum and maximum are taken.
				minX = Math.Min(minX, MAC.S(position.T));
				maxX = Math.Max(maxX, MAC.S(position.T));
				minY = Math.Min(minY, MAC.S(position.R));
				maxY = Math.Max(maxY, MAC.S(position.R));
				compactionNodes.G();
			}
			this.width = maxX - minX;
			this.height = maxY - minY;
			this.totalEdgeLength = 0;
			YBE edges = this.graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				RY sourcePosition = (RY)positions.Q(this.sourceNodes.Q(edge));
				RY targetPosition = (RY)positions.Q(this.targetNodes.Q(edge));
				// Only bdb edges (along T) and bdc edges (along R) count: a source at T 2 and a
				// target at T 5 add 3.
				if (this.representation.SE(edge).P(SGS.bdb))
				{
					this.totalEdgeLength = (int)(this.totalEdgeLength + (targetPosition.T - sourcePosition.T));
				}
				if (this.representation.SE(edge).P(SGS.bdc))
				{
					this.totalEdgeLength = (int)(this.totalEdgeLength + (targetPosition.R - sourcePosition.R));
				}
				edges.G();
			}
			if (WWS.debug)
			{
				IEE labels = this.compactionGraph.XS();
				REE debugNodes = this.compactionGraph.IS();
				while (debugNodes.O)
				{
					KSE node = debugNodes.RE;
					RY position = (RY)positions.Q(node);
					RY scaled = new RY(position.T * scaleX, position.R * scaleY);
					VQE shape = new VQE();
					shape.Z(20d, 20d);
					shape.Q(scaled.T, scaled.R);
					this.debugView.IP(node, shape);
					labels.H(node, string.Empty + node.U);
					debugNodes.G();
				}
				this.compactionGraph.EC(labels);
			}
			HDC.T(this, 3, "Merging nodes:");
			REE nodes = this.graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				WWS.YWS proxy = (WWS.YWS)this.nodeProxies.Q(node);
				RY topLeft = (RY)positions.Q(proxy.R());
				RY bottomRight = (RY)positions.Q(proxy.F());
				// A GWS proxy has one node for every corner, so its box has size 0.
				double nodeWidth = (bottomRight.T - topLeft.T) * scaleX;
				double nodeHeight = (bottomRight.R - topLeft.R) * scaleY;
				if (!this.representation.R(node))
				{
					layout.TN(node, 0d, 0d);
				}
				if (this.centerNodes)
				{
					layout.TN(node, new LY(nodeWidth + scaleX / 2d, nodeHeight + scaleY / 2d));
				}
				LY size = layout.NN(node);
				double sizeWidth = size.HE;
				double sizeHeight = size.UE;
				// Example with grid 10, corner0 at (2, 1) and corner2 at (5, 3), when NN returns
				// the size just set: the box is 30 by 20, the size 35 by 25, and the node lands at
				// (17.5, 7.5), centred on the box.
				double x = topLeft.T * scaleX + (nodeWidth - sizeWidth) / 2d;
				double y = topLeft.R * scaleY + (nodeHeight - sizeHeight) / 2d;
				layout.RN(node, new RY(x, y));
				nodes.G();
			}
			if (this.postProcess)
			{
				// Runs after node placement, whose coordinates HasZeroLength compares, and before
				// the edge loop, which reads the maps it rewrites.
				this.MergeZeroLengthEdges(layout);
			}
			YBE graphEdges = this.graph.ZS();
			while (graphEdges.O)
			{
				ABE edge = graphEdges.PE;
				KSE source = edge.O;
				KSE target = edge.G;
				double offsetX = 0d;
				double offsetY = 0d;
				if (this.representation.SE(edge).F())
				{
					// Offsets are in slot units: -1 with grid 10 and nodeModel.I() of 2 becomes
					// -5.
					offsetX = this.edgeOffsets.D(edge) * this.gridDistance / this.nodeModel.I();
				}
				else
				{
					offsetY = this.edgeOffsets.D(edge) * this.gridDistance / this.nodeModel.I();
				}
				RY sourceGridPosition = (RY)positions.Q(this.sourceNodes.Q(edge));
				RY sourcePoint = new RY(sourceGridPosition.T * scaleX + offsetX, sourceGridPosition.R * scaleY + offsetY);
				RY targetGridPosition = (RY)positions.Q(this.targetNodes.Q(edge));
				RY targetPoint = new RY(targetGridPosition.T * scaleX + offsetX, targetGridPosition.R * scaleY + offsetY);
				// Without centred nodes, the coordinate across the side is replaced by the node
				// border from the layout, while the other coordinate stays from the grid.
				if (!this.centerNodes)
				{
					if (this.representation.SE(edge).P(SGS.bdd))
					{
						sourcePoint = new RY(layout.XC(source), sourcePoint.R);
						targetPoint = new RY(layout.XC(target) + layout.SN(target), targetPoint.R);
					}
					if (this.representation.SE(edge).P(SGS.bdb))
					{
						sourcePoint = new RY(layout.XC(source) + layout.SN(source), sourcePoint.R);
						targetPoint = new RY(layout.XC(target), targetPoint.R);
					}
					if (this.representation.SE(edge).P(SGS.bda))
					{
						sourcePoint = new RY(sourcePoint.T, layout.BN(source));
						targetPoint = new RY(targetPoint.T, layout.BN(target) + layout.CN(target));
					}
					if (this.representation.SE(edge).P(SGS.bdc))
					{
						sourcePoint = new RY(sourcePoint.T, layout.BN(source) + layout.CN(source));
						targetPoint = new RY(targetPoint.T, layout.BN(target));
					}
				}
				// Where representation.R holds, the point becomes the edge's end point through GN
				// or WN; otherwise the end node itself is moved to it with LN.
				if (this.representation.R(source))
				{
					layout.GN(edge, sourcePoint);
				}
				else
				{
					layout.LN(source, sourcePoint);
				}
				if (this.representation.R(target))
				{
					layout.WN(edge, targetPoint);
				}
				else
				{
					layout.LN(target, targetPoint);
				}
				graphEdges.G();
			}
			// The maps built in Z are passed to graph.EC and graph.SC after their last use,
			// followed by nodeModel.M().
			this.graph.EC(this.nodeProxies);
			this.graph.SC(this.edgeOffsets);
			this.graph.SC(this.sourceNodes);
			this.graph.SC(this.targetNodes);
			this.nodeModel.M();
		}

		/// <summary>
		/// Candidates are collected before any merge: edges that fail edgeInfo.W, have zero drawn
		/// length, and have both ends passing edgeInfo.K.
		/// </summary>
		private void MergeZeroLengthEdges(FZE layout)
		{
			UBE zeroLengthEdges = new UBE();
			AGS edgeInfo = (AGS)(object)this.representation.M();
			YBE edges = this.graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (!edgeInfo.W(edge) && this.HasZeroLength(edge, layout) && edgeInfo.K(edge.O) && edgeInfo.K(edge.G))
				{
					zeroLengthEdges.M(edge);
				}
				edges.G();
			}
			for (YBE cursor = zeroLengthEdges.DS(); cursor.O; cursor.G())
			{
				ABE edge = cursor.PE;
				// One neighbouring edge is taken at each end, stepping once past an edge that
				// passes W; a candidate is skipped when either end has none.
				YBE adjacent = edge.O.DE();
				if (adjacent.PE == null)
				{
					continue;
				}
				if (edgeInfo.W(adjacent.PE))
				{
					adjacent.LE();
				}
				ABE incoming = adjacent.PE;
				ABE incomingReverse = edgeInfo.U(incoming);
				adjacent = edge.G.JE();
				if (adjacent.PE == null)
				{
					continue;
				}
				if (edgeInfo.W(adjacent.PE))
				{
					adjacent.LE();
				}
				ABE outgoing = adjacent.PE;
				ABE outgoingReverse = edgeInfo.U(outgoing);
				// Nothing is merged when the far ends agree on edgeInfo.L; otherwise the neighbour
				// whose far end passes L supplies the values.
				if (edgeInfo.L(incoming.O) == edgeInfo.L(outgoing.G))
				{
					continue;
				}
				if (!edgeInfo.L(incoming.O))
				{
					incoming = outgoing;
					incomingReverse = outgoingReverse;
				}
				// The edge returned by edgeInfo.R(edge.G) receives the chosen neighbour's offset,
				// representation L value and end nodes, and its U edge receives the same nodes
				// with source and target swapped.
				edgeInfo.R(edge.O);
				ABE mergedEdge = edgeInfo.R(edge.G);
				edgeInfo.V(mergedEdge);
				ABE mergedReverse = edgeInfo.U(mergedEdge);
				this.edgeOffsets.O(mergedEdge, this.edgeOffsets.D(incoming));
				this.edgeOffsets.O(mergedReverse, this.edgeOffsets.D(incoming));
				this.representation.S(mergedEdge, this.representation.L(incoming));
				this.representation.S(mergedReverse, this.representation.L(incomingReverse));
				this.sourceNodes.H(mergedEdge, this.sourceNodes.Q(incoming));
				this.targetNodes.H(mergedEdge, this.targetNodes.Q(incoming));
				this.targetNodes.H(mergedReverse, this.sourceNodes.Q(incoming));
				this.sourceNodes.H(mergedReverse, this.targetNodes.Q(incoming));
				// Walks outward from each end of mergedEdge while edgeInfo.I holds. At each step
				// it finds the next edge around the node tied to the same edgeInfo.R value and
				// gives that edge and its U edge the chosen offset.
				ABE current = mergedEdge;
				while (edgeInfo.I(current.O))
				{
					ABE related = edgeInfo.R(current);
					YBE around = current.O.JE(current);
					around.LE();
					ABE candidate = around.PE;
					while (edgeInfo.R(edgeInfo.U(candidate)) != related)
					{
						around.LE();
						candidate = around.PE;
					}
					ABE candidateReverse = edgeInfo.U(candidate);
					this.edgeOffsets.O(candidateReverse, this.edgeOffsets.D(incoming));
					this.edgeOffsets.O(candidate, this.edgeOffsets.D(incoming));
					current = candidateReverse;
				}
				current = mergedEdge;
				while (edgeInfo.I(current.G))
				{
					ABE related = edgeInfo.R(current);
					YBE around = current.G.JE(current);
					around.LE();
					ABE candidate = around.PE;
					while (edgeInfo.R(candidate) != related)
					{
						around.LE();
						candidate = around.PE;
					}
					ABE candidateReverse = edgeInfo.U(candidate);
					this.edgeOffsets.O(candidate, this.edgeOffsets.D(incoming));
					this.edgeOffsets.O(candidateReverse, this.edgeOffsets.D(incoming));
					current = candidate;
				}
			}
		}

		/// <summary>
		/// Exact double comparison of the XC and BN coordinates of both end nodes.
		/// </summary>
		private bool HasZeroLength(ABE edge, FZE layout)
		{
			return layout.XC(edge.O) == layout.XC(edge.G) && layout.BN(edge.O) == layout.BN(edge.G);
		}

		/// <summary>
		/// Grid-unit width from the last S(IEE, FZE) call, or -1 before one.
		/// </summary>
		public virtual int Q()
		{
			return this.width;
		}

		/// <summary>
		/// Grid-unit height from the last S(IEE, FZE) call, or -1 before one.
		/// </summary>
		public virtual int D()
		{
			return this.height;
		}

		/// <summary>
		/// Sum of bdb and bdc edge lengths in grid units, reset at the start of each S(IEE, FZE)
		/// call.
		/// </summary>
		public virtual int M()
		{
			return this.totalEdgeLength;
		}
	}
}
