/*
 * Lays out a graph with a multilevel force-directed scheme. Nodes are sorted by degree and grouped
 * into a hierarchy of ever smaller levels, where each higher level keeps only greedily chosen
 * centres whose breadth-first balls cover the level below. Layout starts by putting the few
 * top-level nodes on a circle, then moves down one level at a time. At each level, nodes new to
 * that level are dropped near three already placed anchors from higher levels and nudged, and then
 * the whole level is relaxed by sweeps of per-node force steps. All working state lives in
 * per-node arrays indexed by Node.Index, which Initialize allocates, the level passes share, and
 * ReleaseData clears after the positions are written back to the graph.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal class MultiLevelForceLayouter:zaldaNia.Layout.MultiStageLayout
{
	/// <summary>
	/// Laxity divides both final-phase force factors in Initialize, so it must be positive. A
	/// larger value weakens attraction and repulsion alike, and a new value only takes effect at
	/// the next Initialize.
	/// </summary>
	virtual internal double Laxity
	{
		get
		{
			return this.laxity;
		}
		
		set
		{
			if (value <= 0.0)
			{
				throw new System.ArgumentException("Laxity value needs to be > 0.");
			}
			this.laxity = value;
		}
		
	}
    /// <summary>
    /// Executors for the per-node tasks. Batches of fewer than ten tasks always go to
    /// sequentialProcessor, and parallelProcessor is the same object unless AlternateRunnerEnabled
    /// is set.
    /// </summary>
    private IBatchProcessor parallelProcessor;
    private IBatchProcessor sequentialProcessor;
    private int nodeCount;
    /// <summary>
    /// Per-node arrays sized in Initialize. stepSizes is the length each move is scaled to, and the
    /// forces arrays hold the last computed force, which is later replaced by the scaled move. The
    /// previous* arrays keep the raw force of the step before, for UpdateStepSize.
    /// </summary>
    private double[] stepSizes;
    private double[] previousForceLengths;
    private double[] forceLengths;
    private double[] forcesX;
    private double[] forcesY;
    private double[] previousForcesX;
    private double[] previousForcesY;
    private double[] previousCosines;
    private double[] positionsX;
    private double[] positionsY;
    /// <summary>
    /// Square of the edge length used for the run; Initialize recomputes it after any node-size
    /// widening.
    /// </summary>
    private double squaredEdgeLength;
    private int levelCount;
    /// <summary>
    /// levelSizes[l] counts the nodes of level l, which are the first levelSizes[l] entries of
    /// sortedNodes, so each level is a prefix of the level below it.
    /// </summary>
    private int[] levelSizes;
    private zaldaNia.Algorithms.Node[] sortedNodes;
    private MultiLevelForceLayouter.LevelHierarchy hierarchy;
    /// <summary>
    /// Highest level each node belongs to, indexed by Node.Index.
    /// </summary>
    private int[] nodeLevels;
    private zaldaNia.Layout.LayoutGraph layoutGraph;
    private zaldaNia.Algorithms.Node[] nodes;
    private double averageNodeSize;
    /// <summary>
    /// neighborhoodSizes[l] is the length of every node's neighbour list for level l, and
    /// neighborTable[index][l] holds that list.
    /// </summary>
    private int[] neighborhoodSizes;
    private MultiLevelForceLayouter.LevelNeighbors[][] neighborTable;
    private RandomSampler random;
    private int preferredEdgeLength = 40;
    private int initialTemperature = 15;
    private int initialNodeCount = 3;
    private int sweepCount = 10;
    private int finalSweepCount = 25;
    private double laxity = 2.0;
    private bool alternateRunnerEnabled;
    private bool useTrianglePlacement = true;
    private double repulsionFactor;
    private double attractionFactor;
    private bool useFixedSeed;
    private bool adjustForNodeSize;
    public MultiLevelForceLayouter()
    {
        // Only a default; Initialize recomputes it from the edge length in effect for the run.
        this.squaredEdgeLength = this.preferredEdgeLength * this.preferredEdgeLength;
    }
    virtual public bool AlternateRunnerEnabled
    {
        get
        {
            return this.alternateRunnerEnabled;
        }
        set
        {
            this.alternateRunnerEnabled = value;
        }
    }
    virtual public int SweepCount
    {
        get
        {
            return this.sweepCount;
        }
        set
        {
            this.sweepCount = value;
        }
    }
    virtual public int FinalSweepCount
    {
        get
        {
            return this.finalSweepCount;
        }
        set
        {
            this.finalSweepCount = value;
        }
    }
    /// <summary>
    /// Zero is accepted; only negative lengths are rejected.
    /// </summary>
    virtual public int PreferredEdgeLength
    {
        get
        {
            return this.preferredEdgeLength;
        }
        set
        {
            if (value<0)
            {
                throw new System.ArgumentException("The preferred edge length is negative: " + value);
            }
            this.preferredEdgeLength = value;
        }
    }
    virtual public int InitialTemperature
    {
        get
        {
            return this.initialTemperature;
        }
        set
        {
            this.initialTemperature = value;
        }
    }
	override public bool ComponentLayoutEnabled
	{
		set
		{
			base.ComponentLayoutEnabled = value;
		}
		
	}
	override public bool HideGroupsStageEnabled
	{
		set
		{
			base.HideGroupsStageEnabled = value;
		}
		
	}
	override public bool OrientationLayoutEnabled
	{
		set
		{
			base.OrientationLayoutEnabled = value;
		}
		
	}
	virtual public bool UseTrianglePlacement
	{
		get
		{
			return this.useTrianglePlacement;
		}
		set
		{
			this.useTrianglePlacement = value;
		}
	}
	virtual public bool UseFixedSeed
	{
		get
		{
			return this.useFixedSeed;
		}
		set
		{
			this.useFixedSeed = value;
		}
	}
	virtual public bool AdjustForNodeSize
	{
		get
		{
			return this.adjustForNodeSize;
		}
		set
		{
			this.adjustForNodeSize = value;
		}
	}
    /// <summary>
    /// Graphs with fewer than two nodes only get their edge paths reset; two nodes are placed
    /// directly; larger graphs run the full multilevel pass.
    /// </summary>
    public override void ApplyLayoutCore(zaldaNia.Layout.LayoutGraph graph)
    {
        if (graph != null && (graph.N >= 2))
        {
            int level;
            if (graph.N == 2)
            {
                // With two nodes, the first goes to the origin and the second straight above it on
                // the y axis.
                zaldaNia.Layout.LayoutGraphUtilities.ResetPaths(graph, true);
                zaldaNia.Algorithms.INodeCursor cursor = graph.GetNodeCursor();
                zaldaNia.Algorithms.Node node = cursor.Node;
                graph.SetCenter(node, 0.0, 0.0);
                cursor.Next();
                if (this.adjustForNodeSize)
                {
                    // With L 40 and heights 30 and 10, the second centre lands at y = 40 + 15 + 5
                    // = 60, leaving a gap of exactly L between the boxes.
                    graph.SetCenter(cursor.Node, 0.0, ((double)this.preferredEdgeLength + System.Convert.ToDouble(graph.GetHeight(cursor.Node)) / 2.0) + System.Convert.ToDouble(graph.GetHeight(node)) / 2.0);
                }
                else
                {
                    graph.SetCenter(cursor.Node, 0.0, (double)this.preferredEdgeLength);
                }
            }
            else
            {
                this.nodes = graph.GetNodeArray();
                int originalEdgeLength = this.preferredEdgeLength;
                if (this.adjustForNodeSize)
                {
                    // Mean of (width + height) / 4, for example 10 for a 30 by 10 node. The
                    // preferred length is widened by twice this for the run and set back to its
                    // original value at the end.
                    this.averageNodeSize = 0.0;
                    for (int i = this.nodes.Length - 1; i >= 0; i--)
                    {
                        zaldaNia.Algorithms.Node node2 = this.nodes[i];
                        this.averageNodeSize += (System.Convert.ToDouble(graph.GetWidth(node2)) + System.Convert.ToDouble(graph.GetHeight(node2))) / 4.0;
                    }
                    this.averageNodeSize /= this.nodes.Length;
                    this.preferredEdgeLength = (int)(this.preferredEdgeLength + (2.0 * this.averageNodeSize));
                }
                // Initialize must run after the widening, since it derives squaredEdgeLength and
                // both force factors from preferredEdgeLength.
                this.Initialize(graph);
                this.sequentialProcessor = ExecutionStrategy.Sequential.CreateExecutor();
                this.parallelProcessor = this.alternateRunnerEnabled ? ExecutionStrategy.GetActive().CreateExecutor() : this.sequentialProcessor;
                // The top level is placed on a circle and relaxed with sweepCount - 1 sweeps,
                // because the loop counts down to 1.
                level = this.levelCount - 1;
                this.PlaceInitialNodes();
                for (int j = this.sweepCount - 1; j > 0; j--)
                {
                    this.RunSweep(level, false);
                }

                System.Collections.Generic.IList<object> list = new ObjectArrayList();
                for (level = this.levelCount - 2; level >= 0; level--)
                {
                    int num4 = this.levelSizes[level];
                    double num5;
                    if (level > 0)
                    {
                        // The step grows fourfold for each level above 1, and L / 80 is integer
                        // division. With temperature 15 and L 40, level 2 gets 15 * 4 * (1 + 0) =
                        // 60 and level 1 gets 15, while L 120 would double both.
                        num5 = (this.initialTemperature * (1 << ((level - 1) * 2))) * (1 + (this.preferredEdgeLength / 80));
                    }
                    else
                    {
                        // Level 0 uses half the temperature times the same factor, 7.5 with the
                        // defaults.
                        num5 = (this.initialTemperature * 0.5) * (1 + (this.preferredEdgeLength / 80));
                    }
                    // Every node of the level gets the new step, including nodes already
                    // positioned on higher levels.
                    for (int k = num4 - 1; k >= 0; k--)
                    {
                        this.stepSizes[this.sortedNodes[k].Index] = num5;
                    }
                    // Positions levelSizes[level + 1] to levelSizes[level] - 1 hold the nodes new
                    // to this level. Each is placed from anchors on higher levels, whose positions
                    // this batch does not write.
                    for (int m = this.levelSizes[level + 1]; m < num4; m++)
                    {
                        list.Add(new MultiLevelForceLayouter.InitialPlacementTask(this, m));
                    }
                    if (list.Count < 10)
                    {
                        this.sequentialProcessor.Process(list);
                    }
                    else
                    {
                        this.parallelProcessor.Process(list);
                    }
                    list.Clear();
                    // Level 0 runs finalSweepCount - 1 sweeps with the edge-attraction and
                    // repulsion force. Higher levels use the hop-distance force, with more sweeps
                    // on coarser levels: sweepCount 10 at level 2 gives 9 * 5 = 45.
                    if (level < 1)
                    {
                        for (int n = this.finalSweepCount - 1; n > 0; n--)
                        {
                            this.RunSweep(level, true);
                        }
                    }
                    else
                    {
                        for (int i1 = (this.sweepCount - 1) * (1 + (level * level)); i1 > 0; i1--)
                        {
                            this.RunSweep(level, false);
                        }
                    }
                }
                if (this.adjustForNodeSize)
                {
                    // Restores the user's value so the widening does not build up over repeated
                    // runs.
                    this.preferredEdgeLength = originalEdgeLength;
                }
                for (int i = this.nodeCount - 1; i >= 0; i--)
                {
                    graph.SetCenter(this.nodes[i], this.positionsX[i], this.positionsY[i]);
                }
                this.ReleaseData();
            }
        }
        else if (graph != null)
        {
            zaldaNia.Layout.LayoutGraphUtilities.ResetPaths(graph, true);
        }
    }

    /// <summary>
    /// Places one node new to its level from three anchors on higher levels, then moves it twice
    /// toward its target distances from them.
    /// </summary>
    internal void PlaceNode(int nodePosition)
	{
		zaldaNia.Algorithms.Node node = this.sortedNodes[nodePosition];
		int index = node.Index;
		zaldaNia.Algorithms.Node[] anchors = new zaldaNia.Algorithms.Node[3];
		int[] anchorDistances = new int[3];
		// Anchors are the first three reached nodes of a higher level, together with their hop
		// distances. The call also fills this node's neighbour lists for later sweeps.
		this.CollectNeighbors(node, anchors, anchorDistances);
		int num = anchors[0].Index;
		int num2 = anchors[1].Index;
		int num3 = anchors[2].Index;
		// Each pair of anchors adds two candidate points, at rows 0, 2 and 4, where circles of
		// radius hopDistance * L / 2 around the pair meet.
		if (this.useTrianglePlacement)
		{
			double[][] candidates = new double[][]{new double[2], new double[2], new double[2], new double[2], new double[2], new double[2]};
			this.ComputeCircleIntersections(0, 1, 0, anchors, anchorDistances, candidates);
			this.ComputeCircleIntersections(0, 2, 2, anchors, anchorDistances, candidates);
			this.ComputeCircleIntersections(1, 2, 4, anchors, anchorDistances, candidates);
			this.PlaceAtTightestTriangle(index, candidates);
		}
		else
		{
			this.positionsX[index] = (this.positionsX[num] + this.positionsX[num2] + this.positionsX[num3]) / 3.0;
			this.positionsY[index] = (this.positionsY[num] + this.positionsY[num2] + this.positionsY[num3]) / 3.0;
		}
		// Two refinement steps move only this node, using the same step-size rules as a sweep but
		// applying each move at once.
		for (int i = 2; i > 0; i--)
		{
			this.ComputeAnchorForce(node, 3, anchors, anchorDistances);
			this.UpdateStepSize(node);
			this.previousForcesX[index] = this.forcesX[index];
			this.previousForcesY[index] = this.forcesY[index];
			this.previousForceLengths[index] = this.forceLengths[index];
			this.forcesX[index] *= this.stepSizes[index];
			this.forcesY[index] *= this.stepSizes[index];
			if (this.forceLengths[index] != 0.0)
			{
				this.forcesX[index] /= this.forceLengths[index];
				this.forcesY[index] /= this.forceLengths[index];
			}
			this.positionsX[index] += this.forcesX[index];
			this.positionsY[index] += this.forcesY[index];
		}
	}
	/// <summary>
	/// Drops all per-run arrays so a finished layouter holds no graph-sized data, and lets both
	/// executors finish. It runs after the positions have been written back.
	/// </summary>
	private void  ReleaseData()
	{
		this.nodes = null;

		this.forcesX = null;
		this.forcesY = null;
		this.stepSizes = null;
		this.previousForceLengths = null;
		this.forceLengths = null;
		this.previousForcesX = null;
		this.previousForcesY = null;
		this.previousCosines = null;
		this.positionsX = null;
		this.positionsY = null;
		this.neighborhoodSizes = null;
		this.neighborTable = null;
		this.levelSizes = null;
		this.sortedNodes = null;
		this.nodeLevels = null;
		this.parallelProcessor.Finish();
		this.parallelProcessor = null;
		this.sequentialProcessor.Finish();
		this.sequentialProcessor = null;
	}
	/// <summary>
	/// Of the 20 triples among the six candidates, picks the one with the smallest perimeter and
	/// puts the node at its centroid, so it lands where the three circles come closest to a common
	/// point. On ties, the first triple found wins.
	/// </summary>
	private void  PlaceAtTightestTriangle(int index, double[][] candidates)
	{
		// The distance matrix is symmetric; its diagonal stays 0 and is never read.
		double[][] distances = new double[][]{new double[6], new double[6], new double[6], new double[6], new double[6], new double[6]};
		int[] best = new int[3];
		for (int i = 0; i < 6; i++)
		{
			for (int j = i + 1; j < 6; j++)
			{
				distances[i][j] = distances[j][i] = System.Math.Sqrt((candidates[i][0] - candidates[j][0]) * (candidates[i][0] - candidates[j][0]) + (candidates[i][1] - candidates[j][1]) * (candidates[i][1] - candidates[j][1]));
			}
		}
		double num = System.Double.MaxValue;
		for (int k = 0; k < 6; k++)
		{
			for (int l = k + 1; l < 6; l++)
			{
				for (int i2 = l + 1; i2 < 6; i2++)
				{
					double num2 = distances[k][l] + distances[k][i2] + distances[l][i2];
					if (num2 < num)
					{
						num = num2;
						best[0] = k;
						best[1] = l;
						best[2] = i2;
					}
				}
			}
		}
		this.positionsX[index] = (candidates[best[0]][0] + candidates[best[1]][0] + candidates[best[2]][0]) / 3.0;
		this.positionsY[index] = (candidates[best[0]][1] + candidates[best[1]][1] + candidates[best[2]][1]) / 3.0;
	}
    /// <summary>
    /// Writes two candidate points into rows row and row + 1, derived from the circles around
    /// anchors first and second.
    /// </summary>
    private void ComputeCircleIntersections(int first, int second, int row, Node[] anchors, int[] anchorDistances, double[][] candidates)
	{
		int index = anchors[first].Index;
		int index2 = anchors[second].Index;
		double num = this.positionsX[index2] - this.positionsX[index];
		double num2 = this.positionsY[index2] - this.positionsY[index];
		double num3 = (double)anchorDistances[first] * (double)this.preferredEdgeLength * 0.5;
		double num4 = (double)anchorDistances[second] * (double)this.preferredEdgeLength * 0.5;
		double num5 = System.Math.Sqrt(num * num + num2 * num2);
		if (num5 > 0.0)
		{
			// The distance along the line of centres from the first anchor to the chord is a =
			// (r1² + D² - r2²) / (2D), and num7 is h² = r1² - a². Example: anchors 40 apart, both
			// at 2 hops with L 40, give r = 40, a = 20 and h ≈ 34.6.
			double num6 = (num4 * num4 - num3 * num3 - num5 * num5) / (-2.0 * num5);
			double num7 = num3 * num3 - num6 * num6;
			if (num7 > 0.0)
			{
				double num8 = System.Math.Sqrt(num7);
				// The two crossing points are mirrored across the line of centres, at a along it
				// and h to either side.
				candidates[row][0] = this.positionsX[index] + (num * num6 + num2 * num8) / num5;
				candidates[row][1] = this.positionsY[index] + (num2 * num6 - num * num8) / num5;
				row++;
				candidates[row][0] = this.positionsX[index] + (num * num6 - num2 * num8) / num5;
				candidates[row][1] = this.positionsY[index] + (num2 * num6 + num * num8) / num5;
				return;
			}
			// The circles miss or just touch, so a single point on the line of centres is stored
			// in both rows.
			double num9;
			if (num3 > num4 + num5)
			{
				// The second circle lies inside the first, so t picks the midpoint between the
				// first circle's edge r1 and the second circle's far edge D + r2.
				num9 = (num3 + num4 + num5) / (2.0 * num5);
			}
			else if (num4 > num3 + num5)
			{
				// The first circle lies inside the second, so t picks the midpoint of the gap
				// between -r1 and D - r2, behind the first anchor.
				num9 = (-num3 + (num5 - num4)) / (2.0 * num5);
			}
			else
			{
				// For separate circles, t picks the midpoint of the gap. Anchors at (0, 0) and
				// (40, 0) with radius 20 each give t = 0.5 and the point (20, 0).
				num9 = (num3 + (num5 - num4)) / (2.0 * num5);
			}
			candidates[row][0] = (candidates[1 + row][0] = this.positionsX[index] + num * num9);
			candidates[row][1] = (candidates[1 + row][1] = this.positionsY[index] + num2 * num9);
			return;
		}
		// When the two anchors coincide, both candidates sit on that anchor.
		candidates[row][0] = (candidates[1 + row][0] = this.positionsX[index]);
		candidates[row][1] = (candidates[1 + row][1] = this.positionsY[index]);
	}
	/// <summary>
	/// One relaxation pass over the first levelSizes[level] nodes, computing every move before any
	/// node is moved.
	/// </summary>
	private void  RunSweep(int level, bool finalPhase)
	{
		int num = this.levelSizes[level];
        ObjectArrayList tasks = new ObjectArrayList(num);
		for (int i = 0; i < num; i++)
		{
			tasks.Add(new MultiLevelForceLayouter.NodeMoveTask(this, level, finalPhase, i));
		}
		if (num < 10)
		{
			this.sequentialProcessor.Process(tasks);
		}
		else
		{
			this.parallelProcessor.Process(tasks);
		}
		// Moves are applied only after all tasks have finished, so each task in a sweep reads the
		// same positions and writes only its own force entries.
		for (int j = 0; j < num; j++)
		{
			int index = this.sortedNodes[j].Index;
			this.positionsX[index] += this.forcesX[index];
			this.positionsY[index] += this.forcesY[index];
		}
	}
    /// <summary>
    /// Computes one node's move for a sweep and stores it in forcesX and forcesY without moving the
    /// node.
    /// </summary>
    private void MoveNode(bool finalPhase, MultiLevelForceLayouter.NodeMoveState state)
	{
		if (finalPhase)
		{
			this.ComputeFinalForce(state);
		}
		else
		{
			this.ComputeLevelForce(state);
		}
		this.UpdateStepSize(state.Node);
		int index = state.Node.Index;
		// The raw force is saved before scaling, so the next UpdateStepSize compares the
		// directions of unscaled forces.
		this.previousForcesX[index] = this.forcesX[index];
		this.previousForcesY[index] = this.forcesY[index];
		this.previousForceLengths[index] = this.forceLengths[index];
		// Scaling by the step and dividing by the length gives a move of exactly the step length:
		// force (3, 4) with step 15 becomes (9, 12). A zero force stays zero.
		this.forcesX[index] *= this.stepSizes[index];
		this.forcesY[index] *= this.stepSizes[index];
		if (this.forceLengths[index] != 0.0)
		{
			this.forcesX[index] = this.forcesX[index] / this.forceLengths[index];
			this.forcesY[index] = this.forcesY[index] / this.forceLengths[index];
		}
	}
	/// <summary>
	/// Spreads the top-level nodes evenly on a circle, builds their neighbour lists, and centres
	/// them on the origin.
	/// </summary>
	private void  PlaceInitialNodes()
	{
		int num = this.levelCount - 1;
		int num2 = this.levelSizes[num];
		double num3 = 0.0;
		double num4 = 0.0;
		// The radius is integer arithmetic: levelCount 3 and L 40 give 8 * 10 = 80.
		int num5 = (1 << this.levelCount) * (this.preferredEdgeLength / 4);
        Node[] anchors;
        int[] anchorDistances;
		anchors = new Node[3];
		anchorDistances = new int[3];
		for (int i = 0; i < this.initialNodeCount; i++)
		{
			zaldaNia.Algorithms.Node node = this.sortedNodes[i];
			this.positionsX[node.Index] = System.Math.Sin((double)i * System.Math.PI * 2.0 / (double)this.initialNodeCount) * (double)num5;
			this.positionsY[node.Index] = System.Math.Cos((double)i * System.Math.PI * 2.0 / (double)this.initialNodeCount) * (double)num5;
			this.CollectNeighbors(node, anchors, anchorDistances);
		}
		// BuildHierarchy leaves the top level with exactly initialNodeCount nodes, so this mean is
		// taken over the nodes just placed.
		for (int j = 0; j < num2; j++)
		{
			num3 += this.positionsX[this.sortedNodes[j].Index];
			num4 += this.positionsY[this.sortedNodes[j].Index];
		}
		num3 /= (double)num2;
		num4 /= (double)num2;
		for (int k = 0; k < num2; k++)
		{
			this.positionsX[this.sortedNodes[k].Index] = this.positionsX[this.sortedNodes[k].Index] - num3;
			this.positionsY[this.sortedNodes[k].Index] = this.positionsY[this.sortedNodes[k].Index] - num4;
		}
	}
	/// <summary>
	/// Sets up per-run state from the graph. It must run before the hierarchy arrays, neighbour
	/// sizes or positions are used.
	/// </summary>
	private void  Initialize(zaldaNia.Layout.LayoutGraph graph)
	{
		this.layoutGraph = graph;
		if (this.useFixedSeed)
		{
			// A fixed seed gives repeatable jitter, since each task's sampler is seeded from this
			// one in task-creation order.
			this.random = new RandomSampler(42L);
		}
		else
		{
			this.random = new RandomSampler();
		}
		zaldaNia.Layout.LayoutGraphUtilities.ResetPaths(graph, true);
		this.nodeCount = graph.NodeCount;
		this.squaredEdgeLength = (double)(this.preferredEdgeLength * this.preferredEdgeLength);
		// With laxity k and d = L, edge attraction d² / (2kL) equals repulsion L³ / (2k d²). For L
		// 40 and k 2, both are 10.
		this.repulsionFactor = this.squaredEdgeLength * (double)this.preferredEdgeLength / (2.0 * this.laxity);
		this.attractionFactor = 1.0 / (2.0 * this.laxity * (double)this.preferredEdgeLength);
		// Clamps the starting node count to the graph size; the field keeps the clamped value
		// afterwards.
		this.initialNodeCount = System.Math.Min(this.nodeCount, this.initialNodeCount);
		this.hierarchy = MultiLevelForceLayouter.BuildHierarchy(graph, this.initialNodeCount);
		this.levelCount = this.hierarchy.levelCount;
		this.levelSizes = this.hierarchy.levelSizes;
		this.sortedNodes = this.hierarchy.sortedNodes;
		this.nodeLevels = this.hierarchy.nodeLevels;
		this.stepSizes = new double[this.nodeCount];
		this.previousForceLengths = new double[this.nodeCount];
		this.forceLengths = new double[this.nodeCount];
		this.forcesX = new double[this.nodeCount];
		this.forcesY = new double[this.nodeCount];
		this.previousForcesX = new double[this.nodeCount];
		this.previousForcesY = new double[this.nodeCount];
		this.previousCosines = new double[this.nodeCount];
		this.positionsX = new double[this.nodeCount];
		this.positionsY = new double[this.nodeCount];
		// This needs levelCount and levelSizes, so it must follow the hierarchy fields above.
		this.ComputeNeighborhoodSizes();
		// Each node's lists are created by CollectNeighbors, only for levels up to the node's own
		// level.
		this.neighborTable = (MultiLevelForceLayouter.LevelNeighbors[][]) LangSupport.NewJaggedArray(typeof(MultiLevelForceLayouter.LevelNeighbors), this.nodeCount, this.levelCount);
		for (int i = 0; i < this.nodeCount; i++)
		{
			// The previous cosine of 1 makes the first positive cosine count as continuing in the
			// same direction in UpdateStepSize.
			this.stepSizes[i] = (double)this.initialTemperature;
			this.previousCosines[i] = 1.0;
			this.previousForcesX[i] = 0.0;
			this.previousForcesY[i] = 0.0;
			this.forcesX[i] = 0.0;
			this.forcesY[i] = 0.0;
			this.positionsX[i] = graph.GetCenterX(this.nodes[i]);
			this.positionsY[i] = graph.GetCenterY(this.nodes[i]);
		}
	}
    /// <summary>
    /// Sums the hop-distance force from the given anchors into the node's force and force-length
    /// entries.
    /// </summary>
    private void ComputeAnchorForce(zaldaNia.Algorithms.Node node, int anchorCount, Node[] anchors, int[] anchorDistances)
    {
        int index = node.Index;
        double num2 = this.positionsX[index];
        double num3 = this.positionsY[index];
        double num4 = 0.0;
        double num5 = 0.0;
        for (int i = anchorCount - 1; i >= 0; i--)
        {
            int num7 = anchors[i].Index;
            double num8 = this.positionsX[num7] - num2;
            double num9 = this.positionsY[num7] - num3;
            double num10 = (num8 * num8) + (num9 * num9);
            if (num10 > 0.0)
            {
                int num11 = anchorDistances[i];
                double num12 = num11 * num11;
                // The coefficient (dist² / (d² L²) - 1) / (dist · d) pulls when the anchor is
                // farther than d · L and pushes when it is nearer. With L 40, d 1 and dist 80, it
                // is 3/80, a pull of length 3. Coincident anchors add nothing.
                double num13 = ((num10 / (num12 * this.squaredEdgeLength)) - 1.0) / (System.Math.Sqrt(num10) * num11);
                num4 += num13 * num8;
                num5 += num13 * num9;
            }
        }
        this.forcesX[index] = num4;
        this.forcesY[index] = num5;
        this.forceLengths[index] = System.Math.Sqrt((num4 * num4) + (num5 * num5));
    }

    /// <summary>
    /// Applies the anchor force law to the node's neighbour list for the level, using each
    /// neighbour's hop distance as its weight, so graph distance is kept proportional to drawn
    /// distance.
    /// </summary>
    private void ComputeLevelForce(MultiLevelForceLayouter.NodeMoveState state)
	{
		int index = state.Node.Index;
		int level = state.Level;
		MultiLevelForceLayouter.LevelNeighbors entry = this.neighborTable[index][level];
		zaldaNia.Algorithms.Node[] array = entry.neighbors;
		int[] array2 = entry.neighborWeights;
		double num = 0.0;
		double num2 = 0.0;
		for (int i = this.neighborhoodSizes[level] - 1; i >= 0; i--)
		{
			int index2 = array[i].Index;
			int num3 = array2[i];
			if (num3 != 0)
			{
				double num4 = this.positionsX[index2] - this.positionsX[index];
				double num5 = this.positionsY[index2] - this.positionsY[index];
				double num6 = num4 * num4 + num5 * num5;
				// Coincident nodes get a random offset within ±0.5 and a squared distance of 0.01,
				// so the pair separates instead of dividing by zero.
				if (num6 == 0.0)
				{
					RandomSampler sampler = state.Random;
					num4 = sampler.NextDoubleInRange(-0.5, 0.5);
					num5 = sampler.NextDoubleInRange(-0.5, 0.5);
					num6 = 0.01;
				}
				double num7 = (double)(num3 * num3);
				double num8 = (num6 / (num7 * this.squaredEdgeLength) - 1.0) / (System.Math.Sqrt(num6) * (double)num3);
				num += num4 * num8;
				num2 += num5 * num8;
			}
		}
		this.forcesX[index] = num;
		this.forcesY[index] = num2;
		this.forceLengths[index] = System.Math.Sqrt(num * num + num2 * num2);
	}
	private void  ComputeFinalForce(MultiLevelForceLayouter.NodeMoveState state)
	{
		zaldaNia.Algorithms.Node node = state.Node;
		int index = node.Index;
		zaldaNia.Algorithms.Node[] array = this.neighborTable[index][state.Level].neighbors;
		// Here num accumulates the y component and num2 the x component.
		double num = 0f;
		double num2 = num;
        for (zaldaNia.Algorithms.Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
        {
            int index2 = edge.Source.Index;
            double num4 = this.positionsX[index2] - this.positionsX[index];
            double num5 = this.positionsY[index2] - this.positionsY[index];
            // Each incident edge, in or out, pulls with length dist² * attractionFactor toward the
            // other end.
            double num6 = System.Math.Sqrt((num4 * num4) + (num5 * num5)) * this.attractionFactor;
            num2 += num4 * num6;
            num += num5 * num6;
        }
        for (zaldaNia.Algorithms.Edge edge2 = node.FirstOutEdge; edge2 != null; edge2 = edge2.NextOutEdge)
        {
            int index3 = edge2.Target.Index;
            double num8 = this.positionsX[index3] - this.positionsX[index];
            double num9 = this.positionsY[index3] - this.positionsY[index];
            double num10 = System.Math.Sqrt((num8 * num8) + (num9 * num9)) * this.attractionFactor;
            num2 += num8 * num10;
            num += num9 * num10;
        }
        // Repulsion uses only the node's level-0 neighbour list, not every node, with length
        // repulsionFactor / dist².
        for (int i = this.neighborhoodSizes[state.Level] - 1; i >= 0; i--)
        {
            int index4 = array[i].Index;
            double num12 = this.positionsX[index] - this.positionsX[index4];
            double num13 = this.positionsY[index] - this.positionsY[index4];
            double num14 = (num12 * num12) + (num13 * num13);
            if (num14 == 0.0)
            {
                num12 = state.Random.NextDoubleInRange(-0.5, 0.5);
                num13 = state.Random.NextDoubleInRange(-0.5, 0.5);
                num14 = 0.01;
            }
            double num15 = this.repulsionFactor / (num14 * System.Math.Sqrt(num14));
            num2 += num12 * num15;
            num += num13 * num15;
        }
        this.forcesX[index] = num2;
        this.forcesY[index] = num;
        this.forceLengths[index] = System.Math.Sqrt((num2 * num2) + (num * num));
    }

    /// <summary>
    /// Adapts the step from the cosine between the current and previous raw force. The step and
    /// cosine change only when both forces are nonzero.
    /// </summary>
    private void UpdateStepSize(zaldaNia.Algorithms.Node node)
    {
        int index = node.Index;
        double num2 = this.stepSizes[index];
        double num3 = this.previousForceLengths[index];
        double num4 = this.forceLengths[index];
        if ((num4 != 0.0) && (num3 != 0.0))
        {
            double num5 = ((this.forcesX[index] * this.previousForcesX[index]) + (this.forcesY[index] * this.previousForcesY[index])) / (num4 * num3);
            // Two cosines of the same sign change the step by 0.45 * cos, otherwise by 0.15 * cos.
            // A step of 15 becomes 15.45 on a second aligned push, or 14.85 when the force flips
            // after an aligned one.
            if ((this.previousCosines[index] * num5) > 0.0)
            {
                num2 += num5 * 0.45;
            }
            else
            {
                num2 += num5 * 0.15;
            }
            this.previousCosines[index] = num5;
            this.stepSizes[index] = num2;
        }
    }

    /// <summary>
    /// Chooses how many neighbours each level keeps, trading accuracy on small levels for cost on
    /// large ones.
    /// </summary>
    private void  ComputeNeighborhoodSizes()
	{
		double num = 10000.0;
		int num2 = 0;
		// The budget is twice the edge count, but never below 10000.
		double num3 = System.Convert.ToDouble(this.layoutGraph.E) * 2.0;
		if (num3 < num)
		{
			num3 = num;
		}
		// Finds the first level with at most 100 nodes. From that level upward, lists cover the
		// whole level; if there is no such level, num2 stays 0.
		for (int i = 0; i < this.levelCount; i++)
		{
			double levelSize = (double)this.levelSizes[i];
			if (!((levelSize * (double)this.levelSizes[i]) - num > 0.0))
			{
				num2 = i;
				break;
			}
		}
		this.neighborhoodSizes = new int[this.levelCount];
		for (int j = 0; j < this.levelCount; j++)
		{
			if (j >= num2)
			{
				this.neighborhoodSizes[j] = System.Math.Max(this.levelSizes[j] - 1, this.initialNodeCount - 1);
			}
			else
			{
				// Below that level, the size is about twice the budget divided by the level size,
				// clamped to between initialNodeCount - 1 and levelSize - 1. A budget of 10000
				// with 500 nodes gives 40 at level 0 and 39 at level 1.
				this.neighborhoodSizes[j] = System.Math.Max(this.initialNodeCount - 1, System.Math.Min(LangSupport.TruncateToInt(MultiLevelForceLayouter.Interpolate(j, 0, 2, 10000, 1) * num3 / (double)this.levelSizes[j]), this.levelSizes[j] - 1));
			}
		}
		// Level 0, used by the final phase, gets twice its size, capped at N - 1.
		this.neighborhoodSizes[0] = System.Math.Min(2 * this.neighborhoodSizes[0], this.nodeCount - 1);
	}
    /// <summary>
    /// Linear interpolation between (x0, y0) and (x1, y1), held at y0 below x0 and at y1 beyond x1.
    /// </summary>
    private static double Interpolate(int x, int x0, int y0, int x1, int y1)
    {
        if (x <= x0)
        {
            return y0;
        }
        if ((x0 <= x) && (x <= x1))
        {
            return ((((((double)(y1 - y0)) / ((double)(x1 - x0))) * (x - x0))) + y0);
        }
        return (double)y1;
    }

    /// <summary>
    /// Breadth-first search over edges in both directions from node, recording hop distances.
    /// </summary>
    private void CollectNeighbors(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node[] anchors, int[] anchorDistances)
	{
		NodeQueue queue = new NodeQueue(this.nodeCount + 1);
		bool[] visited = new bool[this.nodeCount];
		int[] distances = new int[this.nodeCount];
		int index = node.Index;
		bool anchorsFound = false;
		int anchorCount = 0;
		int maxAnchors = 3;
		int firstOpenLevel = 0;
		int[] fillCounts = new int[this.nodeLevels[index] + 1];
		// Fresh lists replace any earlier ones for this node.
		for (int i = this.nodeLevels[index]; i >= 0; i--)
		{
			this.neighborTable[index][i] = new MultiLevelForceLayouter.LevelNeighbors();
			this.neighborTable[index][i].neighbors = new zaldaNia.Algorithms.Node[this.neighborhoodSizes[i]];
			this.neighborTable[index][i].neighborWeights = new int[this.neighborhoodSizes[i]];
		}
		int distance = 1;
		zaldaNia.Algorithms.Node current = node;
		while (true)
		{
			visited[current.Index] = true;
			for (zaldaNia.Algorithms.Edge edge = current.FirstInEdge; edge != null; edge = edge.NextInEdge)
			{
				zaldaNia.Algorithms.Node source = edge.Source;
				int sourceIndex = source.Index;
				if (!visited[sourceIndex])
				{
					visited[sourceIndex] = true;
					queue.Add(source);
					distances[sourceIndex] = distance;
					// A reached node enters the lists of every level both nodes belong to, up to
					// the lower of their two levels. Lists fill in search order, so nearer nodes
					// come first.
					int maxLevel = System.Math.Min(this.nodeLevels[sourceIndex], this.nodeLevels[index]);
					for (int k = firstOpenLevel; k <= maxLevel; k++)
					{
						if (fillCounts[k] < this.neighborhoodSizes[k])
						{
							this.neighborTable[index][k].neighbors[fillCounts[k]] = source;
							this.neighborTable[index][k].neighborWeights[fillCounts[k]++] = distance;
						}
						else if (k == firstOpenLevel)
						{
							firstOpenLevel++;
						}
					}
					if (!anchorsFound && anchorCount < maxAnchors)
					{
						// Only nodes of a strictly higher level become anchors; those are already
						// placed when this node is.
						if (this.nodeLevels[sourceIndex] > this.nodeLevels[index])
						{
							anchorDistances[anchorCount] = distance;
							anchors[anchorCount++] = source;
							if (anchorCount == maxAnchors)
							{
								anchorsFound = true;
							}
						}
					}
				}
			}
			for (zaldaNia.Algorithms.Edge edge = current.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				zaldaNia.Algorithms.Node target = edge.Target;
				int targetIndex = target.Index;
				if (!visited[targetIndex])
				{
					visited[targetIndex] = true;
					queue.Add(target);
					distances[targetIndex] = distance;
					int maxLevel = System.Math.Min(this.nodeLevels[targetIndex], this.nodeLevels[index]);
					for (int j = firstOpenLevel; j <= maxLevel; j++)
					{
						if (fillCounts[j] < this.neighborhoodSizes[j])
						{
							this.neighborTable[index][j].neighbors[fillCounts[j]] = target;
							this.neighborTable[index][j].neighborWeights[fillCounts[j]++] = distance;
						}
						else if (j == firstOpenLevel)
						{
							firstOpenLevel++;
						}
					}
					if (!anchorsFound && anchorCount < maxAnchors)
					{
						if (this.nodeLevels[targetIndex] > this.nodeLevels[index])
						{
							anchorDistances[anchorCount] = distance;
							anchors[anchorCount++] = target;
							if (anchorCount == maxAnchors)
							{
								anchorsFound = true;
							}
						}
					}
				}
			}
			if (queue.IsEmpty())
			{
				return;
			}
			current = (zaldaNia.Algorithms.Node)queue.Pop();
			// The search stops once three anchors are found and every list up to the node's own
			// level is full, or when its component is exhausted.
			distance = distances[current.Index] + 1;
			if (anchorsFound && firstOpenLevel > this.nodeLevels[index])
			{
				return;
			}
			if (queue.Size() < 0)
			{
				return;
			}
		}
	}
	/// <summary>
	/// Greedily picks group centres among the first count entries of nodes, in array order. Result
	/// slot 0 holds the number of centres; slot k + 1 is 1 if nodes[k] is a centre and 0 if it is
	/// covered by an earlier centre.
	/// </summary>
	internal static int[] ComputeNodeGroups(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Node[] nodes, int count, int level)
	{
		int num = 1 << level;
		int num2 = 0;
		int[] array = new int[count + 1];
		ArrayUtilities.FillInts(array, -1);
		NodeQueue visitedQueue = new NodeQueue(graph.N);
        NodeQueue searchQueue = new NodeQueue(graph.N + num + 1);
		// Maps Node.Index to the node's position in nodes.
		int[] array2 = new int[graph.N];
		for (int i = 0; i < nodes.Length; i++)
		{
			array2[nodes[i].Index] = i;
		}
		// The marks array is shared by all searches; each search uses its own mark, j + 1.
		int[] marks = new int[graph.N];
		for (int j = 0; j < count; j++)
		{
			if (array[j + 1] == -1)
			{
				MultiLevelForceLayouter.ExpandGroupBfs(graph, nodes[j], num, j + 1, searchQueue, marks, visitedQueue);
				num2++;
				array[j + 1] = 1;
				// The first visited node is the centre itself, so it is dropped before the covered
				// nodes are marked.
				visitedQueue.Pop();
				while (!visitedQueue.IsEmpty())
				{
					int num3 = array2[((zaldaNia.Algorithms.Node) visitedQueue.Pop()).Index];
					// Only positions inside the current level are marked as covered.
					if (num3 < count)
					{
						array[num3 + 1] = 0;
					}
				}
			}
		}
		array[0] = num2;
		return array;
	}
	/// <summary>
	/// Appends to visited every node within depth - 1 hops of node. A null in the queue ends each
	/// breadth layer.
	/// </summary>
	internal static void  ExpandGroupBfs(zaldaNia.Layout.LayoutGraph graph, zaldaNia.Algorithms.Node node, int depth, int mark, NodeQueue queue, int[] marks, NodeQueue visited)
	{
		queue.Clear();
		queue.Append(node);
		queue.Append(null);
		while (!queue.IsEmpty())
		{
			node = (zaldaNia.Algorithms.Node) queue.Pop();
			if (node == null)
			{
				// Each null lowers depth by one. With depth 2, the start node and its direct
				// neighbours are visited, while nodes two hops away are only queued.
				depth--;
				if (depth == 0 || queue.IsEmpty())
				{
					break;
				}
				if (!queue.IsEmpty())
				{
					queue.Append(null);
					node = (zaldaNia.Algorithms.Node) queue.Pop();
					if (node == null)
					{
						break;
					}
				}
			}
			visited.Append(node);
			marks[node.Index] = mark;
			for (zaldaNia.Algorithms.Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				zaldaNia.Algorithms.Node target = edge.Target;
				int index = target.Index;
				if (marks[index] != mark && marks[index] != - mark)
				{
					queue.Append(target);
					// A negative mark means the node is queued for this search but not yet
					// visited, so it is not queued twice.
					marks[index] = - mark;
				}
			}
			for (zaldaNia.Algorithms.Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
			{
				zaldaNia.Algorithms.Node source = edge.Source;
				int index2 = source.Index;
				if (marks[index2] != mark && marks[index2] != - mark)
				{
					queue.Append(source);
					marks[index2] = - mark;
				}
			}
		}
	}
    /// <summary>
    /// Builds the level hierarchy over degree-sorted nodes, keeping each level as a prefix of
    /// sortedNodes.
    /// </summary>
    private static MultiLevelForceLayouter.LevelHierarchy BuildHierarchy(zaldaNia.Layout.LayoutGraph graph, int minLevelSize)
	{
		int nodeCount = graph.NodeCount;
		// The number of levels is capped at floor(log10 N) + 2, so 500 nodes allow at most 4.
		int num = LangSupport.TruncateToInt(System.Math.Log((double) nodeCount) / System.Math.Log(10.0)) + 2;
		int[] array = new int[num];
		int[] array2 = new int[nodeCount];
		zaldaNia.Algorithms.Node[] sorted = zaldaNia.Algorithms.Sorting.SortNodesByDegree(graph);
		for (int i = 0; i < nodeCount; i++)
		{
			array2[i] = 0;
		}
		array[0] = nodeCount;
		int j;
		for (j = 1; j < num; j++)
		{
			int previousSize = array[j - 1];
			// Centres are chosen within the previous level, using balls of radius 2^j hops.
			int[] array3 = MultiLevelForceLayouter.ComputeNodeGroups(graph, sorted, previousSize, j);
			array[j] = array3[0];
			int num3 = 0;
			for (int k = 1; k <= array[j - 1]; k++)
			{
				if (array3[k] == 1)
				{
					array2[sorted[k - 1].Index] = j;
					// Moving each centre to the front keeps level j as a prefix of sorted.
					MultiLevelForceLayouter.Swap(sorted, num3++, k - 1);
				}
			}
			// When too few centres remain, the next nodes of the previous level are promoted to
			// reach minLevelSize, and level j becomes the top.
			if (array[j] < minLevelSize + 1)
			{
				for (int l = array[j]; l < minLevelSize; l++)
				{
					array2[sorted[l].Index] = j;
				}
				array[j] = minLevelSize;
				num = j + 1;
			}
		}
		// An oversized top level is cut to minLevelSize, and the removed nodes drop back to the
		// level below.
		if (array[num - 1] > minLevelSize)
		{
			for (int m = minLevelSize; m < array[num - 1]; m++)
			{
				array2[sorted[m].Index] = num - 2;
			}
			array[num - 1] = minLevelSize;
		}
		return new MultiLevelForceLayouter.LevelHierarchy
		{
			levelCount = num,
			levelSizes = array,
			sortedNodes = sorted,
			nodeLevels = array2
		};
	}
	private static void  Swap(zaldaNia.Algorithms.Node[] nodes, int first, int second)
	{
		zaldaNia.Algorithms.Node node = nodes[first];
		nodes[first] = nodes[second];
		nodes[second] = node;
	}
	/// <summary>
	/// Parallel arrays of a node's neighbours for one level and their hop distances. Unfilled slots
	/// keep weight 0.
	/// </summary>
	internal sealed class LevelNeighbors
	{
		internal Node[] neighbors;
		internal int[] neighborWeights;
		public LevelNeighbors()
		{
		}
	}
    /// <summary>
    /// Result of BuildHierarchy, copied into the layouter's fields by Initialize.
    /// </summary>
    internal sealed class LevelHierarchy
	{
		internal int levelCount;
		internal int[] levelSizes;
		internal zaldaNia.Algorithms.Node[] sortedNodes;
		internal int[] nodeLevels;
		public LevelHierarchy()
		{
		}
	}
	/// <summary>
	/// Task for one node in one sweep. Its state, including the random seed, is built when the task
	/// is created on the calling thread.
	/// </summary>
	private class NodeMoveTask:IExecutable
	{
		private bool finalPhase;
		private MultiLevelForceLayouter.NodeMoveState state;
		private readonly MultiLevelForceLayouter layouter;
		internal NodeMoveTask(MultiLevelForceLayouter layouter, int level, bool finalPhase, int nodePosition)
		{
			this.layouter = layouter;
			this.finalPhase = finalPhase;
			this.state = new MultiLevelForceLayouter.NodeMoveState(this.layouter, this.layouter.sortedNodes[nodePosition], level);
		}
		public virtual void  Execute()
		{
			this.layouter.MoveNode(this.finalPhase, this.state);
		}
	}
    /// <summary>
    /// Task that places one node new to its level.
    /// </summary>
    private class InitialPlacementTask:IExecutable
	{
		private int nodePosition;
		private readonly MultiLevelForceLayouter layouter;
		internal InitialPlacementTask(MultiLevelForceLayouter layouter, int nodePosition)
		{
			this.layouter = layouter;
			this.nodePosition = nodePosition;
		}
		public virtual void  Execute()
		{
			this.layouter.PlaceNode(this.nodePosition);
		}
	}
	/// <summary>
	/// Holds a node, its level, and a sampler of its own, so concurrent tasks do not share the
	/// layouter's random source.
	/// </summary>
	private class NodeMoveState
	{
		virtual public zaldaNia.Algorithms.Node Node
		{
			get
			{
				return this.node;
			}
			
		}
		virtual public int Level
		{
			get
			{
				return this.level;
			}
			
		}
		virtual public RandomSampler Random
		{
			get
			{
				return this.random;
			}
			
		}
		private zaldaNia.Algorithms.Node node;
		private int level;
		private RandomSampler random;
        private readonly MultiLevelForceLayouter layouter;
		internal NodeMoveState(MultiLevelForceLayouter layouter, zaldaNia.Algorithms.Node node, int level)
		{
            this.layouter = layouter;
			this.node = node;
			this.level = level;
            // The seed is drawn from the layouter's sampler at creation time, so seeds follow the
            // order in which tasks are created.
            this.random = new RandomSampler((long) this.layouter.random.NextInt());
		}
	}
}
