/*
 * Runs a force-directed layout in which every node gets a NodeInfo holding a 3D position, a heat
 * value (its step size) and its last applied force. Initialize builds these records, picks the
 * movable nodes according to the sphere of action and fixed marks, and precomputes attraction,
 * repulsion and gravity factors. The force methods then add edge forces, node repulsion, gravity,
 * plane and random terms into a ForceVector, and UpdateHeat and Move adapt the heat and shift the
 * node. All of them share nodeInfos, movableNodes, the stamp counter and the running heat and
 * position sums, so Initialize must run first. Restore and Cleanup release that state afterwards.
 */
using System;

using k;


namespace zaldaNia.jalsaTro.Layout.Organic
{
	
	
	/// <summary>
	/// The organic layouter implements a modified force directed graph layout algorithm.
	/// </summary>
	public partial class OrganicLayouter : Oj
	{
		/// <summary>
		/// Holds the ckE value as an sbyte; NodeInfo treats 1 as the origin, 0 as random placement
		/// and anything else as current graph coordinates, and Initialize lowers the starting heat
		/// when it is 2.
		/// </summary>
		private sbyte initialPlacement;
		/// <summary>
		/// 0 lays out every node, 1 the sphere nodes plus non-fixed nodes less than 5 steps from
		/// them, and 2 only the sphere nodes.
		/// </summary>
		private sbyte sphereOfAction;
		private double nodesSpeed;
		private double nodeStillnessFactor;
		private double squaredEdgeLength;
		private double preferredEdgeLength;
		/// <summary>
		/// Running sums over the heat of the movable nodes; UpdateHeat subtracts a node's old heat
		/// and adds the new one, so they stay current without a rescan.
		/// </summary>
		private double heatSum;
		private double squaredHeatSum;
		/// <summary>
		/// Sum of the coordinates of all movable nodes; Move adds every displacement, so dividing
		/// by movableNodes.Length always gives the current barycenter.
		/// </summary>
		private ForceVector positionSum;
		private double maximumHeat;
		private double maximumDuration;
		private bool checkNodeSize;
		/// <summary>
		/// Incremented by each edge-force pass and written onto the node and the neighbours it
		/// visits, so the following repulsion pass can skip nodes carrying the same stamp.
		/// </summary>
		private int stamp;
		private Ty layoutGraph;
		/// <summary>
		/// Indexed by node.w and holding every node of the graph, including those that never move.
		/// </summary>
		private NodeInfo[] nodeInfos;
		private int nodeCount;
		/// <summary>
		/// Only the nodes that may move; NextNode reorders this array in place.
		/// </summary>
		private NodeInfo[] movableNodes;
		private xk random;
		private bool hasEdgeLengths;
		private long desiredEdgeLength;
		private double gravityFactor;
		private double gravity;
		private MD nodeList;
		private double attractionFactor;
		private double repulsionFactor;
		/// <summary>
		/// Per-edge factors indexed by edge.X, allocated only when hasEdgeLengths is set.
		/// </summary>
		private double[] edgeAttraction;
		private double[] edgeRepulsion;
		private bool restrictingNodes;
		private bool deterministic;
		private sbyte attraction;
		private sbyte repulsion;
		private int roundSize;
		private xP hierarchy;
		private TD hiddenEdges;
		private TD groupEdges;
		private Tr oldGroupPositions;
		/// <summary>
		/// When null every edge is treated as ordinary; otherwise 0 is ordinary, 1 uses the group
		/// force, 2 is ignored and 3 uses interEdgeFactor.
		/// </summary>
		private sbyte[] edgeTypes;
		private double interEdgeFactor;
		private double groupForceFactor;
		private int interEdgeExponent;
		private int secondaryExponent;
		private int groupExponent;
		private Gl groupBoundsCalculator;
		private double groupNodeWidthScalingFactor;
		/// <summary>
		/// Indexed by node.w; an entry of 0 or more keeps that node out of movableNodes and sets
		/// its heat to 0.
		/// </summary>
		private int[] fixedMarks;
		private sbyte layoutStrategy;

		/// <value>
		/// Sets/gets the repulsion. It must lie within [0,2].
		/// </value>
		virtual public int Repulsion
		{
			get
			{
				return repulsion;
			}
			
			set
			{
				// The range check makes the sbyte cast below lossless and keeps the switch
				// statements on repulsion within their explicit cases.
				if (value > 2 || value < 0)
					throw new System.ArgumentException("Repulsion must lie within [0,2]");
				repulsion = (sbyte) value;
			}
			
		}
		/// <value>
		/// Sets/gets the attraction. It must lie within [0,2].
		/// </value>
		virtual public int Attraction
		{
			get
			{
				return attraction;
			}
			
			set
			{
				if (value > 2 || value < 0)
					throw new System.ArgumentException("Attraction must lie within [0,2]");
				attraction = (sbyte) value;
			}
			
		}
		
		virtual public Gl GroupBoundsCalculator
		{
			get
			{
				return groupBoundsCalculator;
			}
			
			set
			{
				this.groupBoundsCalculator = value;
			}
			
		}
		/// <value>
		/// Sets/gets a factor that must lie within [0,1].
		/// </value>
		virtual public double GroupNodeWidthScalingFactor
		{
			get
			{
				return groupNodeWidthScalingFactor;
			}
			
			set
			{
				if (!(value >= 0 && value <= 1))
					throw new System.ArgumentException(value + " not in [0,1]");
				this.groupNodeWidthScalingFactor = value;
			}
			
		}
		
		virtual public cki LayoutStrategy
		{
			get
			{
				return (cki) layoutStrategy;
			}
			
			set
			{
				// Only cki.I, the zero value and cki.Q are accepted; any other value throws and
				// leaves the stored strategy unchanged.
				if (value == cki.I || (sbyte) value == 0 || value == cki.Q)
				{
					layoutStrategy = (sbyte) value;
				}
				else
				{
					throw new System.ArgumentException(cPT.LKN.m((sbyte) value, 199, '¯'));
				}
			}
			
		}
		/// <summary>
		/// Defines a parameter for rate of speed with that nodes are moving.
		/// </summary>
		virtual public double NodesSpeed
		{
			get
			{
				return nodesSpeed;
			}
			
			set
			{
				nodesSpeed = value;
			}
			
		}
		
		virtual public double NodeStillnessFactor
		{
			get
			{
				return nodeStillnessFactor;
			}
			
			set
			{
				nodeStillnessFactor = value;
			}
			
		}
		/// <summary>
		/// Sets/gets whether the random placement uses a fixed seed.
		/// </summary>
		virtual public bool Deterministic
		{
			get
			{
				return deterministic;
			}
			
			set
			{
				deterministic = value;
			}
			
		}
		
		virtual public bool RestrictingNodes
		{
			get
			{
				return restrictingNodes;
			}
			
			set
			{
				restrictingNodes = value;
			}
			
		}
		/// <summary>
		/// Sets/gets the factor of the force that pulls nodes towards the barycenter.
		/// </summary>
		virtual public double GravityFactor
		{
			get
			{
				return gravityFactor;
			}
			
			set
			{
				gravityFactor = value;
			}
			
		}
		/// <summary>
		/// Sets/gets which nodes are laid out.
		/// </summary>
		virtual public ckz SphereOfAction
		{
			get
			{
				return (ckz) sphereOfAction;
			}
			
			set
			{
				sphereOfAction = (sbyte) value;
				// Any nonzero sphere replaces InitialPlacement with ckE.v, so a placement set
				// before this call is overwritten and must be set again afterwards if wanted.
				if (sphereOfAction != 0)
				{
					InitialPlacement = ckE.v;
				}
			}
			
		}
		/// <summary>
		/// Sets/gets how the nodes are placed initially.
		/// </summary>
		virtual public ckE InitialPlacement
		{
			get
			{
				return (ckE) initialPlacement;
			}
			
			set
			{
				initialPlacement = (sbyte) value;
			}
			
		}
		
		virtual public long DesiredEdgeLength
		{
			get
			{
				return desiredEdgeLength;
			}
			
			set
			{
				desiredEdgeLength = value;
			}
			
		}
		
		virtual public double MaximumDuration
		{
			get
			{
				return maximumDuration;
			}
			
			set
			{
				maximumDuration = value;
			}
			
		}
		/// <summary>
		/// Sets/gets the desired (preferred) edge length.
		/// </summary>
		virtual public int PreferredEdgeLength
		{
			get
			{
				return TP.Hn(preferredEdgeLength);
			}
			
			set
			{
				// The int is stored as a double; every derived factor is computed from this field
				// in Initialize, so changing it mid-run has no effect until the next Initialize.
				preferredEdgeLength = value;
			}
			
		}
		/// <value>
		/// determines whether node sizes are evaluated for the force function. This allows nodes of different size,
		/// to take into account the node size in computing the forces.
		/// </value>
		virtual public bool CheckNodeSize
		{
			get
			{
				return checkNodeSize;
			}
			
			set
			{
				checkNodeSize = value;
			}
			
		}
		
		/// <summary>
		/// Accepts every graph, null included.
		/// </summary>
		public override bool CL(Ty graph)
		{
			return true;
		}
		
		/// <summary>
		/// Computes a size estimate for a group from its children: nested groups whose Kind is not
		/// 3 are estimated recursively first, and the result is written into their EstimatedExtent
		/// and Radius, so the walk fills the whole subtree bottom-up.
		/// </summary>
		private double EstimateExtent(xP tree, Mi currentNode)
		{
			My entry = tree.H(currentNode);
			double t = 0;
			
			for (Mb cell = entry.k; cell != null; cell = cell.D())
			{
				Mi child = (Mi) cell.Y;
				NodeInfo childInfo = nodeInfos[child.w];
				
				double childExtent;
				if (tree.V(child) && !tree.H(child).O && childInfo.Kind != 3)
				{
					childExtent = EstimateExtent(tree, child);
					childInfo.EstimatedExtent = childExtent;
					childInfo.Radius = childExtent;
				}
				else
				{
					childExtent = nodeInfos[child.w].Radius;
				}
				// Each child adds three times its squared extent, so a child of extent 10
				// contributes 300.
				t += childExtent * childExtent * 3;
			}
			
			// The total is divided by entry.X + 1 and then widened by 0.9 of the preferred edge
			// length before being scaled back by entry.X and offset by one full edge length.
			double f = t / (entry.X + 1);
			f = Square(cHV.g(f, '̷', 866) + this.preferredEdgeLength * 0.9);
			return cHV.g(f * entry.X, 'Ł', 276) * 0.5 + this.preferredEdgeLength;
		}
		
		/// <summary>
		/// Undoes the temporary graph changes made for the layout and recomputes group bounds; it
		/// must run after the final positions are written, because group-edge bends are shifted by
		/// the group node's final displacement.
		/// </summary>
		private void Restore()
		{
			if (hiddenEdges != null)
			{
				for (int i = 0; i < hiddenEdges.X; i++)
				{
					MU edge = (MU) hiddenEdges.s(i);
					// Only hidden edges that pass nK are handed back through vn.
					if (this.layoutGraph.nK(edge))
					{
						this.layoutGraph.vn(edge);
					}
				}
			}
			if (groupEdges != null)
			{
				for (int i = 0; i < groupEdges.X; i++)
				{
					MU edge = (MU) groupEdges.s(i);
					this.layoutGraph.nr(edge);
					jH bendCursor = this.layoutGraph.np(edge);
					if (bendCursor.vh() > 0)
					{
						Mi groupNode = nodeInfos[edge.b.w].Parent.Node;
						NE newPosition = layoutGraph.V(groupNode);
						// oldGroupPositions must hold an entry for every group node owning a group
						// edge with bends; the difference between the new and old position gives
						// the same shift for all bends.
						NE oldPosition = (NE) oldGroupPositions.vn((object) groupNode);
						double dx = newPosition.t - oldPosition.t;
						double dy = newPosition.o - oldPosition.o;
						
						for (int j = 0; j < bendCursor.vh(); j++)
						{
							NE point = bendCursor.vT(j);
							// Shifting every bend by the group's displacement keeps the bends in
							// the same place relative to the moved group node; for example, a
							// group moved by (30, -5) moves a bend at (100, 100) to (130, 95).
							bendCursor.n(j, point.t + dx, point.o + dy);
						}
					}
				}
			}
			// Group bounds are recomputed through the insets-based calculator defined below, after
			// all nodes and bends are in their final place.
			new Ol((PE) null, (Gl) new InsetsGroupBoundsCalculator()).vj(layoutGraph);
			hiddenEdges = null;
			fixedMarks = null;
			edgeTypes = null;
			
			if (hierarchy != null)
			{
				// hierarchy.e() is called before the reference is dropped.
				hierarchy.e();
				hierarchy = null;
			}
			groupEdges = null;
		}
		
		
		/// <summary>
		/// Returns false when there is nothing to do, that is a null or empty graph or a sphere of
		/// 1 with no sphere node, and otherwise returns whether any node is movable. distances may
		/// be passed in by the caller or is computed here for sphere mode 1.
		/// </summary>
		private bool Initialize(Ty graph, int[] distances)
		{
			if (graph == null || ((zaldaNia.jalsaTro.Algorithms.Graph) graph).H < 1)
			{
				return false;
			}
			
			layoutGraph = graph;
			
			stamp = 1;
			nodeList = new MD();
			nodeCount = graph.y;
			squaredEdgeLength = Square(preferredEdgeLength);
			nodeInfos = new NodeInfo[nodeCount];
			// Scales inversely with node count; for example 1000 nodes give 1 + 100 = 101 and
			// 200000 nodes give 1.
			roundSize = 1 + 100000 / nodeCount;
			// With gravityFactor 0.6 and preferredEdgeLength 40, gravity is 0.6 / 240 = 0.0025; a
			// factor of 0 turns AddGravity off.
			gravity = gravityFactor / (preferredEdgeLength * 6d);
			attractionFactor = ccV.e(preferredEdgeLength, -(attraction + 1), 889, 827);
			repulsionFactor = ccV.e(preferredEdgeLength, repulsion + 1, 535, 597);
			heatSum = 0;
			squaredHeatSum = 0;
			positionSum = new ForceVector();
			maximumHeat = cHV.F(20d * preferredEdgeLength, 10d, 'ɡ', 564);

			if (deterministic)
			{
				// A fixed seed makes random placement, NextNode picks and random forces repeat
				// exactly between runs.
				random = new xk(666L);
			}
			else
			{
				random = new xk();
			}
			
			double initialHeat;
			if (initialPlacement != 2)
			{
				initialHeat = cHV.F(0.1, cjA.V(nodesSpeed * preferredEdgeLength, maximumHeat, 898, 940), 'Ω', 1020);
			}
			else
			{
				// Placement mode 2 starts with the step scaled by 0.75.
				initialHeat = cHV.F(0.1, cjA.V(nodesSpeed * preferredEdgeLength * 0.75, maximumHeat, 807, 777), 'Q', 4);
			}
			
			MO sphere = graph.ns(SPHERE_OF_ACTION_NODES);
			// Any nonzero sphere mode needs the SPHERE_OF_ACTION_NODES provider, which Initialize,
			// PlaceSphereNodes and GetEdgeLength all read.
			if (sphereOfAction != 0 && sphere == null)
			{
				throw new System.InvalidOperationException("No DataProvider that specifies which nodes are to be laid out.");
			}
			if (distances == null && sphereOfAction == 1)
			{
				distances = new int[nodeCount];
				ME distanceMap = PP.H(distances);
				// The distances array is filled through fG.u from the sphere; the code below
				// treats a negative entry as unreachable.
				fG.u(graph, sphere, distanceMap);
			}
			
			int c = nodeCount;
			int sphereNodeCount = 0;
			
			// This first pass only counts the movable nodes into c so movableNodes can be sized;
			// the second pass fills it.
			switch (sphereOfAction)
			{
				case 1:
				{
					bool[] marked = new bool[((zaldaNia.jalsaTro.Algorithms.Graph) graph).H];
					c = 0;
					for (Mr nodeIt = graph.Rs(); nodeIt.o; nodeIt.s())
					{
						Mi node = nodeIt.A;
						// Fixed nodes are skipped before counting, so they are neither counted nor
						// marked.
						if (fixedMarks != null && fixedMarks[node.w] >= 0)
						{
							continue;
						}
						bool inSphere = sphere.l(node);
						if (inSphere)
						{
							sphereNodeCount++;
							marked[node.w] = true;
						}
						// Nodes 0 to 4 steps away join the sphere nodes as movable; for example a
						// node at distance 5 or -1 is not counted.
						if (inSphere || (distances[node.w] < 5 && distances[node.w] >= 0))
						{
							c++;
							marked[node.w] = true;
						}
					}
					// With no sphere node at all the layout is abandoned before any NodeInfo is
					// built.
					if (sphereNodeCount < 1)
					{
						return false;
					}
					for (Mw edgeIt = graph.Rl(); edgeIt.o; edgeIt.s())
					{
						MU edge = edgeIt.j;
						if (marked[edge.b.w] || marked[edge.c.w])
						{
							// Every edge touching a marked node is passed to jV.IM.
							jV.IM(graph, edge);
						}
					}
					break;
				}
				
				case 0:
					jV.u(graph);
					if (fixedMarks != null)
					{
						for (int i = 0; i < fixedMarks.Length; i++)
						{
							if (fixedMarks[i] >= 0)
							{
								// Mode 0 starts from nodeCount and removes one for each fixed
								// mark.
								c--;
							}
						}
					}
					break;
				
				case 2:
					c = 0;
					for (Mw edgeIt = graph.Rl(); edgeIt.o; edgeIt.s())
					{
						MU edge = edgeIt.j;
						if (sphere.l(edge.b) || sphere.l(edge.c))
						{
							jV.IM(graph, edge);
						}
					}
					for (Mr nodeIt = graph.Rs(); nodeIt.o; nodeIt.s())
					{
						Mi node = nodeIt.A;
						if (sphere.l(node) && (fixedMarks == null || fixedMarks[node.w] < 0))
						{
							c++;
						}
					}
					break;
			}
			
			// Filled from the end with --c, so after every node is visited c must be back at 0;
			// the check after the sums loop throws if the two passes disagree.
			movableNodes = new NodeInfo[c];
			for (Mr nodeIt = graph.Rs(); nodeIt.o; nodeIt.s())
			{
				Mi node = nodeIt.A;
				NodeInfo info;
				switch (sphereOfAction)
				{
					case 2:
						if (!sphere.l(node))
						{
							// Nodes outside the sphere get zero heat and are inactive, so they
							// never join movableNodes.
							info = new NodeInfo(node, 0d, false, preferredEdgeLength, nodeCount, random, graph, initialPlacement);
						}
						else
						{
							info = new NodeInfo(node, initialHeat, true, preferredEdgeLength, nodeCount, random, graph, initialPlacement);
							if (fixedMarks != null && fixedMarks[node.w] >= 0)
							{
								info.Heat = 0d;
							}
							else
							{
								movableNodes[--c] = info;
							}
						}
						break;
					
					case 1:
						if (sphere.l(node))
						{
							info = new NodeInfo(node, initialHeat, true, preferredEdgeLength, nodeCount, random, graph, initialPlacement);
							if (fixedMarks != null && fixedMarks[node.w] >= 0)
							{
								info.Heat = 0d;
							}
							else
							{
								movableNodes[--c] = info;
							}
						}
						else
						{
							// Heat falls with distance from the sphere: distance 0 gets half the
							// initial heat and distance 3 gets a fifth.
							info = new NodeInfo(node, initialHeat / (distances[node.w] + 2), false, preferredEdgeLength, nodeCount, random, graph, initialPlacement);
							info.Distance = distances[node.w];
							if (fixedMarks != null && fixedMarks[node.w] >= 0)
							{
								info.Heat = 0d;
							}
							else if (distances[node.w] >= 5 || distances[node.w] < 0)
							{
								info.Heat = 0d;
							}
							else
							{
								movableNodes[--c] = info;
							}
						}
						break;
					
					default:
						info = new NodeInfo(node, initialHeat, true, preferredEdgeLength, nodeCount, random, graph, initialPlacement);
						if (fixedMarks != null && fixedMarks[node.w] >= 0)
						{
							info.Heat = 0d;
							// Fixed nodes in mode 0 are also flattened to Z = 0.
							info.Z = 0d;
						}
						else
						{
							movableNodes[--c] = info;
						}
						break;
				}
				nodeInfos[node.w] = info;
			}
			
			// Sums start only from movable nodes, matching the nodes that Move and UpdateHeat
			// later touch.
			for (int i = 0; i < movableNodes.Length; i++)
			{
				NodeInfo info = movableNodes[i];
				heatSum += info.Heat;
				squaredHeatSum += Square(info.Heat);
				positionSum.X += info.X;
				positionSum.Y += info.Y;
				positionSum.Z += info.Z;
			}
			
			if (c > 0)
			{
				throw new System.Exception("Unexpected number of nodes allocated!");
			}
			
			// Per-edge factors are needed whenever lengths can differ per edge, which sphere mode
			// 1 always implies through GetEdgeLength.
			if (graph.ns(EDGE_LENGTH_DATA) != null || sphereOfAction == 1)
			{
				hasEdgeLengths = true;
				edgeAttraction = new double[graph.L];
				edgeRepulsion = new double[graph.L];
				for (Mw edgeIt = graph.Rl(); edgeIt.o; edgeIt.s())
				{
					MU edge = edgeIt.j;
					double length = GetEdgeLength(edge);
					edgeAttraction[edge.X] = ccV.e(length, -(attraction + 1), 150, 212);
					edgeRepulsion[edge.X] = ccV.e(length, repulsion + 1, 251, 185);
				}
			}
			else
			{
				hasEdgeLengths = false;
			}
			
			if (sphereOfAction != 0)
			{
				// Runs after all NodeInfos exist because it reads neighbour positions from
				// nodeInfos.
				PlaceSphereNodes();
			}
			return movableNodes.Length > 0;
		}
		
		/// <summary>
		/// Moves sphere nodes next to the part of the drawing that stays put: a worklist is seeded
		/// with sphere nodes that have a neighbour outside the sphere, and each processed node is
		/// set to the average 2D position of its outside neighbours and already placed sphere
		/// neighbours.
		/// </summary>
		private void PlaceSphereNodes()
		{
			Mc stack = new Mc();
			
			ME nodeMap = layoutGraph.RP();
			
			// Private marker objects stored in the node map, distinguishing nodes that are waiting
			// from nodes already positioned.
			object QUEUED = new object();
			object PLACED = new object();
			
			MO sphere = layoutGraph.ns(SPHERE_OF_ACTION_NODES);
			
			for (Mr nodeCursor = layoutGraph.Rs(); nodeCursor.o; nodeCursor.s())
			{
				Mi node = nodeCursor.A;
				if (!sphere.l(node))
				{
					for (Mr neighbours = node.oX(); neighbours.o; neighbours.s())
					{
						Mi neighbour = neighbours.A;
						if (sphere.l(neighbour) && nodeMap.k((object) neighbour) == null)
						{
							nodeMap.k((object) neighbour, QUEUED);
							stack.u((object) neighbour);
						}
					}
				}
			}

			while (!stack.O)
			{
				Mi node = (Mi) stack.D();
				
				int count = 0;
				int sumX = 0;
				int sumY = 0;
				
				for (Mr neighbours = node.oX(); neighbours.o; neighbours.s())
				{
					Mi neighbour = neighbours.A;
					// Unseen sphere neighbours join the worklist, so placement spreads inward
					// through the sphere; sphere nodes with no path to an outside node are never
					// reached and keep their initial position.
					if (nodeMap.k((object) neighbour) == null && sphere.l(neighbour))
					{
						nodeMap.k((object) neighbour, QUEUED);
						stack.u((object) neighbour);
					}
					// Neighbours outside the sphere and sphere neighbours that are already placed
					// count toward the average.
					if (!sphere.l(neighbour) || nodeMap.k((object) neighbour) == PLACED)
					{
						// Sums are ints, so coordinates are truncated; for example neighbours at
						// 10.7 and 20.6 add up to 30 and average 15. Z is never changed here.
						sumX = (int) (sumX + nodeInfos[neighbour.w].X);
						sumY = (int) (sumY + nodeInfos[neighbour.w].Y);
						count++;
					}
				}
				
				if (count > 0)
				{
					nodeInfos[node.w].X = sumX / count;
					nodeInfos[node.w].Y = sumY / count;
				}
				nodeMap.k((object) node, PLACED);
			}
			
			// The node map is handed back through vK once placement is done.
			layoutGraph.vK(nodeMap);
		}
		
		/// <summary>
		/// Picks the next node to move: index walks down from size-1 to 0 as round grows and wraps;
		/// the slot chosen by random.bb(index + 1) is swapped into index. For example, with 4 nodes
		/// rounds 0 to 3 use indexes 3, 2, 1, 0 and round 4 starts again at 3.
		/// </summary>
		private NodeInfo NextNode(int round)
		{
			int size = movableNodes.Length;
			int index = size - round % size - 1;
			int randomIndex = random.bb(index + 1);
			
			NodeInfo tmp = movableNodes[randomIndex];
			movableNodes[randomIndex] = movableNodes[index];
			movableNodes[index] = tmp;
			return tmp;
		}
		
		/// <summary>
		/// Adds spring forces along every edge of info and stamps info and each neighbour reached
		/// with a fresh stamp so AddNodeRepulsion skips them. Outgoing edges come from Node.T
		/// chained by D and point to edge.b; incoming ones come from Node.N chained by y and start
		/// at edge.c.
		/// </summary>
		private void AddEdgeForces(NodeInfo info, ForceVector result)
		{
			double dx = 0, dy = 0, dz = 0;
			stamp++;
			info.Stamp = stamp;
			
			double extentFactor;
			// Only nodes with a child list and a positive estimated extent get a group force,
			// scaled from Extent / EstimatedExtent through ccV.e and by groupForceFactor.
			if (info.bus != null && info.EstimatedExtent > 0)
			{
				extentFactor = ccV.e(info.Extent / info.EstimatedExtent, 3d, 618, 552) * groupForceFactor;
			}
			else
			{
				extentFactor = 0;
			}
			
			bool untyped = edgeTypes == null;
			// For Kind 3 nodes, hierarchy edges connect the node's children to other nodes; child
			// positions are stored relative to the Kind 3 node, hence the added info and parent
			// coordinates.
			if (info.Kind == 3)
			{
				for (Mb cell = hierarchy.w(info.Node).k; cell != null; cell = cell.D())
				{
					MU edge = (MU) cell.Y;
					NodeInfo target = nodeInfos[edge.b.w];
					NodeInfo source = nodeInfos[edge.c.w];
					source.Stamp = stamp;
					
					double ex, ey, ez;
					if (target.Parent != null && target.Parent.Kind == 3)
					{
						ex = target.Parent.X + target.X - (info.X + source.X);
						ey = target.Parent.Y + target.Y - (info.Y + source.Y);
						ez = target.Parent.Z + target.Z - (info.Z + source.Z);
					}
					else
					{
						ex = target.X - (info.X + source.X);
						ey = target.Y - (info.Y + source.Y);
						ez = target.Z - (info.Z + source.Z);
					}
					
					double dist = ex * ex + ey * ey + ez * ez;
					double factor;
					if (!checkNodeSize)
					{
						factor = interEdgeFactor * ccV.e(dist, interEdgeExponent * 0.5, 337, 275);
					}
					else
					{
						double distRoot = cHV.g(dist, '\u0095', 192);
						double gap = distRoot - (target.Radius + source.Radius);
						// Under node-size checking, a pair whose gap between radii is 0 or less
						// gets no inter-edge force.
						if (gap <= 0)
							continue;
						factor = interEdgeFactor * ccV.e(gap, interEdgeExponent + 1, 165, 231) / distRoot;
					}
					dx += ex * factor;
					dy += ey * factor;
					dz += ez * factor;
				}
				
				for (Mb cell = hierarchy.Nm(info.Node).k; cell != null; cell = cell.D())
				{
					MU edge = (MU) cell.Y;
					NodeInfo source = nodeInfos[edge.c.w];
					NodeInfo target = nodeInfos[edge.b.w];
					target.Stamp = stamp;
					
					double ex, ey, ez;
					if (source.Parent != null && source.Parent.Kind == 3)
					{
						ex = source.Parent.X + source.X - (info.X + target.X);
						ey = source.Parent.Y + source.Y - (info.Y + target.Y);
						ez = source.Parent.Z + source.Z - (info.Z + target.Z);
					}
					else
					{
						ex = source.X - (info.X + target.X);
						ey = source.Y - (info.Y + target.Y);
						ez = source.Z - (info.Z + target.Z);
					}
					
					double dist = ex * ex + ey * ey + ez * ez;
					double factor;
					if (!checkNodeSize)
					{
						factor = interEdgeFactor * ccV.e(dist, interEdgeExponent * 0.5, 454, 388);
					}
					else
					{
						double distRoot = cHV.g(dist, 'Ă', 343);
						double gap = distRoot - (source.Radius + target.Radius);
						if (gap <= 0)
							continue;
						factor = interEdgeFactor * ccV.e(gap, interEdgeExponent + 1, 200, 138) / distRoot;
					}
					dx += ex * factor;
					dy += ey * factor;
					dz += ez * factor;
				}
			}
			
			for (MU edge = info.Node.T; edge != null; edge = edge.D)
			{
				NodeInfo target = nodeInfos[edge.b.w];
				target.Stamp = stamp;
				NodeInfo parent = target.Parent;
				
				double ex, ey, ez;
				// A node whose Parent has Kind 3 stores its position relative to that parent, so
				// the absolute position is parent plus child.
				if (parent != null && parent.Kind == 3)
				{
					ex = parent.X + target.X - info.X;
					ey = parent.Y + target.Y - info.Y;
					ez = parent.Z + target.Z - info.Z;
				}
				else
				{
					ex = target.X - info.X;
					ey = target.Y - info.Y;
					ez = target.Z - info.Z;
				}
				
				double distRoot = Math.Sqrt(ex * ex + ey * ey + ez * ez);
				// Coincident endpoints are skipped; dividing by distRoot below would otherwise
				// produce NaN or infinity.
				if (distRoot == 0)
					continue;
				
				double gap;
				if (!checkNodeSize)
				{
					gap = distRoot;
				}
				else
				{
					gap = cHV.F(1e-06, distRoot - (info.Radius + target.Radius), 'Ʀ', 499);
				}
				
				double factor;
				// Ordinary edges combine per-edge attraction growing with gap^(attraction+1) and
				// per-edge repulsion falling with gap^(repulsion+1); edge repulsion is handled
				// here because the stamped neighbour is skipped in AddNodeRepulsion.
				if (untyped || edgeTypes[edge.X] == 0)
				{
					switch (attraction)
					{
						case 0:
							factor = gap * edgeAttraction[edge.X];
							break;
						case 1:
							factor = gap * gap * edgeAttraction[edge.X];
							break;
						case 2:
							factor = gap * gap * gap * edgeAttraction[edge.X];
							break;
						default:
							factor = ccV.e(gap, attraction + 1, 26, 88) * edgeAttraction[edge.X];
							break;
					}
					switch (repulsion)
					{
						case 0:
							factor -= edgeRepulsion[edge.X] / gap;
							break;
						case 1:
							factor -= edgeRepulsion[edge.X] / (gap * gap);
							break;
						case 2:
							factor -= edgeRepulsion[edge.X] / (gap * gap * gap);
							break;
						default:
							factor -= edgeRepulsion[edge.X] / ccV.e(gap, repulsion + 1, 504, 442);
							break;
					}
				}
				else
				{
					switch (edgeTypes[edge.X])
					{
						case 1:
							factor = extentFactor * ccV.e(distRoot, groupExponent + 1, 434, 496);
							break;
						case 2:
							// Type 2 edges contribute nothing, but their far end was already
							// stamped above, so it is also excluded from repulsion.
							continue;
						case 3:
							factor = interEdgeFactor * ccV.e(distRoot, interEdgeExponent + 1, 957, 1023);
							switch (repulsion)
							{
								case 0:
									factor -= edgeRepulsion[edge.X] / gap;
									break;
								case 1:
									factor -= edgeRepulsion[edge.X] / (gap * gap);
									break;
								case 2:
									factor -= edgeRepulsion[edge.X] / (gap * gap * gap);
									break;
								default:
									factor -= edgeRepulsion[edge.X] / ccV.e(gap, repulsion + 1, 349, 287);
									break;
							}
							break;
						default:
							factor = 0;
							break;
					}
				}
				
				// Dividing by distRoot turns the offset (ex, ey, ez) into a direction, so factor
				// becomes the magnitude along the edge.
				factor /= distRoot;
				dx += ex * factor;
				dy += ey * factor;
				dz += ez * factor;
			}
			
			for (MU edge = info.Node.N; edge != null; edge = edge.y)
			{
				NodeInfo source = nodeInfos[edge.c.w];
				source.Stamp = stamp;
				NodeInfo parent = source.Parent;
				
				double ex, ey, ez;
				if (parent != null && parent.Kind == 3)
				{
					ex = parent.X + source.X - info.X;
					ey = parent.Y + source.Y - info.Y;
					ez = parent.Z + source.Z - info.Z;
				}
				else
				{
					ex = source.X - info.X;
					ey = source.Y - info.Y;
					ez = source.Z - info.Z;
				}
				
				double distRoot = cHV.g(ex * ex + ey * ey + ez * ez, 'Ņ', 272);
				if (distRoot == 0)
					continue;
				
				double gap;
				if (!checkNodeSize)
				{
					gap = distRoot;
				}
				else
				{
					gap = cHV.F(1e-06, distRoot - (info.Radius + source.Radius), 'Ǌ', 415);
				}
				
				double factor;
				if (untyped || edgeTypes[edge.X] == 0)
				{
					switch (attraction)
					{
						case 0:
							factor = gap * edgeAttraction[edge.X];
							break;
						case 1:
							factor = gap * gap * edgeAttraction[edge.X];
							break;
						case 2:
							factor = gap * gap * gap * edgeAttraction[edge.X];
							break;
						default:
							factor = ccV.e(gap, attraction + 1, 414, 476) * edgeAttraction[edge.X];
							break;
					}
					switch (repulsion)
					{
						case 2:
							factor -= edgeRepulsion[edge.X] / (gap * gap * gap);
							break;
						case 0:
							factor -= edgeRepulsion[edge.X] / gap;
							break;
						case 1:
							factor -= edgeRepulsion[edge.X] / (gap * gap);
							break;
						default:
							factor -= edgeRepulsion[edge.X] / ccV.e(gap, repulsion + 1, 831, 893);
							break;
					}
				}
				else
				{
					switch (edgeTypes[edge.X])
					{
						case 1:
							double sourceFactor = ccV.e(source.Extent / source.EstimatedExtent, 3d, 206, 140) * groupForceFactor;
							factor = sourceFactor * ccV.e(distRoot, groupExponent + 1, 766, 700);
							break;
						case 3:
							factor = interEdgeFactor * ccV.e(distRoot, interEdgeExponent + 1, 805, 871);
							switch (repulsion)
							{
								case 0:
									factor -= edgeRepulsion[edge.X] / gap;
									break;
								case 1:
									factor -= edgeRepulsion[edge.X] / (gap * gap);
									break;
								case 2:
									factor -= edgeRepulsion[edge.X] / (gap * gap * gap);
									break;
								default:
									factor -= edgeRepulsion[edge.X] / ccV.e(gap, repulsion + 1, 35, 97);
									break;
							}
							break;
						case 2:
							continue;
						default:
							factor = 0;
							break;
					}
				}
				
				factor /= distRoot;
				dx += ex * factor;
				dy += ey * factor;
				dz += ez * factor;
			}
			
			result.X += dx;
			result.Y += dy;
			result.Z += dz;
		}
		
		
		/// <summary>
		/// For a Kind 3 group node, each child is temporarily moved to absolute coordinates and
		/// given the group's stamp, repelled on the group's behalf, then put back; finally the
		/// group itself is repelled. The child coordinates must be restored exactly as written,
		/// since they are stored relative to the group.
		/// </summary>
		private void AddRepulsion(NodeInfo info, ForceVector result)
		{
			NodeInfo group = info;
			if (group != null && group.Kind == 3)
			{
				for (Mb cell = group.bus.k; cell != null; cell = cell.D())
				{
					NodeInfo child = nodeInfos[((Mi) cell.Y).w];

					double oldX = child.X;
					double oldY = child.Y;
					double oldZ = child.Z;

					child.X += group.X;
					child.Y += group.Y;
					child.Z += group.Z;
					child.Stamp = info.Stamp;

					AddNodeRepulsion(child, result);

					child.X = oldX;
					child.Y = oldY;
					child.Z = oldZ;
				}
			}

			AddNodeRepulsion(info, result);
		}
		
		
		/// <summary>
		/// Scans every NodeInfo, movable or not, and adds a push away from each one; nodes carrying
		/// node1's stamp (itself and its edge neighbours), siblings in a Kind 3 group or node1's
		/// own Kind 3 children, and coincident nodes are skipped.
		/// </summary>
		private void AddNodeRepulsion(NodeInfo node1, ForceVector result)
		{
			double deltaX = 0, deltaY = 0, deltaZ = 0;
			
			int nFirst = nodeCount - 1;
			
			while (nFirst >= 0)
			{
				var node2 = nodeInfos[nFirst];
				
				if (node2.Stamp == node1.Stamp)
				{
					--nFirst;
					continue;
				}

				double dx, dy, dz;
				NodeInfo parent = node2.Parent;
				if (parent != null && parent.Kind == 3)
				{
					if (parent == node1 || parent == node1.Parent)
					{
						--nFirst;
						continue;
					}
					dx = node1.X - (parent.X + node2.X);
					dy = node1.Y - (parent.Y + node2.Y);
					dz = node1.Z - (parent.Z + node2.Z);
				}
				else
				{
					dx = node1.X - node2.X;
					dy = node1.Y - node2.Y;
					dz = node1.Z - node2.Z;
				}
				
				var dist = dx * dx + dy * dy + dz * dz;
				if (dist == 0)
				{
					--nFirst;
					continue;
				}
				
				var distRoot = cHV.g(dist, 'ǽ', 424);
				double gap;
				if (!checkNodeSize)
				{
					gap = distRoot;
				}
				else
				{
					gap = cHV.F(1e-06, distRoot - (node1.Radius + node2.Radius), 'j', 63);
				}
				
				double factor;
				switch (repulsion)
				{
					case 0:
						// The offset has length distRoot, so the resulting push has magnitude
						// repulsionFactor / gap^(repulsion+1); with repulsion 0 and gap 20 that is
						// repulsionFactor / 20.
						factor = repulsionFactor / (gap * distRoot);
						break;
					case 1:
						factor = repulsionFactor / (gap * gap * distRoot);
						break;
					case 2:
						factor = repulsionFactor / (gap * gap * gap * distRoot);
						break;
					default:
						factor = repulsionFactor / (ccV.e(gap, repulsion + 1, 408, 474) * distRoot);
						break;
				}
				
				deltaX += dx * factor;
				deltaY += dy * factor;
				deltaZ += dz * factor;

				--nFirst;
			}
			
			result.X += deltaX;
			result.Y += deltaY;
			result.Z += deltaZ;
		}

		/// <summary>
		/// Exponent-driven variant of the edge-force pass: ordinary edges use the single
		/// attractionFactor raised by exponent instead of per-edge factors. Only type 1 and type 2
		/// edges stamp their far end here, so ordinary neighbours remain subject to node repulsion.
		/// </summary>
		private void AddEdgeForces(int exponent, NodeInfo node, ForceVector result)
		{
			double dx = 0, dy = 0, dz = 0;
			
			stamp++;
			node.Stamp = stamp;
			
			double extentFactor;
			// Here the group force is applied when Kind is 1, not when a child list exists.
			if (node.Kind == 1)
			{
				extentFactor = ccV.e(node.Extent / node.EstimatedExtent, 3d, 558, 620) * groupForceFactor;
			}
			else
			{
				extentFactor = 0;
			}
			
			bool typed = edgeTypes != null;
			if (node.Kind == 3)
			{
				for (Mb cell = hierarchy.w(node.Node).k; cell != null; cell = cell.D())
				{
					MU edge = (MU) cell.Y;
					NodeInfo target = nodeInfos[edge.b.w];
					NodeInfo source = nodeInfos[edge.c.w];
					source.Stamp = stamp;
					
					double ex, ey, ez;
					if (target.Parent != null && target.Parent.Kind == 3)
					{
						ex = target.Parent.X + target.X - (node.X + source.X);
						ey = target.Parent.Y + target.Y - (node.Y + source.Y);
						ez = target.Parent.Z + target.Z - (node.Z + source.Z);
					}
					else
					{
						ex = target.X - (node.X + source.X);
						ey = target.Y - (node.Y + source.Y);
						ez = target.Z - (node.Z + source.Z);
					}
					
					double dist = ex * ex + ey * ey + ez * ez;
					double factor;
					if (!checkNodeSize)
					{
						factor = interEdgeFactor * ccV.e(dist, interEdgeExponent * 0.5, 1002, 936);
					}
					else
					{
						double distRoot = cHV.g(dist, 'ͽ', 808);
						double gap = distRoot - (target.Radius + source.Radius);
						if (gap <= 0)
							continue;
						factor = interEdgeFactor * Math.Pow(gap, (double) (interEdgeExponent + 1)) / distRoot;
					}
					dx += ex * factor;
					dy += ey * factor;
					dz += ez * factor;
				}
				
				for (Mb cell = hierarchy.Nm(node.Node).k; cell != null; cell = cell.D())
				{
					MU edge = (MU) cell.Y;
					NodeInfo source = nodeInfos[edge.c.w];
					NodeInfo target = nodeInfos[edge.b.w];
					target.Stamp = stamp;
					
					double ex, ey, ez;
					if (source.Parent != null && source.Parent.Kind == 3)
					{
						ex = source.Parent.X + source.X - (node.X + target.X);
						ey = source.Parent.Y + source.Y - (node.Y + target.Y);
						ez = source.Parent.Z + source.Z - (node.Z + target.Z);
					}
					else
					{
						ex = source.X - (node.X + target.X);
						ey = source.Y - (node.Y + target.Y);
						ez = source.Z - (node.Z + target.Z);
					}
					
					double dist = ex * ex + ey * ey + ez * ez;
					double factor;
					if (!checkNodeSize)
					{
						factor = interEdgeFactor * ccV.e(dist, interEdgeExponent * 0.5, 910, 972);
					}
					else
					{
						double distRoot = cHV.g(dist, '\u0083', 214);
						double gap = distRoot - (source.Radius + target.Radius);
						if (gap <= 0)
							continue;
						factor = interEdgeFactor * ccV.e(gap, interEdgeExponent + 1, 541, 607) / distRoot;
					}
					dx += ex * factor;
					dy += ey * factor;
					dz += ez * factor;
				}
			}
			
			for (MU edge = node.Node.T; edge != null; edge = edge.D)
			{
				int edgeIndex = edge.X;
				NodeInfo target = nodeInfos[edge.b.w];
				NodeInfo parent = target.Parent;
				
				double ex, ey, ez;
				if (parent != null && parent.Kind == 3)
				{
					ex = parent.X + target.X - node.X;
					ey = parent.Y + target.Y - node.Y;
					ez = parent.Z + target.Z - node.Z;
				}
				else
				{
					ex = target.X - node.X;
					ey = target.Y - node.Y;
					ez = target.Z - node.Z;
				}
				
				double dist = ex * ex + ey * ey + ez * ez;
				double factor;
				if (typed && edgeTypes[edgeIndex] != 0)
				{
					switch (edgeTypes[edgeIndex])
					{
						case 1:
							target.Stamp = stamp;
							factor = extentFactor * ccV.e(dist, groupExponent * 0.5, 1006, 940);
							break;
						case 3:
							if (!checkNodeSize)
							{
								factor = interEdgeFactor * ccV.e(dist, interEdgeExponent * 0.5, 808, 874);
							}
							else
							{
								double distRoot = cHV.g(dist, '̐', 837);
								double gap = distRoot - (target.Radius + node.Radius);
								if (!(gap > 0))
									continue;
								factor = interEdgeFactor * ccV.e(gap, interEdgeExponent + 1, 945, 1011) / distRoot;
							}
							break;
						case 2:
							target.Stamp = stamp;
							continue;
						default:
							continue;
					}
				}
				else if (!checkNodeSize)
				{
					// dist is squared, so exponent 2 multiplies by the squared distance and
					// exponent 0 by 1; the offset vector adds one more power of the distance to
					// the result.
					switch (exponent)
					{
						case 1:
							factor = attractionFactor * cHV.g(dist, 'ţ', 310);
							break;
						case 2:
							factor = attractionFactor * dist;
							break;
						case 0:
							factor = attractionFactor;
							break;
						default:
							factor = attractionFactor * ccV.e(dist, exponent * 0.5, 473, 411);
							break;
					}
				}
				else
				{
					double distRoot = cHV.g(dist, 'ʓ', 710);
					double gap = distRoot - (target.Radius + node.Radius);
					// Under node-size checking, overlapping endpoints exert no attraction at all.
					if (gap <= 0)
						continue;
					switch (exponent)
					{
						case 1:
							factor = gap * gap * attractionFactor / distRoot;
							break;
						case 2:
							factor = gap * gap * gap * attractionFactor / distRoot;
							break;
						case 0:
							factor = gap * attractionFactor / distRoot;
							break;
						default:
							factor = attractionFactor * ccV.e(gap, exponent + 1, 954, 1016) / distRoot;
							break;
					}
				}
				
				dx += ex * factor;
				dy += ey * factor;
				dz += ez * factor;
			}
			
			for (MU edge = node.Node.N; edge != null; edge = edge.y)
			{
				int edgeIndex = edge.X;
				NodeInfo source = nodeInfos[edge.c.w];
				NodeInfo parent = source.Parent;
				
				double ex, ey, ez;
				if (parent != null && parent.Kind == 3)
				{
					ex = parent.X + source.X - node.X;
					ey = parent.Y + source.Y - node.Y;
					ez = parent.Z + source.Z - node.Z;
				}
				else
				{
					ex = source.X - node.X;
					ey = source.Y - node.Y;
					ez = source.Z - node.Z;
				}
				
				double dist = ex * ex + ey * ey + ez * ez;
				double factor;
				if (typed && edgeTypes[edgeIndex] != 0)
				{
					switch (edgeTypes[edgeIndex])
					{
						case 1:
							source.Stamp = stamp;
							factor = ccV.e(source.Extent / source.EstimatedExtent, 3d, 828, 894) * groupForceFactor * ccV.e(dist, groupExponent * 0.5, 816, 882);
							break;
						case 2:
							source.Stamp = stamp;
							continue;
						case 3:
							if (!checkNodeSize)
							{
								factor = interEdgeFactor * ccV.e(dist, interEdgeExponent * 0.5, 669, 735);
							}
							else
							{
								double distRoot = cHV.g(dist, 'Ǜ', 398);
								double gap = distRoot - (source.Radius + node.Radius);
								if (!(gap > 0))
									continue;
								factor = interEdgeFactor * ccV.e(gap, interEdgeExponent + 1, 41, 107) / distRoot;
							}
							break;
						default:
							continue;
					}
				}
				else if (!checkNodeSize)
				{
					switch (exponent)
					{
						case 0:
							factor = attractionFactor;
							break;
						case 2:
							factor = attractionFactor * dist;
							break;
						case 1:
							factor = attractionFactor * cHV.g(dist, 'ƃ', 470);
							break;
						default:
							factor = attractionFactor * Math.Pow(dist, exponent * 0.5);
							break;
					}
				}
				else
				{
					double distRoot = cHV.g(dist, '̝', 840);
					double gap = distRoot - (source.Radius + node.Radius);
					if (gap <= 0)
						continue;
					switch (exponent)
					{
						case 1:
							factor = gap * gap * attractionFactor / distRoot;
							break;
						case 0:
							factor = gap * attractionFactor / distRoot;
							break;
						case 2:
							factor = gap * gap * gap * attractionFactor / distRoot;
							break;
						default:
							factor = attractionFactor * ccV.e(gap, exponent + 1, 480, 418) / distRoot;
							break;
					}
				}
				
				dx += ex * factor;
				dy += ey * factor;
				dz += ez * factor;
			}
			
			result.X += dx;
			result.Y += dy;
			result.Z += dz;
		}
		
		/// <summary>
		/// Same shift, stamp and restore procedure for Kind 3 group children as the other
		/// AddRepulsion, but it uses the exponent-driven repulsion.
		/// </summary>
		private void AddRepulsion(int exponent, NodeInfo info, ForceVector result)
		{
			NodeInfo group = info;
			if (group != null && group.Kind == 3)
			{
				for (Mb cell = group.bus.k; cell != null; cell = cell.D())
				{
					NodeInfo child = nodeInfos[((Mi) cell.Y).w];

					double oldX = child.X;
					double oldY = child.Y;
					double oldZ = child.Z;

					child.X += group.X;
					child.Y += group.Y;
					child.Z += group.Z;
					child.Stamp = info.Stamp;

					AddNodeRepulsion(exponent, child, result);

					child.X = oldX;
					child.Y = oldY;
					child.Z = oldZ;
				}
			}

			AddNodeRepulsion(exponent, info, result);
		}
		
		/// <summary>
		/// Repulsion with exponent h: without node-size checking it works on the squared distance,
		/// so h = 0 divides by dist and h = 2 by dist squared. Stamped nodes are skipped only when
		/// edge types exist; otherwise edge neighbours repel as well and the node itself drops out
		/// through dist == 0.
		/// </summary>
		private void AddNodeRepulsion(int h, NodeInfo M, ForceVector result)
		{
			double dx = 0, dy = 0, dz = 0;

            bool typed = (edgeTypes != null);

            int nFirst = nodeCount - 1;
            while (nFirst >= 0)
			{
				var node = nodeInfos[nFirst];
                if (typed && node.Stamp == M.Stamp)
                {
                    goto continueM;
                }

                double delta, delta2, delta3;
                NodeInfo parent = node.Parent;
                if (parent != null && parent.Kind == 3)
                {
                    if (parent == M || parent == M.Parent)
                    {
                        goto continueM;
                    }
                    delta = M.X - (parent.X + node.X);
                    delta2 = M.Y - (parent.Y + node.Y);
                    delta3 = M.Z - (parent.Z + node.Z);
                }
                else
                {
                    delta = M.X - node.X;
                    delta2 = M.Y - node.Y;
                    delta3 = M.Z - node.Z;
                }
                var dist = delta * delta + delta2 * delta2 + delta3 * delta3;
                if (dist == 0)
                {
                    goto continueM;
                }
                double factor;
                if (!checkNodeSize)
                {
                    switch (h)
                    {
                        case 2:
                            factor = repulsionFactor / (dist * dist);
                            break;
                        case 1:
                            factor = repulsionFactor / (dist * cHV.g(dist, '\u0097', 194));
                            break;
                        case 0:
                            factor = repulsionFactor / dist;
                            break;
                        default:
                            factor = repulsionFactor / ccV.e(dist, (h + 2) * 0.5, 271, 333);
                            break;
                    }
                }
                else
                {
                    double distRoot = cHV.g(dist, 'Ĕ', 321);
                    double gap = distRoot - (M.Radius + node.Radius);
                    if (gap <= 0)
                    {
                        // Overlapping nodes get a very large push from the 1e-08 divisor so that
                        // they separate quickly.
                        factor = repulsionFactor / (1e-08 * distRoot);
                    }
                    else
                    {
                        switch (h)
                        {
                            case 0:
                                factor = repulsionFactor / (gap * distRoot);
                                break;
                            case 2:
                                factor = repulsionFactor / (gap * gap * gap * distRoot);
                                break;
                            case 1:
                                factor = repulsionFactor / (gap * gap * distRoot);
                                break;
                            default:
                                factor = repulsionFactor / (ccV.e(gap, h + 1, 476, 414) * distRoot);
                                break;
                        }
                    }
                }
				
				dx += delta * factor;
				dy += delta2 * factor;
				dz += delta3 * factor;
				
				continueM:
				--nFirst;
			}
			result.X += dx;
			result.Y += dy;
			result.Z += dz;
		}
		
		
		/// <summary>
		/// Pulls Z toward the mean Z of the movable nodes, scaled by node count over
		/// squaredHeatSum, so the pull grows as heat drops; squaredHeatSum must be nonzero.
		/// </summary>
		private void AddPlaneForce(NodeInfo node, ForceVector f)
		{
			double n = positionSum.Z / movableNodes.Length - node.Z;
			f.Z += n * movableNodes.Length / squaredHeatSum;
		}
		
		
		/// <summary>
		/// Pulls M toward the barycenter of the movable nodes taken from positionSum; for example,
		/// a node 100 units left of it with gravity 0.0025 gets a push of 0.25.
		/// </summary>
		private void AddGravity(NodeInfo M, ForceVector result)
		{
			if (gravity != 0)
			{
				double dx = positionSum.X / movableNodes.Length - M.X;
				double dy = positionSum.Y / movableNodes.Length - M.Y;
				double dz = positionSum.Z / movableNodes.Length - M.Z;
				result.X += dx * gravity;
				result.Y += dy * gravity;
				result.Z += dz * gravity;
			}
		}
		
		/// <summary>
		/// Assigns rather than adds the components, so it must be the first contributor to a fresh
		/// vector or it discards earlier forces. The range grows with heat: heat 0.1 gives
		/// ±0.00021.
		/// </summary>
		private void AddRandomForce(NodeInfo U, ForceVector result)
		{
			double v = 0.0001 * (U.Heat + 2);
			if (v > 0)
			{
				result.X = random.u(- v, v);
				result.Y = random.u(- v, v);
				result.Z = random.u(- v, v);
			}
		}
		
		/// <summary>
		/// Moves Radius toward the target from cjA.V only when they differ by more than 10: up by a
		/// tenth of the gap or down by a quarter. For example, radius 50 with target 100 becomes
		/// 55.
		/// </summary>
		private void AdjustRadius(NodeInfo k)
		{
			
			if (k.EstimatedExtent != 0)
			{
				
				double pl = cjA.V(k.Extent, k.EstimatedExtent, 731, 757);
				
				if (pl > 0)
				{
					if (k.Radius < pl - 10)
					{
						k.Radius = ((9) * k.Radius + pl)/10;
					}
					else if (k.Radius > pl + 10)
					{
						k.Radius = ((3) * k.Radius + pl)/4;
					}
				}
			}
		}
		
		
		/// <summary>
		/// Sets the Extent of a Kind 1 parent to the largest child distance plus child radius,
		/// never below preferredEdgeLength + 1.
		/// </summary>
		private void UpdateGroupExtent(NodeInfo k)
		{
			var tExp = k.Parent;
			
			if (tExp != null && tExp.Kind == 1)
			{
				Mc children = tExp.bus;
				double extent = preferredEdgeLength + 1;
				
				for (Mb cell = children.k; cell != null; cell = cell.D())
				{
					var child = nodeInfos[((Mi) cell.Y).w];
					
					double delta = tExp.X - child.X;
					double delta2 = tExp.Y - child.Y;
					double delta3 = tExp.Z - child.Z;
					
					var dn = cHV.g(delta * delta + delta2 * delta2 + delta3 * delta3, 'Ɨ', 450) + child.Radius;
					if (dn > extent)
					{
						extent = dn;
					}
				}

                tExp.Extent = extent;
            }
        }

        /// <summary>
        /// Adapts heat from the cosine between this force and the last one Move recorded, so it
        /// must run before Move for the same force. Repeated agreement in sign raises heat by 0.45
        /// × cosine; otherwise by 0.15 × cosine.
        /// </summary>
        internal virtual void UpdateHeat(NodeInfo k, ForceVector result, double length)
		{
			// LastForceLength starts at 0.0001, so the first call proceeds with zero last
			// components, giving cosine 0 and an unchanged heat.
			if (length != 0 && k.LastForceLength != 0)
			{
				double cosine = (result.X * k.LastForceX + result.Y * k.LastForceY + result.Z * k.LastForceZ) / (length * k.LastForceLength);
				squaredHeatSum -= k.Heat * k.Heat;
				heatSum -= k.Heat;
				if (k.LastCosine * cosine > 0)
				{
					k.Heat += cosine * 0.45;
				}
				else
				{
					k.Heat += cosine * 0.15;
				}
				// Clamped to [0.1, maximumHeat] before the sphere damping below, so inactive nodes
				// can end up below 0.1.
				if (k.Heat > maximumHeat)
				{
					k.Heat = maximumHeat;
				}
				else if (k.Heat < 0.1)
				{
					k.Heat = 0.1;
				}
				if (sphereOfAction == 1 && !k.Active)
				{
					// Inactive nodes in mode 1 cool with distance; at distance 2 heat is
					// multiplied by 1 - 0.198 = 0.802.
					k.Heat *= 1d - 0.066 * (k.Distance + 1);
				}
				heatSum += k.Heat;
				squaredHeatSum += k.Heat * k.Heat;
				k.LastCosine = cosine;
            }
        }
		
		/// <summary>
		/// Shifts the node by result scaled by Heat / length and adds the same shift to positionSum
		/// so the barycenter stays current. It also records the force that the next UpdateHeat
		/// compares against; zero, negative or NaN lengths do nothing.
		/// </summary>
		internal virtual void Move(NodeInfo k, ForceVector result, double length)
		{
            if (!(length > 0))
            {
                return;
            }
            double f = k.Heat/length;
			
			double dx = result.X * f;
			k.X += dx;
			positionSum.X += dx;
			
			double dy = result.Y * f;
			k.Y += dy;
			positionSum.Y += dy;
			
			double dz = result.Z * f;
			k.Z += dz;
			positionSum.Z += dz;
			
			k.LastForceLength = length;
			k.LastForceX = result.X;
			k.LastForceY = result.Y;
			k.LastForceZ = result.Z;

        }
		
		/// <summary>
		/// Drops the per-run arrays and graph reference; Initialize has to run again before any
		/// force method is used.
		/// </summary>
		public virtual void Cleanup()
		{
			layoutGraph = null;
			nodeInfos = null;
			movableNodes = null;
			edgeRepulsion = null;
			edgeAttraction = null;
		}

        private static int Square(int d)
        {
            return d*d;
        }

        private static double Square(double d)
        {
            return d*d;
        }
		
		/// <summary>
		/// Gets the length that edge e should have.
		/// </summary>
		private double GetEdgeLength(MU e)
		{
			
			double length = preferredEdgeLength;
			
			
			MO currentData = layoutGraph.ns(EDGE_LENGTH_DATA);
			
			if (currentData != null && !(currentData.T(e) <= 0))
			{
				length = currentData.T(e);
			}
			
			if (sphereOfAction == 1)
			{
				MO sphere = layoutGraph.ns(SPHERE_OF_ACTION_NODES);
				if (!sphere.l(e.b) && !sphere.l(e.c))
				{
					double dx = layoutGraph.m(e.b) - layoutGraph.m(e.c);
					double dy = layoutGraph.G(e.b) - layoutGraph.G(e.c);
					length = cHV.g(dx * dx + dy * dy, '̄', 849) * 0.95 + 1;
					if (checkNodeSize)
					{
						length -= nodeInfos[e.b.w].Radius + nodeInfos[e.c.w].Radius;
						length = cHV.F(1d, length, 'Ǖ', 384);
					}
				}
			}
			
			return length;
		}

		public static readonly object SPHERE_OF_ACTION_NODES = "SPHERE_OF_ACTION_NODES";
		public static readonly object FIXED_GROUP_NODES_DPKEY = "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
		public static readonly object EDGE_LENGTH_DATA = "OrganicLayouter.EDGE_LENGTH_DATA";

		/// <summary>
		/// Mutable accumulator that force methods add into; it is reused, so callers reset it
		/// between nodes.
		/// </summary>
		internal sealed class ForceVector
		{
			public double X;
			public double Y;
			public double Z;

			public ForceVector()
			{
			}
		}

		private sealed class OwnerStage : Pk
		{
			private readonly OrganicLayouter owner;

			/// <summary>
			/// Returns true for a null graph or when Y is null, and otherwise defers to Y.
			/// </summary>
			public override bool vA(Ty graph)
			{
				if (graph != null)
				{
					if (Y == null)
					{
						return true;
					}
					return Y.vA(graph);
				}
				return true;
			}

			internal OwnerStage(OrganicLayouter owner)
			{
				this.owner = owner;
			}
		}

		private sealed class InsetsGroupBoundsCalculator : GA
		{
			public InsetsGroupBoundsCalculator()
			{
			}

			/// <summary>
			/// For entries whose O flag is set, the bounds come directly from the group node's
			/// insets from nF; all other entries use the base calculation.
			/// </summary>
			public override MM I(Ty graph, Mi groupNode, My entry)
			{
				if (!entry.O)
				{
					return base.I(graph, groupNode, entry);
				}
				PO insets = graph.nF(groupNode);
				return new MM.Ai(insets.Q, insets.A, insets.n, insets.v);
			}
		}

		internal sealed partial class NodeInfo
		{
			public readonly Mi Node;
			public double LastForceX;
			public double LastForceY;
			public double LastForceZ;
			public double LastForceLength;
			public int Stamp;
			public double Heat;
			public double X;
			public double Y;
			public double Z;
			public double Radius;
			public double LastCosine;
			public readonly bool Active;
			public int Distance;
			public sbyte Kind;
			public NodeInfo Parent;
			public double Extent;
			public double EstimatedExtent;

			internal NodeInfo(Mi node, double heat, bool active, double edgeLength, int nodeCount, xk random, Ty graph, sbyte placement)
			{
				Node = node;
				// Nonzero so that the first UpdateHeat call is not skipped.
				LastForceLength = 0.0001;
				Active = active;
				Heat = heat;
				LastCosine = 1d;
				// Radius is a quarter of the sum of the P and u values for the node.
				Radius = (graph.P(node) + graph.u(node)) / 4d;
				Extent = edgeLength;
				switch (placement)
				{
					case 1:
						X = Y = Z = 0d;
						return;
					case 0:
						// Random placement fills a cube whose half-width grows with edge length
						// and node count.
						double range = 0.45 * edgeLength * cHV.g(nodeCount, 'ʤ', 753);
						X = random.u(-range, range);
						Y = random.u(-range, range);
						Z = random.u(-range, range);
						return;
					default:
						X = graph.D(node).m;
						Y = graph.D(node).N;
						// Active nodes get a random Z within ±0.3 edge lengths so they can leave
						// the plane; inactive ones stay at Z = 0.
						if (Active)
						{
							Z = random.u(-edgeLength * 0.3, edgeLength * 0.3);
						}
						else
						{
							Z = 0d;
						}
						return;
				}
			}
		}
	}
}
