/*
 * Computes a multilevel force-directed layout. CreateFiltration nests the nodes into levels by
 * repeatedly picking, with K and D, nodes that no earlier pick reaches, down to a core of coreSize
 * nodes. ve places the core on a circle and then adds each finer level's new nodes near three
 * coarser nodes found by ComputeNeighbors, relaxing every level with Iterate. Coarse levels pull
 * each pair toward graph distance times preferredEdgeLength, while level 0 uses edge attraction
 * and neighbor repulsion. All per-run arrays are shared fields indexed by node.e, so one instance
 * handles one ve call at a time.
 */
using System;
namespace B
{
	public class DFK:RL
	{
		private DFK.Filtration filtration;
		private int[] nodeLevels;
		/// <summary>
		/// Target length of one graph hop; ve widens it for the run when NodeSizeAware is set and
		/// restores it at the end.
		/// </summary>
		private int preferredEdgeLength = 40;
		/// <summary>
		/// Filled by ComputeNeighbors with reached nodes of a higher level than the searched node,
		/// in the order reached, with their distances in closestDistances.
		/// </summary>
		private wG[] closestNodes;
		private int[] closestDistances;
		private wa currentGraph;
		private wG[] nodes;
		private double averageNodeSize;
		private int initialHeat = 15;
		private int coreSize = 3;
		private int rounds = 10;
		private int finalRounds = 25;
		private int[] neighborCounts;
		/// <summary>
		/// Indexed [node.e][level]; ComputeNeighbors refills levels 0 through the node's own level.
		/// </summary>
		private DFK.NeighborList[][] neighborLists;
		private LU random;
		private double laxity = 2;
		private double repulsionFactor;
		private double attractionFactor;
		/// <summary>
		/// marks[i] equals the current stamp when node i was reached in this ComputeNeighbors call,
		/// so the array never needs clearing.
		/// </summary>
		private int[] marks;
		private int[] distances;
		private double[][] candidateDistances;
		private int[] bestTriple;
		private double[] candidateX;
		private double[] candidateY;
		private EP queue;
		private int stamp;
		private bool smartInitialPlacement = true;
		private bool deterministic;
		private bool nodeSizeAware;
		private int nodeCount;
		private double[] heat;
		private double[] previousForceLength;
		private double[] forceLength;
		private double[] forceX;
		private double[] forceY;
		private double[] previousForceX;
		private double[] previousForceY;
		private double[] previousCosine;
		private double[] x;
		private double[] y;
		private double edgeLengthSquared;
		private int levelCount;
		private int[] levelSizes;
		/// <summary>
		/// Ordered so that the first levelSizes[k] entries are exactly the nodes whose level is k
		/// or higher.
		/// </summary>
		private wG[] orderedNodes;
		/// <summary>
		/// Allocates the fixed buffers for smart placement: six candidate points, two for each pair
		/// of the three closest nodes, their pairwise table and the winning triple.
		/// </summary>
		public DFK()
		{
			this.edgeLengthSquared = (double)(this.preferredEdgeLength * this.preferredEdgeLength);
			double[][] matrix = new double[6][];
			for (int i = 0; i < 6; i++)
			{
				matrix[i] = new double[6];
			}
			this.candidateDistances = matrix;
			this.bestTriple = new int[3];
			this.candidateX = new double[6];
			this.candidateY = new double[6];
		}
		public override bool vo(wa graph)
		{
			return graph != null;
		}
		/// <summary>
		/// Rounds per level: the core gets l − 1 and an intermediate level k gets (l − 1)(1 + k²).
		/// </summary>
		public virtual int l
		{
			get
			{
				return this.rounds;
			}
			set
			{
				this.rounds = value;
			}
		}
		public virtual int t
		{
			get
			{
				return this.finalRounds;
			}
			set
			{
				this.finalRounds = value;
			}
		}
		public virtual int a
		{
			get
			{
				return this.preferredEdgeLength;
			}
			set
			{
				this.preferredEdgeLength = value;
			}
		}
		public virtual int k
		{
			get
			{
				return this.initialHeat;
			}
			set
			{
				this.initialHeat = value;
			}
		}
		public override void ve(wa graph)
		{
			// Below two in graph.e, only Vj.r runs and no coordinates are set here.
			if (graph == null || graph.e < 2)
			{
				if (graph != null)
				{
					Vj.r(graph, true);
				}
				return;
			}
			// Two nodes: the first from graph.OT() goes to (0, 0), the second to (0,
			// preferredEdgeLength), widened by half of each node's oM value when NodeSizeAware is
			// set.
			if (graph.e == 2)
			{
				Vj.r(graph, true);
				wU cursor = graph.OT();
				wG first = cursor.f;
				graph.D(first, 0.0, 0.0);
				cursor.T();
				if (this.nodeSizeAware)
				{
					graph.D(cursor.f, 0.0, (double)this.preferredEdgeLength + graph.oM(cursor.f) / 2.0 + graph.oM(first) / 2.0);
				}
				else
				{
					graph.D(cursor.f, 0.0, (double)this.preferredEdgeLength);
				}
				return;
			}
			int originalEdgeLength = this.preferredEdgeLength;
			this.nodes = graph.Ou();
			// Adds twice the mean of (oJ + oM)/4; with oJ = 30 and oM = 10 on every node the
			// length grows from 40 to 60. This must precede Initialize, which derives the squared
			// length and both force factors from it.
			if (this.nodeSizeAware)
			{
				this.averageNodeSize = 0.0;
				for (int i = this.nodes.Length - 1; i >= 0; i--)
				{
					wG node = this.nodes[i];
					this.averageNodeSize += (graph.oJ(node) + graph.oM(node)) / 4.0;
				}
				this.averageNodeSize /= (double)this.nodes.Length;
				this.preferredEdgeLength = (int)((double)this.preferredEdgeLength + 2.0 * this.averageNodeSize);
			}
			this.Initialize(graph);
			int level = this.levelCount - 1;
			// The core is placed and relaxed for rounds − 1 iterations before any finer level is
			// added.
			this.PlaceCore();
			for (int round = this.rounds - 1; round > 0; round--)
			{
				this.Iterate(level, false);
			}
			for (level = this.levelCount - 2; level >= 0; level--)
			{
				int levelSize = this.levelSizes[level];
				double levelHeat;
				// Heat is initialHeat·4^(level−1)·(1 + length/80 in integer division); with 15 and
				// 40, level 3 gets 15·16·1 = 240 and level 0 gets half the base, 7.5.
				if (level > 0)
				{
					levelHeat = (double)(this.initialHeat * (1 << (level - 1) * 2) * (1 + this.preferredEdgeLength / 80));
				}
				else
				{
					levelHeat = (double)this.initialHeat * 0.5 * (double)(1 + this.preferredEdgeLength / 80);
				}
				// Resets heat for every node on this level, including the coarser ones in the
				// prefix of orderedNodes.
				for (int i = levelSize - 1; i >= 0; i--)
				{
					this.heat[this.orderedNodes[i].e] = levelHeat;
				}
				for (int i = this.levelSizes[level + 1]; i < levelSize; i++)
				{
					wG node = this.orderedNodes[i];
					int index = node.e;
					this.ComputeNeighbors(node);
					int first = this.closestNodes[0].e;
					int second = this.closestNodes[1].e;
					int third = this.closestNodes[2].e;
					// Smart placement intersects circles around each pair of the three closest
					// nodes, filling candidate slots 0 to 5; otherwise the node starts at their
					// centroid.
					if (this.smartInitialPlacement)
					{
						this.ComputeCircleIntersection(0, 1, 0);
						this.ComputeCircleIntersection(0, 2, 2);
						this.ComputeCircleIntersection(1, 2, 4);
						this.PlaceAtBestTriangle(index);
					}
					else
					{
						this.x[index] = (this.x[first] + this.x[second] + this.x[third]) / 3.0;
						this.y[index] = (this.y[first] + this.y[second] + this.y[third]) / 3.0;
					}
					// Two quick moves against only the three closest nodes; unlike Iterate, the
					// node moves immediately.
					for (int step = 2; step > 0; step--)
					{
						this.ComputeInitialForce(node, 3);
						this.UpdateHeat(node);
						this.previousForceX[index] = this.forceX[index];
						this.previousForceY[index] = this.forceY[index];
						this.previousForceLength[index] = this.forceLength[index];
						this.forceX[index] *= this.heat[index];
						this.forceY[index] *= this.heat[index];
						if (this.forceLength[index] != 0.0)
						{
							this.forceX[index] /= this.forceLength[index];
							this.forceY[index] /= this.forceLength[index];
						}
						this.x[index] += this.forceX[index];
						this.y[index] += this.forceY[index];
					}
				}
				// With rounds 10, level 2 gets 9·5 = 45 iterations.
				if (level >= 1)
				{
					for (int round = (this.rounds - 1) * (1 + level * level); round > 0; round--)
					{
						this.Iterate(level, false);
					}
				}
				else
				{
					for (int round = this.finalRounds - 1; round > 0; round--)
					{
						this.Iterate(level, true);
					}
				}
			}
			if (this.nodeSizeAware)
			{
				this.preferredEdgeLength = originalEdgeLength;
			}
			// x and y are read here by position i in nodes but written by node.e elsewhere, so the
			// two numberings must coincide.
			for (int i = this.nodeCount - 1; i >= 0; i--)
			{
				graph.D(this.nodes[i], this.x[i], this.y[i]);
			}
			this.ReleaseArrays();
		}
		/// <summary>
		/// Drops the per-run arrays; Initialize allocates them anew, while the candidate buffers,
		/// random and currentGraph stay.
		/// </summary>
		private void ReleaseArrays()
		{
			this.nodes = null;
			this.queue = null;
			this.marks = null;
			this.distances = null;
			this.forceX = null;
			this.forceY = null;
			this.heat = null;
			this.previousForceLength = null;
			this.forceLength = null;
			this.previousForceX = null;
			this.previousForceY = null;
			this.previousCosine = null;
			this.x = null;
			this.y = null;
			this.neighborCounts = null;
			this.neighborLists = null;
			this.closestNodes = null;
			this.closestDistances = null;
			this.levelSizes = null;
			this.orderedNodes = null;
			this.nodeLevels = null;
		}
		/// <summary>
		/// Picks, among the 20 triples of candidates, the one whose three pairwise jK.L values have
		/// the smallest sum and puts the node at its centroid; the strict comparison keeps the
		/// first such triple in i &lt; j &lt; n order on ties.
		/// </summary>
		private void PlaceAtBestTriangle(int index)
		{
			for (int i = 0; i < 6; i++)
			{
				for (int j = i + 1; j < 6; j++)
				{
					double dx = this.candidateX[i] - this.candidateX[j];
					double dy = this.candidateY[i] - this.candidateY[j];
					this.candidateDistances[i][j] = (this.candidateDistances[j][i] = jK.L(dx * dx + dy * dy, 424, 'ƺ'));
				}
			}
			double best = double.MaxValue;
			for (int i = 0; i < 6; i++)
			{
				for (int j = i + 1; j < 6; j++)
				{
					for (int n = j + 1; n < 6; n++)
					{
						double sum = this.candidateDistances[i][j] + this.candidateDistances[i][n] + this.candidateDistances[j][n];
						if (sum < best)
						{
							best = sum;
							this.bestTriple[0] = i;
							this.bestTriple[1] = j;
							this.bestTriple[2] = n;
						}
					}
				}
			}
			this.x[index] = (this.candidateX[this.bestTriple[0]] + this.candidateX[this.bestTriple[1]] + this.candidateX[this.bestTriple[2]]) / 3.0;
			this.y[index] = (this.candidateY[this.bestTriple[0]] + this.candidateY[this.bestTriple[1]] + this.candidateY[this.bestTriple[2]]) / 3.0;
		}
		/// <summary>
		/// Writes two candidates into slot and slot + 1; each radius is the node's search distance
		/// times half the edge length, so distance 2 with length 40 gives 40.
		/// </summary>
		private void ComputeCircleIntersection(int first, int second, int slot)
		{
			int e = this.closestNodes[first].e;
			int e2 = this.closestNodes[second].e;
			double dx = this.x[e2] - this.x[e];
			double dy = this.y[e2] - this.y[e];
			double radius = (double)this.closestDistances[first] * (double)this.preferredEdgeLength * 0.5;
			double radius2 = (double)this.closestDistances[second] * (double)this.preferredEdgeLength * 0.5;
			double length = jK.L(dx * dx + dy * dy, 783, '\u031D');
			if (length > 0.0)
			{
				// Equals (length² + radius² − radius2²)/(2·length); candidates sit at the first
				// node plus (dx, dy)·along/length and a perpendicular part.
				double along = (radius2 * radius2 - radius * radius - length * length) / (-2.0 * length);
				double squared = radius * radius - along * along;
				// A positive remainder yields two points at ±across along (dy, −dx), one on each
				// side of the line.
				if (squared > 0.0)
				{
					double across = jK.L(squared, 481, 'ǳ');
					this.candidateX[slot] = this.x[e] + (dx * along + dy * across) / length;
					this.candidateY[slot] = this.y[e] + (dy * along - dx * across) / length;
					this.candidateX[slot + 1] = this.x[e] + (dx * along - dy * across) / length;
					this.candidateY[slot + 1] = this.y[e] + (dy * along + dx * across) / length;
					return;
				}
				// Otherwise both slots get one point at fraction ratio of (dx, dy) from the first
				// node; in the last case equal radii give ratio 0.5, the midpoint.
				double ratio;
				if (radius > radius2 + length)
				{
					ratio = (radius + radius2 + length) / (2.0 * length);
				}
				else if (radius2 > radius + length)
				{
					ratio = (-radius + (length - radius2)) / (2.0 * length);
				}
				else
				{
					ratio = (radius + (length - radius2)) / (2.0 * length);
				}
				this.candidateX[slot] = (this.candidateX[1 + slot] = this.x[e] + dx * ratio);
				this.candidateY[slot] = (this.candidateY[1 + slot] = this.y[e] + dy * ratio);
				return;
			}
			this.candidateX[slot] = (this.candidateX[1 + slot] = this.x[e]);
			this.candidateY[slot] = (this.candidateY[1 + slot] = this.y[e]);
		}
		/// <summary>
		/// Every force on the level is computed before any node moves, so a round only sees
		/// positions from the round before.
		/// </summary>
		private void Iterate(int level, bool useEdges)
		{
			int num = this.levelSizes[level];
			for (int i = 0; i < num; i++)
			{
				if (useEdges)
				{
					this.ComputeSpringForce(this.orderedNodes[i], level);
				}
				else
				{
					this.ComputeDistanceForce(this.orderedNodes[i], level);
				}
				// UpdateHeat must run before the previous force is overwritten, since it compares
				// the new raw force with the stored one.
				this.UpdateHeat(this.orderedNodes[i]);
				int e = this.orderedNodes[i].e;
				this.previousForceX[e] = this.forceX[e];
				this.previousForceY[e] = this.forceY[e];
				this.previousForceLength[e] = this.forceLength[e];
				// Multiplying by heat and dividing by the length gives a step of exactly heat
				// units; a zero force already has zero components.
				this.forceX[e] *= this.heat[e];
				this.forceY[e] *= this.heat[e];
				if (this.forceLength[e] != 0.0)
				{
					this.forceX[e] /= this.forceLength[e];
					this.forceY[e] /= this.forceLength[e];
				}
			}
			for (int i = 0; i < num; i++)
			{
				int e = this.orderedNodes[i].e;
				this.x[e] += this.forceX[e];
				this.y[e] += this.forceY[e];
			}
		}
		/// <summary>
		/// Spreads the core by angle i·2π/coreSize through qz.hO.N and yi.O, scaled by
		/// 2^levelCount·(length/4 in integer division); three levels with length 40 give 8·10 = 80.
		/// </summary>
		private void PlaceCore()
		{
			int level = this.levelCount - 1;
			int size = this.levelSizes[level];
			double centerX = 0.0;
			double centerY = 0.0;
			double radius = (double)((1 << this.levelCount) * (this.preferredEdgeLength / 4));
			for (int i = 0; i < this.coreSize; i++)
			{
				wG node = this.orderedNodes[i];
				this.x[node.e] = qz.hO.N((double)i * 3.1415926535897931 * 2.0 / (double)this.coreSize, 807, 832) * radius;
				this.y[node.e] = yi.O((double)i * 3.1415926535897931 * 2.0 / (double)this.coreSize, 'Ĳ', 'ĳ') * radius;
				this.ComputeNeighbors(node);
			}
			// Centers the core level on the origin; CreateFiltration sizes that level to coreSize,
			// so both loops cover the same nodes.
			for (int i = 0; i < size; i++)
			{
				centerX += this.x[this.orderedNodes[i].e];
				centerY += this.y[this.orderedNodes[i].e];
			}
			centerX /= (double)size;
			centerY /= (double)size;
			for (int i = 0; i < size; i++)
			{
				this.x[this.orderedNodes[i].e] = this.x[this.orderedNodes[i].e] - centerX;
				this.y[this.orderedNodes[i].e] = this.y[this.orderedNodes[i].e] - centerY;
			}
		}
		/// <summary>
		/// Reads start positions for nodes[i], so ve must set nodes first.
		/// </summary>
		private void Initialize(wa graph)
		{
			this.currentGraph = graph;
			if (this.deterministic)
			{
				// Deterministic mode passes the fixed seed 42 to LU instead of using its
				// parameterless constructor.
				this.random = new LU(42L);
			}
			else
			{
				this.random = new LU();
			}
			Vj.r(graph, true);
			this.nodeCount = graph.y;
			this.stamp = 0;
			this.queue = new EP(this.nodeCount + 1);
			this.marks = new int[this.nodeCount];
			this.distances = new int[this.nodeCount];
			this.closestNodes = new wG[3];
			this.closestDistances = new int[3];
			// With length 40 and laxity 2: repulsionFactor = 64000/4 = 16000 and attractionFactor
			// = 1/160 = 0.00625.
			this.edgeLengthSquared = (double)(this.preferredEdgeLength * this.preferredEdgeLength);
			this.repulsionFactor = this.edgeLengthSquared * (double)this.preferredEdgeLength / (2.0 * this.laxity);
			this.attractionFactor = 1.0 / (2.0 * this.laxity * (double)this.preferredEdgeLength);
			// The filtration and ComputeNeighborCounts depend on this coreSize and on each other's
			// results, so the order here matters.
			this.coreSize = DK.dT.k(this.nodeCount, this.coreSize, 327, 325);
			this.filtration = DFK.CreateFiltration(graph, this.coreSize);
			this.levelCount = this.filtration.LevelCount;
			this.levelSizes = this.filtration.LevelSizes;
			this.orderedNodes = this.filtration.Nodes;
			this.nodeLevels = this.filtration.NodeLevels;
			this.heat = new double[this.nodeCount];
			this.previousForceLength = new double[this.nodeCount];
			this.forceLength = new double[this.nodeCount];
			this.forceX = new double[this.nodeCount];
			this.forceY = new double[this.nodeCount];
			this.previousForceX = new double[this.nodeCount];
			this.previousForceY = new double[this.nodeCount];
			this.previousCosine = new double[this.nodeCount];
			this.x = new double[this.nodeCount];
			this.y = new double[this.nodeCount];
			this.ComputeNeighborCounts();
			this.neighborLists = (DFK.NeighborList[][])wF.y(typeof(DFK.NeighborList), this.nodeCount, this.levelCount);
			for (int i = 0; i < this.nodeCount; i++)
			{
				this.heat[i] = (double)this.initialHeat;
				// Starting previousCosine at 1 makes a first positive cosine count as continuing;
				// previousForceLength stays 0, so the first UpdateHeat changes nothing.
				this.previousCosine[i] = 1.0;
				this.previousForceX[i] = 0.0;
				this.previousForceY[i] = 0.0;
				this.forceX[i] = 0.0;
				this.forceY[i] = 0.0;
				this.x[i] = (double)graph.P(this.nodes[i]);
				this.y[i] = (double)graph.U(this.nodes[i]);
			}
		}
		/// <summary>
		/// The numerator of factor is zero when the squared separation equals (distance·length)²,
		/// negative when closer and positive when farther; distance 2 with length 40 adds nothing
		/// at separation 80. Coincident pairs are skipped.
		/// </summary>
		private void ComputeInitialForce(wG node, int count)
		{
			int e = node.e;
			double nodeX = this.x[e];
			double nodeY = this.y[e];
			double sumX = 0.0;
			double sumY = 0.0;
			for (int i = count - 1; i >= 0; i--)
			{
				int other = this.closestNodes[i].e;
				double dx = this.x[other] - nodeX;
				double dy = this.y[other] - nodeY;
				double squared = dx * dx + dy * dy;
				if (squared > 0.0)
				{
					int distance = this.closestDistances[i];
					double distanceSquared = (double)distance * (double)distance;
					double factor = (squared / (distanceSquared * this.edgeLengthSquared) - 1.0) / (jK.L(squared, 128, '\u0092') * (double)distance);
					sumX += factor * dx;
					sumY += factor * dy;
				}
			}
			this.forceX[e] = sumX;
			this.forceY[e] = sumY;
			this.forceLength[e] = Math.Sqrt(sumX * sumX + sumY * sumY);
		}
		/// <summary>
		/// Applies the same target rule to the first neighborCounts[level] entries of this level's
		/// list; entries with distance 0 are skipped.
		/// </summary>
		private void ComputeDistanceForce(wG node, int level)
		{
			int e = node.e;
			wG[] neighbors = this.neighborLists[e][level].Nodes;
			int[] neighborDistances = this.neighborLists[e][level].Distances;
			double sumX = 0.0;
			double sumY = 0.0;
			for (int k = this.neighborCounts[level] - 1; k >= 0; k--)
			{
				int other = neighbors[k].e;
				int distance = neighborDistances[k];
				if (distance == 0)
				{
					continue;
				}
				double dx = this.x[other] - this.x[e];
				double dy = this.y[other] - this.y[e];
				double squared = dx * dx + dy * dy;
				// Coincident pairs get an offset from random.g(−0.5, 0.5) and squared 0.01 instead
				// of zero.
				if (squared == 0.0)
				{
					dx = this.random.g(-0.5, 0.5);
					dy = this.random.g(-0.5, 0.5);
					squared = 0.01;
				}
				double distanceSquared = (double)distance * (double)distance;
				double factor = (squared / (distanceSquared * this.edgeLengthSquared) - 1.0) / (jK.L(squared, 709, '˗') * (double)distance);
				sumX += dx * factor;
				sumY += dy * factor;
			}
			this.forceX[e] = sumX;
			this.forceY[e] = sumY;
			this.forceLength[e] = Math.Sqrt(sumX * sumX + sumY * sumY);
		}
		/// <summary>
		/// Sums attraction along both edge chains (S via B to M, n via w to H), weighted by
		/// jK.L(squared)·attractionFactor, then repulsion from this level's neighbor entries
		/// weighted by repulsionFactor/(squared·jK.L(squared)).
		/// </summary>
		private void ComputeSpringForce(wG node, int level)
		{
			int e = node.e;
			wG[] neighbors = this.neighborLists[e][level].Nodes;
			double sumX = 0.0;
			double sumY = 0.0;
			for (Dz edge = node.S; edge != null; edge = edge.B)
			{
				int other = edge.M.e;
				double dx = this.x[other] - this.x[e];
				double dy = this.y[other] - this.y[e];
				double squared = dx * dx + dy * dy;
				double factor = jK.L(squared, 933, 'η') * this.attractionFactor;
				sumX += dx * factor;
				sumY += dy * factor;
			}
			for (Dz edge = node.n; edge != null; edge = edge.w)
			{
				int other = edge.H.e;
				double dx = this.x[other] - this.x[e];
				double dy = this.y[other] - this.y[e];
				double squared = dx * dx + dy * dy;
				double factor = jK.L(squared, 673, 'ʳ') * this.attractionFactor;
				sumX += dx * factor;
				sumY += dy * factor;
			}
			for (int j = this.neighborCounts[level] - 1; j >= 0; j--)
			{
				int other = neighbors[j].e;
				// The vector runs from the other node to this one, opposite to the edge terms
				// above.
				double dx = this.x[e] - this.x[other];
				double dy = this.y[e] - this.y[other];
				double squared = dx * dx + dy * dy;
				if (squared == 0.0)
				{
					dx = this.random.g(-0.5, 0.5);
					dy = this.random.g(-0.5, 0.5);
					squared = 0.01;
				}
				double factor = this.repulsionFactor / (squared * jK.L(squared, 467, 'ǁ'));
				sumX += dx * factor;
				sumY += dy * factor;
			}
			this.forceX[e] = sumX;
			this.forceY[e] = sumY;
			this.forceLength[e] = Math.Sqrt(sumX * sumX + sumY * sumY);
		}
		/// <summary>
		/// Adds 0.45·cosine when the new cosine has the sign of the previous one, else 0.15·cosine:
		/// previous 0.5 and cosine 0.8 add 0.36, previous 0.5 and cosine −0.6 subtract 0.09.
		/// Nothing changes while either length is zero.
		/// </summary>
		private void UpdateHeat(wG node)
		{
			int num = node.e;
			double value = this.heat[num];
			double previousLength = this.previousForceLength[num];
			double length = this.forceLength[num];
			if (length != 0.0 && previousLength != 0.0)
			{
				double dot = this.forceX[num] * this.previousForceX[num] + this.forceY[num] * this.previousForceY[num];
				double cosine = dot / (length * previousLength);
				if (this.previousCosine[num] * cosine > 0.0)
				{
					value += cosine * 0.45;
				}
				else
				{
					value += cosine * 0.15;
				}
				this.previousCosine[num] = cosine;
				this.heat[num] = value;
			}
		}
		/// <summary>
		/// scale is twice currentGraph.V but at least 10000; denseLevel is the first level with at
		/// most 100 nodes, so sizes 500, 120, 80, 3 give 2, and it stays 0 if none qualifies.
		/// </summary>
		private void ComputeNeighborCounts()
		{
			double minimum = 10000.0;
			int denseLevel = 0;
			double scale = (double)(this.currentGraph.V * 2);
			if (scale < minimum)
			{
				scale = minimum;
			}
			for (int g = 0; g < this.levelCount; g++)
			{
				if ((double)this.levelSizes[g] * (double)this.levelSizes[g] - minimum <= 0.0)
				{
					denseLevel = g;
					break;
				}
			}
			this.neighborCounts = new int[this.levelCount];
			for (int i = 0; i < this.levelCount; i++)
			{
				if (i < denseLevel)
				{
					// Level 0 with 500 nodes and scale 10000 gives 2·10000/500 = 40 before wF.Lu
					// and the DK.dT.k bounds.
					this.neighborCounts[i] = DK.dT.k(this.coreSize - 1, DK.dT.k(wF.Lu(DFK.Interpolate(i, 0, 2, 10000, 1) * scale / (double)this.levelSizes[i]), this.levelSizes[i] - 1, 105, 107), 849, 850);
				}
				else
				{
					this.neighborCounts[i] = DK.dT.k(this.levelSizes[i] - 1, this.coreSize - 1, 817, 818);
				}
			}
			// Level 0 gets twice its count, capped at nodeCount − 1, so 40 becomes 80.
			this.neighborCounts[0] = Math.Min(2 * this.neighborCounts[0], this.nodeCount - 1);
		}
		/// <summary>
		/// Straight line from (start, startValue) to (end, endValue), clamped outside;
		/// Interpolate(1, 0, 2, 10000, 1) is 1.9999.
		/// </summary>
		private static double Interpolate(int value, int start, int startValue, int end, int endValue)
		{
			if (value <= start)
			{
				return (double)startValue;
			}
			if (value > end)
			{
				return (double)endValue;
			}
			return (double)(endValue - startValue) / (double)(end - start) * (double)(value - start) + (double)startValue;
		}
		/// <summary>
		/// Walks out from node over both edge chains, giving each new node a distance one more than
		/// the node it was reached from, starting at 1. Incrementing stamp gives a fresh mark, so
		/// marks from earlier calls never match.
		/// </summary>
		private void ComputeNeighbors(wG node)
		{
			int mark = ++this.stamp;
			int index = node.e;
			this.queue.l();
			bool closestFound = false;
			int closestCount = 0;
			int maxClosest = 3;
			int firstOpen = 0;
			int[] counts = new int[this.nodeLevels[index] + 1];
			for (int level = this.nodeLevels[index]; level >= 0; level--)
			{
				this.neighborLists[index][level] = new DFK.NeighborList();
				this.neighborLists[index][level].Nodes = new wG[this.neighborCounts[level]];
				this.neighborLists[index][level].Distances = new int[this.neighborCounts[level]];
			}
			int distance = 1;
			wG current = node;
			while (true)
			{
				this.marks[current.e] = mark;
				bool outgoing = true;
				Dz edge = current.S;
				if (edge == null)
				{
					edge = current.n;
					outgoing = false;
				}
				while (edge != null)
				{
					wG neighbor = outgoing ? edge.M : edge.H;
					int neighborIndex = neighbor.e;
					if (this.marks[neighborIndex] != mark)
					{
						this.marks[neighborIndex] = mark;
						this.queue.U(neighbor);
						this.distances[neighborIndex] = distance;
						// A reached node enters the lists from firstOpen up to DK.dT.k of its
						// level and this node's level.
						int maxLevel = DK.dT.k(this.nodeLevels[neighborIndex], this.nodeLevels[index], 30, 28);
						for (int level = firstOpen; level <= maxLevel; level++)
						{
							if (counts[level] < this.neighborCounts[level])
							{
								this.neighborLists[index][level].Nodes[counts[level]] = neighbor;
								this.neighborLists[index][level].Distances[counts[level]++] = distance;
							}
							else if (level == firstOpen)
							{
								firstOpen++;
							}
						}
						if (!closestFound && closestCount < maxClosest && this.nodeLevels[neighborIndex] > this.nodeLevels[index])
						{
							this.closestDistances[closestCount] = distance;
							this.closestNodes[closestCount++] = neighbor;
							if (closestCount == maxClosest)
							{
								closestFound = true;
							}
						}
					}
					if (outgoing)
					{
						edge = edge.B;
						if (edge == null)
						{
							edge = current.n;
							outgoing = false;
						}
					}
					else
					{
						edge = edge.w;
					}
				}
				if (this.queue.b())
				{
					return;
				}
				current = (wG)this.queue.X();
				distance = this.distances[current.e] + 1;
				// Stops early once three closest nodes are known and every list up to this node's
				// level is full.
				if (closestFound && firstOpen > this.nodeLevels[index])
				{
					return;
				}
				if (this.queue.E() < 0)
				{
					return;
				}
			}
		}
		public virtual bool SmartInitialPlacement
		{
			get
			{
				return this.smartInitialPlacement;
			}
			set
			{
				this.smartInitialPlacement = value;
			}
		}
		public virtual bool Deterministic
		{
			get
			{
				return this.deterministic;
			}
			set
			{
				this.deterministic = value;
			}
		}
		public virtual double U
		{
			get
			{
				return this.laxity;
			}
			set
			{
				this.laxity = value;
			}
		}
		public virtual bool NodeSizeAware
		{
			get
			{
				return this.nodeSizeAware;
			}
			set
			{
				this.nodeSizeAware = value;
			}
		}
		/// <summary>
		/// Among the first count nodes, each entry still −1 starts D with depth 2^level and becomes
		/// 1; nodes it reached within count are set to 0. array[0] holds the number picked, and
		/// array[i + 1] belongs to nodes[i].
		/// </summary>
		internal static int[] K(wa graph, wG[] nodes, int count, int level)
		{
			int radius = 1 << level;
			int selected = 0;
			int[] array = new int[count + 1];
			Ub.V(array, -1);
			EP reached = new EP(graph.e);
			EP work = new EP(graph.e + radius + 1);
			int[] positions = new int[graph.e];
			for (int i = 0; i < nodes.Length; i++)
			{
				positions[nodes[i].e] = i;
			}
			int[] stamps = new int[graph.e];
			for (int i = 0; i < count; i++)
			{
				if (array[i + 1] != -1)
				{
					continue;
				}
				// Mark i + 1 is never 0, so neither it nor its negative matches a fresh stamps
				// entry, and stamps never needs clearing.
				DFK.D(graph, nodes[i], radius, i + 1, work, stamps, reached);
				selected++;
				array[i + 1] = 1;
				reached.X();
				while (!reached.b())
				{
					int position = positions[((wG)reached.X()).e];
					if (position < count)
					{
						array[position + 1] = 0;
					}
				}
			}
			array[0] = selected;
			return array;
		}
		/// <summary>
		/// A null in work separates rounds; each time one comes back, depth drops and the walk ends
		/// at zero. Processed nodes get mark and enter reached, queued ones get −mark so they are
		/// added once.
		/// </summary>
		internal static void D(wa graph, wG start, int depth, int mark, EP work, int[] stamps, EP reached)
		{
			work.l();
			work.j(start);
			work.j(null);
			while (!work.b())
			{
				wG current = (wG)work.X();
				if (current == null)
				{
					if (--depth == 0 || work.b())
					{
						return;
					}
					work.j(null);
					current = (wG)work.X();
					if (current == null)
					{
						return;
					}
				}
				reached.j(current);
				stamps[current.e] = mark;
				for (Dz edge = current.n; edge != null; edge = edge.w)
				{
					wG source = edge.H;
					int e = source.e;
					if (stamps[e] != mark && stamps[e] != -mark)
					{
						work.j(source);
						stamps[e] = -mark;
					}
				}
				for (Dz edge = current.S; edge != null; edge = edge.B)
				{
					wG target = edge.M;
					int e2 = target.e;
					if (stamps[e2] != mark && stamps[e2] != -mark)
					{
						work.j(target);
						stamps[e2] = -mark;
					}
				}
			}
		}
		/// <summary>
		/// Level 0 holds all nodes; each further level runs K over the previous prefix and swaps
		/// the picks to the front, keeping every level a prefix of the one below.
		/// </summary>
		private static DFK.Filtration CreateFiltration(wa graph, int coreSize)
		{
			int count = graph.y;
			int levels = wF.Lu(Ux.Ch.Ci.s(count, '\u0325', 881) / Ux.Ch.Ci.s(10.0, 'ʇ', 723)) + 2;
			int[] sizes = new int[levels];
			int[] nodeLevels = new int[count];
			DFK.Filtration filtration = new DFK.Filtration();
			wG[] nodes = Rw.U(graph);
			for (int i = 0; i < count; i++)
			{
				nodeLevels[i] = 0;
			}
			sizes[0] = count;
			for (int level = 1; level < levels; level++)
			{
				int previousSize = sizes[level - 1];
				int[] selection = DFK.K(graph, nodes, previousSize, level);
				sizes[level] = selection[0];
				int next = 0;
				for (int j = 1; j <= sizes[level - 1]; j++)
				{
					if (selection[j] == 1)
					{
						nodeLevels[nodes[j - 1].e] = level;
						// Swapping with position next never touches entries at j or beyond, so
						// selection indices stay valid.
						DFK.Swap(nodes, next++, j - 1);
					}
				}
				// Too few picks: nodes from the previous level fill positions up to coreSize and
				// this level becomes the core; coreSize 3 with 2 picks promotes one more. Setting
				// levels ends the loop.
				if (sizes[level] < coreSize + 1)
				{
					for (int j = sizes[level]; j < coreSize; j++)
					{
						nodeLevels[nodes[j].e] = level;
					}
					sizes[level] = coreSize;
					levels = level + 1;
				}
			}
			// A larger core keeps its first coreSize nodes and moves the rest to the level below.
			if (sizes[levels - 1] > coreSize)
			{
				for (int j = coreSize; j < sizes[levels - 1]; j++)
				{
					nodeLevels[nodes[j].e] = levels - 2;
				}
				sizes[levels - 1] = coreSize;
			}
			filtration.LevelCount = levels;
			filtration.LevelSizes = sizes;
			filtration.Nodes = nodes;
			filtration.NodeLevels = nodeLevels;
			return filtration;
		}
		private static void Swap(wG[] nodes, int first, int second)
		{
			wG node = nodes[first];
			nodes[first] = nodes[second];
			nodes[second] = node;
		}
		internal sealed class NeighborList
		{
			internal wG[] Nodes;
			internal int[] Distances;
		}
		internal sealed class Filtration
		{
			internal int LevelCount;
			internal int[] LevelSizes;
			internal wG[] Nodes;
			internal int[] NodeLevels;
		}
	}
}
