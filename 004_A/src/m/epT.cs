/*
 * Lays out a graph with a multilevel force method: CreateFiltration ranks nodes into nested levels
 * of nodes spaced apart in hops, the few top-level nodes go on a circle, and each lower level is
 * added by placing its new nodes near three closer higher-level nodes and relaxing with local
 * stress forces. RW drives the run; Initialize allocates the per-node arrays, all indexed by each
 * node's s, that every later step reads, and Cleanup drops them. The finest level switches to edge
 * attraction plus repulsion from nearby nodes, and the coordinates are then passed to graph.H.
 */
namespace m {
    using System;
    using zaldaNia.jalsaTro.Algorithms;

    public class epT : RJ {
        private int nodeCount;
        /// <summary>
        /// Per-node step length: each move is the force direction scaled to exactly this length,
        /// and UpdateTemperature raises or lowers it between steps.
        /// </summary>
        private double[] temperatures;
        private double[] previousForceLengths;
        private double[] forceLengths;
        private double[] forceX;
        private double[] forceY;
        private double[] previousForceX;
        private double[] previousForceY;
        /// <summary>
        /// Cosine between the last two raw force directions of each node, used by UpdateTemperature
        /// to tell steady progress from back-and-forth.
        /// </summary>
        private double[] previousCosines;
        private double[] x;
        private double[] y;
        private double squaredEdgeLength;
        private int levelCount;
        private int[] levelSizes;
        /// <summary>
        /// Filtration order: the nodes of each level are the first levelSizes[level] entries, so
        /// higher levels are prefixes of lower ones.
        /// </summary>
        private WC[] orderedNodes;
        private epT.Filtration filtration;
        private int[] nodeLevels;
        /// <summary>
        /// Filled by CollectNeighbors with the first three higher-level nodes it reaches, with
        /// their hop counts in closestDistances; each call overwrites them from slot 0, so they are
        /// only meaningful right after that call.
        /// </summary>
        private WC[] closestNodes;
        private int[] closestDistances;
        private TK layoutGraph;
        private WC[] nodes;
        private double averageNodeSize;
        private int[] neighborCounts;
        private epT.NeighborList[][] neighborLists;
        private KB random;
        private double repulsionFactor;
        private double attractionFactor;
        /// <summary>
        /// A node counts as visited when its entry equals currentStamp, which is bumped for every
        /// search, so the array never needs clearing between searches.
        /// </summary>
        private int[] visitStamps;
        private int[] bfsDistances;
        /// <summary>
        /// Scratch space for smart placement: six candidate points (two per pair of the three
        /// anchors), their 6×6 table of pairwise values, and the indices of the chosen three.
        /// </summary>
        private double[][] candidateDistances;
        private int[] bestCandidates;
        private double[] candidateX;
        private double[] candidateY;
        private Bz queue;
        private int currentStamp;
        private bool deterministic;
        private bool nodeSizeAware;
        /// <summary>
        /// Defaults: edge length 40, base temperature 15, three top-level nodes, 10 and 25 rounds,
        /// force scale 2.
        /// </summary>
        private int preferredEdgeLength = 40;
        private int initialTemperature = 15;
        private int initialNodeCount = 3;
        private int rounds = 10;
        private int finalRounds = 25;
        private double forceScale = 2.0;
        private bool smartPlacement = true;

        /// <summary>
        /// Sizes the candidate scratch arrays once so every run reuses them; squaredEdgeLength is
        /// recomputed in Initialize anyway.
        /// </summary>
        public epT() {
            this.squaredEdgeLength = (double) (this.preferredEdgeLength * this.preferredEdgeLength);
            epT layout = this;
            double[][] distances = new double[6][];
            distances[0] = new double[6];
            distances[1] = new double[6];
            distances[2] = new double[6];
            distances[3] = new double[6];
            distances[4] = new double[6];
            distances[5] = new double[6];
            layout.candidateDistances = distances;
            this.bestCandidates = new int[3];
            this.candidateX = new double[6];
            this.candidateY = new double[6];
        }

        /// <summary>
        /// Accepts any non-null graph; small node counts are handled inside RW.
        /// </summary>
        public override bool RV(TK graph) {
            return graph != null;
        }

        /// <summary>
        /// The top level runs J−1 rounds and each intermediate level (J−1)·(1+level²).
        /// </summary>
        public virtual int J {
            get {
                return this.rounds;
            }
            set {
                this.rounds = value;
            }
        }

        /// <summary>
        /// The finest level runs I−1 rounds with edge attraction and repulsion.
        /// </summary>
        public virtual int I {
            get {
                return this.finalRounds;
            }
            set {
                this.finalRounds = value;
            }
        }

        /// <summary>
        /// Target length for a one-hop pair; a pair k hops apart aims at k times this.
        /// </summary>
        public virtual int o {
            get {
                return this.preferredEdgeLength;
            }
            set {
                this.preferredEdgeLength = value;
            }
        }

        /// <summary>
        /// Base for every per-level starting temperature set in RW and the value each node starts
        /// with in Initialize.
        /// </summary>
        public virtual int p {
            get {
                return this.initialTemperature;
            }
            set {
                this.initialTemperature = value;
            }
        }

        /// <summary>
        /// Trivial graphs are handled directly; otherwise Initialize builds the levels, the top
        /// level is placed and relaxed, and each lower level is filled in and relaxed in turn
        /// before coordinates are handed to graph.H.
        /// </summary>
        public override void RW(TK graph) {
            if (graph == null) {
                return;
            }
            if (((Graph) graph).A < 2) {
                Da.E(graph, true);
                return;
            }
            // Two nodes: the first gets (0, 0) and the second (0, L), with L widened by half of
            // each node's graph.wu value in size-aware mode.
            if (((Graph) graph).A == 2) {
                Da.E(graph, true);
                WB cursor = graph.VD();
                WC first = cursor.f;
                graph.H(first, 0.0, 0.0);
                cursor.L();
                if (this.nodeSizeAware) {
                    graph.H(cursor.f, 0.0, this.preferredEdgeLength + graph.wu(cursor.f) / 2.0 + graph.wu(first) / 2.0);
                } else {
                    graph.H(cursor.f, 0.0, (double) this.preferredEdgeLength);
                }
                return;
            }
            // The write-back at the end pairs nodes[n] with x[n] while the rest of the run indexes
            // by s, so the two orders must agree.
            this.nodes = graph.Vk();
            int originalEdgeLength = this.preferredEdgeLength;
            if (this.nodeSizeAware) {
                this.averageNodeSize = 0.0;
                int i = this.nodes.Length - 1;
                while (i >= 0) {
                    WC node = this.nodes[i];
                    // Each node adds a quarter of graph.wd plus graph.wu; the total is then
                    // averaged over all nodes.
                    this.averageNodeSize += (graph.wd(node) + graph.wu(node)) / 4.0;
                    i--;
                }
                this.averageNodeSize /= (double) this.nodes.Length;
                // In size-aware mode the edge length is temporarily widened by twice the average
                // quarter-perimeter. The configured value is put back at the end so the public
                // property keeps it.
                this.preferredEdgeLength = (int) ((double) this.preferredEdgeLength + 2.0 * this.averageNodeSize);
            }
            this.Initialize(graph);
            int level = this.levelCount - 1;
            // PlaceInitialNodes reads levelCount and levelSizes, so it must follow Initialize; the
            // top level then relaxes rounds−1 times, e.g. 9 with the default 10.
            this.PlaceInitialNodes();
            int round = this.rounds - 1;
            while (round > 0) {
                this.RunRound(level, false);
                round--;
            }
            // Walks from the second-highest level down to 0; each level includes every node
            // already placed above it.
            level = this.levelCount - 2;
            while (level >= 0) {
                int levelSize = this.levelSizes[level];
                // Starting temperatures grow fourfold per level above 1 and halve at level 0; L/80
                // is integer division. With temperature 15 and L 40, level 0 gets 7.5, level 1
                // gets 15, level 2 gets 60; L 80 doubles each. All nodes of the level are reset,
                // not only the new ones.
                double temperature = (level <= 0) ? (double) (this.initialTemperature * 0.5f * (1 + this.preferredEdgeLength / 80)) : (double) (this.initialTemperature * (1 << (level - 1) * 2) * (1 + this.preferredEdgeLength / 80));
                int j = levelSize - 1;
                while (j >= 0) {
                    this.temperatures[this.orderedNodes[j].s] = temperature;
                    j--;
                }
                // Positions from levelSizes[level+1] up to levelSize hold the nodes that first
                // appear at this level; everything before them is already placed.
                int k = this.levelSizes[level + 1];
                while (k < levelSize) {
                    WC node = this.orderedNodes[k];
                    int index = node.s;
                    // Builds this node's neighbour lists and picks its three anchors, which sit on
                    // higher levels and so already have positions.
                    this.CollectNeighbors(node);
                    int first = this.closestNodes[0].s;
                    int second = this.closestNodes[1].s;
                    int third = this.closestNodes[2].s;
                    // Smart placement intersects circles around each pair of anchors, radius half
                    // the anchor's hop count times L, and takes the centre of the tightest three
                    // of the six points; otherwise the node starts at the plain centroid of the
                    // anchors.
                    if (this.smartPlacement) {
                        this.IntersectCircles(0, 1, 0);
                        this.IntersectCircles(0, 2, 2);
                        this.IntersectCircles(1, 2, 4);
                        this.PlaceAtBestCandidates(index);
                    } else {
                        this.x[index] = (this.x[first] + this.x[second] + this.x[third]) / 3.0;
                        this.y[index] = (this.y[first] + this.y[second] + this.y[third]) / 3.0;
                    }
                    // Two moves pulled only by the three anchors settle the new node before the
                    // whole level relaxes.
                    int step = 2;
                    while (step > 0) {
                        this.ComputePlacementForce(node, 3);
                        this.UpdateTemperature(node);
                        this.previousForceX[index] = this.forceX[index];
                        this.previousForceY[index] = this.forceY[index];
                        this.previousForceLengths[index] = this.forceLengths[index];
                        this.forceX[index] *= this.temperatures[index];
                        this.forceY[index] *= this.temperatures[index];
                        // Multiplying by the temperature and dividing by the force length makes
                        // the step exactly temperature long; a zero force leaves the node in
                        // place. The raw force is saved first so the next UpdateTemperature
                        // compares directions, not scaled steps.
                        if (this.forceLengths[index] != 0.0) {
                            this.forceX[index] /= this.forceLengths[index];
                            this.forceY[index] /= this.forceLengths[index];
                        }
                        this.x[index] += this.forceX[index];
                        this.y[index] += this.forceY[index];
                        step--;
                    }
                    k++;
                }
                // Intermediate levels relax (rounds−1)·(1+level²) rounds, e.g. 9·5 = 45 at level 2
                // with the defaults; level 0 runs finalRounds−1 rounds with attraction and
                // repulsion.
                if (level >= 1) {
                    for (int count = (this.rounds - 1) * (1 + level * level); count > 0; count--) {
                        this.RunRound(level, false);
                    }
                } else {
                    for (int count = this.finalRounds - 1; count > 0; count--) {
                        this.RunRound(level, true);
                    }
                }
                level--;
            }
            if (this.nodeSizeAware) {
                this.preferredEdgeLength = originalEdgeLength;
            }
            int n = this.nodeCount - 1;
            while (n >= 0) {
                graph.H(this.nodes[n], this.x[n], this.y[n]);
                n--;
            }
            this.Cleanup();
        }

        /// <summary>
        /// Drops the per-run arrays so they can be reclaimed; Initialize allocates fresh ones on
        /// the next run, while the candidate scratch arrays stay for reuse.
        /// </summary>
        private void Cleanup() {
            this.nodes = null;
            this.queue = null;
            this.visitStamps = null;
            this.bfsDistances = null;
            this.forceX = null;
            this.forceY = null;
            this.temperatures = null;
            this.previousForceLengths = null;
            this.forceLengths = null;
            this.previousForceX = null;
            this.previousForceY = null;
            this.previousCosines = null;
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
        /// Picks the three of the six candidates whose summed pairwise values (vU.x of each squared
        /// gap) are smallest and moves the node to their average.
        /// </summary>
        private void PlaceAtBestCandidates(int index) {
            int i = 0;
            while (i < 6) {
                // The table is symmetric, so only pairs with j > i are computed and mirrored.
                for (int j = i + 1; j < 6; j++) {
                    this.candidateDistances[i][j] = this.candidateDistances[j][i] = vU.x((this.candidateX[i] - this.candidateX[j]) * (this.candidateX[i] - this.candidateX[j]) + (this.candidateY[i] - this.candidateY[j]) * (this.candidateY[i] - this.candidateY[j]), '˚', 709);
                }
                i++;
            }
            // All 20 triples are tried; the strict comparison keeps the first triple on ties.
            double best = double.MaxValue;
            int first = 0;
            while (first < 6) {
                for (int second = first + 1; second < 6; second++) {
                    for (int third = second + 1; third < 6; third++) {
                        double perimeter = this.candidateDistances[first][second] + this.candidateDistances[first][third] + this.candidateDistances[second][third];
                        if (perimeter < best) {
                            best = perimeter;
                            this.bestCandidates[0] = first;
                            this.bestCandidates[1] = second;
                            this.bestCandidates[2] = third;
                        }
                    }
                }
                first++;
            }
            this.x[index] = (this.candidateX[this.bestCandidates[0]] + this.candidateX[this.bestCandidates[1]] + this.candidateX[this.bestCandidates[2]]) / 3.0;
            this.y[index] = (this.candidateY[this.bestCandidates[0]] + this.candidateY[this.bestCandidates[1]] + this.candidateY[this.bestCandidates[2]]) / 3.0;
        }

        /// <summary>
        /// Writes two candidate points into slots slot and slot+1 from circles around anchors first
        /// and second. Radii are hop count times L/2, e.g. 2 hops with L 40 gives 40.
        /// </summary>
        private void IntersectCircles(int first, int second, int slot) {
            int firstIndex = this.closestNodes[first].s;
            int secondIndex = this.closestNodes[second].s;
            double dx = this.x[secondIndex] - this.x[firstIndex];
            double dy = this.y[secondIndex] - this.y[firstIndex];
            double firstRadius = this.closestDistances[first] * this.preferredEdgeLength * 0.5f;
            double secondRadius = this.closestDistances[second] * this.preferredEdgeLength * 0.5f;
            double distance = vU.x(dx * dx + dy * dy, 'Ɛ', 399);
            if (distance > 0.0) {
                // along is the offset from the first centre toward the second and height the
                // offset across that line; the expression equals (distance² + r1² −
                // r2²)/(2·distance). Both radii 40 and distance 40 give along 20 and squaredHeight
                // 1200, so two mirrored points are stored.
                double along = (secondRadius * secondRadius - firstRadius * firstRadius - distance * distance) / (-2.0 * distance);
                double squaredHeight = firstRadius * firstRadius - along * along;
                if (squaredHeight > 0.0) {
                    double height = vU.x(squaredHeight, 'S', 76);
                    this.candidateX[slot] = this.x[firstIndex] + (dx * along + dy * height) / distance;
                    this.candidateY[slot] = this.y[firstIndex] + (dy * along - dx * height) / distance;
                    slot = slot + 1;
                    this.candidateX[slot] = this.x[firstIndex] + (dx * along - dy * height) / distance;
                    this.candidateY[slot] = this.y[firstIndex] + (dy * along + dx * height) / distance;
                    return;
                }
                // No crossing (squaredHeight ≤ 0, touching included): both slots get one point on
                // the line of centres at fraction ratio from first toward second. One circle
                // inside the other puts it outside the segment (ratio above 1 or below 0);
                // otherwise e.g. distance 100, radii 20 and 40 give ratio (20+60)/200 = 0.4.
                double ratio;
                if (firstRadius > secondRadius + distance) {
                    ratio = (firstRadius + secondRadius + distance) / (2.0 * distance);
                } else if (secondRadius > firstRadius + distance) {
                    ratio = (-firstRadius + (distance - secondRadius)) / (2.0 * distance);
                } else {
                    ratio = (firstRadius + (distance - secondRadius)) / (2.0 * distance);
                }
                this.candidateX[slot] = this.candidateX[1 + slot] = this.x[firstIndex] + dx * ratio;
                this.candidateY[slot] = this.candidateY[1 + slot] = this.y[firstIndex] + dy * ratio;
                return;
            }
            // A zero distance gives no direction, so both slots take the first centre.
            this.candidateX[slot] = this.candidateX[1 + slot] = this.x[firstIndex];
            this.candidateY[slot] = this.candidateY[1 + slot] = this.y[firstIndex];
        }

        /// <summary>
        /// One relaxation round for the first levelSize nodes. All forces are computed before any
        /// node moves, so each node reacts to the positions left by the previous round.
        /// </summary>
        private void RunRound(int level, bool finalForces) {
            int levelSize = this.levelSizes[level];
            int i = 0;
            while (i < levelSize) {
                if (finalForces) {
                    this.ComputeFinalForce(this.orderedNodes[i], level);
                } else {
                    this.ComputeLocalForce(this.orderedNodes[i], level);
                }
                this.UpdateTemperature(this.orderedNodes[i]);
                int index = this.orderedNodes[i].s;
                this.previousForceX[index] = this.forceX[index];
                this.previousForceY[index] = this.forceY[index];
                this.previousForceLengths[index] = this.forceLengths[index];
                this.forceX[index] *= this.temperatures[index];
                this.forceY[index] *= this.temperatures[index];
                if (this.forceLengths[index] != 0.0) {
                    this.forceX[index] = this.forceX[index] / this.forceLengths[index];
                    this.forceY[index] = this.forceY[index] / this.forceLengths[index];
                }
                i++;
            }
            int j = 0;
            while (j < levelSize) {
                int index = this.orderedNodes[j].s;
                this.x[index] += this.forceX[index];
                this.y[index] += this.forceY[index];
                j++;
            }
        }

        /// <summary>
        /// Spreads the top-level nodes evenly by angle i·2π/count, coordinates from vU.x and
        /// iB.Wj.W of that angle times radius, builds their neighbour lists, then shifts the level
        /// so its mean position is the origin.
        /// </summary>
        private void PlaceInitialNodes() {
            int topLevel = this.levelCount - 1;
            int topSize = this.levelSizes[topLevel];
            double centerX = 0.0;
            double centerY = 0.0;
            // Radius is 2^levelCount·(L/4) with integer division: 4 levels and L 40 give 16·10 =
            // 160.
            double radius = (double) ((1 << this.levelCount) * (this.preferredEdgeLength / 4));
            int i = 0;
            while (i < this.initialNodeCount) {
                WC node = this.orderedNodes[i];
                this.x[node.s] = vU.x((double) i * 3.141592653589793 * 2.0 / (double) this.initialNodeCount, 's', 83) * radius;
                this.y[node.s] = iB.Wj.W((double) i * 3.141592653589793 * 2.0 / (double) this.initialNodeCount, '\u008F', 231) * radius;
                this.CollectNeighbors(node);
                i++;
            }
            // The mean runs over topSize nodes, which equals the count placed above because the
            // filtration trims the top level to initialNodeCount.
            int j = 0;
            while (j < topSize) {
                WC node = this.orderedNodes[j];
                centerX += this.x[node.s];
                centerY += this.y[node.s];
                j++;
            }
            centerX /= (double) topSize;
            centerY /= (double) topSize;
            int k = 0;
            while (k < topSize) {
                this.x[this.orderedNodes[k].s] = this.x[this.orderedNodes[k].s] - centerX;
                this.y[this.orderedNodes[k].s] = this.y[this.orderedNodes[k].s] - centerY;
                k++;
            }
        }

        /// <summary>
        /// Allocates and seeds every per-run array; the order matters because ComputeNeighborCounts
        /// needs the filtration and initialNodeCount, and the neighbour-list table needs
        /// levelCount.
        /// </summary>
        private void Initialize(TK graph) {
            this.layoutGraph = graph;
            // A fixed seed makes the random jitter for coincident nodes, and so the layout, repeat
            // from run to run.
            if (this.deterministic) {
                this.random = new KB(42L);
            } else {
                this.random = new KB();
            }
            Da.E(graph, true);
            this.nodeCount = graph.d;
            this.currentStamp = 0;
            this.queue = new Bz(this.nodeCount + 1);
            this.visitStamps = new int[this.nodeCount];
            this.bfsDistances = new int[this.nodeCount];
            this.closestNodes = new WC[3];
            this.closestDistances = new int[3];
            // Recomputed here because RW may have widened preferredEdgeLength since construction.
            this.squaredEdgeLength = (double) (this.preferredEdgeLength * this.preferredEdgeLength);
            // With L 40 and force scale 2, repulsion is 40³/4 = 16000 and attraction 1/160.
            this.repulsionFactor = this.squaredEdgeLength * (double) this.preferredEdgeLength / (2.0 * this.forceScale);
            this.attractionFactor = 1.0 / (2.0 * this.forceScale * (double) this.preferredEdgeLength);
            // The result is stored back into the field, so later runs start from the value derived
            // for this graph.
            this.initialNodeCount = eDJ.ROR.l(this.nodeCount, this.initialNodeCount, 984, 'Ϭ');
            this.filtration = epT.CreateFiltration(graph, this.initialNodeCount);
            this.levelCount = this.filtration.LevelCount;
            this.levelSizes = this.filtration.LevelSizes;
            this.orderedNodes = this.filtration.Nodes;
            this.nodeLevels = this.filtration.NodeLevels;
            this.temperatures = new double[this.nodeCount];
            this.previousForceLengths = new double[this.nodeCount];
            this.forceLengths = new double[this.nodeCount];
            this.forceX = new double[this.nodeCount];
            this.forceY = new double[this.nodeCount];
            this.previousForceX = new double[this.nodeCount];
            this.previousForceY = new double[this.nodeCount];
            this.previousCosines = new double[this.nodeCount];
            this.x = new double[this.nodeCount];
            this.y = new double[this.nodeCount];
            this.ComputeNeighborCounts();
            this.neighborLists = (epT.NeighborList[][]) Wi.t(typeof(epT.NeighborList), this.nodeCount, this.levelCount);
            // previousCosines starts at 1 so the first measured cosine is judged against a steady
            // direction; coordinates start from graph.w and graph.m of each node.
            for (int i = 0; i < this.nodeCount; i++) {
                this.temperatures[i] = (double) this.initialTemperature;
                this.previousCosines[i] = 1.0;
                this.previousForceX[i] = 0.0;
                this.previousForceY[i] = 0.0;
                this.forceX[i] = 0.0;
                this.forceY[i] = 0.0;
                this.x[i] = (double) graph.w(this.nodes[i]);
                this.y[i] = (double) graph.m(this.nodes[i]);
            }
        }

        /// <summary>
        /// Stress force from the first count anchors in closestNodes only, used while a new node is
        /// being placed.
        /// </summary>
        private void ComputePlacementForce(WC node, int count) {
            int index = node.s;
            double nodeX = this.x[index];
            double nodeY = this.y[index];
            double sumX = 0.0;
            double sumY = 0.0;
            int i = count - 1;
            while (i >= 0) {
                int distance = this.closestDistances[i];
                double squaredDistance = (double) (distance * distance);
                int otherIndex = this.closestNodes[i].s;
                double dx = this.x[otherIndex] - nodeX;
                double dy = this.y[otherIndex] - nodeY;
                double squared = dx * dx + dy * dy;
                if (squared > 0.0) {
                    // The first factor is zero when squared equals (hops·L)² and its sign flips
                    // there; e.g. 1 hop, L 40, squared 6400 gives 6400/1600 − 1 = 3. Anchors at
                    // the node's own position are skipped.
                    double factor = ((squared / (squaredDistance * this.squaredEdgeLength) - 1.0) / (vU.x(squared, 'ȍ', 530) * (double) distance));
                    sumX += factor * dx;
                    sumY += factor * dy;
                }
                i--;
            }
            this.forceX[index] = sumX;
            this.forceY[index] = sumY;
            this.forceLengths[index] = Math.Sqrt(sumX * sumX + sumY * sumY);
        }

        /// <summary>
        /// Same stress rule against this level's neighbour list, each entry aiming at hops·L, over
        /// the first neighborCounts[level] entries.
        /// </summary>
        private void ComputeLocalForce(WC node, int level) {
            int index = node.s;
            WC[] neighbors = this.neighborLists[index][level].Nodes;
            int[] distances = this.neighborLists[index][level].Distances;
            double sumX = 0.0;
            double sumY = 0.0;
            int i = this.neighborCounts[level] - 1;
            while (i >= 0) {
                int neighborIndex = neighbors[i].s;
                int distance = distances[i];
                // A zero hop count would divide by zero in the factor, so that entry is skipped.
                if (distance != 0) {
                    double dx = this.x[neighborIndex] - this.x[index];
                    double dy = this.y[neighborIndex] - this.y[index];
                    double squared = dx * dx + dy * dy;
                    // Coincident nodes get a random offset in [−0.5, 0.5] and a fixed squared
                    // value of 0.01 so they separate instead of producing no force.
                    if (squared == 0.0) {
                        dx = this.random.j(-0.5, 0.5);
                        dy = this.random.j(-0.5, 0.5);
                        squared = 0.01;
                    }
                    double squaredDistance = (double) (distance * distance);
                    double factor = ((squared / (squaredDistance * this.squaredEdgeLength) - 1.0) / (vU.x(squared, 'Ī', 309) * (double) distance));
                    sumX += dx * factor;
                    sumY += dy * factor;
                }
                i--;
            }
            this.forceX[index] = sumX;
            this.forceY[index] = sumY;
            this.forceLengths[index] = Math.Sqrt(sumX * sumX + sumY * sumY);
        }

        /// <summary>
        /// Every edge in both lists attracts with factor vU.x(squared)·attractionFactor, and each
        /// entry of the level's neighbour list repels with repulsionFactor/(squared·vU.x(squared)).
        /// Attraction uses neighbour minus node and repulsion node minus neighbour as direction.
        /// </summary>
        private void ComputeFinalForce(WC node, int level) {
            int index = node.s;
            WC[] neighbors = this.neighborLists[index][level].Nodes;
            double sumX;
            double sumY;
            sumX = sumY = 0.0;
            Wv edge = node.m;
            while (edge != null) {
                int neighborIndex = edge.c.s;
                double dx = this.x[neighborIndex] - this.x[index];
                double dy = this.y[neighborIndex] - this.y[index];
                double squared = dx * dx + dy * dy;
                double factor = vU.x(squared, 'ͧ', 888) * this.attractionFactor;
                sumX += dx * factor;
                sumY += dy * factor;
                edge = edge.U;
            }
            edge = node.E;
            while (edge != null) {
                int neighborIndex = edge.M.s;
                double dx = this.x[neighborIndex] - this.x[index];
                double dy = this.y[neighborIndex] - this.y[index];
                double squared = dx * dx + dy * dy;
                double factor = vU.x(squared, 'έ', 946) * this.attractionFactor;
                sumX += dx * factor;
                sumY += dy * factor;
                edge = edge.S;
            }
            // Repulsion ignores hop counts, so a graph neighbour that is also in the list is both
            // pulled and pushed.
            int i = this.neighborCounts[level] - 1;
            while (i >= 0) {
                int neighborIndex = neighbors[i].s;
                double dx = this.x[index] - this.x[neighborIndex];
                double dy = this.y[index] - this.y[neighborIndex];
                double squared = dx * dx + dy * dy;
                if (squared == 0.0) {
                    dx = this.random.j(-0.5, 0.5);
                    dy = this.random.j(-0.5, 0.5);
                    squared = 0.01;
                }
                double factor = this.repulsionFactor / (squared * vU.x(squared, '¸', 167));
                sumX += dx * factor;
                sumY += dy * factor;
                i--;
            }
            this.forceX[index] = sumX;
            this.forceY[index] = sumY;
            this.forceLengths[index] = Math.Sqrt(sumX * sumX + sumY * sumY);
        }

        /// <summary>
        /// Adapts the step length from the angle between this force and the last: with the same
        /// sign as the previous cosine it changes by 0.45·cosine, otherwise by 0.15·cosine. E.g.
        /// 0.8 after 0.5 adds 0.36; −0.6 after 0.5 subtracts 0.09. Nothing changes while either
        /// force is zero.
        /// </summary>
        private void UpdateTemperature(WC node) {
            int index = node.s;
            double temperature = this.temperatures[index];
            double previousLength = this.previousForceLengths[index];
            double length = this.forceLengths[index];
            if (length != 0.0) {
                if (previousLength != 0.0) {
                    double product = this.forceX[index] * this.previousForceX[index] + this.forceY[index] * this.previousForceY[index];
                    double cosine = product / (length * previousLength);
                    if (this.previousCosines[index] * cosine > 0.0) {
                        temperature += cosine * 0.45;
                    } else {
                        temperature += cosine * 0.15;
                    }
                    this.previousCosines[index] = cosine;
                    this.temperatures[index] = temperature;
                }
            }
        }

        /// <summary>
        /// Sets how many list entries each level keeps. budget is twice graph q but at least 10000;
        /// firstSmallLevel is the first level with at most 100 nodes (size² ≤ 10000) and stays 0 if
        /// none has.
        /// </summary>
        private void ComputeNeighborCounts() {
            double limit = 10000.0;
            int firstSmallLevel = 0;
            double budget = ((Graph) this.layoutGraph).q * 2;
            if (budget < limit) {
                budget = limit;
            }
            for (int level = 0; level < this.levelCount; level++) {
                if ((double) this.levelSizes[level] * (double) this.levelSizes[level] - limit <= 0.0) {
                    firstSmallLevel = level;
                    break;
                }
            }
            this.neighborCounts = new int[this.levelCount];
            int i = 0;
            while (i < this.levelCount) {
                if (i < firstSmallLevel) {
                    // Larger levels size their lists from budget spread over the level's nodes,
                    // scaled by Interpolate, which gives 2 − i/10000 for level i.
                    this.neighborCounts[i] = Ji.Sj.J(this.initialNodeCount - 1, eDJ.ROR.l(Wi.yE(epT.Interpolate(i, 0, 2, 10000, 1) * budget / (double) this.levelSizes[i]), this.levelSizes[i] - 1, 393, 'ƽ'), 'V', 33);
                } else {
                    this.neighborCounts[i] = Ji.Sj.J(this.levelSizes[i] - 1, this.initialNodeCount - 1, 'ş', 296);
                }
                i++;
            }
            // Level 0 gets twice its count, capped at nodeCount − 1, the number of other nodes.
            this.neighborCounts[0] = Math.Min(2 * this.neighborCounts[0], this.nodeCount - 1);
        }

        /// <summary>
        /// Linear map from [start, end] to [startResult, endResult], clamped to startResult at or
        /// below start and to endResult above end.
        /// </summary>
        private static double Interpolate(int value, int start, int startResult, int end, int endResult) {
            if (value <= start) {
                return startResult;
            } else if (value > end) {
                return endResult;
            } else {
                return (((double) (endResult - startResult)) / ((double) (end - start)) * ((double) (value - start))) + ((double) startResult);
            }
        }

        /// <summary>
        /// Breadth-first search from node that fills its neighbour list for every level up to its
        /// own, in hop order, and records the first three reached nodes of a higher level as
        /// anchors. It stops when the queue empties, or once the anchors are found and every list
        /// up to the node's level is full.
        /// </summary>
        private void CollectNeighbors(WC node) {
            int stamp = this.currentStamp = this.currentStamp + 1;
            int index = node.s;
            this.queue.o();
            bool done = false;
            int found = 0;
            int needed = 3;
            int lowestLevel = 0;
            // counts[k] is how many entries list k holds; each list is replaced by a fresh one
            // sized neighborCounts[k].
            int[] counts = new int[this.nodeLevels[index] + 1];
            int level = this.nodeLevels[index];
            while (level >= 0) {
                this.neighborLists[index][level] = new epT.NeighborList();
                this.neighborLists[index][level].Nodes = new WC[this.neighborCounts[level]];
                this.neighborLists[index][level].Distances = new int[this.neighborCounts[level]];
                level--;
            }
            int distance = 1;
            WC current = node;
            while (true) {
                // Stamping the current node before its edges keeps it from being queued again, the
                // start node included.
                this.visitStamps[current.s] = stamp;
                bool outgoing = true;
                Wv edge = current.m;
                // Edges are walked through m first and then E, so both lists count as neighbours;
                // a node with no m edges starts directly on E.
                if (edge == null) {
                    edge = current.E;
                    outgoing = false;
                }
                while (edge != null) {
                    WC neighbor = outgoing ? edge.c : edge.M;
                    int neighborIndex = neighbor.s;
                    if (this.visitStamps[neighborIndex] != stamp) {
                        this.visitStamps[neighborIndex] = stamp;
                        this.queue.q(neighbor);
                        this.bfsDistances[neighborIndex] = distance;
                        // A reached node joins each list from lowestLevel to maxLevel that still
                        // has room; a full list at lowestLevel raises lowestLevel so later nodes
                        // skip it.
                        int maxLevel = eDJ.ROR.l(this.nodeLevels[neighborIndex], this.nodeLevels[index], 299, 'ğ');
                        for (int k = lowestLevel; k <= maxLevel; k++) {
                            if (counts[k] >= this.neighborCounts[k]) {
                                if (k == lowestLevel) {
                                    lowestLevel++;
                                }
                            } else {
                                this.neighborLists[index][k].Nodes[counts[k]] = neighbor;
                                this.neighborLists[index][k].Distances[counts[k]++] = distance;
                            }
                        }
                        // Anchors must sit on a strictly higher level than the node, so they are
                        // placed before it; the first three reached win, fewest hops first.
                        if (!done && found < needed && this.nodeLevels[neighborIndex] > this.nodeLevels[index]) {
                            this.closestDistances[found] = distance;
                            this.closestNodes[found++] = neighbor;
                            if (found == needed) {
                                done = true;
                            }
                        }
                    }
                    if (outgoing) {
                        edge = edge.U;
                        if (edge == null) {
                            outgoing = false;
                            edge = current.E;
                        }
                    } else {
                        edge = edge.S;
                    }
                }
                if (this.queue.b()) {
                    return;
                }
                current = (WC) this.queue.G();
                // Nodes found from current are one hop further than current.
                distance = this.bfsDistances[current.s] + 1;
                // Once anchors are known and lowestLevel has passed the node's own level, every
                // list is full and the search ends early.
                if (done && lowestLevel > this.nodeLevels[index]) {
                    return;
                }
                if (this.queue.p() < 0) {
                    return;
                }
            }
        }

        /// <summary>
        /// Chooses circle-intersection placement over the plain centroid of the three anchors.
        /// </summary>
        public virtual bool T {
            get {
                return this.smartPlacement;
            }
            set {
                this.smartPlacement = value;
            }
        }
        /// <summary>
        /// Makes Initialize seed the random source with 42 instead of a fresh one.
        /// </summary>
        public virtual bool D {
            get {
                return this.deterministic;
            }
            set {
                this.deterministic = value;
            }
        }
        /// <summary>
        /// Read in Initialize; it divides both factors, so larger values weaken attraction and
        /// repulsion on the finest level.
        /// </summary>
        public virtual double ForceScale {
            get {
                return this.forceScale;
            }
            set {
                this.forceScale = value;
            }
        }
        /// <summary>
        /// Size-aware mode widens the edge length by the average node size during a run and adds
        /// half sizes in the two-node case.
        /// </summary>
        public virtual bool H {
            get {
                return this.nodeSizeAware;
            }
            set {
                this.nodeSizeAware = value;
            }
        }

        /// <summary>
        /// Greedy selection over the first count entries of nodes: each entry not yet excluded is
        /// taken, and every node within 2^level − 1 hops of it is excluded, so taken nodes end at
        /// least 2^level hops apart; level 1 gives depth 2, so chosen nodes are never adjacent.
        /// Slot 0 of the result is the number taken; slot i+1 is 1 if taken, 0 if excluded.
        /// </summary>
        internal static int[] FindIndependentSet(TK graph, WC[] nodes, int count, int level) {
            int depth = 1 << level;
            int index;
            int selectedCount = 0;
            int[] selection = new int[count + 1];
            Tf.s(selection, -1);
            Bz reached = new Bz(((Graph) graph).A);
            Bz queue = new Bz((((Graph) graph).A + depth) + 1);
            int[] positions = new int[((Graph) graph).A];
            int i = 0;
            while (i < nodes.Length) {
                positions[nodes[i].s] = i;
                i++;
            }
            // marks holds index+1 for nodes processed from entry index and −(index+1) for nodes
            // queued but not processed; each start has its own value, so the array is never
            // cleared.
            int[] marks = new int[((Graph) graph).A];
            for (index = 0; index < count; index++) {
                if (selection[index + 1] != -1) {
                    continue;
                }
                epT.MarkNeighborhood(graph, nodes[index], depth, index + 1, queue, marks, reached);
                selectedCount++;
                selection[index + 1] = 1;
                // MarkNeighborhood adds the start node to reached first, so the first entry taken
                // is dropped and the start keeps its 1; reached is drained before the next start.
                reached.G();
                while (!reached.b()) {
                    int position = positions[((WC) reached.G()).s];
                    if (position < count) {
                        selection[position + 1] = 0;
                    }
                }
            }
            selection[0] = selectedCount;
            return selection;
        }

        /// <summary>
        /// Breadth-first search from start over both edge lists, with a null entry in queue closing
        /// each hop layer; each processed node goes into reached and gets mark. It stops after
        /// maxDepth layers, so with maxDepth 2 reached holds start and its direct neighbours.
        /// </summary>
        internal static void MarkNeighborhood(TK graph, WC start, int maxDepth, int mark, Bz queue, int[] marks, Bz reached) {
            queue.o();
            queue.s(start);
            queue.s(null);
            while (!queue.b()) {
                WC current = (WC) queue.G();
                // A null ends a layer: count it down, and if nodes remain push a new separator
                // behind them before taking the next node.
                if (current == null) {
                    maxDepth--;
                    if (maxDepth == 0) {
                        return;
                    }
                    if (queue.b()) {
                        return;
                    }
                    queue.s(null);
                    current = (WC) queue.G();
                    if (current == null) {
                        return;
                    }
                }
                reached.s(current);
                marks[current.s] = mark;
                Wv edge = current.E;
                while (edge != null) {
                    WC neighbor = edge.M;
                    int neighborIndex = neighbor.s;
                    // Checking both signs keeps a node from being queued twice, whether processed
                    // or only queued.
                    if (marks[neighborIndex] != mark && marks[neighborIndex] != -mark) {
                        queue.s(neighbor);
                        marks[neighborIndex] = -mark;
                    }
                    edge = edge.S;
                }
                edge = current.m;
                while (edge != null) {
                    WC neighbor = edge.c;
                    int neighborIndex = neighbor.s;
                    if (marks[neighborIndex] != mark && marks[neighborIndex] != -mark) {
                        queue.s(neighbor);
                        marks[neighborIndex] = -mark;
                    }
                    edge = edge.U;
                }
            }
        }

        /// <summary>
        /// Builds the level hierarchy: level 0 holds all nodes, and each next level is an
        /// independent set of the one below at spacing 2^level, moved to the front of nodes so
        /// every level is a prefix.
        /// </summary>
        private static epT.Filtration CreateFiltration(TK graph, int minimumSize) {
            int count = graph.d;
            // The starting level count comes from evq.J of the node count over evq.J(10), plus
            // two; the loop below may cut it short.
            int levelCount = Wi.yE(evq.J(count, '͢', 774) / evq.J(10.0, 'Ǘ', 435)) + 2;
            int[] levelSizes = new int[levelCount];
            int[] levels = new int[count];
            epT.Filtration result = new epT.Filtration();
            WC[] nodes = RB.Y(graph);
            int i = 0;
            while (i < count) {
                levels[i] = 0;
                i++;
            }
            levelSizes[0] = count;
            for (int level = 1; level < levelCount; level++) {
                int previousSize = levelSizes[level - 1];
                int[] selection = epT.FindIndependentSet(graph, nodes, previousSize, level);
                levelSizes[level] = selection[0];
                int position = 0;
                int j = 1;
                // Selected nodes are swapped to the front of the previous level's prefix and
                // raised to this level; unselected ones stay behind them.
                while (j <= levelSizes[level - 1]) {
                    if (selection[j] == 1) {
                        levels[nodes[j - 1].s] = level;
                        epT.Swap(nodes, position++, j - 1);
                    }
                    j++;
                }
                // Too few picks (at most minimumSize): pad with the next nodes of the previous
                // level up to minimumSize and make this the top level, which also ends the loop.
                if (levelSizes[level] < minimumSize + 1) {
                    for (int k = levelSizes[level]; k < minimumSize; k++) {
                        levels[nodes[k].s] = level;
                    }
                    levelSizes[level] = minimumSize;
                    levelCount = level + 1;
                }
            }
            // If the top level still holds more than minimumSize nodes, the extra ones drop back
            // one level and the level is trimmed to minimumSize.
            if (levelSizes[levelCount - 1] > minimumSize) {
                int k = minimumSize;
                while (k < levelSizes[levelCount - 1]) {
                    levels[nodes[k].s] = levelCount - 2;
                    k++;
                }
                levelSizes[levelCount - 1] = minimumSize;
            }
            result.LevelCount = levelCount;
            result.LevelSizes = levelSizes;
            result.Nodes = nodes;
            result.NodeLevels = levels;
            return result;
        }

        private static void Swap(WC[] nodes, int first, int second) {
            WC node = nodes[first];
            nodes[first] = nodes[second];
            nodes[second] = node;
        }

        /// <summary>
        /// One node's list for one level: neighbours in breadth-first order and their hop counts,
        /// parallel arrays sized neighborCounts[level].
        /// </summary>
        internal sealed class NeighborList {
            internal WC[] Nodes;
            internal int[] Distances;

            public NeighborList() {
            }
        }

        /// <summary>
        /// Result of CreateFiltration: level count, level sizes (each level a prefix of Nodes), the
        /// ordered nodes, and each node's highest level indexed by s.
        /// </summary>
        internal sealed class Filtration {
            internal int LevelCount;
            internal int[] LevelSizes;
            internal WC[] Nodes;
            internal int[] NodeLevels;

            public Filtration() {
            }
        }
    }
}
