/*
 * Orders every node of a graph by repeatedly taking one of minimum current degree, preferring
 * neighbours of the node just taken. Degrees count each edge at both ends, and each emitted node
 * lowers the degree of its unvisited neighbours. The Graph setter sizes the arrays by node count
 * and reseeds the random source, so it must run before Sequence; with the fixed seed, random runs
 * repeat for the same graph.
 */
using System;
using zaldaNia.Algorithms;

class NodeSequencer
{
    protected Graph graph;
    protected bool useRandomSelection;
    protected int[] Degrees;
    protected bool[] Visited;
    protected ObjectArrayList Remaining;
    protected ObjectArrayList Ready;
    protected ObjectArrayList Candidates;
    /// <summary>
    /// Recreated from RandomSeed on each Graph assignment.
    /// </summary>
    protected RandomSampler RandomSource;

    public virtual Graph Graph
    {
        get
        {
            return graph;
        }
        set
        {
            graph = value;
            Degrees = new int[value.NodeCount];
            Visited = new bool[value.NodeCount];
            Remaining = new ObjectArrayList(value.NodeCount);
            Ready = new ObjectArrayList(value.NodeCount);
            Candidates = new ObjectArrayList(value.NodeCount);
            RandomSource = new RandomSampler(RandomSeed);
        }
    }

    public virtual bool UseRandomSelection
    {
        get
        {
            return useRandomSelection;
        }
        set
        {
            useRandomSelection = value;
        }
    }

    /// <summary>
    /// After the first pick, candidates come from the neighbours of the last emitted node, falling
    /// back to all remaining nodes. Any non-empty remaining list yields candidates, and an empty
    /// graph gives an empty order.
    /// </summary>
    public virtual void Sequence(NodeList order)
    {
        this.CountDegrees();
        order.Clear();
        this.Remaining.Clear();
        INodeCursor nodeCursor = this.graph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            this.Remaining.Add(nodeCursor.Node);
            nodeCursor.Next();
        }
        if (this.Remaining.IsEmpty())
        {
            return;
        }
        // The first pick considers every node.
        this.CollectMinimumDegree(this.Remaining, this.Candidates);
        if (this.Candidates.IsEmpty())
        {
            throw new System.Exception("Graph consists only of directed circles");
        }
        this.EmitNode(this.Remaining, this.Candidates, this.Ready, order);
        while (!this.Remaining.IsEmpty())
        {
            // Ready holds the unvisited neighbours of the node just emitted; when it is empty, all
            // remaining nodes are considered.
            this.CollectMinimumDegree(this.Ready, this.Candidates);
            if (this.Candidates.IsEmpty())
            {
                this.CollectMinimumDegree(this.Remaining, this.Candidates);
            }
            if (this.Candidates.IsEmpty())
            {
                throw new System.Exception("Graph contains a directed circle");
            }
            this.EmitNode(this.Remaining, this.Candidates, this.Ready, order);
        }
    }

    protected virtual void CountDegrees()
    {
        int i;
        // Parallel edges each count, and a self-loop adds two to its node.
        for (i = 0; i < this.graph.N; i++)
        {
            this.Degrees[i] = 0;
            this.Visited[i] = false;
        }
        IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            this.Degrees[edge.Target.Index]++;
            this.Degrees[edge.Source.Index]++;
            edgeCursor.Next();
        }
    }

    /// <summary>
    /// Keeps every node tied at the lowest degree, in source order; degrees [3, 1, 2, 1] give the
    /// second and fourth nodes.
    /// </summary>
    protected virtual void CollectMinimumDegree(ObjectArrayList source, ObjectArrayList result)
    {
        result.Clear();
        int minimum = int.MaxValue;
        for (int i = 0; i < source.Count; i++)
        {
            Node node = (Node)source[i];
            int degree = this.Degrees[node.Index];
            if (degree < minimum)
            {
                minimum = degree;
                result.Clear();
            }
            if (degree == minimum)
            {
                result.Add(node);
            }
        }
    }

    /// <summary>
    /// Removes the chosen node from remaining, appends it to order and rebuilds neighbors. Each
    /// edge to an unvisited neighbour lowers its degree once and adds it once, so parallel edges do
    /// both repeatedly. Visited is set before the scan, so a self-loop changes nothing.
    /// </summary>
    public virtual void EmitNode(ObjectArrayList remaining, ObjectArrayList candidates, ObjectArrayList neighbors, NodeList order)
    {
        Node node = this.useRandomSelection ? this.PickRandomNode(candidates) : ((Node)candidates[0]);
        int i = remaining.IndexOf(node);
        if (i >= 0)
        {
            remaining.RemoveAt(i);
        }
        order.Add(node);
        neighbors.Clear();
        this.Visited[node.Index] = true;
        IEdgeCursor edgeCursor = node.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Node neighbor = edgeCursor.Edge.Opposite(node);
            int index = neighbor.Index;
            if (!this.Visited[index])
            {
                this.Degrees[index]--;
                neighbors.Add(neighbor);
            }
            edgeCursor.Next();
        }
    }

    protected virtual Node PickRandomNode(ObjectArrayList nodes)
    {
        if (nodes.Count == 0)
        {
            throw new Exception("Given an empty list!");
        }
        // The index comes from RandomSource, bounded by the list's count.
        int index = this.RandomSource.Next(nodes.Count);
        return (Node)nodes[index];
    }

    protected long RandomSeed = 1306737L;

    public NodeSequencer()
    {
    }
}
