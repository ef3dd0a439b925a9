/*
 * Lays out a graph by multilevel force-directed placement. DoLayout builds a hierarchy of nested
 * node sets, where each level is a prefix of one node ordering. It places the few coarsest nodes
 * on a circle. It then adds each finer level's new nodes near three anchor nodes and relaxes that
 * level with sampled spring forces, using exact forces on level 0. Per-node positions, forces and
 * step sizes live in arrays indexed by UniqueIDKey; Initialize allocates them and ReleaseData
 * drops them, so Initialize must run before any placement or iteration method. Graphs with fewer
 * than three nodes are handled directly.
 */
#region Using directives

using System;

using zaldaNia.Graph;
using zaldaNia.Util;

#endregion

namespace zaldaNia.Layout.Radial
{
	/// <summary>
	/// Multilevel spring embedder that places coarse node subsets first and refines the finer levels.
	/// </summary>
	public partial class BioFPR : RadialLayoutStage
	{
        private int preferredEdgeLength = 40; // preferred distance between adjacent nodes
        private int initialStepSize = 15; // initial step size of the node movements
        private int coarsestLevelSize = 3; // number of nodes on the coarsest level
        private int refineCycles = 10; // number of refinement steps
        private int finalIterations = 25; // number of iterations on the complete graph

        /// <summary>
        /// Read by Initialize, which divides by twice this value when deriving repulsionScale and
        /// attractionScale.
        /// </summary>
        private double springConstant = 2;

        /// <summary>
        /// Square of the preferred edge length, 1600 with the default 40. Initialize recomputes it
        /// after DoLayout may have enlarged the length, so the force formulas see the enlarged
        /// value.
        /// </summary>
        private double k2;
        private bool placeByIntersection = true;
        private bool deterministic;
        private bool considerNodeSizes;

        private int nodeCount;
        /// <summary>
        /// Per-node movement length. Each move scales the force to exactly this length, and
        /// UpdateStepSize adapts it from the angle between successive forces.
        /// </summary>
        private double[] stepSizes;
        private double[] previousForceLength;
        private double[] forceLength;
        /// <summary>
        /// Holds the raw force right after a force computation and the displacement after scaling,
        /// so its meaning depends on where in a round it is read.
        /// </summary>
        private double[] forceX;
        private double[] forceY;
        /// <summary>
        /// Raw forces of the previous round, saved before scaling so that UpdateStepSize compares
        /// directions rather than displacements.
        /// </summary>
        private double[] previousForceX;
        private double[] previousForceY;
        /// <summary>
        /// Cosine between the two latest force directions. Its sign decides whether UpdateStepSize
        /// adjusts by 0.45 or by 0.15 times the new cosine; it starts at 1.
        /// </summary>
        private double[] previousCosine;
        /// <summary>
        /// Working coordinates, written back to the graph only at the end of DoLayout.
        /// </summary>
        private double[] centerX;
        private double[] centerY;
        private int levelCount;
        /// <summary>
        /// Level i consists of the first levelSizes[i] entries of orderedNodes, so coarser levels
        /// are prefixes of finer ones and level 0 holds every node.
        /// </summary>
        private int[] levelSizes;
        private YNode[] orderedNodes;
        private Hierarchy hierarchy;
        private int[] nodeLevels;
        /// <summary>
        /// Three anchors and their graph distances, read by IntersectCircles, ComputeAnchorForces
        /// and the barycenter placement after FindAnchors has run for a node.
        /// </summary>
        private YNode[] anchorNodes;
        private int[] anchorDistances;
        private LayoutGraph graph;
        private YNode[] nodes;
        private double averageNodeSize;
        /// <summary>
        /// Number of neighborhood entries per level that ComputeForces sums over;
        /// ComputeSampleSizes fills it.
        /// </summary>
        private int[] sampleSizes;
        /// <summary>
        /// Indexed [node key][level]. ComputeForces reads the first sampleSizes[level] entries of
        /// Nodes and Distances.
        /// </summary>
        private NodeNeighbors[][] neighborhoods;
        private RandomNumberGenerator random;
        private double repulsionScale;
        private double attractionScale;
        private int[] nodeMarks;
        private int[] nodeDistances;
        /// <summary>
        /// Scratch space for circle placement: six candidate points (two per anchor pair), their
        /// pairwise distances and the indices of the chosen triple. It is allocated once and reused
        /// for every placed node.
        /// </summary>
        private double[][] candidateDistances;
        private int[] bestCandidates;
        private double[] candidateX;
        private double[] candidateY;
        private NodeQueue queue;
        private int markCounter;
        
        /// <summary>
        /// Initializes a newly created object.
        /// </summary>
        public BioFPR()
		{
			// Initialize recomputes k2, so this value only matters before the first layout.
			k2 = preferredEdgeLength*preferredEdgeLength;
            candidateDistances = new double[6][];
            for (int i = 0; i < 6; i++)
            {
                candidateDistances[i] = new double[6];
            }
            bestCandidates = new int[3];
            candidateX = new double[6];
            candidateY = new double[6];
		}

        /// <summary>
        /// Gets or sets the number of initial iterations 
        /// of the spring embedding algorithm. This number is also 
        /// considered during the later iterations.
        /// </summary>
        public virtual int InitialIterations
        {
            get { return refineCycles; }
            set { refineCycles = value; }
        }
        /// <summary>
        /// Gets or sets the number of iterations performed on the complete graph after the coarser levels have been placed.
        /// </summary>
        public virtual int PropagationSteps
        {
            get { return finalIterations; }
            set { finalIterations = value; }
        }
        /// <summary>
        /// Gets or sets the preferred distance between adjacent nodes.
        /// </summary>
        public virtual int PreferredEdgeLength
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
        /// Gets or sets the initial step size of the node movements.
        /// </summary>
        public virtual int InitialStepSize
        {
            get
            {
                return initialStepSize;
            }
            set
            {
                initialStepSize = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the preferred edge length
        /// is enlarged by the average node size.
        /// </summary>
        public virtual bool ConsiderNodeSizes
        {
            get { return considerNodeSizes; }
            set { considerNodeSizes = value; }
        }

        /// <summary>
        /// Gets or sets whether a new node is placed near the intersections of the circles
        /// around its anchor nodes instead of at their barycenter.
        /// </summary>
        public virtual bool PlaceByIntersection
        {
            get { return placeByIntersection; }
            set { placeByIntersection = value; }
        }

        /// <summary>
        /// Gets or sets whether the random perturbations are created with a fixed seed.
        /// </summary>
        public virtual bool Deterministic
        {
            get { return deterministic; }
            set { deterministic = value; }
        }

        /// <summary>
        /// Gets or sets the spring constant.
        /// </summary>
        public virtual double SpringConstant
        {
            get { return springConstant; }
            set { springConstant = value; }
        }

        /// <summary>
        /// Indicates whether or not that this layout algorithm can be applied
        /// on the given graph.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the graph is not <see langword="null"/>,
        /// <see langword="false"/> otherwise.
        /// </returns>
        public override bool CanDoLayout(LayoutGraph graph)
		{
            return graph != null;
		}

        /// <summary>
        /// Layouts the specified graph.
        /// </summary>
        /// <param name="graph">The graph.</param>
        public override void DoLayout(LayoutGraph graph)
        {
            if (graph == null)
            {
                return;
            }
            // With zero or one node only the layout check runs and no coordinates change.
            if (graph.N < 2)
            {
                GraphChecker.checkLayout(graph, true);
                return;
            }
            // Two nodes are stacked on the y axis with the first at the origin. With node sizes
            // considered the gap also covers half of each height; for example, heights 30 and 10
            // give 40 + 15 + 5 = 60.
            if (graph.N == 2)
            {
                GraphChecker.checkLayout(graph, true);
                INodeCursor cursor = graph.getNodeCursor();
                YNode firstNode = cursor.Node;
                graph.setCenter(firstNode, 0d, 0d);
                cursor.Next();
                if (considerNodeSizes)
                {
                    graph.setCenter(cursor.Node, 0d, preferredEdgeLength + graph.getHeight(cursor.Node) / 2d + graph.getHeight(firstNode) / 2d);
                }
                else
                {
                    graph.setCenter(cursor.Node, 0d, preferredEdgeLength);
                }
                return;
            }

            // Arrays below are indexed by UniqueIDKey, while start positions are read and results
            // written through nodes[i], so node i of this array is expected to have key i.
            nodes = graph.getNodeArray();
            int originalEdgeLength = preferredEdgeLength;
            // Each node adds a quarter of width plus height, which is half its mean side, and the
            // edge length grows by twice the average. Example: all nodes 30 by 10 give 10 each, so
            // 40 becomes 60.
            if (considerNodeSizes)
            {
                averageNodeSize = 0d;
                for (int i = nodes.Length - 1; i >= 0; i--)
                {
                    YNode node = nodes[i];
                    averageNodeSize += (graph.getWidth(node) + graph.getHeight(node)) / 4d;
                }
                averageNodeSize /= nodes.Length;
                preferredEdgeLength = (int)(preferredEdgeLength + 2d * averageNodeSize);
            }

            // Must precede every placement step, because it builds the hierarchy and allocates the
            // arrays that all later methods index.
            Initialize(graph);
            // The coarsest level is the last one. It is placed on a circle and relaxed with
            // refineCycles - 1 sampled rounds, which is 9 with the default 10.
            int level = levelCount - 1;
            PlaceCoarsestLevel();
            for (int i = refineCycles - 1; i > 0; i--)
            {
                Iterate(level, false);
            }

            for (level = levelCount - 2; level >= 0; level--)
            {
                int levelSize = levelSizes[level];
                double stepSize;
                // preferredEdgeLength / 80 is integer division, so the last factor is 1 for
                // lengths below 80 and 2 from 80 to 159. With the defaults, level 0 gets 15 * 0.5
                // = 7.5. Above level 0 the shift amount is (level - 1) * 2, giving factors 1, 4
                // and 16, so level 1 gets 15 and level 2 gets 60.
                if (level <= 0)
                {
                    stepSize = initialStepSize * 0.5f * (1 + preferredEdgeLength / 80);
                }
                else
                {
                    stepSize = initialStepSize * (1 << (level - 1) * 2) * (1 + preferredEdgeLength / 80);
                }
                // Every node of this level, including those placed on coarser levels, restarts
                // with this step size.
                for (int i = levelSize - 1; i >= 0; i--)
                {
                    stepSizes[orderedNodes[i].UniqueIDKey] = stepSize;
                }

                // Only nodes new to this level are placed: positions levelSizes[level + 1] up to
                // levelSize - 1 of the ordering.
                for (int i = levelSizes[level + 1]; i < levelSize; i++)
                {
                    YNode node = orderedNodes[i];
                    int index = node.UniqueIDKey;
                    // All three anchor slots filled here are read below.
                    FindAnchors(node);
                    int anchor0 = anchorNodes[0].UniqueIDKey;
                    int anchor1 = anchorNodes[1].UniqueIDKey;
                    int anchor2 = anchorNodes[2].UniqueIDKey;
                    if (!placeByIntersection)
                    {
                        centerX[index] = (centerX[anchor0] + centerX[anchor1] + centerX[anchor2]) / 3d;
                        centerY[index] = (centerY[anchor0] + centerY[anchor1] + centerY[anchor2]) / 3d;
                    }
                    else
                    {
                        // Each anchor pair yields two candidates, into slots 0-1, 2-3 and 4-5. The
                        // node then goes to the centroid of the closest three candidates.
                        IntersectCircles(0, 1, 0);
                        IntersectCircles(0, 2, 2);
                        IntersectCircles(1, 2, 4);
                        PlaceAtBestCandidates(index);
                    }

                    // Two quick moves driven only by the three anchors, using the same adaptive
                    // step and unit-length scaling as Iterate but applied at once to this node
                    // alone.
                    for (int step = 2; step > 0; step--)
                    {
                        ComputeAnchorForces(node, 3);
                        UpdateStepSize(node);
                        previousForceX[index] = forceX[index];
                        previousForceY[index] = forceY[index];
                        previousForceLength[index] = forceLength[index];
                        forceX[index] *= stepSizes[index];
                        forceY[index] *= stepSizes[index];
                        // For a zero force, dividing by its length would give NaN, so the zero
                        // vector is kept and the node stays put.
                        if (forceLength[index] != 0d)
                        {
                            forceX[index] /= forceLength[index];
                            forceY[index] /= forceLength[index];
                        }
                        centerX[index] += forceX[index];
                        centerY[index] += forceY[index];
                    }
                }

                // Sampled rounds grow quadratically with the level as (refineCycles - 1) * (1 +
                // level * level), giving 18 on level 1 and 45 on level 2 with defaults. Level 0
                // instead runs finalIterations - 1 rounds with exact forces, 24 by default.
                if (level >= 1)
                {
                    for (int i = (refineCycles - 1) * (1 + level * level); i > 0; i--)
                    {
                        Iterate(level, false);
                    }
                }
                else
                {
                    for (int i = finalIterations - 1; i > 0; i--)
                    {
                        Iterate(level, true);
                    }
                }
            }

            if (considerNodeSizes)
            {
                // Restores the length enlarged before Initialize, so repeated runs do not keep
                // enlarging it.
                preferredEdgeLength = originalEdgeLength;
            }
            // Coordinates reach the graph only here; the iterations work on centerX and centerY
            // alone.
            for (int i = nodeCount - 1; i >= 0; i--)
            {
                graph.setCenter(nodes[i], centerX[i], centerY[i]);
            }
            // Drops the per-run arrays so they can be collected. The graph, hierarchy and random
            // generator references stay until the next run replaces them.
            ReleaseData();
        }

        private void ReleaseData()
        {
            nodes = null;
            queue = null;
            nodeMarks = null;
            nodeDistances = null;
            forceX = null;
            forceY = null;
            stepSizes = null;
            previousForceLength = null;
            forceLength = null;
            previousForceX = null;
            previousForceY = null;
            previousCosine = null;
            centerX = null;
            centerY = null;
            sampleSizes = null;
            neighborhoods = null;
            anchorNodes = null;
            anchorDistances = null;
            levelSizes = null;
            orderedNodes = null;
            nodeLevels = null;
        }

        /// <summary>
        /// Computes all pairwise distances among the six candidates and scores each of the 20
        /// triples by its perimeter. The smallest wins, the first one found on ties, and the node
        /// goes to that triple's centroid. When the three circles pass near a common point, three
        /// candidates lie close to it and form the smallest triple. The centroid then approximates
        /// a point at the intended distances from all anchors.
        /// </summary>
        private void PlaceAtBestCandidates(int index)
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = i + 1; j < 6; j++)
                {
                    candidateDistances[i][j] = candidateDistances[j][i] = Math.Sqrt((candidateX[i] - candidateX[j]) * (candidateX[i] - candidateX[j]) + (candidateY[i] - candidateY[j]) * (candidateY[i] - candidateY[j]));
                }
            }

            double best = double.MaxValue;
            for (int k = 0; k < 6; k++)
            {
                for (int m = k + 1; m < 6; m++)
                {
                    for (int n = m + 1; n < 6; n++)
                    {
                        double perimeter = candidateDistances[k][m] + candidateDistances[k][n] + candidateDistances[m][n];
                        if (perimeter < best)
                        {
                            best = perimeter;
                            bestCandidates[0] = k;
                            bestCandidates[1] = m;
                            bestCandidates[2] = n;
                        }
                    }
                }
            }

            centerX[index] = (candidateX[bestCandidates[0]] + candidateX[bestCandidates[1]] + candidateX[bestCandidates[2]]) / 3d;
            centerY[index] = (candidateY[bestCandidates[0]] + candidateY[bestCandidates[1]] + candidateY[bestCandidates[2]]) / 3d;
        }

        /// <summary>
        /// Writes two candidates into slots target and target + 1, from circles around two anchors.
        /// Each radius is anchorDistance * preferredEdgeLength / 2; for example, graph distance 2
        /// and length 40 give radius 40.
        /// </summary>
        private void IntersectCircles(int firstAnchor, int secondAnchor, int target)
        {
            int first = anchorNodes[firstAnchor].UniqueIDKey;
            int second = anchorNodes[secondAnchor].UniqueIDKey;
            double dx = centerX[second] - centerX[first];
            double dy = centerY[second] - centerY[first];
            double firstRadius = anchorDistances[firstAnchor] * preferredEdgeLength * 0.5f;
            double secondRadius = anchorDistances[secondAnchor] * preferredEdgeLength * 0.5f;
            double distance = Math.Sqrt(dx * dx + dy * dy);
            if (distance > 0d)
            {
                // along equals (d^2 + r1^2 - r2^2) / (2d), the distance from the first center to
                // the chord through both intersection points. squaredHeight is the squared
                // half-chord length.
                double along = (secondRadius * secondRadius - firstRadius * firstRadius - distance * distance) / (-2d * distance);
                double squaredHeight = firstRadius * firstRadius - along * along;
                if (squaredHeight > 0d)
                {
                    // With two intersections, the foot point is shifted by height perpendicular to
                    // the center line, once in each direction.
                    double height = Math.Sqrt(squaredHeight);
                    candidateX[target] = centerX[first] + (dx * along + dy * height) / distance;
                    candidateY[target] = centerY[first] + (dy * along - dx * height) / distance;
                    candidateX[target + 1] = centerX[first] + (dx * along - dy * height) / distance;
                    candidateY[target + 1] = centerY[first] + (dy * along + dx * height) / distance;
                    return;
                }

                // With no proper intersection, both slots get one point on the center line at
                // fraction ratio from the first anchor toward the second. If either circle
                // encloses the other, the point lies midway between the first circle's boundary
                // and the second's on the matching side. Otherwise it lies midway across the gap.
                // Example: d 100, r1 20, r2 30 gives (20 + 70) / 200 = 0.45, the middle of the gap
                // from 20 to 70.
                double ratio;
                if (firstRadius > secondRadius + distance)
                {
                    ratio = (firstRadius + secondRadius + distance) / (2d * distance);
                }
                else if (secondRadius > firstRadius + distance)
                {
                    ratio = (-firstRadius + (distance - secondRadius)) / (2d * distance);
                }
                else
                {
                    ratio = (firstRadius + (distance - secondRadius)) / (2d * distance);
                }
                candidateX[target] = candidateX[1 + target] = centerX[first] + dx * ratio;
                candidateY[target] = candidateY[1 + target] = centerY[first] + dy * ratio;
                return;
            }
            // Coincident anchors give no direction, so both candidates fall on the first anchor.
            candidateX[target] = candidateX[1 + target] = centerX[first];
            candidateY[target] = candidateY[1 + target] = centerY[first];
        }

        /// <summary>
        /// One relaxation round over the first levelSize nodes. All displacements are computed
        /// before any node moves, so every force sees the positions from the start of the round and
        /// node order does not matter. The raw force is saved as previous before it becomes a
        /// displacement of length stepSize.
        /// </summary>
        private void Iterate(int level, bool exact)
        {
            int levelSize = levelSizes[level];
            for (int i = 0; i < levelSize; i++)
            {
                if (exact)
                {
                    ComputeExactForces(orderedNodes[i], level);
                }
                else
                {
                    ComputeForces(orderedNodes[i], level);
                }
                UpdateStepSize(orderedNodes[i]);
                int index = orderedNodes[i].UniqueIDKey;
                previousForceX[index] = forceX[index];
                previousForceY[index] = forceY[index];
                previousForceLength[index] = forceLength[index];
                forceX[index] *= stepSizes[index];
                forceY[index] *= stepSizes[index];
                if (forceLength[index] != 0d)
                {
                    forceX[index] = forceX[index] / forceLength[index];
                    forceY[index] = forceY[index] / forceLength[index];
                }
            }
            for (int i = 0; i < levelSize; i++)
            {
                int index = orderedNodes[i].UniqueIDKey;
                centerX[index] += forceX[index];
                centerY[index] += forceY[index];
            }
        }

        /// <summary>
        /// Spreads the first coarsestLevelSize nodes evenly over a circle of radius (1 &lt;&lt;
        /// levelCount) * (preferredEdgeLength / 4), using integer division; three levels and length
        /// 40 give 8 * 10 = 80. The coarsest level's nodes are then shifted so their centroid sits
        /// at the origin.
        /// </summary>
        private void PlaceCoarsestLevel()
        {
            int lastLevel = levelCount - 1;
            int count = levelSizes[lastLevel];
            double sumX = 0d;
            double sumY = 0d;
            double radius = (1 << levelCount) * (preferredEdgeLength / 4);
            for (int i = 0; i < coarsestLevelSize; i++)
            {
                YNode node = orderedNodes[i];
                centerX[node.UniqueIDKey] = Math.Cos(i * 3.141592653589793d * 2d / coarsestLevelSize) * radius;
                centerY[node.UniqueIDKey] = Math.Sin(i * 3.141592653589793d * 2d / coarsestLevelSize) * radius;
                FindAnchors(node);
            }
            for (int i = 0; i < count; i++)
            {
                sumX += centerX[orderedNodes[i].UniqueIDKey];
                sumY += centerY[orderedNodes[i].UniqueIDKey];
            }
            // count is the coarsest level size, which BuildHierarchy sets to coarsestSize, so it
            // is not zero here.
            sumX /= count;
            sumY /= count;
            for (int i = 0; i < count; i++)
            {
                centerX[orderedNodes[i].UniqueIDKey] = centerX[orderedNodes[i].UniqueIDKey] - sumX;
                centerY[orderedNodes[i].UniqueIDKey] = centerY[orderedNodes[i].UniqueIDKey] - sumY;
            }
        }

        private void Initialize(LayoutGraph graph)
        {
            this.graph = graph;
            // A fixed seed makes the random offsets for coincident nodes repeat from run to run.
            if (deterministic)
            {
                random = new RandomNumberGenerator(42L);
            }
            else
            {
                random = new RandomNumberGenerator();
            }
            GraphChecker.checkLayout(graph, true);
            nodeCount = graph.NodeCount;
            markCounter = 0;
            queue = new NodeQueue(nodeCount + 1);
            nodeMarks = new int[nodeCount];
            nodeDistances = new int[nodeCount];
            anchorNodes = new YNode[3];
            anchorDistances = new int[3];
            // Recomputed here because DoLayout may have enlarged preferredEdgeLength.
            k2 = preferredEdgeLength * preferredEdgeLength;
            repulsionScale = k2 * preferredEdgeLength / (2d * springConstant);
            attractionScale = 1d / (2d * springConstant * preferredEdgeLength);
            // The coarsest level cannot hold more nodes than the graph has.
            coarsestLevelSize = Math.Min(nodeCount, coarsestLevelSize);
            hierarchy = BuildHierarchy(graph, coarsestLevelSize);
            levelCount = hierarchy.LevelCount;
            levelSizes = hierarchy.LevelSizes;
            orderedNodes = hierarchy.Nodes;
            nodeLevels = hierarchy.NodeLevels;
            stepSizes = new double[nodeCount];
            previousForceLength = new double[nodeCount];
            forceLength = new double[nodeCount];
            forceX = new double[nodeCount];
            forceY = new double[nodeCount];
            previousForceX = new double[nodeCount];
            previousForceY = new double[nodeCount];
            previousCosine = new double[nodeCount];
            centerX = new double[nodeCount];
            centerY = new double[nodeCount];
            ComputeSampleSizes();
            neighborhoods = (NodeNeighbors[][])RuntimeHelper.CreateMatrix(typeof(NodeNeighbors), nodeCount, levelCount);
            for (int i = 0; i < nodeCount; i++)
            {
                // previousForceLength starts at 0, so the first UpdateStepSize call for a node
                // leaves its step unchanged. Positions start from the graph's current centers.
                stepSizes[i] = initialStepSize;
                previousCosine[i] = 1d;
                previousForceX[i] = 0d;
                previousForceY[i] = 0d;
                forceX[i] = 0d;
                forceY[i] = 0d;
                centerX[i] = graph.getCenterX(nodes[i]);
                centerY[i] = graph.getCenterY(nodes[i]);
            }
        }

        /// <summary>
        /// For each anchor at graph distance g and Euclidean distance d, adds the vector toward the
        /// anchor times (d^2 / (g^2 k2) - 1) / (d g). This pulls the node in when d exceeds g times
        /// the edge length and pushes it out when d is shorter. Example with g 1 and length 40: d
        /// 80 gives a pull of size 3, and d 20 gives a push of 0.75. Anchors at the node's own spot
        /// are skipped.
        /// </summary>
        private void ComputeAnchorForces(YNode node, int anchorCount)
        {
            int index = node.UniqueIDKey;
            double x = centerX[index];
            double y = centerY[index];
            double sumX = 0d;
            double sumY = 0d;
            for (int i = anchorCount - 1; i >= 0; i--)
            {
                int anchor = anchorNodes[i].UniqueIDKey;
                double dx = centerX[anchor] - x;
                double dy = centerY[anchor] - y;
                double squaredDistance = dx * dx + dy * dy;
                if (squaredDistance > 0d)
                {
                    int graphDistance = anchorDistances[i];
                    double squaredGraphDistance = graphDistance * graphDistance;
                    double factor = (squaredDistance / (squaredGraphDistance * k2) - 1d) / (Math.Sqrt(squaredDistance) * graphDistance);
                    sumX += factor * dx;
                    sumY += factor * dy;
                }
            }
            forceX[index] = sumX;
            forceY[index] = sumY;
            forceLength[index] = Math.Sqrt(sumX * sumX + sumY * sumY);
        }

        /// <summary>
        /// Same spring term as ComputeAnchorForces, summed over the first sampleSizes[level]
        /// entries of the node's neighborhood at this level. Entries with graph distance 0 are
        /// skipped, which also avoids dividing by zero.
        /// </summary>
        private void ComputeForces(YNode node, int level)
        {
            int index = node.UniqueIDKey;
            YNode[] neighbors = neighborhoods[index][level].Nodes;
            int[] distances = neighborhoods[index][level].Distances;
            double sumX = 0d;
            double sumY = 0d;
            for (int i = sampleSizes[level] - 1; i >= 0; i--)
            {
                int other = neighbors[i].UniqueIDKey;
                int graphDistance = distances[i];
                if (graphDistance == 0)
                {
                    continue;
                }
                double dx = centerX[other] - centerX[index];
                double dy = centerY[other] - centerY[index];
                double squaredDistance = dx * dx + dy * dy;
                // Coincident nodes get a random direction with each component in [-0.5, 0.5] and a
                // fixed squared distance of 0.01, so the term stays finite and the pair separates.
                if (squaredDistance == 0d)
                {
                    dx = random.NextDouble(-0.5, 0.5);
                    dy = random.NextDouble(-0.5, 0.5);
                    squaredDistance = 0.01;
                }
                double squaredGraphDistance = graphDistance * graphDistance;
                double factor = (squaredDistance / (squaredGraphDistance * k2) - 1d) / (Math.Sqrt(squaredDistance) * graphDistance);
                sumX += dx * factor;
                sumY += dy * factor;
            }
            forceX[index] = sumX;
            forceY[index] = sumY;
            forceLength[index] = Math.Sqrt(sumX * sumX + sumY * sumY);
        }

        /// <summary>
        /// Adapts the step from the cosine between the current and previous raw force. When the
        /// cosine keeps the previous cosine's sign, the step changes by 0.45 times it; otherwise it
        /// changes by 0.15 times it. Example: step 15 with previous cosine 1 and new cosine 0.8
        /// gives 15.36, while a new cosine of -1 gives 14.85. Nothing changes while either force
        /// length is zero.
        /// </summary>
        private void UpdateStepSize(YNode node)
        {
            int index = node.UniqueIDKey;
            double stepSize = stepSizes[index];
            double previousLength = previousForceLength[index];
            double length = forceLength[index];
            if (length != 0d && previousLength != 0d)
            {
                double product = forceX[index] * previousForceX[index] + forceY[index] * previousForceY[index];
                double cosine = product / (length * previousLength);
                if (previousCosine[index] * cosine > 0d)
                {
                    stepSize += cosine * 0.45;
                }
                else
                {
                    stepSize += cosine * 0.15;
                }
                previousCosine[index] = cosine;
                stepSizes[index] = stepSize;
            }
        }

        /// <summary>
        /// From the first level with at most 100 nodes (size squared at most 10000) onward, every
        /// other node of the level is used, with at least coarsestLevelSize - 1 entries. Larger
        /// levels before it use about 2 * edgeFactor / levelSize entries, clamped to
        /// coarsestLevelSize - 1 through levelSize - 1. Here edgeFactor is twice the edge count,
        /// but at least 10000. Example: 1000 nodes and 3000 edges give 20. Level 0's count is
        /// finally doubled, capped at nodeCount - 1.
        /// </summary>
        private void ComputeSampleSizes()
        {
            double limit = 10000d;
            int firstSmallLevel = 0;
            double edgeFactor = graph.EdgeCount * 2;
            if (edgeFactor < limit)
            {
                edgeFactor = limit;
            }
            for (int i = 0; i < levelCount; i++)
            {
                if ((double)levelSizes[i] * (double)levelSizes[i] - limit <= 0d)
                {
                    firstSmallLevel = i;
                    break;
                }
            }
            sampleSizes = new int[levelCount];
            for (int k = 0; k < levelCount; k++)
            {
                if (k < firstSmallLevel)
                {
                    sampleSizes[k] = Math.Max(coarsestLevelSize - 1, Math.Min(RuntimeHelper.ToInt(Interpolate(k, 0, 2, 10000, 1) * edgeFactor / levelSizes[k]), levelSizes[k] - 1));
                }
                else
                {
                    sampleSizes[k] = Math.Max(levelSizes[k] - 1, coarsestLevelSize - 1);
                }
            }
            sampleSizes[0] = Math.Min(2 * sampleSizes[0], nodeCount - 1);
        }

        /// <summary>
        /// Linear map from [min, max] onto [minResult, maxResult], returning minResult at or below
        /// min and maxResult above max. Example: (5000, 0, 2, 10000, 1) gives 1.5.
        /// </summary>
        private static double Interpolate(int value, int min, int minResult, int max, int maxResult)
        {
            if (value <= min)
            {
                return minResult;
            }
            if (value > max)
            {
                return maxResult;
            }
            return (double)(maxResult - minResult) / (double)(max - min) * (value - min) + minResult;
        }

        /// <summary>
        /// Greedy selection over the first count nodes of order. result[0] counts the chosen nodes,
        /// and result[i + 1] becomes 1 if order[i] is chosen or 0 if it was reached from a chosen
        /// node's MarkNeighborhood call with radius 1 &lt;&lt; exponent. Nodes are scanned in
        /// order, and each one not yet marked 0 is chosen.
        /// </summary>
        internal static int[] SelectCenters(LayoutGraph graph, YNode[] order, int count, int exponent)
        {
            int radius = 1 << exponent;
            int selected = 0;
            int[] result = new int[count + 1];
            ArrayHelper.Fill(result, -1);
            NodeQueue reached = new NodeQueue(graph.N);
            NodeQueue work = new NodeQueue(graph.N + radius + 1);
            // Maps node key to its index in order, so reached nodes can be located in result.
            int[] positions = new int[graph.N];
            for (int i = 0; i < order.Length; i++)
            {
                positions[order[i].UniqueIDKey] = i;
            }
            int[] marks = new int[graph.N];
            for (int m = 0; m < count; m++)
            {
                if (result[m + 1] != -1)
                {
                    continue;
                }
                MarkNeighborhood(graph, order[m], radius, m + 1, work, marks, reached);
                selected++;
                result[m + 1] = 1;
                // The first reached entry is discarded; each remaining one within the first count
                // positions is marked as not chosen.
                reached.Pop();
                while (!reached.IsEmpty())
                {
                    int position = positions[((YNode)reached.Pop()).UniqueIDKey];
                    if (position < count)
                    {
                        result[position + 1] = 0;
                    }
                }
            }
            result[0] = selected;
            return result;
        }

        /// <summary>
        /// Level 0 holds every node, and each level o keeps the nodes that SelectCenters chooses
        /// from the previous level with exponent o. Chosen nodes are swapped to the front of order
        /// in their relative order, so each level is a prefix of the one before. levelOfNode
        /// records the highest level each node reaches. The initial level count is the decimal
        /// logarithm of the node count, converted to int, plus 2.
        /// </summary>
        private static Hierarchy BuildHierarchy(LayoutGraph graph, int coarsestSize)
        {
            int count = graph.NodeCount;
            int levels = RuntimeHelper.ToInt(Math.Log(count) / Math.Log(10d)) + 2;
            int[] sizes = new int[levels];
            int[] levelOfNode = new int[count];
            Hierarchy result = new Hierarchy();
            YNode[] order = NodeOrdering.Create(graph);
            for (int n = 0; n < count; n++)
            {
                levelOfNode[n] = 0;
            }
            sizes[0] = count;
            for (int o = 1; o < levels; o++)
            {
                int previousSize = sizes[o - 1];
                int[] selection = SelectCenters(graph, order, previousSize, o);
                sizes[o] = selection[0];
                int next = 0;
                for (int y = 1; y <= sizes[o - 1]; y++)
                {
                    if (selection[y] == 1)
                    {
                        levelOfNode[order[y - 1].UniqueIDKey] = o;
                        // next never exceeds y - 1, so the swap only moves an already scanned
                        // entry. Flags for later positions therefore still match their entries.
                        Swap(order, next++, y - 1);
                    }
                }
                // Too few centers: the level is filled up to coarsestSize with the next nodes in
                // order and becomes the last one, since lowering levels ends the loop. Example:
                // coarsestSize 3 with 2 centers also promotes order[2].
                if (sizes[o] < coarsestSize + 1)
                {
                    for (int i = sizes[o]; i < coarsestSize; i++)
                    {
                        levelOfNode[order[i].UniqueIDKey] = o;
                    }
                    sizes[o] = coarsestSize;
                    levels = o + 1;
                }
            }
            // Nodes beyond coarsestSize on the final level go back to the level below, so the last
            // level always holds exactly coarsestSize nodes.
            if (sizes[levels - 1] > coarsestSize)
            {
                for (int i = coarsestSize; i < sizes[levels - 1]; i++)
                {
                    levelOfNode[order[i].UniqueIDKey] = levels - 2;
                }
                sizes[levels - 1] = coarsestSize;
            }
            // sizes keeps its original length; only the first LevelCount entries are used.
            result.LevelCount = levels;
            result.LevelSizes = sizes;
            result.Nodes = order;
            result.NodeLevels = levelOfNode;
            return result;
        }

        private static void Swap(YNode[] array, int first, int second)
        {
            YNode temp = array[first];
            array[first] = array[second];
            array[second] = temp;
        }

        /// <summary>
        /// Neighborhood nodes and their graph distances for one node and level, read pairwise by
        /// ComputeForces.
        /// </summary>
        internal sealed class NodeNeighbors
        {
            internal YNode[] Nodes;
            internal int[] Distances;

            public NodeNeighbors()
            {
            }
        }

        /// <summary>
        /// Output of BuildHierarchy: each level is the first LevelSizes entries of Nodes, and
        /// NodeLevels gives each node's highest level by key.
        /// </summary>
        internal sealed class Hierarchy
        {
            internal int LevelCount;
            internal int[] LevelSizes;
            internal YNode[] Nodes;
            internal int[] NodeLevels;

            public Hierarchy()
            {
            }
        }
	}
}
