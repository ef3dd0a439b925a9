/*
 * Computes a multilevel force-directed placement for the graph passed to eh. Initialize builds a
 * hierarchy in which each coarser level is a prefix of the level below it in one node array, and
 * it sets up per-node arrays indexed by node K that all methods share. eh places the coarsest
 * level on a circle and then walks down the levels. Each node that is new on a level starts near
 * three anchors, by circle intersection or by their centroid, and is nudged twice. The whole level
 * is then iterated, with step sizes that AdaptStepSize tunes from the directions of successive
 * forces. Final positions are written back to the graph and the per-run arrays are released.
 */
using System;

namespace S
{
    public partial class DqG : Oq
    {
        private int nodeCount;

        /// <summary>
        /// Distance moved per step for each node, indexed by K; eh resets it on every level and
        /// AdaptStepSize grows or shrinks it.
        /// </summary>
        private double[] stepSizes;

        /// <summary>
        /// Raw force length from the previous step, kept so AdaptStepSize can compare successive
        /// forces; zero means no comparison is made.
        /// </summary>
        private double[] previousForceLengths;

        private double[] forceLengths;

        private double[] forceX;

        private double[] forceY;

        private double[] previousForceX;

        private double[] previousForceY;

        /// <summary>
        /// Cosine between each node's last two raw forces, starting at 1.0; its sign picks the gain
        /// AdaptStepSize uses.
        /// </summary>
        private double[] previousCosines;

        private double[] posX;

        private double[] posY;

        private double desiredEdgeLengthSquared;

        private int desiredEdgeLength = 40;

        private int levelCount;

        private int[] levelSizes;

        /// <summary>
        /// Ordered so that the first levelSizes[l] entries are exactly the nodes on level l or a
        /// coarser level.
        /// </summary>
        private eP[] levelNodes;

        private DqG.Hierarchy hierarchy;

        private int[] nodeLevels;

        private eP[] anchorNodes;

        private int[] anchorDistances;

        private KX graph;

        private eP[] nodes;

        private double averageNodeSize;

        private int[] neighborCounts;

        /// <summary>
        /// Indexed [node K][level]; each entry holds the neighbors and integer distances that
        /// ComputeNeighborForce reads.
        /// </summary>
        private DqG.Neighborhood[][] neighborhoods;

        private nD random;

        private double forceConstant;

        private double inverseForceConstant;

        private int[] nodeBuffer;

        private int[] orderBuffer;

        /// <summary>
        /// Symmetric 6×6 table of aL.S values over squared distances between the six
        /// circle-intersection candidates.
        /// </summary>
        private double[][] candidateDistances;

        private int[] bestTriple;

        /// <summary>
        /// Six candidate points, two for each pair of anchors, filled by IntersectCircles.
        /// </summary>
        private double[] candidateX;

        private double[] candidateY;

        /// <summary>
        /// Minimum size of the coarsest level; Initialize overwrites it with Tv.Nqr.s of the node
        /// count and this value.
        /// </summary>
        private int coarsestSize = 3;

        private int coarseIterations = 10;

        private int refinementIterations = 25;

        private int initialStepLength = 15;

        private Mv queue;

        private int counter;

        private bool deterministic;

        private bool considerNodeSizes;

        private double forceFactor = 2.0;

        private bool useTriangulation = true;

        public DqG()
        {
            // The default length 40 gives 1600 here; Initialize recomputes it because C and node
            // sizes can change the length.
            desiredEdgeLengthSquared = desiredEdgeLength * desiredEdgeLength;
            DqG dqG = this;
            double[][] array = new double[6][];
            array[0] = new double[6];
            array[1] = new double[6];
            array[2] = new double[6];
            array[3] = new double[6];
            array[4] = new double[6];
            array[5] = new double[6];
            dqG.candidateDistances = array;
            bestTriple = new int[3];
            candidateX = new double[6];
            candidateY = new double[6];
        }

        /// <summary>
        /// Accepts any non-null graph.
        /// </summary>
        public override bool eA(KX kx)
        {
            return kx != null;
        }

        /// <summary>
        /// Iterations on the coarsest level and base count for intermediate levels in eh; a value
        /// of 1 or less runs none there.
        /// </summary>
        public virtual int Q
        {
            get
            {
                return coarseIterations;
            }
            set
            {
                coarseIterations = value;
            }
        }

        /// <summary>
        /// Iterations on the finest level, where P replaces the neighborhood force; eh runs this
        /// count minus one.
        /// </summary>
        public virtual int J
        {
            get
            {
                return refinementIterations;
            }
            set
            {
                refinementIterations = value;
            }
        }

        /// <summary>
        /// Desired edge length; when node sizes count, eh enlarges it for the run and restores it
        /// afterwards.
        /// </summary>
        public virtual int C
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

        /// <summary>
        /// Base step length that eh scales per level, e.g. 15 gives 7.5 on level 0 and 60 on level
        /// 2 while the length is below 80.
        /// </summary>
        public virtual int L
        {
            get
            {
                return initialStepLength;
            }
            set
            {
                initialStepLength = value;
            }
        }

        /// <summary>
        /// Two nodes get a fixed layout without the hierarchy; three or more go through the
        /// multilevel steps.
        /// </summary>
        public override void eh(KX kx)
        {
            if (kx == null)
            {
                return;
            }
            if (((zaldaNia.jalsaTro.Algorithms.Graph)kx).A < 2)
            {
                RG.t(kx, true);
                return;
            }
            if (((zaldaNia.jalsaTro.Algorithms.Graph)kx).A == 2)
            {
                RG.t(kx, true);
                // The first node goes to the origin and the second to (0, length); with node sizes
                // it becomes e.g. 40 + 20/2 + 30/2 = 65 for Y sizes 20 and 30.
                eR cursor = kx.pL();
                eP firstNode = cursor.A;
                kx.A(firstNode, 0.0, 0.0);
                cursor.h();
                if (!considerNodeSizes)
                {
                    kx.A(cursor.A, 0.0, desiredEdgeLength);
                    return;
                }
                kx.A(cursor.A, 0.0, desiredEdgeLength + kx.Y(cursor.A) / 2.0 + kx.Y(firstNode) / 2.0);
                return;
            }
            nodes = kx.ph();
            // Saved so the enlargement below can be undone once the layout is done.
            int originalEdgeLength = desiredEdgeLength;
            // Each node adds a quarter of its J plus Y sizes, so for sizes 30 and 10 it adds 10.
            // The desired length is raised by twice the average and set back to its original
            // value after the layout.
            if (considerNodeSizes)
            {
                averageNodeSize = 0.0;
                for (int i = nodes.Length - 1; i >= 0; i--)
                {
                    eP sizedNode = nodes[i];
                    averageNodeSize += (kx.J(sizedNode) + kx.Y(sizedNode)) / 4.0;
                }
                averageNodeSize /= nodes.Length;
                // The cast truncates: 40 + 2 × 12.5 gives 65, and 40 + 2 × 12.3 gives 64.
                desiredEdgeLength = (int)(desiredEdgeLength + 2.0 * averageNodeSize);
            }
            Initialize(kx);
            // level starts at the coarsest index; the loop runs coarseIterations − 1 times, so 10
            // gives 9 iterations.
            int level = levelCount - 1;
            PlaceCoarsestLevel();
            int num2 = coarseIterations - 1;
            while (num2 > 0)
            {
                RunIteration(level, false);
                num2--;
            }
            for (level = levelCount - 2; level >= 0; level--)
            {
                int levelSize = levelSizes[level];
                double stepLength;
                if (level <= 0)
                {
                    // Integer division makes the last factor 1 for lengths below 80 and 2 for 80
                    // to 159, so 15 at length 40 gives 7.5 on level 0.
                    stepLength = initialStepLength * 0.5f * (1 + desiredEdgeLength / 80);
                }
                else
                {
                    // The shift binds looser than the multiplication, so the factor is
                    // 4^(level−1): 15, 60 and 240 for levels 1, 2 and 3 at length 40.
                    stepLength = initialStepLength * (1 << (level - 1) * 2) * (1 + desiredEdgeLength / 80);
                }
                // Every node on this level, including those placed on coarser levels, restarts
                // with the level's step length.
                for (int i = levelSize - 1; i >= 0; i--)
                {
                    stepSizes[levelNodes[i].K] = stepLength;
                }
                // Positions levelSizes[level+1] up to levelSize hold the nodes new on this level;
                // the earlier prefix already has positions.
                for (int i = levelSizes[level + 1]; i < levelSize; i++)
                {
                    eP node = levelNodes[i];
                    int index = node.K;
                    Z(node);
                    int anchor0 = anchorNodes[0].K;
                    int anchor1 = anchorNodes[1].K;
                    int anchor2 = anchorNodes[2].K;
                    // Without triangulation the new node starts at the centroid of its three
                    // anchors.
                    if (!useTriangulation)
                    {
                        posX[index] = (posX[anchor0] + posX[anchor1] + posX[anchor2]) / 3.0;
                        posY[index] = (posY[anchor0] + posY[anchor1] + posY[anchor2]) / 3.0;
                    }
                    else
                    {
                        // Each anchor pair fills two candidate slots (0–1, 2–3, 4–5), and the
                        // tightest triple of candidates then decides the start point.
                        IntersectCircles(0, 1, 0);
                        IntersectCircles(0, 2, 2);
                        IntersectCircles(1, 2, 4);
                        PlaceAtTriangleCenter(index);
                    }
                    // Two rounds toward the anchors' target distances; the raw force is saved
                    // before scaling so AdaptStepSize compares directions, not scaled moves.
                    int rounds = 2;
                    while (rounds > 0)
                    {
                        ComputeAnchorForce(node, 3);
                        AdaptStepSize(node);
                        previousForceX[index] = forceX[index];
                        previousForceY[index] = forceY[index];
                        previousForceLengths[index] = forceLengths[index];
                        // Scaling by the step and dividing by the length moves the node exactly
                        // its step along the force: force (3, 4) with step 15 moves it by (9, 12).
                        forceX[index] *= stepSizes[index];
                        forceY[index] *= stepSizes[index];
                        // A zero length means both components are already zero, so the division is
                        // skipped instead of producing NaN.
                        if (forceLengths[index] != 0.0)
                        {
                            forceX[index] /= forceLengths[index];
                            forceY[index] /= forceLengths[index];
                        }
                        posX[index] += forceX[index];
                        posY[index] += forceY[index];
                        rounds--;
                    }
                }
                if (level >= 1)
                {
                    // Coarser intermediate levels get more rounds: coarseIterations 10 on level 2
                    // gives 9 × 5 = 45.
                    for (int i = (coarseIterations - 1) * (1 + level * level); i > 0; i--)
                    {
                        RunIteration(level, false);
                    }
                }
                else
                {
                    // Only the finest level passes true, so RunIteration uses P instead of the
                    // neighborhood force.
                    for (int i = refinementIterations - 1; i > 0; i--)
                    {
                        RunIteration(level, true);
                    }
                }
            }
            // Restored before the write-back so the enlarged length does not outlive this call.
            if (considerNodeSizes)
            {
                desiredEdgeLength = originalEdgeLength;
            }
            // Writes posX[l] to nodes[l], which, like the reads in Initialize, needs nodes ordered
            // so that nodes[l].K equals l.
            for (int l = nodeCount - 1; l >= 0; l--)
            {
                kx.A(nodes[l], posX[l], posY[l]);
            }
            // Every array cleared here is set again by eh and Initialize before it is read in the
            // next call.
            ReleaseData();
        }

        private void ReleaseData()
        {
            nodes = null;
            queue = null;
            nodeBuffer = null;
            orderBuffer = null;
            forceX = null;
            forceY = null;
            stepSizes = null;
            previousForceLengths = null;
            forceLengths = null;
            previousForceX = null;
            previousForceY = null;
            previousCosines = null;
            posX = null;
            posY = null;
            neighborCounts = null;
            neighborhoods = null;
            anchorNodes = null;
            anchorDistances = null;
            levelSizes = null;
            levelNodes = null;
            nodeLevels = null;
        }

        /// <summary>
        /// Searches all 20 triples of the six candidates for the smallest sum of pairwise table
        /// values and puts node i at that triple's centroid; on a tie the first triple found stays,
        /// as the test is strict.
        /// </summary>
        private void PlaceAtTriangleCenter(int i)
        {
            for (int j = 0; j < 6; j++)
            {
                for (int e = j + 1; e < 6; e++)
                {
                    // Fills both halves of the symmetric table; the diagonal is never read.
                    candidateDistances[j][e] = (candidateDistances[e][j] = aL.S((candidateX[j] - candidateX[e]) * (candidateX[j] - candidateX[e]) + (candidateY[j] - candidateY[e]) * (candidateY[j] - candidateY[e]), 544, 580));
                }
            }
            double best = double.MaxValue;
            for (int j = 0; j < 6; j++)
            {
                for (int k = j + 1; k < 6; k++)
                {
                    for (int l = k + 1; l < 6; l++)
                    {
                        double s = candidateDistances[j][k] + candidateDistances[j][l] + candidateDistances[k][l];
                        if (s < best)
                        {
                            best = s;
                            bestTriple[0] = j;
                            bestTriple[1] = k;
                            bestTriple[2] = l;
                        }
                    }
                }
            }
            posX[i] = (candidateX[bestTriple[0]] + candidateX[bestTriple[1]] + candidateX[bestTriple[2]]) / 3.0;
            posY[i] = (candidateY[bestTriple[0]] + candidateY[bestTriple[1]] + candidateY[bestTriple[2]]) / 3.0;
        }

        /// <summary>
        /// Intersects the circles around anchors i and s and writes two points into candidate slots
        /// l and l + 1; callers pass 0, 2 and 4 so the three pairs never overlap.
        /// </summary>
        private void IntersectCircles(int i, int s, int l)
        {
            int k = anchorNodes[i].K;
            int k2 = anchorNodes[s].K;
            double s2 = posX[k2] - posX[k];
            double s3 = posY[k2] - posY[k];
            // Radius is the anchor's integer distance times half the desired length: distances 2
            // and 1 at length 40 give 40 and 20.
            double s4 = anchorDistances[i] * desiredEdgeLength * 0.5f;
            double s5 = anchorDistances[s] * desiredEdgeLength * 0.5f;
            double k3 = aL.S(s2 * s2 + s3 * s3, 147, 247);
            if (k3 > 0.0)
            {
                // s6 is the offset from anchor i along the joining line to the chord, with k3 as
                // the separation: for k3 50 and radii 40 and 30 it is 32, leaving s7 = 1600 − 1024
                // = 576.
                double s6 = (s5 * s5 - s4 * s4 - k3 * k3) / (-2.0 * k3);
                double s7 = s4 * s4 - s6 * s6;
                double s8;
                // A positive s7 means the circles cross; the two points lie on either side of the
                // joining line at perpendicular offset aL.S(s7).
                if (s7 > 0.0)
                {
                    double s9 = aL.S(s7, 115, 23);
                    candidateX[l] = posX[k] + (s2 * s6 + s3 * s9) / k3;
                    candidateY[l] = posY[k] + (s3 * s6 - s2 * s9) / k3;
                    candidateX[++l] = posX[k] + (s2 * s6 - s3 * s9) / k3;
                    candidateY[l] = posY[k] + (s3 * s6 + s2 * s9) / k3;
                    return;
                }
                else if (s4 > s5 + k3)
                {
                    s8 = (s4 + s5 + k3) / (2.0 * k3);
                }
                else if (s5 > s4 + k3)
                {
                    s8 = (-s4 + (k3 - s5)) / (2.0 * k3);
                }
                else
                {
                    s8 = (s4 + (k3 - s5)) / (2.0 * k3);
                }
                candidateX[l] = (candidateX[1 + l] = posX[k] + s2 * s8);
                candidateY[l] = (candidateY[1 + l] = posY[k] + s3 * s8);
            }
            else
            {
                // Coinciding anchors give no direction, so both candidates sit on anchor i.
                candidateX[l] = (candidateX[1 + l] = posX[k]);
                candidateY[l] = (candidateY[1 + l] = posY[k]);
            }
        }

        /// <summary>
        /// Moves each node of level l once; flag chooses P or ComputeNeighborForce, and positions
        /// change only in the second loop, after every displacement has been computed.
        /// </summary>
        private void RunIteration(int l, bool flag)
        {
            int num = levelSizes[l];
            for (int i = 0; i < num; i++)
            {
                if (flag)
                {
                    P(levelNodes[i], l);
                }
                else
                {
                    ComputeNeighborForce(levelNodes[i], l);
                }
                this.AdaptStepSize(levelNodes[i]);
                int num2 = levelNodes[i].K;
                previousForceX[num2] = forceX[num2];
                previousForceY[num2] = forceY[num2];
                previousForceLengths[num2] = forceLengths[num2];
                forceX[num2] *= stepSizes[num2];
                forceY[num2] *= stepSizes[num2];
                if (forceLengths[num2] != 0.0)
                {
                    forceX[num2] /= forceLengths[num2];
                    forceY[num2] /= forceLengths[num2];
                }
            }
            for (int j = 0; j < num; j++)
            {
                int num3 = levelNodes[j].K;
                posX[num3] += forceX[num3];
                posY[num3] += forceY[num3];
            }
        }

        /// <summary>
        /// Spreads the first coarsestSize nodes at angles 2πi/coarsestSize (0, 2π/3 and 4π/3 for
        /// three) at radius num5 via aL.S, then shifts the coarsest level so its mean is the
        /// origin.
        /// </summary>
        private void PlaceCoarsestLevel()
        {
            int num = levelCount - 1;
            int num2 = levelSizes[num];
            double num3 = 0.0;
            double num4 = 0.0;
            // desiredEdgeLength / 4 is integer division; 3 levels at length 40 give a radius of 8
            // × 10 = 80.
            double num5 = (1 << levelCount) * (desiredEdgeLength / 4);
            for (int i = 0; i < coarsestSize; i++)
            {
                eP eP = levelNodes[i];
                posX[eP.K] = aL.S((double)i * Math.PI * 2.0 / (double)coarsestSize, 714, 684) * num5;
                posY[eP.K] = aL.S((double)i * Math.PI * 2.0 / (double)coarsestSize, 257, 356) * num5;
                Z(eP);
            }
            // BuildHierarchy pads or trims the last level to the minimum size it receives, which
            // is coarsestSize, so num2 matches the count placed above.
            for (int j = 0; j < num2; j++)
            {
                num3 += posX[levelNodes[j].K];
                num4 += posY[levelNodes[j].K];
            }
            num3 /= num2;
            num4 /= num2;
            for (int k = 0; k < num2; k++)
            {
                posX[levelNodes[k].K] = posX[levelNodes[k].K] - num3;
                posY[levelNodes[k].K] = posY[levelNodes[k].K] - num4;
            }
        }

        private void Initialize(KX kx)
        {
            graph = kx;
            // Deterministic mode seeds nD with 42, so the random offsets for coincident nodes
            // repeat between runs.
            random = ((!deterministic) ? new nD() : new nD(42L));
            RG.t(kx, true);
            nodeCount = ((zaldaNia.jalsaTro.Algorithms.Graph)kx).H;
            counter = 0;
            queue = new Mv(nodeCount + 1);
            nodeBuffer = new int[nodeCount];
            orderBuffer = new int[nodeCount];
            anchorNodes = new eP[3];
            anchorDistances = new int[3];
            desiredEdgeLengthSquared = desiredEdgeLength * desiredEdgeLength;
            // With length 40 and ForceFactor 2.0 these are 1600 × 40 / 4 = 16000 and 1 / 160.
            forceConstant = desiredEdgeLengthSquared * desiredEdgeLength / (2.0 * forceFactor);
            inverseForceConstant = 1.0 / (2.0 * forceFactor * desiredEdgeLength);
            coarsestSize = Tv.Nqr.s(nodeCount, coarsestSize, 'ơ', 455);
            // The hierarchy's node array becomes levelNodes, whose prefixes define the levels.
            hierarchy = DqG.BuildHierarchy(kx, coarsestSize);
            levelCount = hierarchy.LevelCount;
            levelSizes = hierarchy.LevelSizes;
            levelNodes = hierarchy.Nodes;
            nodeLevels = hierarchy.NodeLevels;
            stepSizes = new double[nodeCount];
            previousForceLengths = new double[nodeCount];
            forceLengths = new double[nodeCount];
            forceX = new double[nodeCount];
            forceY = new double[nodeCount];
            previousForceX = new double[nodeCount];
            previousForceY = new double[nodeCount];
            previousCosines = new double[nodeCount];
            posX = new double[nodeCount];
            posY = new double[nodeCount];
            // Reads levelCount, levelSizes and coarsestSize, so it must follow the assignments
            // above.
            ComputeNeighborCounts();
            neighborhoods = (DqG.Neighborhood[][])eC.E(typeof(DqG.Neighborhood), nodeCount, levelCount);
            for (int i = 0; i < nodeCount; i++)
            {
                stepSizes[i] = initialStepLength;
                // Force histories start at zero; with previousForceLengths also zero, the first
                // AdaptStepSize call leaves the step unchanged.
                previousCosines[i] = 1.0;
                previousForceX[i] = 0.0;
                previousForceY[i] = 0.0;
                forceX[i] = 0.0;
                forceY[i] = 0.0;
                // Start positions come from the graph; eh must have set nodes before this call.
                posX[i] = kx.U(nodes[i]);
                posY[i] = kx.Q(nodes[i]);
            }
        }

        /// <summary>
        /// Sums over the first i anchors a spring factor (d²/(s²L²) − 1)/(aL.S(d²)·s), where d² is
        /// the squared distance, s the anchor's integer distance and L the desired length; it is
        /// zero when d² equals (sL)².
        /// </summary>
        private void ComputeAnchorForce(eP eP, int i)
        {
            int k = eP.K;
            double x = posX[k];
            double y = posY[k];
            double num = 0.0;
            double num2 = 0.0;
            for (int num3 = i - 1; num3 >= 0; num3--)
            {
                double num4 = posX[anchorNodes[num3].K] - x;
                double num5 = posY[anchorNodes[num3].K] - y;
                double num6 = num4 * num4 + num5 * num5;
                // An anchor exactly on the node's position is skipped.
                if (num6 > 0.0)
                {
                    int s = anchorDistances[num3];
                    double num7 = (double)(s * s);
                    // The vector points from node to anchor, so a positive factor pulls in and a
                    // negative one pushes out: s 2, L 40 and d² 3200 give 3200/6400 − 1 = −0.5, a
                    // push.
                    double num8 = (num6 / (num7 * desiredEdgeLengthSquared) - 1.0) / (aL.S(num6, 140, 232) * (double)s);
                    num += num4 * num8;
                    num2 += num5 * num8;
                }
            }
            forceX[k] = num;
            forceY[k] = num2;
            forceLengths[k] = Math.Sqrt(num * num + num2 * num2);
        }

        /// <summary>
        /// Same spring rule as ComputeAnchorForce, over the first neighborCounts[i] entries of the
        /// node's neighborhood on level i; entries with distance zero are skipped.
        /// </summary>
        private void ComputeNeighborForce(eP eP, int i)
        {
            int k = eP.K;
            eP[] array = neighborhoods[k][i].Nodes;
            int[] array2 = neighborhoods[k][i].Distances;
            double num = 0.0;
            double num2 = 0.0;
            for (int num4 = neighborCounts[i] - 1; num4 >= 0; num4--)
            {
                int k2 = array[num4].K;
                int s = array2[num4];
                if (s == 0)
                {
                    continue;
                }
                double num5 = posX[k2] - posX[k];
                double num6 = posY[k2] - posY[k];
                double num7 = num5 * num5 + num6 * num6;
                // Coincident nodes get a direction from random.H(−0.5, 0.5) and a fixed squared
                // distance of 0.01, so the factor is never computed from a zero distance.
                if (num7 == 0.0)
                {
                    num5 = random.H(-0.5, 0.5);
                    num6 = random.H(-0.5, 0.5);
                    num7 = 0.01;
                }
                double num8 = (double)(s * s);
                double num9 = (num7 / (num8 * desiredEdgeLengthSquared) - 1.0) / (aL.S(num7, 610, 518) * (double)s);
                num += num5 * num9;
                num2 += num6 * num9;
            }
            forceX[k] = num;
            forceY[k] = num2;
            forceLengths[k] = Math.Sqrt(num * num + num2 * num2);
        }

        /// <summary>
        /// Changes a node's step by a share of the cosine between its current and previous raw
        /// forces: 0.45 of it when the cosine has the same sign as the stored one, 0.15 otherwise.
        /// </summary>
        private void AdaptStepSize(eP eP)
        {
            int k = eP.K;
            double num = stepSizes[k];
            double num2 = previousForceLengths[k];
            double k2 = forceLengths[k];
            // If either force is zero, both the step and the stored cosine stay as they are.
            if (k2 == 0.0 || num2 == 0.0)
            {
                return;
            }
            double num3 = forceX[k] * previousForceX[k] + forceY[k] * previousForceY[k];
            double num4 = num3 / (k2 * num2);
            // Step 15 with cosine 1 after a stored 1 becomes 15.45; a reversal, cosine −1 after 1,
            // gives 15 − 0.15 = 14.85.
            if (previousCosines[k] * num4 > 0.0)
            {
                num += num4 * 0.45;
            }
            else
            {
                num += num4 * 0.15;
            }
            previousCosines[k] = num4;
            stepSizes[k] = num;
        }

        /// <summary>
        /// Sets how many neighborhood entries the force on each level reads.
        /// </summary>
        private void ComputeNeighborCounts()
        {
            double num = 10000.0;
            int num2 = 0;
            // num3 is twice graph.T, but never below 10000.
            double num3 = ((zaldaNia.jalsaTro.Algorithms.Graph)graph).T * 2;
            if (num3 < num)
            {
                num3 = num;
            }
            // num2 becomes the first level with at most 100 nodes (size² ≤ 10000); if none
            // qualifies it stays 0 and every level takes the second branch.
            for (int i = 0; i < levelCount; i++)
            {
                if ((double)levelSizes[i] * (double)levelSizes[i] - num <= 0.0)
                {
                    num2 = i;
                    break;
                }
            }
            neighborCounts = new int[levelCount];
            for (int j = 0; j < levelCount; j++)
            {
                if (j < num2)
                {
                    // Scales Interpolate(j, …), which is 2 for j 0 and just under 2 above, by num3
                    // over the level size: 1000 nodes with num3 10000 give 20 before the Tv.Nqr.s
                    // bounds.
                    neighborCounts[j] = Tv.Nqr.s(coarsestSize - 1, Tv.Nqr.s(eC.De(Interpolate(j, 0, 2, 10000, 1) * num3 / (double)
                        levelSizes[j]), levelSizes[j] - 1, 'ɗ', 561), 'Β', 1013);
                }
                else
                {
                    neighborCounts[j] = Tv.Nqr.s(levelSizes[j] - 1, coarsestSize - 1, '͕', 818);
                }
            }
            // The finest level reads twice as many entries, but no more than nodeCount − 1.
            neighborCounts[0] = Math.Min(2 * neighborCounts[0], nodeCount - 1);
        }

        /// <summary>
        /// Maps s linearly from [s2, i2] onto [i, j], returning i at or below s2 and j above i2;
        /// the interior formula needs i2 to differ from s2.
        /// </summary>
        private static double Interpolate(int s, int s2, int i, int i2, int j)
        {
            if (s <= s2)
            {
                return i;
            }
            if (s > i2)
            {
                return j;
            }
            return (double)(j - i) / (double)(i2 - s2) * (double)(s - s2) + i;
        }

        public virtual bool h
        {
            get
            {
                return useTriangulation;
            }
            set
            {
                useTriangulation = value;
            }
        }

        public virtual bool N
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

        public virtual double ForceFactor
        {
            get
            {
                return forceFactor;
            }
            set
            {
                forceFactor = value;
            }
        }

        public virtual bool a
        {
            get
            {
                return considerNodeSizes;
            }
            set
            {
                considerNodeSizes = value;
            }
        }

        /// <summary>
        /// Walks the first i nodes of order s: each one not yet marked is taken (entry 1) and L is
        /// run from it, after which each node left in mv that lies within the first i is marked 0.
        /// </summary>
        internal static int[] SelectIndependentNodes(KX x, eP[] s, int i, int i2)
        {
            // Passed to L and added to mv2's capacity: level 1 gives 2, level 3 gives 8.
            int num = 1 << i2;
            int num3 = 0;
            int[] array = new int[i + 1];
            KT.U(array, -1);
            Mv mv = new Mv(((zaldaNia.jalsaTro.Algorithms.Graph)x).A);
            Mv mv2 = new Mv(((zaldaNia.jalsaTro.Algorithms.Graph)x).A + num + 1);
            int[] array2 = new int[((zaldaNia.jalsaTro.Algorithms.Graph)x).A];
            // Maps node K to its position in s, so dequeued nodes can be checked against the first
            // i.
            for (int j = 0; j < s.Length; j++)
            {
                array2[s[j].K] = j;
            }
            int[] array3 = new int[((zaldaNia.jalsaTro.Algorithms.Graph)x).A];
            for (int num2 = 0; num2 < i; num2++)
            {
                if (array[num2 + 1] != -1)
                {
                    continue;
                }
                L(x, s[num2], num, num2 + 1, mv2, array3, mv);
                num3++;
                array[num2 + 1] = 1;
                mv.M();
                while (!mv.b())
                {
                    int num4 = array2[((eP)mv.M()).K];
                    if (num4 < i)
                    {
                        array[num4 + 1] = 0;
                    }
                }
            }
            // Slot 0 holds the number taken, so entry p + 1 describes s[p].
            array[0] = num3;
            return array;
        }

        /// <summary>
        /// Level 0 holds all nodes; each further level takes the independent nodes from the
        /// previous level's prefix and swaps them to the front of levelOrder, so every level is a
        /// prefix of the one below.
        /// </summary>
        private static DqG.Hierarchy BuildHierarchy(KX kx, int minimumSize)
        {
            int pL = ((zaldaNia.jalsaTro.Algorithms.Graph)kx).H;
            // Upper bound on the level count, from eC.De of a ratio of DKX.NFt.Y values plus 2; it
            // shrinks once a level reaches the minimum size.
            int cif = eC.De(DKX.NFt.Y(pL, 'Ϩ', '\u0380') / DKX.NFt.Y(10d, '\u0091', 'ù')) + 2;
            int[] sizes = new int[cif];
            int[] levels = new int[pL];
            DqG.Hierarchy result = new DqG.Hierarchy();
            eP[] levelOrder = Oj.L(kx);
            for (int i = 0; i < pL; i++)
            {
                levels[i] = 0;
            }
            sizes[0] = pL;
            for (int level = 1; level < cif; level++)
            {
                int previousSize = sizes[level - 1];
                int[] array = SelectIndependentNodes(kx, levelOrder, previousSize, level);
                sizes[level] = array[0];
                int j = 0;
                int num = 1;
                while (num <= sizes[level - 1])
                {
                    if (array[num] == 1)
                    {
                        levels[levelOrder[num - 1].K] = level;
                        // Swap only touches positions already scanned, so array[num] still
                        // describes the node now at num − 1.
                        Swap(levelOrder, j++, num - 1);
                    }
                    num++;
                }
                // A level with at most minimumSize nodes is padded to exactly minimumSize with the
                // next nodes in levelOrder and ends the loop by lowering cif: minimumSize 3 with 2
                // taken adds the node at position 2.
                if (sizes[level] < minimumSize + 1)
                {
                    for (int k = sizes[level]; k < minimumSize; k++)
                    {
                        levels[levelOrder[k].K] = level;
                    }
                    sizes[level] = minimumSize;
                    cif = level + 1;
                }
            }
            // A last level still above the minimum keeps its first minimumSize nodes; the rest
            // drop back to level cif − 2.
            if (sizes[cif - 1] > minimumSize)
            {
                for (int k = minimumSize; k < sizes[cif - 1]; k++)
                {
                    levels[levelOrder[k].K] = cif - 2;
                }
                sizes[cif - 1] = minimumSize;
            }
            result.LevelCount = cif;
            result.LevelSizes = sizes;
            result.Nodes = levelOrder;
            result.NodeLevels = levels;
            return result;
        }

        private static void Swap(eP[] A, int i, int i2)
        {
            eP eP = A[i];
            A[i] = A[i2];
            A[i2] = eP;
        }

        /// <summary>
        /// Per node and level, Nodes and Distances are parallel arrays; ComputeNeighborForce pairs
        /// Distances[n] with Nodes[n].
        /// </summary>
        internal sealed class Neighborhood
        {
            internal eP[] Nodes;

            internal int[] Distances;

            public Neighborhood()
            {
            }
        }

        /// <summary>
        /// LevelSizes[l] is the length of the prefix of Nodes on level l or a coarser level;
        /// NodeLevels, indexed by K, gives each node's coarsest level.
        /// </summary>
        internal sealed class Hierarchy
        {
            internal int LevelCount;

            internal int[] LevelSizes;

            internal eP[] Nodes;

            internal int[] NodeLevels;

            public Hierarchy()
            {
            }
        }
    }
}
