/*
 * Lays out a graph by force simulation in three coordinates, where each movable node carries its
 * own heat that sets how far it may step. Wk either prepares a grouped graph through Qd or calls
 * Initialize, which builds one fRp per node in nodeData, the subset allowed to move in
 * movableNodes, and running totals of heat and position. The main loop then repeatedly picks a
 * node with SelectNode, sums a random jitter, gravity, flattening, edge attraction and node
 * repulsion into one fRI, and hands it to M, which updates the heat, and then P, which moves the
 * node. The stamp counter links the attraction and repulsion passes: attraction marks edge
 * neighbours so the following repulsion pass can skip them. The loop ends when total heat falls
 * below a threshold, an iteration cap or time limit is hit, or an abort is raised, after which
 * group edges and bends are restored.
 */
using System;

using NE = d.bss;
using BR = d.NJ;

namespace d
{

	public partial class mIU:NE
	{
		/// <summary>
		/// Sphere of action mode: 0 moves every unfrozen node, 1 moves selected nodes plus
		/// unselected nodes whose level is 0 to 4, and 2 moves only selected nodes.
		/// </summary>
		private sbyte sphereOfAction;
		private double finalTemperature;
		private double squaredEdgeLength;
		/// <summary>
		/// Running totals of heat and squared heat over movable nodes; M subtracts a node's old
		/// value and adds its new one, so they stay exact without a rescan.
		/// </summary>
		private double heatSum;
		private double squaredHeatSum;
		/// <summary>
		/// Sum of movable node coordinates, kept current by P so AddGravity and AddFlatteningForce
		/// get the mean in constant time.
		/// </summary>
		private fRI positionSum;
		private double maximumHeat;
		/// <summary>
		/// Visit marker: each attraction pass increments it and writes it into the moving node's A
		/// and into chosen neighbours' A, and the repulsion loops skip nodes whose A equals the
		/// mover's.
		/// </summary>
		private int stamp;
		private IV currentGraph;
		/// <summary>
		/// Indexed by node.L for every node of the graph, movable or not.
		/// </summary>
		private fRp[] nodeData;
		private int nodeCount;
		/// <summary>
		/// SelectNode reorders this array in place, so its order has no meaning between iterations.
		/// </summary>
		private fRp[] movableNodes;
		private BO random;
		private double gravityFactor;
		private double gravity;
		private RW stopWatch;
		private double attractionFactor;
		private double repulsionFactor;
		private double[] edgeAttractions;
		private double[] edgeRepulsions;
		private bool wrapGraph;
		private bool deterministic;
		private WU groupHierarchy;
		private Im hiddenEdges;
		private Im movedEdges;
		private IJ originalPositions;
		/// <summary>
		/// Per-edge code indexed by edge.W: 0, or a null array, means an ordinary edge; 1 a
		/// compactness pull; 2 an edge that adds no force; 3 group attraction.
		/// </summary>
		private sbyte[] edgeTypes;
		private double groupAttractionFactor;
		private double groupCompactnessFactor;
		private lO groupBoundsCalculator;
		/// <summary>
		/// Indexed by node.L; an entry of 0 or more keeps that node out of movableNodes, and a null
		/// array freezes nothing.
		/// </summary>
		private int[] frozenNodes;
		private sbyte groupNodeMode;
		private sbyte initialPlacement = 1;
		private double initialTemperature = 0.65;
		private double preferredEdgeLength = 80.0;
		private double iterationFactor = 3.0;
		private bool considerNodeSizes = true;
		private bool useEdgeSpecificForces = true;
		private long maximumDuration = 30000L;
		private sbyte attraction = 1;
		private sbyte repulsion = 1;
		/// <summary>
		/// Iterations between abort and time checks; Initialize replaces this with 1 + 100000 /
		/// nodeCount.
		/// </summary>
		private int checkInterval = 1000;
		private int groupAttractionExponent = 1;
		private int additionalExponent = 1;
		private int compactnessExponent = 1;
		private double qualityTimeRatio = 0.2;
		
		public mIU():base()
		{
			finalTemperature = Vg.GL.i(0.1, 1.0, 138, 189);
			groupBoundsCalculator = new lR();
			w(new CoreStage(this));
			H = false;
			((Bm) (object) e).D = (BR) 1;
		}
		
		public virtual int A
		{
			set
			{
				// Only 0, 1 and 2 are accepted; these are the values for which the force methods
				// use explicit products, e.g. 1 divides the repulsion by gap squared.
				if (value > 2)
					throw new System.ArgumentException("Repulsion must lie within [0,2]");
				if (value < 0)
					throw new System.ArgumentException("Repulsion must lie within [0,2]");
				repulsion = (sbyte) value;
				
			}
			
			get
			{
				return (int) repulsion;
			}
			
		}
		
		public virtual int k
		{
			set
			{
				if (value > 2)
					throw new System.ArgumentException("Attraction must lie within [0,2]");
				if (value < 0)
					throw new System.ArgumentException("Attraction must lie within [0,2]");
				attraction = (sbyte) value;
				
			}
			
			get
			{
				return (int) attraction;
			}
			
		}
		
		public virtual lO G
		{
			set
			{
				groupBoundsCalculator = value;
			}
			
			get
			{
				return groupBoundsCalculator;
			}
			
		}
		
		public virtual double p
		{
			set
			{
				// The negated test also rejects NaN, since every comparison with NaN is false.
				if (!(value >= 0.0 && value <= 1.0))
					throw new System.ArgumentException(Vg.GL.X<object, object>(value, " not in [0,1]", 734, 744));
				qualityTimeRatio = value;
				
			}
			
			get
			{
				return qualityTimeRatio;
			}
			
		}

		public virtual myU E
		{
			set
			{
				// Accepts exactly myU.K, the zero value and myU.M; anything else throws and leaves
				// the stored mode unchanged.
				if (value == myU.K || (sbyte) value == 0 || value == myU.M)
				{
					groupNodeMode = (sbyte) value;
				}
				else
					throw new System.ArgumentException(UU.ffz.P((sbyte) value, 859, 882));
				
			}
			
			get
			{
				return (myU) groupNodeMode;
			}
			
		}
		
		public virtual double u
		{
			set
			{
				initialTemperature = value;
			}
			
			get
			{
				return initialTemperature;
			}
			
		}
		
		public virtual double V
		{
			set
			{
				this.finalTemperature = value;
			}
			
			get
			{
				return this.finalTemperature;
			}
			
		}
		
		public virtual bool O
		{
			set
			{
				deterministic = value;
			}
			
			get
			{
				return deterministic;
			}
			
		}
		
		public virtual bool m
		{
			set
			{
				wrapGraph = value;
			}
			
			get
			{
				return wrapGraph;
			}
			
		}
		
		public virtual double X
		{
			set
			{
				gravityFactor = value;
			}
			
			get
			{
				return gravityFactor;
			}
			
		}
		
		public virtual myk o
		{
			set
			{
				sphereOfAction = (sbyte) value;
				// Any nonzero sphere overwrites the initial placement with myX.s, so a different
				// placement must be set through Y after this property.
				if (sphereOfAction != 0)
					Y = myX.s;
				
			}
			
			get
			{
				return (myk) sphereOfAction;
			}
			
		}
		
		public virtual myX Y
		{
			set
			{
				initialPlacement = (sbyte) value;
			}
			
			get
			{
				return (myX) initialPlacement;
			}
			
		}
		
		public virtual long j
		{
			set
			{
				maximumDuration = value;
			}
			
			get
			{
				return maximumDuration;
			}
			
		}
		
		public virtual double q
		{
			set
			{
				iterationFactor = value;
			}
			
			get
			{
				return iterationFactor;
			}
			
		}
		
		public virtual int b
		{
			set
			{
				preferredEdgeLength = value;
			}
			
			get
			{
				return RS.Ac(preferredEdgeLength);
			}
			
		}
		
		public virtual bool R
		{
			set
			{
				considerNodeSizes = value;
			}
			
			get
			{
				return considerNodeSizes;
			}
			
		}
		
		/// <summary>
		/// Returns true iff this layouter can layout the current graph. </summary>
		public override bool Ws(IV graph)
		{
			// Every graph is accepted, null included.
			return true;
		}
		
		/// <summary>
		/// Performs the actual graph layout.
		/// </summary>
		/// <param name="graph"> the current graph
		/// </param>
		public override void Wk(IV graph)
		{
			if (graph == null)
				return ;
			currentGraph = graph;
			// Grouped graphs are prepared by Qd and restored by RestoreGraph; plain graphs go
			// through Initialize, with adapter.L and adapter.w bracketing the run when m is set,
			// also on the early return.
			bool grouped = WU.mx(graph);
			maa adapter = null;
			if (grouped)
			{
				if (!Qd(graph))
					return ;
			}
			else
			{
				adapter = new maa(graph);
				if (m)
					adapter.L();
				if (!Initialize(graph, null))
				{
					if (m)
						adapter.w();
					return ;
				}
			}

			try
			{
				fRI force = new fRI();
				long iteration = 0L;
				// With iterationFactor 3 and 10 movable nodes the argument is 3 * 100 + 20 * 10 =
				// 500, which mIC.M then combines with 10000.
				long maxIterations = RS.AB(iterationFactor * Square(movableNodes.Length) + 20 * movableNodes.Length);
				maxIterations = mIC.M(maxIterations, 10000L, 815, '̬');
				// M keeps each heat at 0.1 or more, apart from the damped sphere-1 neighbours, so
				// with finalTemperature 0.5 and 20 movable nodes the loop ends once heatSum is at
				// most 0.25 * 20 = 5.
				double minimumHeat = finalTemperature * finalTemperature * movableNodes.Length;
				// The counter is compared before it is decremented, so with checkInterval 1001 a
				// check happens on every 1002nd iteration.
				int checkCounter = checkInterval;
				try
				{
					while (heatSum > minimumHeat && iteration < maxIterations)
					{
						// select a node
						fRp node = SelectNode((int) (iteration & 2147483647L));
						
						// check whether we're supposed to abort
						if (checkCounter-- == 0)
						{
							// Setting iteration to the cap lets the current node finish its move;
							// the loop condition then ends the run.
							if (stopWatch.c() > maximumDuration)
								iteration = maxIterations;
							// An AlgorithmAbortedException raised here is caught below and just
							// ends the loop; qG still runs.
							zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.B();
							checkCounter = checkInterval;
						}
						// With sphere of action 1, unselected nodes get no random start; their
						// force is cleared to zero instead.
						if (sphereOfAction != 1 || node.buc)
						{
							ResetForce(node, force);
							AddGravity(node, force);
							AddFlatteningForce(node, force);
						}
						else
						{
							force.g = force.s = force.P = 0.0;
						}

						// calculate forces
						if (useEdgeSpecificForces)
						{
							AddEdgeForces(node, force);
							AddRepulsion(node, force);
						}
						else
						{
							AddAttraction(attraction, node, force);
							AddRepulsion((int) repulsion, node, force);
						}
						
						// apply velocity to node and to the displacement
						double length = Vg.GL.R(force.g * force.g + force.s * force.s + force.P * force.P, 320, 374);
						// M must run before P, because M compares the new force with the node's
						// previous force and length, which P then overwrites.
						M(node, force, length);
						P(node, force, length);
						
						if (grouped)
						{
							// UpdateGroupRadius writes bue of the node's enclosing group, and
							// AdjustRadius then moves this node's own N toward its target.
							UpdateGroupRadius(node);
							AdjustRadius(node);
						}
						iteration++;
					}
				}
				catch (zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException)
				{
				}
				finally
				{
					// qG runs after a normal end, a time-out and an abort alike.
					qG();
				}
			}
			finally
			{
				if (grouped)
				{
					// RestoreGraph runs even if the loop threw, so removed edges are put back into
					// the graph.
					RestoreGraph();
				}
				else if (m)
				{
					adapter.w();
				}
			}
		}
		
		/// <summary>
		/// Recursively computes the size of the given group node from the sizes of its children.
		/// </summary>
		/// <param name="hierarchy"> The group structure.
		/// </param>
		/// <param name="group"> The group node.
		/// </param>
		private double ComputeGroupSize(WU hierarchy, RX group)
		{
			Rl children = hierarchy.mN(group);
			double sum = 0.0;
			for (mN cell = ((mQ) children).L; cell != null; cell = cell.B())
			{
				RX child = (RX) cell.W;
				fRp data = nodeData[child.L];
				double size;
				if (hierarchy.mV(child) && !hierarchy.mN(child).Y && data.C != 3)
				{
					size = ComputeGroupSize(hierarchy, child);
					data.W = size;
					data.N = size;
				}
				else
				{
					size = data.N;
				}
				sum += size * size * 3.0;
			}
			
			double average = sum / (children.R + 1);
			average = Square(Vg.GL.R(average, 243, 197) + preferredEdgeLength * 0.9);
			return Vg.GL.R(average * children.R, 790, 800) * 0.5 + preferredEdgeLength;
		}
		
		/// <summary>
		/// Reinserts temporarily removed edges, moves the bends of the affected edges
		/// along with their nodes and releases the group structures.
		/// </summary>
		private void RestoreGraph()
		{
			// Hidden edges are reinserted only where currentGraph.im reports true for them.
			if (hiddenEdges != null)
			{
				for (int i = 0; i < hiddenEdges.R; i++)
				{
					RN edge = (RN) hiddenEdges.D(i);
					if (currentGraph.im(edge))
						currentGraph.g(edge);
				}
			}
			if (movedEdges != null)
			{
				for (int i = 0; i < movedEdges.R; i++)
				{
					RN edge = (RN) movedEdges.D(i);
					// Bends of each moved edge shift by how far the group at its j end travelled
					// since originalPositions was taken, e.g. a group moved from (100, 50) to
					// (130, 40) shifts every bend by (30, -10).
					currentGraph.iR(edge);
					CI bends = currentGraph.ia(edge);
					if (bends.TD() <= 0)
						continue;
					
					RX group = nodeData[edge.j.L].t.E;
					mE current = currentGraph.z(group);
					mE original = (mE) originalPositions.TT(group);
					double diffX = current.ax - original.ax;
					double diffY = current.az - original.az;
					for (int bendIndex = 0; bendIndex < bends.TD(); bendIndex++)
					{
						mE bend = bends.Tu(bendIndex);
						bends.i(bendIndex, bend.ax + diffX, bend.az + diffY);
					}
				}
			}
			
			// Group bounds are recomputed by NQ, with GroupInsetsProvider supplying the insets,
			// before the per-run group state is dropped.
			new NQ((aX) null, (lO) new GroupInsetsProvider()).Tn(currentGraph);
			hiddenEdges = null;
			frozenNodes = null;
			edgeTypes = null;
			if (groupHierarchy != null)
			{
				groupHierarchy.r();
				groupHierarchy = null;
			}
			movedEdges = null;
		}
		
		/// <summary>
		/// Initializes the data structures that are needed to lay out the given graph.
		/// </summary>
		/// <param name="graph">the graph of interest</param>
		/// <param name="levels">the distances of the nodes to the selected nodes, or null</param>
		/// <returns> whether there are nodes that may be moved. </returns>
		private bool Initialize(IV graph, int[] levels)
		{
			if (graph == null)
				return false;
			
			// With graph.u below 1 no per-run field is touched and the caller sees nothing to
			// move.
			if (graph.u < 1)
				return false;
			
			currentGraph = graph;
			stamp = 1;
			stopWatch = new RW();
			nodeCount = graph.M;
			squaredEdgeLength = Square(preferredEdgeLength);
			nodeData = new fRp[nodeCount];
			// Larger graphs check more often: 100 nodes give 1001, 200000 nodes give 1.
			checkInterval = 1 + 100000 / nodeCount;
			// E.g. gravityFactor 0.6 with edge length 80 gives 0.6 / 480 = 0.00125 per unit of
			// offset from the barycenter.
			gravity = gravityFactor / (preferredEdgeLength * 6.0);
			attractionFactor = mOT.J(preferredEdgeLength, - (attraction + 1), 221, '×');
			repulsionFactor = mOT.J(preferredEdgeLength, repulsion + 1, 928, 'Ϊ');
			heatSum = 0.0;
			squaredHeatSum = 0.0;
			positionSum = new fRI();
			maximumHeat = Vg.GL.i(20.0 * preferredEdgeLength, 10.0, 574, 521);
			// With O set, BO receives the fixed seed 666; otherwise it is built without a seed.
			if (O)
				random = new BO(666L);
			else
				random = new BO();

			double heat;
			// Placement mode 2 starts at 0.75 of the usual heat; in that mode fRp takes x and y
			// from the graph's current coordinates.
			if (initialPlacement != 2)
				heat = Vg.GL.i(0.1, Vg.GL.i(initialTemperature * preferredEdgeLength, maximumHeat, 74, 124), 448, 503);
			else
				heat = Vg.GL.i(0.1, Vg.GL.i(initialTemperature * preferredEdgeLength * 0.75, maximumHeat, 952, 910), 661, 674);

			RJ selection = graph.il(J);
			// Any nonzero sphere needs the selection provider stored under key J; without it the
			// layout refuses to start.
			if ((sbyte) o != 0 && selection == null)
				throw new System.InvalidOperationException("No DataProvider that specifies which nodes are to be laid out.");
			// Sphere 1 needs levels; when the caller passes none, VJ.M fills them from the
			// selection.
			if (levels == null && sphereOfAction == 1)
			{
				levels = new int[nodeCount];
				RT levelMap = Ig.y(levels);
				VJ.M(graph, selection, levelMap);
			}

			int count = nodeCount;
			int selectedCount = 0;
			// This switch only counts the movableNodes slots needed and hands edges to Ca; the
			// node loop below must fill exactly that many slots.
			switch ((sbyte) o)
			{
				case 1:
				{
					bool[] marked = new bool[graph.u];
					count = 0;
					RQ nodes = graph.oA();
					while (nodes.D)
					{
						RX node = nodes.u;
						if (frozenNodes == null || frozenNodes[node.L] < 0)
						{
							if (selection.v(node))
							{
								selectedCount++;
								marked[node.L] = true;
							}
							// A selected node, a level-1 neighbour and a level-6 neighbour give
							// count 2 here; frozen nodes are never counted or marked.
							if (selection.v(node) || (levels[node.L] < 5 && levels[node.L] >= 0))
							{
								count++;
								marked[node.L] = true;
							}
						}
						nodes.k();
					}
					// Without any selected, unfrozen node there is nothing to lay out.
					if (selectedCount < 1)
						return false;
					Rh edges = graph.ox();
					while (edges.D)
					{
						RN edge = edges.B;
						if (marked[edge.j.L] || marked[edge.U.L])
							Ca.L(graph, edge);
						edges.k();
					}
					break;
				}
				case 0:
					Ca.Q(graph);
					if (frozenNodes != null)
					{
						// Each frozen entry, value 0 or more, removes one slot.
						for (int i = 0; i < frozenNodes.Length; i++)
						{
							if (frozenNodes[i] >= 0)
								count--;
						}
					}
					break;
				case 2:
				{
					count = 0;
					Rh edges = graph.ox();
					while (edges.D)
					{
						RN edge = edges.B;
						if (selection.v(edge.j) || selection.v(edge.U))
							Ca.L(graph, edge);
						edges.k();
					}
					RQ nodes = graph.oA();
					while (nodes.D)
					{
						RX node = nodes.u;
						if (selection.v(node) && (frozenNodes == null || frozenNodes[node.L] < 0))
							count++;
						nodes.k();
					}
					break;
				}
			}

			// Slots are filled from the end through --count, so after the node loop count must be
			// 0, which the check below enforces.
			movableNodes = new fRp[count];
			RQ allNodes = graph.oA();
			while (allNodes.D)
			{
				RX node = allNodes.u;
				fRp data;
				switch (sphereOfAction)
				{
					case 2:
						if (!selection.v(node))
						{
							// Unselected nodes in sphere 2 get heat 0 and never enter
							// movableNodes.
							data = new fRp(node, 0.0, false, preferredEdgeLength, nodeCount, random, graph, initialPlacement);
						}
						else
						{
							data = new fRp(node, heat, true, preferredEdgeLength, nodeCount, random, graph, initialPlacement);
							if (frozenNodes != null && frozenNodes[node.L] >= 0)
								data.y = 0.0;
							else
								movableNodes[--count] = data;
						}
						break;
					case 1:
						if (selection.v(node))
						{
							data = new fRp(node, heat, true, preferredEdgeLength, nodeCount, random, graph, initialPlacement);
							if (frozenNodes != null && frozenNodes[node.L] >= 0)
								data.y = 0.0;
							else
								movableNodes[--count] = data;
						}
						else
						{
							// Unselected sphere-1 nodes start cooler the farther away they are:
							// with heat 8, level 0 gets 4 and level 2 gets 2; levels of 5 or more,
							// or negative ones, stay fixed with heat 0.
							data = new fRp(node, heat / (levels[node.L] + 2), false, preferredEdgeLength, nodeCount, random, graph, initialPlacement);
							data.bud = levels[node.L];
							if ((frozenNodes != null && frozenNodes[node.L] >= 0) || levels[node.L] >= 5 || levels[node.L] < 0)
								data.y = 0.0;
							else
								movableNodes[--count] = data;
						}
						break;
					default:
						data = new fRp(node, heat, true, preferredEdgeLength, nodeCount, random, graph, initialPlacement);
						if (frozenNodes != null && frozenNodes[node.L] >= 0)
						{
							data.y = 0.0;
							// Frozen nodes in this mode are also set to z = 0.
							data.B = 0.0;
						}
						else
							movableNodes[--count] = data;
						break;
				}
				nodeData[node.L] = data;
				allNodes.k();
			}

			// Only movable nodes feed the totals, so fixed nodes never count toward heatSum or the
			// barycenter.
			for (int i = 0; i < movableNodes.Length; i++)
			{
				fRp data = movableNodes[i];
				heatSum += data.y;
				squaredHeatSum += Square(data.y);
				positionSum.g += data.F;
				positionSum.s += data.I;
				positionSum.P += data.B;
			}
			if (count > 0)
				throw new System.Exception("Unexpected number of nodes allocated!");

			// Per-edge factors are used when an edge length provider exists under key bst, or in
			// sphere 1; PreferredLength reads nodeData, so this block must follow the node loop.
			if (graph.il(bst) != null || sphereOfAction == 1)
			{
				useEdgeSpecificForces = true;
				edgeAttractions = new double[graph.k];
				edgeRepulsions = new double[graph.k];
				Rh edges = graph.ox();
				while (edges.D)
				{
					RN edge = edges.B;
					double length = PreferredLength(edge);
					// Each edge gets its own attraction and repulsion factor from its preferred
					// length, using the same exponents as the global factors.
					edgeAttractions[edge.W] = mOT.J(length, - (attraction + 1), 366, 'Ť');
					edgeRepulsions[edge.W] = mOT.J(length, repulsion + 1, 34, '(');
					edges.k();
				}
			}
			else
			{
				useEdgeSpecificForces = false;
			}

			// Selected nodes are moved next to their placed neighbours before the simulation
			// starts.
			if ((sbyte) o != 0)
				PlaceSelectedNodes();
			// False when every node is frozen or outside the sphere, which makes Wk skip the
			// simulation.
			return movableNodes.Length > 0;
		}

		// Places the selected nodes, reached outward from the unselected ones, at the average position
		// of their neighbors.
		private void PlaceSelectedNodes()
		{
			// state maps each node to null (not yet seen), queued or placed; the two marker
			// objects are compared by reference.
			mQ queue = new mQ();
			RT state = currentGraph.oH();
			object queued = new object();
			object placed = new object();
			RJ selection = currentGraph.il(J);
			RQ nodes = currentGraph.oA();
			// The queue is seeded with selected nodes that touch an unselected node.
			while (nodes.D)
			{
				RX node = nodes.u;
				if (!selection.v(node))
				{
					RQ neighbors = node.qn();
					while (neighbors.D)
					{
						RX neighbor = neighbors.u;
						if (selection.v(neighbor) && state.J(neighbor) == null)
						{
							state.J(neighbor, queued);
							queue.Q(neighbor);
						}
						neighbors.k();
					}
				}
				nodes.k();
			}

			// Breadth-first sweep: selected nodes that the seeds cannot reach through selected
			// neighbours are never dequeued and keep their positions.
			while (!queue.Y)
			{
				RX node = (RX) queue.B();
				int count = 0;
				int sumX = 0;
				int sumY = 0;
				RQ neighbors = node.qn();
				while (neighbors.D)
				{
					RX neighbor = neighbors.u;
					if (state.J(neighbor) == null && selection.v(neighbor))
					{
						state.J(neighbor, queued);
						queue.Q(neighbor);
					}
					// A node averages only over unselected neighbors or ones already placed, so
					// positions spread outward from what is known. Sums are ints, so fractions are
					// dropped.
					if (!selection.v(neighbor) || state.J(neighbor) == placed)
					{
						sumX = (int) (sumX + nodeData[neighbor.L].F);
						sumY = (int) (sumY + nodeData[neighbor.L].I);
						count++;
					}
					neighbors.k();
				}
				// Neighbours at (10, 0) and (15, 5) give sums 25 and 5, so the node lands at (12,
				// 2) by integer division; with count 0 it keeps its position.
				if (count > 0)
				{
					nodeData[node.L].F = sumX / count;
					nodeData[node.L].I = sumY / count;
				}
				state.J(node, placed);
			}
			// The node map is handed back to the graph here and must not be used afterwards.
			currentGraph.ET(state);
		}

		// Picks a random node that has not been picked in the current round.
		private fRp SelectNode(int iteration)
		{
			int length = movableNodes.Length;
			// Each round fills movableNodes from the top down: with 4 nodes, iterations 0 to 3
			// give last = 3, 2, 1, 0, and iteration 4 starts a new round at 3; the pick is swapped
			// into slot last, so the slots above last hold this round's picks, provided the draw
			// stays below last + 1.
			int last = length - iteration % length - 1;
			int index = random.Gb(last + 1);
			fRp node = movableNodes[index];
			movableNodes[index] = movableNodes[last];
			movableNodes[last] = node;
			return node;
		}

		// Adds the forces along the edges of the node using the per-edge factors.
		private void AddEdgeForces(fRp node, fRI force)
		{
			double fx = 0.0;
			double fy = 0.0;
			double fz = 0.0;
			// The new stamp marks this node; each neighbour reached below gets it too, so the
			// repulsion pass leaves them out.
			stamp++;
			node.A = stamp;
			double compactness;
			// compactness is nonzero only for nodes with a child list and positive W, and scales
			// the pull along type-1 edges.
			if (node.buf != null && node.W > 0.0)
				compactness = mOT.J(node.bue / node.W, 3.0, 754, '˸') * groupCompactnessFactor;
			else
				compactness = 0.0;
			bool noEdgeTypes = edgeTypes == null;

			// A node with C 3 also collects pull along the edges that groupHierarchy.mf and mD
			// return for it; nodes inside it store offsets, so node.F + target.F is an absolute
			// position.
			if (node.C == 3)
			{
				for (mN cell = ((mQ) groupHierarchy.mf(node.E)).L; cell != null; cell = cell.B())
				{
					RN edge = (RN) cell.W;
					fRp source = nodeData[edge.j.L];
					fRp target = nodeData[edge.U.L];
					target.A = stamp;
					double dx, dy, dz;
					if (source.t != null && source.t.C == 3)
					{
						dx = source.t.F + source.F - (node.F + target.F);
						dy = source.t.I + source.I - (node.I + target.I);
						dz = source.t.B + source.B - (node.B + target.B);
					}
					else
					{
						dx = source.F - (node.F + target.F);
						dy = source.I - (node.I + target.I);
						dz = source.B - (node.B + target.B);
					}
					double squared = dx * dx + dy * dy + dz * dz;
					double factor;
					if (considerNodeSizes)
					{
						double distance = Vg.GL.R(squared, 400, 422);
						double gap = distance - (source.N + target.N);
						// Ends that already overlap add no pull.
						if (gap <= 0.0)
							continue;
						factor = groupAttractionFactor * mOT.J(gap, groupAttractionExponent + 1, 548, 'Ȯ') / distance;
					}
					else
					{
						factor = groupAttractionFactor * mOT.J(squared, groupAttractionExponent * 0.5, 98, 'h');
					}
					fx += dx * factor;
					fy += dy * factor;
					fz += dz * factor;
				}

				for (mN cell = ((mQ) groupHierarchy.mD(node.E)).L; cell != null; cell = cell.B())
				{
					RN edge = (RN) cell.W;
					fRp target = nodeData[edge.U.L];
					fRp source = nodeData[edge.j.L];
					source.A = stamp;
					double dx, dy, dz;
					if (target.t != null && target.t.C == 3)
					{
						dx = target.t.F + target.F - (node.F + source.F);
						dy = target.t.I + target.I - (node.I + source.I);
						dz = target.t.B + target.B - (node.B + source.B);
					}
					else
					{
						dx = target.F - (node.F + source.F);
						dy = target.I - (node.I + source.I);
						dz = target.B - (node.B + source.B);
					}
					double squared = dx * dx + dy * dy + dz * dz;
					double factor;
					if (considerNodeSizes)
					{
						double distance = Vg.GL.R(squared, 77, 123);
						double gap = distance - (target.N + source.N);
						if (gap <= 0.0)
							continue;
						factor = groupAttractionFactor * mOT.J(gap, groupAttractionExponent + 1, 617, 'ɣ') / distance;
					}
					else
					{
						factor = groupAttractionFactor * mOT.J(squared, groupAttractionExponent * 0.5, 624, 'ɺ');
					}
					fx += dx * factor;
					fy += dy * factor;
					fz += dz * factor;
				}
			}

			// This loop follows the list from node.E.G through P with the neighbour at edge.j; the
			// second loop uses node.E.x, M and edge.U. A neighbour inside a C-3 group stores
			// offsets, so that group's position is added first.
			for (RN edge = node.E.G; edge != null; edge = edge.P)
			{
				fRp other = nodeData[edge.j.L];
				other.A = stamp;
				fRp otherGroup = other.t;
				double dx, dy, dz;
				if (otherGroup != null && otherGroup.C == 3)
				{
					dx = otherGroup.F + other.F - node.F;
					dy = otherGroup.I + other.I - node.I;
					dz = otherGroup.B + other.B - node.B;
				}
				else
				{
					dx = other.F - node.F;
					dy = other.I - node.I;
					dz = other.B - node.B;
				}
				double distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
				// Coincident nodes are skipped, since dividing by distance below would fail.
				if (distance == 0.0)
					continue;
				double gap;
				if (considerNodeSizes)
					gap = Vg.GL.i(1e-06, distance - (node.N + other.N), 248, 207);
				else
					gap = distance;
				double factor;
				// Ordinary edges: for exponents 0 to 2, gap to the power attraction + 1 times the
				// edge's attraction factor, minus its repulsion factor over gap to the power
				// repulsion + 1; because dx points from node to neighbour, a positive result pulls
				// them together.
				if (noEdgeTypes || edgeTypes[edge.W] == 0)
				{
					switch (attraction)
					{
						case 0:
							factor = gap * edgeAttractions[edge.W];
							break;
						case 1:
							factor = gap * gap * edgeAttractions[edge.W];
							break;
						case 2:
							factor = gap * gap * gap * edgeAttractions[edge.W];
							break;
						default:
							factor = mOT.J(gap, attraction + 1, 469, 'ǟ') * edgeAttractions[edge.W];
							break;
					}
					switch (repulsion)
					{
						case 0:
							factor -= edgeRepulsions[edge.W] / gap;
							break;
						case 1:
							factor -= edgeRepulsions[edge.W] / (gap * gap);
							break;
						case 2:
							factor -= edgeRepulsions[edge.W] / (gap * gap * gap);
							break;
						default:
							factor -= edgeRepulsions[edge.W] / mOT.J(gap, repulsion + 1, 388, 'Ǝ');
							break;
					}
				}
				else
				{
					// Type 1 pulls with the compactness factor, type 2 adds nothing but leaves the
					// neighbour marked, type 3 combines group attraction with the edge's
					// repulsion, and other codes give 0.
					switch (edgeTypes[edge.W])
					{
						case 1:
							factor = compactness * mOT.J(distance, compactnessExponent + 1, 284, 'Ė');
							break;
						case 2:
							continue;
						case 3:
							factor = groupAttractionFactor * mOT.J(distance, groupAttractionExponent + 1, 587, 'Ɂ');
							switch (repulsion)
							{
								case 0:
									factor -= edgeRepulsions[edge.W] / gap;
									break;
								case 1:
									factor -= edgeRepulsions[edge.W] / (gap * gap);
									break;
								case 2:
									factor -= edgeRepulsions[edge.W] / (gap * gap * gap);
									break;
								default:
									factor -= edgeRepulsions[edge.W] / mOT.J(gap, repulsion + 1, 297, 'ģ');
									break;
							}
							break;
						default:
							factor = 0.0;
							break;
					}
				}
				// Dividing by distance turns dx, dy and dz into a direction, so factor acts as the
				// force magnitude along the edge.
				factor /= distance;
				fx += dx * factor;
				fy += dy * factor;
				fz += dz * factor;
			}

			for (RN edge = node.E.x; edge != null; edge = edge.M)
			{
				fRp other = nodeData[edge.U.L];
				other.A = stamp;
				fRp otherGroup = other.t;
				double dx, dy, dz;
				if (otherGroup != null && otherGroup.C == 3)
				{
					dx = otherGroup.F + other.F - node.F;
					dy = otherGroup.I + other.I - node.I;
					dz = otherGroup.B + other.B - node.B;
				}
				else
				{
					dx = other.F - node.F;
					dy = other.I - node.I;
					dz = other.B - node.B;
				}
				double distance = Vg.GL.R(dx * dx + dy * dy + dz * dz, 441, 399);
				if (distance == 0.0)
					continue;
				double gap;
				if (considerNodeSizes)
					gap = Vg.GL.i(1e-06, distance - (node.N + other.N), 773, 818);
				else
					gap = distance;
				double factor;
				if (noEdgeTypes || edgeTypes[edge.W] == 0)
				{
					switch (attraction)
					{
						case 0:
							factor = gap * edgeAttractions[edge.W];
							break;
						case 1:
							factor = gap * gap * edgeAttractions[edge.W];
							break;
						case 2:
							factor = gap * gap * gap * edgeAttractions[edge.W];
							break;
						default:
							factor = mOT.J(gap, attraction + 1, 32, '*') * edgeAttractions[edge.W];
							break;
					}
					switch (repulsion)
					{
						case 2:
							factor -= edgeRepulsions[edge.W] / (gap * gap * gap);
							break;
						case 0:
							factor -= edgeRepulsions[edge.W] / gap;
							break;
						case 1:
							factor -= edgeRepulsions[edge.W] / (gap * gap);
							break;
						default:
							factor -= edgeRepulsions[edge.W] / mOT.J(gap, repulsion + 1, 382, 'Ŵ');
							break;
					}
				}
				else
				{
					switch (edgeTypes[edge.W])
					{
						case 1:
							// This loop takes the compactness from the neighbour's bue and W,
							// while the loop above uses the moving node's.
							factor = mOT.J(other.bue / other.W, 3.0, 10, '\0') * groupCompactnessFactor * mOT.J(distance, compactnessExponent + 1, 69, 'O');
							break;
						case 3:
							factor = groupAttractionFactor * mOT.J(distance, groupAttractionExponent + 1, 799, '̕');
							switch (repulsion)
							{
								case 0:
									factor -= edgeRepulsions[edge.W] / gap;
									break;
								case 1:
									factor -= edgeRepulsions[edge.W] / (gap * gap);
									break;
								case 2:
									factor -= edgeRepulsions[edge.W] / (gap * gap * gap);
									break;
								default:
									factor -= edgeRepulsions[edge.W] / mOT.J(gap, repulsion + 1, 381, 'ŷ');
									break;
							}
							break;
						case 2:
							continue;
						default:
							factor = 0.0;
							break;
					}
				}
				factor /= distance;
				fx += dx * factor;
				fy += dy * factor;
				fz += dz * factor;
			}

			force.g += fx;
			force.s += fy;
			force.P += fz;
		}

		// Adds the repulsion of all other nodes, for a group node also to its children.
		private void AddRepulsion(fRp node, fRI force)
		{
			// Children of a C-3 group are shifted to absolute coordinates and given the group's
			// stamp, so they skip nodes the group already marked; after they are repelled they
			// shift back, and their force adds to the group's.
			if (node != null && node.C == 3)
			{
				for (mN cell = node.buf.L; cell != null; cell = cell.B())
				{
					fRp child = nodeData[((RX) cell.W).L];
					double oldX = child.F;
					double oldY = child.I;
					double oldZ = child.B;
					child.F += node.F;
					child.I += node.I;
					child.B += node.B;
					child.A = node.A;
					AddNodeRepulsion(child, force);
					child.F = oldX;
					child.I = oldY;
					child.B = oldZ;
				}
			}
			AddNodeRepulsion(node, force);
		}

		private void AddNodeRepulsion(fRp node, fRI force)
		{
			double fx = 0.0;
			double fy = 0.0;
			double fz = 0.0;
			for (int i = nodeCount - 1; i >= 0; i--)
			{
				fRp other = nodeData[i];
				// Skips the node itself and the neighbours marked in the attraction pass, whose
				// repulsion came from edgeRepulsions.
				if (other.A == node.A)
					continue;
				fRp otherGroup = other.t;
				double dx, dy, dz;
				if (otherGroup == null || otherGroup.C != 3)
				{
					dx = node.F - other.F;
					dy = node.I - other.I;
					dz = node.B - other.B;
				}
				else
				{
					// Members of the node, when it is a group, and members of its own group do not
					// push it.
					if (otherGroup == node || otherGroup == node.t)
						continue;
					dx = node.F - (otherGroup.F + other.F);
					dy = node.I - (otherGroup.I + other.I);
					dz = node.B - (otherGroup.B + other.B);
				}
				double squared = dx * dx + dy * dy + dz * dz;
				if (squared == 0.0)
					continue;
				double distance = Vg.GL.R(squared, 1008, 966);
				double gap;
				if (considerNodeSizes)
					gap = Vg.GL.i(1e-06, distance - (node.N + other.N), 162, 149);
				else
					gap = distance;
				// The factor divides repulsionFactor by gap to the power repulsion + 1 and by
				// distance; dx points away from other, so nodes are pushed apart. E.g. repulsion
				// 1, gap 20 and distance 40 give repulsionFactor / 16000.
				double factor;
				switch (repulsion)
				{
					case 0:
						factor = repulsionFactor / (gap * distance);
						break;
					case 1:
						factor = repulsionFactor / (gap * gap * distance);
						break;
					case 2:
						factor = repulsionFactor / (gap * gap * gap * distance);
						break;
					default:
						factor = repulsionFactor / (mOT.J(gap, repulsion + 1, 222, 'Ô') * distance);
						break;
				}
				fx += dx * factor;
				fy += dy * factor;
				fz += dz * factor;
			}
			force.g += fx;
			force.s += fy;
			force.P += fz;
		}

		// Adds the attraction along the edges of the node using the global factors.
		private void AddAttraction(int exponent, fRp node, fRI force)
		{
			double fx = 0.0;
			double fy = 0.0;
			double fz = 0.0;
			stamp++;
			node.A = stamp;
			double compactness;
			// In this pass only C-1 nodes get a compactness factor.
			if (node.C == 1)
				compactness = mOT.J(node.bue / node.W, 3.0, 390, 'ƌ') * groupCompactnessFactor;
			else
				compactness = 0.0;
			bool hasEdgeTypes = edgeTypes != null;

			if (node.C == 3)
			{
				for (mN cell = ((mQ) groupHierarchy.mf(node.E)).L; cell != null; cell = cell.B())
				{
					RN edge = (RN) cell.W;
					fRp source = nodeData[edge.j.L];
					fRp target = nodeData[edge.U.L];
					target.A = stamp;
					double dx, dy, dz;
					if (source.t != null && source.t.C == 3)
					{
						dx = source.t.F + source.F - (node.F + target.F);
						dy = source.t.I + source.I - (node.I + target.I);
						dz = source.t.B + source.B - (node.B + target.B);
					}
					else
					{
						dx = source.F - (node.F + target.F);
						dy = source.I - (node.I + target.I);
						dz = source.B - (node.B + target.B);
					}
					double squared = dx * dx + dy * dy + dz * dz;
					double factor;
					if (considerNodeSizes)
					{
						double distance = Vg.GL.R(squared, 88, 110);
						double gap = distance - (source.N + target.N);
						if (gap <= 0.0)
							continue;
						factor = groupAttractionFactor * System.Math.Pow(gap, (double) (groupAttractionExponent + 1)) / distance;
					}
					else
					{
						factor = groupAttractionFactor * mOT.J(squared, groupAttractionExponent * 0.5, 596, 'ɞ');
					}
					fx += dx * factor;
					fy += dy * factor;
					fz += dz * factor;
				}

				for (mN cell = ((mQ) groupHierarchy.mD(node.E)).L; cell != null; cell = cell.B())
				{
					RN edge = (RN) cell.W;
					fRp target = nodeData[edge.U.L];
					fRp source = nodeData[edge.j.L];
					source.A = stamp;
					double dx, dy, dz;
					if (target.t != null && target.t.C == 3)
					{
						dx = target.t.F + target.F - (node.F + source.F);
						dy = target.t.I + target.I - (node.I + source.I);
						dz = target.t.B + target.B - (node.B + source.B);
					}
					else
					{
						dx = target.F - (node.F + source.F);
						dy = target.I - (node.I + source.I);
						dz = target.B - (node.B + source.B);
					}
					double squared = dx * dx + dy * dy + dz * dz;
					double factor;
					if (considerNodeSizes)
					{
						double distance = Vg.GL.R(squared, 332, 378);
						double gap = distance - (target.N + source.N);
						if (gap <= 0.0)
							continue;
						factor = groupAttractionFactor * mOT.J(gap, groupAttractionExponent + 1, 840, '͂') / distance;
					}
					else
					{
						factor = groupAttractionFactor * mOT.J(squared, groupAttractionExponent * 0.5, 607, 'ɕ');
					}
					fx += dx * factor;
					fy += dy * factor;
					fz += dz * factor;
				}
			}

			for (RN edge = node.E.G; edge != null; edge = edge.P)
			{
				int edgeIndex = edge.W;
				fRp other = nodeData[edge.j.L];
				fRp otherGroup = other.t;
				double dx, dy, dz;
				if (otherGroup != null && otherGroup.C == 3)
				{
					dx = otherGroup.F + other.F - node.F;
					dy = otherGroup.I + other.I - node.I;
					dz = otherGroup.B + other.B - node.B;
				}
				else
				{
					dx = other.F - node.F;
					dy = other.I - node.I;
					dz = other.B - node.B;
				}
				double squared = dx * dx + dy * dy + dz * dz;
				double factor;
				// Typed edges: 1 pulls with compactness and marks the neighbour, 2 only marks it,
				// 3 uses group attraction without marking, and other codes add nothing.
				if (hasEdgeTypes && edgeTypes[edgeIndex] != 0)
				{
					switch (edgeTypes[edgeIndex])
					{
						case 1:
							other.A = stamp;
							factor = compactness * mOT.J(squared, compactnessExponent * 0.5, 941, 'Χ');
							break;
						case 3:
							if (considerNodeSizes)
							{
								double distance = Vg.GL.R(squared, 916, 930);
								double gap = distance - (other.N + node.N);
								if (!(gap > 0.0))
									continue;
								factor = groupAttractionFactor * mOT.J(gap, groupAttractionExponent + 1, 31, '\u0015') / distance;
							}
							else
							{
								factor = groupAttractionFactor * mOT.J(squared, groupAttractionExponent * 0.5, 826, '̰');
							}
							break;
						case 2:
							other.A = stamp;
							continue;
						default:
							continue;
					}
				}
				else if (considerNodeSizes)
				{
					double distance = Vg.GL.R(squared, 407, 417);
					double gap = distance - (other.N + node.N);
					if (gap <= 0.0)
						continue;
					// With sizes the factor is attractionFactor times gap to the power exponent +
					// 1, over distance; overlapping nodes add nothing.
					switch (exponent)
					{
						case 1:
							factor = gap * gap * attractionFactor / distance;
							break;
						case 2:
							factor = gap * gap * gap * attractionFactor / distance;
							break;
						case 0:
							factor = gap * attractionFactor / distance;
							break;
						default:
							factor = attractionFactor * mOT.J(gap, exponent + 1, 6, '\u000C') / distance;
							break;
					}
				}
				else
				{
					// Without sizes the factor is a power of squared: exponent 2 uses squared
					// itself and exponent 0 uses attractionFactor alone.
					switch (exponent)
					{
						case 1:
							factor = attractionFactor * Vg.GL.R(squared, 272, 294);
							break;
						case 2:
							factor = attractionFactor * squared;
							break;
						case 0:
							factor = attractionFactor;
							break;
						default:
							factor = attractionFactor * mOT.J(squared, exponent * 0.5, 834, '͈');
							break;
					}
				}
				fx += dx * factor;
				fy += dy * factor;
				fz += dz * factor;
			}

			for (RN edge = node.E.x; edge != null; edge = edge.M)
			{
				int edgeIndex = edge.W;
				fRp other = nodeData[edge.U.L];
				fRp otherGroup = other.t;
				double dx, dy, dz;
				if (otherGroup != null && otherGroup.C == 3)
				{
					dx = otherGroup.F + other.F - node.F;
					dy = otherGroup.I + other.I - node.I;
					dz = otherGroup.B + other.B - node.B;
				}
				else
				{
					dx = other.F - node.F;
					dy = other.I - node.I;
					dz = other.B - node.B;
				}
				double squared = dx * dx + dy * dy + dz * dz;
				double factor;
				if (hasEdgeTypes && edgeTypes[edgeIndex] != 0)
				{
					switch (edgeTypes[edgeIndex])
					{
						case 1:
							other.A = stamp;
							factor = mOT.J(other.bue / other.W, 3.0, 417, 'ƫ') * groupCompactnessFactor * mOT.J(squared, compactnessExponent * 0.5, 963, 'ω');
							break;
						case 2:
							other.A = stamp;
							continue;
						case 3:
							if (considerNodeSizes)
							{
								double distance = Vg.GL.R(squared, 824, 782);
								double gap = distance - (other.N + node.N);
								if (!(gap > 0.0))
									continue;
								factor = groupAttractionFactor * mOT.J(gap, groupAttractionExponent + 1, 784, '̚') / distance;
							}
							else
							{
								factor = groupAttractionFactor * mOT.J(squared, groupAttractionExponent * 0.5, 106, '`');
							}
							break;
						default:
							continue;
					}
				}
				else if (considerNodeSizes)
				{
					double distance = Vg.GL.R(squared, 720, 742);
					double gap = distance - (other.N + node.N);
					if (gap <= 0.0)
						continue;
					switch (exponent)
					{
						case 1:
							factor = gap * gap * attractionFactor / distance;
							break;
						case 0:
							factor = gap * attractionFactor / distance;
							break;
						case 2:
							factor = gap * gap * gap * attractionFactor / distance;
							break;
						default:
							factor = attractionFactor * mOT.J(gap, exponent + 1, 55, '=') / distance;
							break;
					}
				}
				else
				{
					switch (exponent)
					{
						case 0:
							factor = attractionFactor;
							break;
						case 2:
							factor = attractionFactor * squared;
							break;
						case 1:
							factor = attractionFactor * Vg.GL.R(squared, 233, 223);
							break;
						default:
							factor = attractionFactor * System.Math.Pow(squared, exponent * 0.5);
							break;
					}
				}
				fx += dx * factor;
				fy += dy * factor;
				fz += dz * factor;
			}

			force.g += fx;
			force.s += fy;
			force.P += fz;
		}

		// Adds the repulsion of all other nodes with the given exponent, for a group node also to its children.
		private void AddRepulsion(int exponent, fRp node, fRI force)
		{
			if (node != null && node.C == 3)
			{
				for (mN cell = node.buf.L; cell != null; cell = cell.B())
				{
					fRp child = nodeData[((RX) cell.W).L];
					double oldX = child.F;
					double oldY = child.I;
					double oldZ = child.B;
					child.F += node.F;
					child.I += node.I;
					child.B += node.B;
					child.A = node.A;
					AddNodeRepulsion(exponent, child, force);
					child.F = oldX;
					child.I = oldY;
					child.B = oldZ;
				}
			}
			AddNodeRepulsion(exponent, node, force);
		}

		private void AddNodeRepulsion(int exponent, fRp node, fRI force)
		{
			double fx = 0.0;
			double fy = 0.0;
			double fz = 0.0;
			bool hasEdgeTypes = edgeTypes != null;
			for (int i = nodeCount - 1; i >= 0; i--)
			{
				fRp other = nodeData[i];
				// Stamps are honoured only when edge types exist, because only typed edges mark
				// neighbours in AddAttraction; otherwise every neighbour also repels, and the node
				// itself drops out through the squared == 0 test.
				if (hasEdgeTypes && other.A == node.A)
					continue;
				fRp otherGroup = other.t;
				double dx, dy, dz;
				if (otherGroup != null && otherGroup.C == 3)
				{
					if (otherGroup == node || otherGroup == node.t)
						continue;
					dx = node.F - (otherGroup.F + other.F);
					dy = node.I - (otherGroup.I + other.I);
					dz = node.B - (otherGroup.B + other.B);
				}
				else
				{
					dx = node.F - other.F;
					dy = node.I - other.I;
					dz = node.B - other.B;
				}
				double squared = dx * dx + dy * dy + dz * dz;
				if (squared == 0.0)
					continue;
				double factor;
				if (considerNodeSizes)
				{
					double distance = Vg.GL.R(squared, 793, 815);
					double gap = distance - (node.N + other.N);
					if (gap <= 0.0)
					{
						// Overlapping nodes use 1e-08 in place of the gap power, which yields a
						// very strong push apart.
						factor = repulsionFactor / (1e-08 * distance);
					}
					else
					{
						switch (exponent)
						{
							case 0:
								factor = repulsionFactor / (gap * distance);
								break;
							case 2:
								factor = repulsionFactor / (gap * gap * gap * distance);
								break;
							case 1:
								factor = repulsionFactor / (gap * gap * distance);
								break;
							default:
								factor = repulsionFactor / (mOT.J(gap, exponent + 1, 934, 'ά') * distance);
								break;
						}
					}
				}
				else
				{
					switch (exponent)
					{
						// Without sizes, powers of squared stand in for the gap: exponent 0
						// divides by squared, exponent 2 by squared times squared.
						case 2:
							factor = repulsionFactor / (squared * squared);
							break;
						case 1:
							factor = repulsionFactor / (squared * Vg.GL.R(squared, 737, 727));
							break;
						case 0:
							factor = repulsionFactor / squared;
							break;
						default:
							factor = repulsionFactor / mOT.J(squared, (exponent + 2) * 0.5, 468, 'Ǟ');
							break;
					}
				}
				fx += dx * factor;
				fy += dy * factor;
				fz += dz * factor;
			}
			force.g += fx;
			force.s += fy;
			force.P += fz;
		}

		private void AddFlatteningForce(fRp node, fRI force)
		{
			// Pulls z toward the mean z of movable nodes; the factor n / squaredHeatSum grows as
			// nodes cool, e.g. with 10 nodes it is 0.25 at squaredHeatSum 40 and 100 at 0.1.
			double offset = positionSum.P / movableNodes.Length - node.B;
			force.P += offset * movableNodes.Length / squaredHeatSum;
		}

		// Pulls the node towards the barycenter of all movable nodes.
		private void AddGravity(fRp node, fRI force)
		{
			if (gravity != 0.0)
			{
				double dx = positionSum.g / movableNodes.Length - node.F;
				double dy = positionSum.s / movableNodes.Length - node.I;
				double dz = positionSum.P / movableNodes.Length - node.B;
				force.g += dx * gravity;
				force.s += dy * gravity;
				force.P += dz * gravity;
			}
		}

		// Replaces the force by a small random impulse.
		private void ResetForce(fRp node, fRI force)
		{
			// range is 0.0001 * (heat + 2), e.g. 0.0003 for heat 1; since heat is not negative,
			// every selected node starts its force from this jitter and not from zero.
			double range = 0.0001 * (node.y + 2.0);
			if (range > 0.0)
			{
				force.g = random.w(- range, range);
				force.s = random.w(- range, range);
				force.P = random.w(- range, range);
			}
		}

		// Moves the radius of a group node gradually towards its computed size.
		private void AdjustRadius(fRp node)
		{
			if (node.W == 0.0)
				return ;
			// Without a positive target, or with W at 0, N is left unchanged.
			double target = Vg.GL.i(node.bue, node.W, 449, 503);
			if (target > 0.0)
			{
				// Growth is slow and shrinking faster: N = 20 with target 100 becomes (180 + 100)
				// / 10 = 28, N = 100 with target 40 becomes (300 + 40) / 4 = 85, and within 10 of
				// the target nothing changes.
				int growSteps = 10;
				int shrinkSteps = 4;
				if (node.N < target - 10.0)
				{
					node.N = ((growSteps - 1) * node.N + target) / growSteps;
					return ;
				}
				if (node.N > target + 10.0)
					node.N = ((shrinkSteps - 1) * node.N + target) / shrinkSteps;
			}
		}

		// Updates the extent of the group that contains the node.
		private void UpdateGroupRadius(fRp node)
		{
			fRp group = node.t;
			// Only groups with C 1 are updated; bue becomes the largest of preferredEdgeLength + 1
			// and, for each child, its distance from the group plus the child's N.
			if (group != null && group.C == 1)
			{
				mQ children = group.buf;
				double radius = preferredEdgeLength + 1.0;
				for (mN cell = children.L; cell != null; cell = cell.B())
				{
					fRp child = nodeData[((RX) cell.W).L];
					double dx = group.F - child.F;
					double dy = group.I - child.I;
					double dz = group.B - child.B;
					double extent = Vg.GL.R(dx * dx + dy * dy + dz * dz, 291, 277) + child.N;
					if (extent > radius)
						radius = extent;
				}
				group.bue = radius;
			}
		}

		internal virtual void M(fRp node, fRI force, double length)
		{
			// fRp starts V at 0.0001, so a node's first move passes this test with cosine 0,
			// because its previous force components are still 0.
			if (length != 0.0 && node.V != 0.0)
			{
				// cosine compares the new force with the force of this node's last move: 1 for the
				// same direction, -1 for the opposite.
				double cosine = (force.g * node.P + force.s * node.Q + force.P * node.K) / (length * node.V);
				squaredHeatSum -= node.y * node.y;
				heatSum -= node.y;
				// A move that keeps the trend of the last one heats faster: last 0.5, now 0.8 adds
				// 0.36; last 0.8, now -0.6 gives a negative product and subtracts 0.09.
				if (node.bub * cosine > 0.0)
					node.y += cosine * 0.45;
				else
					node.y += cosine * 0.15;
				if (node.y > maximumHeat)
					node.y = maximumHeat;
				else if (node.y < 0.1)
					node.y = 0.1;
				if (sphereOfAction == 1 && !node.buc)
					node.y *= 1.0 - 0.066 * (node.bud + 1);
				heatSum += node.y;
				squaredHeatSum += node.y * node.y;
				node.bub = cosine;
			}
		}

		internal virtual void P(fRp node, fRI force, double length)
		{
			if (length > 0.0)
			{
				// The node moves along the force scaled by heat over length: force (3, 4, 0),
				// length 5 and heat 2 move it by (1.2, 1.6, 0).
				double scale = node.y / length;
				double dx = force.g * scale;
				node.F += dx;
				positionSum.g += dx;
				double dy = force.s * scale;
				node.I += dy;
				positionSum.s += dy;
				double dz = force.P * scale;
				node.B += dz;
				positionSum.P += dz;
				// The force and its length are kept for M's cosine on this node's next move.
				node.V = length;
				node.P = force.g;
				node.Q = force.s;
				node.K = force.P;
			}
		}

		public virtual void qO()
		{
			// Releases the per-run arrays and graph reference; they are rebuilt only by a new
			// layout run.
			currentGraph = null;
			nodeData = null;
			movableNodes = null;
			edgeRepulsions = null;
			edgeAttractions = null;
		}
		
		private static int Square(int c)
		{
			return c * c;
		}
		
		private static double Square(double c)
		{
			return c * c;
		}
		
		// Computes the (initial) preferred edge length of the supplied edge.
		// The calculated length is based on the current layout of the graph.
		private double PreferredLength(RN edge)
		{
			double myResult = preferredEdgeLength;
			
			RJ pEdgeLengths = currentGraph.il(bst);
			// A provided value for the edge replaces the default only when it exceeds 0.
			if (pEdgeLengths != null && pEdgeLengths.M(edge) > 0)
			{
			    myResult = pEdgeLengths.M(edge);
            }
			
            // In sphere 1, an edge between two unselected nodes keeps roughly its current length
            // (0.95 of it plus 1), so the fixed parts of the drawing are not pulled into a new
            // shape.
            if (sphereOfAction == 1)
			{
				RJ selection = currentGraph.il(J);
				if (!selection.v(edge.j) && !selection.v(edge.U))
				{
                    double dx = currentGraph.B(edge.j) - currentGraph.B(edge.U);
                    double dy = currentGraph.c(edge.j) - currentGraph.c(edge.U);
					myResult = Vg.GL.R((dx * dx + dy * dy), 545, 535) * 0.95 + 1.0;
					if (considerNodeSizes) 
					{
						myResult = myResult - (nodeData[edge.j.L].N + nodeData[edge.U.L].N);
						myResult = Vg.GL.i( 1.0, myResult, 293, 274);
					}
				}
			}
			return myResult;
		}
		
		/// <summary>
		/// Key of the provider that marks selected nodes, read whenever the sphere of action is
		/// nonzero.
		/// </summary>
		public static readonly object J="SPHERE_OF_ACTION_NODES";
		
        public static readonly object bsr = "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
		/// <summary>
		/// This constant is used to retrieve a <code> DataProvider </code>  that contains the edge lengths.
		/// </summary>
		public static readonly object bst="OrganicLayouter.EDGE_LENGTH_DATA";

		internal sealed class fRI
		{
			public double g;
			public double s;
			public double P;
		}

		private sealed class CoreStage: aI
		{
			private readonly mIU layout;
			
			/// <summary>
			/// A null graph or a missing inner stage j counts as acceptable; otherwise the inner
			/// stage decides.
			/// </summary>
			public override bool TY(IV l)
			{
				if (l == null)
					return true;
				if (j == null)
					return true;
				return j.TY(l);
			}

			internal CoreStage(mIU l)
			{
				layout = l;
			}
		}
		
		private sealed class GroupInsetsProvider: lR
		{
			public GroupInsetsProvider()
			{
			}
			
			public override mZ s(IV c, RX l, Rl n)
			{
                // When n.Y is true the insets come straight from the node's bounds, fields a, n, p
                // and v; otherwise the base provider computes them.
                if (!n.Y)
                    return base.s(c, l, n);
                aE bounds = c.@if(l);
				return new mZ.CB(bounds.a, bounds.n, bounds.p, bounds.v);
			}
		}
		
		/// <summary>
		/// Per-node simulation state: position, heat, previous force, size and group links, created
		/// once per run by Initialize.
		/// </summary>
		internal sealed class fRp
		{
			public readonly RX E;

			/// <summary>
			/// P, Q and K hold the force of the last move, with its length in V.
			/// </summary>
			public double P;

			public double Q;

			public double K;

			public double V;
			/// <summary>
			/// Last stamp written by an attraction pass; equal to the mover's stamp means this node
			/// is skipped in repulsion.
			/// </summary>
			public int A;

			/// <summary>
			/// Heat: the step length of this node's next move, kept within 0.1 and maximumHeat by
			/// M.
			/// </summary>
			public double y;

			/// <summary>
			/// x coordinate of node
			/// </summary>
			public double F;

			/// <summary>
			/// y coordinate of node
			/// </summary>
			public double I;

			/// <summary>
			/// z coordinate of node
			/// </summary>
			public double B;
			/// <summary>
			/// Size term subtracted from distances when considerNodeSizes is set; AdjustRadius
			/// moves it toward the group extent.
			/// </summary>
			public double N;

			/// <summary>
			/// Cosine of the last move, starting at 1.0, whose sign M compares with the next
			/// cosine.
			/// </summary>
			public double bub;
			public readonly bool buc;

			/// <summary>
			/// Level of an unselected sphere-1 node, used to damp its heat.
			/// </summary>
			public int bud;
			/// <summary>
			/// Kind code: 3 means nodes inside store offsets from this node, 1 marks groups whose
			/// extent UpdateGroupRadius maintains.
			/// </summary>
			public sbyte C;
			/// <summary>
			/// Data of the enclosing group, or null.
			/// </summary>
			public fRp t;
			/// <summary>
			/// Group extent, starting at the preferred edge length and divided by W for
			/// compactness.
			/// </summary>
			public double bue;

			public double W;

			/// <summary>
			/// Child nodes of a group, walked by the repulsion and radius methods.
			/// </summary>
			public mQ buf;

			internal fRp(RX node, double heat, bool selected, double edgeLength, int nodeCount, BO random, IV graph, sbyte placement)
			{
				E = node;
				V = 0.0001;
				buc = selected;
				y = heat;
				bub = 1.0;
				// N starts as a quarter of the sum of graph.XT and graph.XX for the node.
				N = (graph.XT(node) + graph.XX(node)) / 4.0;

				bue = edgeLength;

				switch (placement)
				{
					case 0:
					{
						// Placement 0 scatters nodes uniformly in a cube whose half-width grows
						// with the node count through Vg.GL.R; placement 1 starts every node at
						// the origin.
						double range = 0.45 * edgeLength * Vg.GL.R(nodeCount, 324, 370);
						F = random.w(- range, range);
						I = random.w(- range, range);
						B = random.w(- range, range);
						return ;
					}
					
					case 1:
						F = I = B = 0.0;
						return ;
					
					default:
                        F = graph.r(node).R;
                        I = graph.r(node).s;
						// With coordinates taken from the graph, only selected nodes get a random
						// depth within 0.3 edge lengths, and unselected ones stay at z = 0.
						if (buc)
                            B = random.w(- edgeLength * 0.3, edgeLength * 0.3);
						else
							B = 0.0;
						return ;
					
				}
			}
		}
	}
}
