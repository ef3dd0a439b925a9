/*
 * Lays out a graph by multilevel force-directed placement. Initialize copies node coordinates into
 * positionsX and positionsY, and BuildLevels arranges the nodes into nested levels that shrink to
 * initialLevelSize nodes at the top. ComputeNeighborCounts sets how many neighbours each level's
 * force pass uses. PlaceOnCircle spreads the top level, PlaceAtCandidates sets a node from six
 * candidates filled by IntersectAnchorCircles, and RelaxLevel moves a level's nodes with step
 * lengths that UpdateMoveFactor adapts per node. Per-run arrays are indexed by a node's v field.
 */
namespace T
{
	/// <summary>
	/// This layout algorithm organizes nodes in a flexible multilevel structure
	/// </summary>
	public partial class YAt : BY
	{
		private int nodeCount;
		private double[] moveFactors;
		private double[] lastForceLengths;
		private double[] forceLengths;
		private double[] forceX;
		private double[] forceY;
		private double[] lastForceX;
		private double[] lastForceY;
		private double[] lastCosines;
		private double[] positionsX;
		private double[] positionsY;
		private double squaredEdgeLength;
		private int levelCount;
		private int[] levelSizes;
		private fU[] levelNodes;
		private LevelStructure levels;
		private int[] nodeLevels;
		private fU[] anchors;
		private int[] anchorDistances;
		private vt layoutGraph;
		private fU[] nodes;
		private double auxiliaryValue;
		private int[] neighborCounts;
		private Neighborhood[][] neighborhoods;
		private GO random;
		private double springFactor;
		private double inverseSpringFactor;
		private int[] nodeMarks;
		private int[] nodeIndices;
		private double[][] candidateDistances;
		private int[] closestCandidates;
		private double[] candidatesX;
		private double[] candidatesY;
		private Uq nodeBuffer;
		private int counter;
		private bool deterministic;
		private bool secondaryOption;
		private int preferredEdgeLength = 40;
		private int damping = 15;
		private int initialLevelSize = 3;
		private int repulsion = 10;
		private int maximumMove = 25;
		private double forceRatio = 2d;
		private bool primaryOption = true;

		public YAt()
		{
			squaredEdgeLength = (double)preferredEdgeLength * (double)preferredEdgeLength;
			candidateDistances = new double[6][] {new double[6], new double[6], new double[6], new double[6], new double[6], new double[6] };
			closestCandidates = new int[3];
			candidatesX = new double[6];
			candidatesY = new double[6];
		}

		/// <summary>
		/// Determines if this layouter is applicable for solving the layout task.
		/// </summary>
		public override bool Jv(vt graph)
		{
			return (graph != null);
		}

		/// <summary>
		/// Controls how strong all nodes are repelled from each other.
		/// The default value is 10.
		/// </summary>
		virtual public int W
		{
			get
			{
				return repulsion;
			}
			set
			{
				repulsion = value;
			}
		}

		/// <summary>
		/// The maximum length that can be compensated by the repulsion in one iteration.
		/// The default is 25.
		/// </summary>
		virtual public int N
		{
			get
			{
				return maximumMove;
			}
			set
			{
				maximumMove = value;
			}
		}

		/// <summary>
		/// Defines the preferred edge length.
		/// The default is 40 pixels.
		/// </summary>
		virtual public int f
		{
			get
			{
				return preferredEdgeLength;
			}
			set
			{
				preferredEdgeLength = value;
			}
		}

		/// <summary>
		/// The damping factor used to avoid oscillation.
		/// Default is 15.
		/// </summary>
		virtual public int D
		{
			get
			{
				return damping;
			}
			set
			{
				damping = value;
			}
		}

		/// <summary>
		/// Frees internal resources.
		/// </summary>
		private void FreeResources()
		{
			nodes = null;

			nodeBuffer = null;
			nodeMarks = null;
			nodeIndices = null;

			forceX = null;
			forceY = null;
			moveFactors = null;
			lastForceLengths = null;
			forceLengths = null;
			lastForceX = null;
			lastForceY = null;
			lastCosines = null;
			positionsX = null;
			positionsY = null;

			neighborCounts = null;
			neighborhoods = null;

			anchors = null;
			anchorDistances = null;
			levelSizes = null;
			levelNodes = null;
			nodeLevels = null;
		}

		/// <summary>
		/// Requires all six candidate slots to be filled beforehand; IntersectAnchorCircles fills
		/// two per call. It tries all 20 triples and puts the node at the centroid of the triple
		/// whose pairwise OJ.V values sum least. Because the test is strict, the first of several
		/// tied triples wins.
		/// </summary>
		private void PlaceAtCandidates(int node)
		{
			for (int h = 0; h < 6; h++)
			{
				for (int i = h + 1; i < 6; i++)
				{
					double distance = OJ.V((candidatesX[h] - candidatesX[i]) * (candidatesX[h] - candidatesX[i]) + (candidatesY[h] - candidatesY[i]) * (candidatesY[h] - candidatesY[i]), 880, 840);
					candidateDistances[h][i] = candidateDistances[i][h] = distance;
				}
			}

			double smallest = double.MaxValue;

			// find the three candidate positions with the smallest distances between each other
			for (int h = 0; h < 6; h++)
			{
				for (int i = h + 1; i < 6; i++)
				{
					for (int j = i + 1; j < 6; j++)
					{
						double sum = candidateDistances[h][i] + candidateDistances[h][j] + candidateDistances[i][j];
						if (sum < smallest)
						{
							smallest = sum;
							closestCandidates[0] = h;
							closestCandidates[1] = i;
							closestCandidates[2] = j;
						}
					}
				}
			}

			positionsX[node] = (candidatesX[closestCandidates[0]] + candidatesX[closestCandidates[1]] + candidatesX[closestCandidates[2]]) / 3;
			positionsY[node] = (candidatesY[closestCandidates[0]] + candidatesY[closestCandidates[1]] + candidatesY[closestCandidates[2]]) / 3;
		}

		// Calculate the intersection points of the circles around two anchor nodes
		// and store them as two candidate positions.
		private void IntersectAnchorCircles(int first, int second, int slot)
		{
			int firstNode = anchors[first].v;
			int secondNode = anchors[second].v;

			double dx = positionsX[secondNode] - positionsX[firstNode];
			double dy = positionsY[secondNode] - positionsY[firstNode];

			// Radius is half of anchor distance times edge length: anchor distance 2 with edge
			// length 40 gives 40.
			double firstRadius = anchorDistances[first] * preferredEdgeLength * .5f;
			double secondRadius = anchorDistances[second] * preferredEdgeLength * .5f;
			double distance = OJ.V(dx * dx + dy * dy, 195, 251);
			double ratio;

			if (0 < distance)
			{
				// along is (distance² + r1² − r2²) / (2·distance); with both radii 40 and distance
				// 60 it is 30, and squaredHeight is 1600 − 900 = 700.
				double along = (secondRadius * secondRadius - firstRadius * firstRadius - distance * distance) / (-2 * distance);
				double squaredHeight = firstRadius * firstRadius - along * along;

				if (squaredHeight > 0)
				{
					double height = OJ.V(squaredHeight, 397, 437);
					// The two candidates mirror each other across the line between the anchors,
					// offset by height along (dy, −dx).
					candidatesX[slot] = positionsX[firstNode] + (dx * along + dy * height) / distance;
					candidatesY[slot] = positionsY[firstNode] + (dy * along - dx * height) / distance;
					candidatesX[slot + 1] = positionsX[firstNode] + (dx * along - dy * height) / distance;
					candidatesY[slot + 1] = positionsY[firstNode] + (dy * along + dx * height) / distance;
					return;
				}

				// Without a positive squaredHeight both slots get one point on the anchor line.
				// The first branch handles the first circle enclosing the second, the next the
				// reverse, and the last separate or tangent circles.
				if (firstRadius > secondRadius + distance)
				{
					ratio = (firstRadius + secondRadius + distance) / (2 * distance);
				}
				else if (secondRadius > firstRadius + distance)
				{
					ratio = (-firstRadius + (distance - secondRadius)) / (2 * distance);
				}
				else
				{
					// Radii 10 and 10 at distance 40 give ratio 40 / 80 = 0.5, the midpoint;
					// tangent circles give r1 / distance, the touching point.
					ratio = (firstRadius + (distance - secondRadius)) / (2 * distance);
				}
				candidatesX[slot] = candidatesX[slot + 1] = positionsX[firstNode] + dx * ratio;
				candidatesY[slot] = candidatesY[slot + 1] = positionsY[firstNode] + dy * ratio;
			}
			else
			{
				candidatesX[slot] = candidatesX[slot + 1] = positionsX[firstNode];
				candidatesY[slot] = candidatesY[slot + 1] = positionsY[firstNode];
			}
		}

		/// <summary>
		/// Moves the first levelSizes[level] entries of levelNodes, using O when exact is set. All
		/// forces are found before any position changes, so each node in a pass reacts to the
		/// positions from the start of the pass.
		/// </summary>
		private void RelaxLevel(int level, bool exact)
		{
			int size = levelSizes[level];
			for (int f = 0; f < size; f++)
			{
				if (exact)
				{
					O(levelNodes[f], level);
				}
				else
				{
					ComputeNeighborForces(levelNodes[f], level);
				}
				UpdateMoveFactor(levelNodes[f]);

				int h = levelNodes[f].v;
				// Saved before scaling, so UpdateMoveFactor compares raw directions next time.
				lastForceX[h] = forceX[h];
				lastForceY[h] = forceY[h];
				lastForceLengths[h] = forceLengths[h];
				forceX[h] *= moveFactors[h];
				forceY[h] *= moveFactors[h];
				// Scaling then dividing by the length makes the step as long as the move factor:
				// force (3, 4) with factor 15 becomes (9, 12). A zero force stays zero and the
				// node does not move.
				if (0 != forceLengths[h])
				{
					forceX[h] = forceX[h] / forceLengths[h];
					forceY[h] = forceY[h] / forceLengths[h];
				}
			}
			for (int g = 0; g < size; g++)
			{
				int node = levelNodes[g].v;
				positionsX[node] += forceX[node];
				positionsY[node] += forceY[node];
			}
		}


		private void PlaceOnCircle()
		{
			// Set the coordinates of the nodes evenly on a circle.
			int l = levelCount - 1; // Index of the maximum level.
			// When BuildLevels' loop ran, the top level holds exactly initialLevelSize nodes, so
			// the mean below covers just the nodes placed here.
			int k = levelSizes[l]; // Size of the maximal level.
			double x = 0, y = 0; // Accumulated coordinates of all nodes on the periphery.
			// Integer division: edge length 40 with three levels gives 8 × 10 = 80, and length 42
			// gives the same.
			double radius = (1 << levelCount) * (preferredEdgeLength / 4); // Distance of nodes to the center.
			for (int i = 0; i < initialLevelSize; i++)
			{
				fU n = levelNodes[i];
				// Set the x and y coordinates of the nodes.
				positionsX[n.v] = Yxm.j(i * System.Math.PI * 2 / initialLevelSize, 927, 'ό') * radius;
				positionsY[n.v] = OJ.V(i * System.Math.PI * 2 / initialLevelSize, 994, 987) * radius;
				V(n);
			}
			for (int i = 0; i < k; i++)
			{
				x += positionsX[levelNodes[i].v];
				y += positionsY[levelNodes[i].v];
			}
			x /= k;
			y /= k;
			// Center the drawing by subtracting the mean coordinates from each node.
			for (int i = 0; i < k; i++)
			{
				positionsX[levelNodes[i].v] = positionsX[levelNodes[i].v] - x;
				positionsY[levelNodes[i].v] = positionsY[levelNodes[i].v] - y;
			}
		}

		private void Initialize(vt graph)
		{
			this.layoutGraph = graph;
			if (this.deterministic)
			{
				random = new GO(42L);
			}
			else
			{
				random = new GO();
			}

			pD.n(graph, true);

			// Construct graph positioning.
			nodeCount = graph.Y; // Number of nodes.
			counter = 0;
			nodeBuffer = new Uq(nodeCount + 1);
			nodeMarks = new int[nodeCount];
			nodeIndices = new int[nodeCount];
			anchors = new fU[3];
			anchorDistances = new int[3];

			// Recomputed on each run so that a changed edge length or ForceRatio takes effect.
			squaredEdgeLength = (double)preferredEdgeLength * (double)preferredEdgeLength;
			springFactor = squaredEdgeLength * preferredEdgeLength / (2 * forceRatio);
			inverseSpringFactor = 1 / (2 * forceRatio * preferredEdgeLength);


			// Calculate distribution of nodes over internal levels.
			initialLevelSize = xw.xI.d(nodeCount, initialLevelSize, 625, 624);
			levels = BuildLevels(graph, initialLevelSize);
			levelCount = levels.LevelCount;
			levelSizes = levels.LevelSizes;
			levelNodes = levels.Nodes;
			nodeLevels = levels.NodeLevels;

			// Initialize coordinates.
			moveFactors = new double[nodeCount];
			lastForceLengths = new double[nodeCount];
			forceLengths = new double[nodeCount];
			forceX = new double[nodeCount];
			forceY = new double[nodeCount];
			lastForceX = new double[nodeCount];
			lastForceY = new double[nodeCount];
			lastCosines = new double[nodeCount];
			positionsX = new double[nodeCount];
			positionsY = new double[nodeCount];

			ComputeNeighborCounts();
			neighborhoods = (Neighborhood[][]) fR.k(typeof(Neighborhood), nodeCount, levelCount);

			for (int b = 0; b < nodeCount; b++)
			{
				// Steps start at the damping length with cosine 1; lastForceLengths stays 0, so
				// the first UpdateMoveFactor call changes nothing.
				moveFactors[b] = damping;
				lastCosines[b] = 1;
				lastForceX[b] = 0;
				lastForceY[b] = 0;
				forceX[b] = 0;
				forceY[b] = 0;
				positionsX[b] = graph.h(nodes[b]);
				positionsY[b] = graph.X(nodes[b]);
			}
		}

		/// <summary>
		/// Sums spring terms toward the first anchorCount anchors. For squared distance i, anchor
		/// distance j and edge length L, the factor is (i / (j²·L²) − 1) / (OJ.V(i)·j), which
		/// changes sign at i = (j·L)². For example, j = 2, L = 40 and i = 10000 give 0.5625 before
		/// the divisor. Anchors at the node's own position add nothing.
		/// </summary>
		private void ComputeAnchorForces(fU node, int anchorCount)
		{
			int e = node.v;
			double u = positionsX[e];
			double v = positionsY[e];
			double sumX = 0.0f, sumY = 0.0f;
			int l = anchorCount - 1;
			while (0 <= l)
			{
				int other = anchors[l].v;

				double g = positionsX[other] - u;
				double h = positionsY[other] - v;
				double i = g * g + h * h;

				if (i > 0.0f)
				{
					int j = anchorDistances[l];
					double squaredDistance = j * j;
					double factor = (i / (squaredDistance * squaredEdgeLength) - 1) / (OJ.V(i, 51, 11) * j);
					sumX += factor * g;
					sumY += factor * h;
				}

				l--;
			}

			forceX[e] = sumX;
			forceY[e] = sumY;
			forceLengths[e] = System.Math.Sqrt(sumX * sumX + sumY * sumY);

		}

		/// <summary>
		/// Uses the same spring rule as ComputeAnchorForces over the first neighborCounts[level]
		/// entries of the node's Neighborhood for this level, which must hold that many entries;
		/// zero distances are skipped.
		/// </summary>
		private void ComputeNeighborForces(fU node, int level)
		{
			int e = node.v;
			fU[] neighbors = neighborhoods[e][level].Nodes;

			int[] distances = neighborhoods[e][level].Distances;
			double sumX = 0;
			double sumY = 0;
			int j = neighborCounts[level] - 1;

			while (0 <= j)
			{
				int other = neighbors[j].v;

				int g = distances[j];
				if (g == 0)
				{
					j--;
					continue;
				}

				double h = (positionsX[other] - positionsX[e]);
				double i = (positionsY[other] - positionsY[e]);
				double dist = h * h + i * i;
				// Coinciding nodes get a small random displacement.
				if (dist == 0)
				{
					h = random.B(-0.5, 0.5);
					i = random.B(-0.5, 0.5);
					dist = .01;
				}
				double w = g * g;
				double n = (dist / (w * squaredEdgeLength) - 1) / (OJ.V(dist, 992, 984) * g);
				sumX += h * n;
				sumY += i * n;

				j--;
			}
			forceX[e] = sumX;
			forceY[e] = sumY;
			forceLengths[e] = System.Math.Sqrt(sumX * sumX + sumY * sumY);

		}

		/// <summary>
		/// Changes the step length by the cosine between this force and the previous raw force. It
		/// adds 0.45·cosine if the sign matches the last cosine, otherwise 0.15·cosine. Starting
		/// from 15, a reversal (cosine −1) after a straight step gives 14.85. A zero force on
		/// either side changes nothing, not even the stored cosine.
		/// </summary>
		private void UpdateMoveFactor(fU node)
		{
			int i = node.v;

			double w = moveFactors[i];
			double s = lastForceLengths[i];
			double o = forceLengths[i];
			if (o == 0)
			{
				return;
			}

			if (s == 0)
			{
				return;
			}

			//Calculate the cosine of the angle between
			//this and the last movement.
			double p = forceX[i] * lastForceX[i] + forceY[i] * lastForceY[i];
			double cosine = p / (o * s);
			if (lastCosines[i] * cosine > 0)
			{
				w += cosine * 0.45;
			}
			else
			{
				w += cosine * 0.15;
			}
			lastCosines[i] = cosine;
			moveFactors[i] = w;
		}

		/// <summary>
		/// e is twice the graph's f, but at least 10000. d is the first level with at most 100
		/// nodes; if there is none, d stays 0 and all levels take the second branch. Counts for
		/// earlier levels are built from Interpolate's weight times e over the level size; later
		/// levels use only their size and initialLevelSize. Level 0's count is finally doubled,
		/// capped at nodeCount − 1.
		/// </summary>
		private void ComputeNeighborCounts()
		{
			double c = 10000;
			int d = 0;			// number of largest level
			double e = ((zaldaNia.jalsaTro.Algorithms.Graph)layoutGraph).f * 2;
			if (e < c)
			{
				e = c;
			}
			for (int g = 0; g < levelCount; g++)
			{
				if ((double)levelSizes[g] * (double)levelSizes[g] - c <= 0)
				{
					d = g;
					break;
				}
			}
			neighborCounts = new int[levelCount];
			// the number of calculations on each source level vertex
			for (int i = 0; i < levelCount; i++)
			{
				if (i < d)
				{
					neighborCounts[i] = sA.wR.a(initialLevelSize - 1, xw.xI.d(fR.G(Interpolate(i, 0, 2, 10000, 1) * e / levelSizes[i]), levelSizes[i] - 1, 139, 138), 806, 867);
				}
				else
				{
					neighborCounts[i] = sA.wR.a(levelSizes[i] - 1, initialLevelSize - 1, 1, 68);
				}
			}
			neighborCounts[0] = System.Math.Min(2 * neighborCounts[0], nodeCount - 1);
		}

		/// <summary>
		/// Linear between the two points and clamped outside them: as called above, level 0 gives
		/// 2, level 1 gives 1.9999, and level 10000 or more gives 1.
		/// </summary>
		private static double Interpolate(int value, int low, int lowResult, int high, int highResult)
		{
			if (value <= low)
			{
				return lowResult;
			}
			if (value <= high)
			{
				return (double)(highResult - lowResult) / (double)(high - low) * (value - low) + lowResult;
			}
			return highResult;
		}

		virtual public bool S
		{
			get
			{
				return primaryOption;
			}
			set
			{
				primaryOption = value;
			}
		}

		virtual public bool R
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

		virtual public double ForceRatio
		{
			get
			{
				return forceRatio;
			}
			set
			{
				forceRatio = value;
			}
		}

		virtual public bool m
		{
			get
			{
				return secondaryOption;
			}
			set
			{
				secondaryOption = value;
			}
		}

		/// <summary>
		/// Reorders the nodes from Uw.k so that each level is a prefix of the array, with level 0
		/// being all of it. At each step w marks which of the previous level's entries to keep:
		/// selection[0] counts them and selection[i] marks entry i − 1. Kept entries are swapped to
		/// the front in order. NodeLevels records each node's highest level.
		/// </summary>
		private static LevelStructure BuildLevels(vt graph, int maximumLevelSize)
		{
			// construct a list of nodes level by level
			int e = graph.Y; // number of nodes

			int g = fR.G(OJ.V(e, 316, 262) / OJ.V(10d, 571, 513)) + 2;

			int[] i = new int[g];
			int[] j = new int[e];
			var result = new LevelStructure();

			fU[] h = Uw.k((zaldaNia.jalsaTro.Algorithms.Graph)graph);
			for (int f = 0; f < e; f++)
			{
				j[f] = 0;
			}

			i[0] = e;
			for (int f1 = 1; f1 < g; f1++)
			{
				int previousSize = i[f1 - 1];
				int[] selection = w(graph, h, previousSize, f1);
				i[f1] = selection[0];

				int l = 0;
				for (int ff = 1; ff <= previousSize; ff++)
				{
					if (1 == selection[ff])
					{
						j[h[ff - 1].v] = f1; // parentlevel
						Swap(h, l++, ff - 1);
					}
				}

				// A level of at most maximumLevelSize nodes ends the loop by shrinking g, and is
				// padded with the next entries to exactly that size. With a maximum of 3 and sizes
				// 100, 20 and 2, level 2 gains one node and g becomes 3.
				if (i[f1] < maximumLevelSize + 1)
				{
					for (int ad = i[f1]; ad < maximumLevelSize; ad++)
					{
						j[h[ad].v] = f1;
					}
					i[f1] = maximumLevelSize;
					g = f1 + 1;
				}
			}
			// If the loop used up all levels and the last one is still too big, it is cut to
			// maximumLevelSize, and the cut nodes keep the level below as their highest.
			if (i[g - 1] > maximumLevelSize)
			{
				for (int y1 = maximumLevelSize; y1 < i[g - 1]; y1++)
				{
					j[h[y1].v] = g - 2; // put the surplusvertices on (last - 1) level
				}
				i[g - 1] = maximumLevelSize;
			}
			result.LevelCount = g;
			result.LevelSizes = i;
			result.Nodes = h;
			result.NodeLevels = j;
			return result;
		}

		private static void Swap(fU[] c, int d, int e)
		{
			fU temp = c[d];
			c[d] = c[e];
			c[e] = temp;
		}

		/// <summary>
		/// Parallel arrays; the spring term vanishes at squared distance (Distances[k]·L)², so
		/// Distances[k] is the multiple of edge length L at which Nodes[k] should lie.
		/// </summary>
		internal sealed class Neighborhood
		{
			internal fU[] Nodes;
			internal int[] Distances;
		}

		internal sealed class LevelStructure
		{
			internal int LevelCount;
			internal int[] LevelSizes;
			internal fU[] Nodes;
			internal int[] NodeLevels;
		}
	}
}
