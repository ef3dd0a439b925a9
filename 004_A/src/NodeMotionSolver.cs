/*
 * Runs one round of force solving and node movement each time VisitLayer is called. Nodes are
 * cached in an array whose order ReorderNodes shuffles between moves; the array is rebuilt after
 * Complete or when the state's level count changes. SolveNode sums the vectors of the stage's
 * calculators into a node's force, and MoveNode then refreshes its weight and applies the handler.
 * With group bounds on, nodes go in batches, and each batch's solves run as tasks through a batch
 * processor before any node of that batch moves.
 */
using System;
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;

internal class NodeMotionSolver : LayoutStage
{
    /// <summary>
    /// With the default of 0.25, incremental reordering pushes a node one batch ahead when its
    /// weight exceeds 1.75 times the average weight.
    /// </summary>
    private double ratio = 0.25;

    private Node[] nodes;

    /// <summary>
    /// Level count the cached array was built for; a different count on the state triggers a
    /// rebuild.
    /// </summary>
    private int levelCount;

    private bool incremental;

    private int batchSize;

    private ILayoutTarget target;

    internal NodeMotionSolver() : this(false)
    {
    }

    internal NodeMotionSolver(bool incremental)
    {
        target = new Point3F();
        this.incremental = incremental;
    }

    public virtual double Ratio
    {
        get
        {
            return ratio;
        }
        set
        {
            ratio = value;
        }
    }

    public virtual bool Incremental
    {
        get
        {
            return incremental;
        }
        set
        {
            incremental = value;
        }
    }

    public override void Complete()
    {
        nodes = null;
        levelCount = -1;
    }

    public override void VisitLayer(OrganicLayoutContext context)
    {
        OrganicLayoutState state = context.GetGraphInternal();
        if (nodes == null || levelCount != state.GetLevelCount())
        {
            nodes = CollectNodes(state);
        }
        if (context.GetLayoutData().UseGroupBounds)
        {
            ObjectArrayList tasks = new ObjectArrayList(nodes.Length);
            // Example: 10 nodes give a batchSize of 4 and the ranges 0–3, 4–7 and 8–9, the last
            // range clipped by the Math.Min below.
            for (int i = 0; i < nodes.Length; i += batchSize)
            {
                tasks.Clear();
                int num = Math.Min(i + batchSize - 1, nodes.Length - 1);
                for (int j = i; j <= num; j++)
                {
                    OrganicLayoutState.NodeData data = state.GetNodeData(nodes[j]);
                    // Nodes with GetEnergy() == 1.0 are not solved. Their force is reset and only
                    // their metric is refreshed.
                    if (data.GetEnergy() == 1.0)
                    {
                        data.ResetForce();
                        data.SetWeight(metric.Evaluate(data, context));
                    }
                    else
                    {
                        tasks.Add(new NodeMoveTask(this, data, context));
                    }
                }

                ((tasks.Count < 10) ? context.GetPrimaryTimer() : context.GetSecondaryTimer()).Process(tasks);
                // Every solve of the batch has run by this point, so all of its forces come from
                // positions as they were before any node of the batch moved. Batches with fewer
                // than ten tasks use GetPrimaryTimer and larger ones use GetSecondaryTimer.
                IToggleable iterator = tasks.GetIterator();
                while (iterator.IsEnabled())
                {
                    OrganicLayoutState.NodeData movedNode = ((NodeMoveTask)iterator.GetValue()).Node;
                    MoveNode(movedNode, context);
                }

                // The order changes right after each batch, so it can alter which nodes the
                // following batches of this round hold.
                ReorderNodes(i, num, context);
            }

            return;
        }
        // Without group bounds every node is solved before any node moves, so all forces come from
        // the same positions.
        for (int k = 0; k < nodes.Length; k++)
        {
            OrganicLayoutState.NodeData data3 = state.GetNodeData(nodes[k]);
            if (data3.GetEnergy() == 1.0)
            {
                data3.ResetForce();
                data3.SetWeight(metric.Evaluate(data3, context));
            }
            else
            {
                SolveNode(data3, context);
            }
        }
        for (int l = 0; l < nodes.Length; l++)
        {
            OrganicLayoutState.NodeData data4 = state.GetNodeData(nodes[l]);
            if (data4.GetEnergy() != 1.0)
            {
                MoveNode(data4, context);
                ReorderNodes(l, l, context);
            }
        }
    }

    private void ReorderNodes(int start, int end, OrganicLayoutContext context)
    {
        ILayoutGraphView view = context.GetGraphInterface();
        // The average weight is the reference for the incremental threshold below.
        double padding = view.GetAverageWeight();
        if (incremental)
        {
            // The forward swap distance equals the size of the range. Example: a range of 4–7
            // gives 4, so a heavy node at 5 trades places with the node at 9, wrapped modulo the
            // array length.
            int num2 = end - start + 1;
            for (int i = start; i <= end; i++)
            {
                if (view.GetNodeView(nodes[i]).GetWeight() > padding * (2.0 - ratio))
                {
                    Swap(i, (i + num2) % nodes.Length);
                }
            }
            // For each index in the range, when the draw returns 1, two positions drawn by
            // NextIntInRange(end + 1, end + batchSize) and wrapped by the array length are
            // swapped.
            if (nodes.Length > 2)
            {
                for (int j = start; j <= end; j++)
                {
                    if (context.GetRandom().NextIntInRange(0, 2) == 1)
                    {
                        Swap(context.GetRandom().NextIntInRange(end + 1, end + batchSize) % nodes.Length, context.GetRandom().NextIntInRange(end + 1, end + batchSize) % nodes.Length);
                    }
                }
            }
        }
        else
        {
            // Non-incremental mode swaps each node of the range with the node at a position drawn
            // by Next(k + 1); Swap ignores equal indices.
            for (int k = start; k <= end; k++)
            {
                Swap(k, context.GetRandom().Next(k + 1));
            }
        }
    }

    protected internal virtual void SolveNode(OrganicLayoutState.NodeData node, OrganicLayoutContext context)
    {
        node.ResetForce();
        // A local vector is used rather than the target field, so each call, including one made
        // from a task, has its own scratch; it is reset before every calculator.
        ILayoutTarget force = new Point3F();
        for (int i = 0; i < Items.Count; i++)
        {
            IPathCalculator calculator = (IPathCalculator)Items[i];
            force.Reset();
            OnBeforeNode(node);
            // Whatever the calculator returns, whether force itself or another vector, is added to
            // the node's force.
            ISegmentMetrics result = calculator.CalculatePath(node, context, force);
            node.AddForce(result);
            OnAfterCalculator(calculator);
        }
    }

    private void MoveNode(OrganicLayoutState.NodeData node, OrganicLayoutContext context)
    {
        // MoveNode uses the shared target field and is called only from VisitLayer's sequential
        // loops.
        node.SetWeight(metric.Evaluate(node, context));
        target.Reset();
        handler.Apply(node, context, target);
    }

    private Node[] CollectNodes(OrganicLayoutState state)
    {
        levelCount = state.GetLevelCount();
        // A third of the node count plus one, so the batch size is at least 1 even for an empty
        // graph; 10 nodes give 4.
        batchSize = state.GetLayoutGraph().N / 3 + 1;
        return state.GetLayoutGraph().GetNodeArray();
    }

    protected virtual void OnBeforeNode(OrganicLayoutState.NodeData node)
    {
    }

    protected virtual void OnAfterCalculator(IPathCalculator calculator)
    {
    }

    private void Swap(int first, int second)
    {
        if (first != second)
        {
            Node obj = nodes[second];
            nodes[second] = nodes[first];
            nodes[first] = obj;
        }
    }

    /// <summary>
    /// Defers one node's SolveNode call so that a batch processor can run it.
    /// </summary>
    internal class NodeMoveTask : IExecutable
    {
        private OrganicLayoutState.NodeData node;

        private OrganicLayoutContext context;

        private readonly NodeMotionSolver solver;

        internal NodeMoveTask(NodeMotionSolver solver, OrganicLayoutState.NodeData node, OrganicLayoutContext context)
        {
            this.solver = solver;
            this.node = node;
            // Each task gets its own wrapper, so the random draws during its solve come from a
            // generator of its own.
            this.context = new DelegatingLayoutContext(context);
        }

        public virtual OrganicLayoutState.NodeData Node
        {
            get
            {
                return node;
            }
        }

        public virtual void Execute()
        {
            solver.SolveNode(node, context);
        }
    }

    /// <summary>
    /// Forwards every call to the wrapped context except GetRandom.
    /// </summary>
    internal class DelegatingLayoutContext : OrganicLayoutContext
    {
        private readonly OrganicLayoutContext inner;

        private RandomSampler random;

        internal DelegatingLayoutContext(OrganicLayoutContext inner)
        {
            this.inner = inner;
            // Seeding takes one number per task from the wrapped generator, so tasks created in
            // the same order from the same generator state get the same seeds.
            random = new RandomSampler(inner.GetRandom().NextInt());
        }

        internal override OrganicLayouter GetLayoutData()
        {
            return inner.GetLayoutData();
        }

        [SpecialName]
        public override long GetStartTicks()
        {
            return inner.GetStartTicks();
        }

        [SpecialName]
        public override double GetProgress()
        {
            return inner.GetProgress();
        }

        internal override void SetProgress(double progress)
        {
            inner.SetProgress(progress);
        }

        [SpecialName]
        public override ILayoutGraphView GetGraphInterface()
        {
            return inner.GetGraphInterface();
        }

        internal override void SetGraph(OrganicLayoutState graph)
        {
            inner.SetGraph(graph);
        }

        [SpecialName]
        public override int GetIterationCount()
        {
            return inner.GetIterationCount();
        }

        internal override void SetIterationCount(int count)
        {
            inner.SetIterationCount(count);
        }

        [SpecialName]
        public override RandomSampler GetRandom()
        {
            return random;
        }

        [SpecialName]
        public override long GetElapsedTicks()
        {
            return inner.GetElapsedTicks();
        }

        internal override OrganicLayoutState GetGraphInternal()
        {
            return inner.GetGraphInternal();
        }

        [SpecialName]
        public override double GetDataWidth()
        {
            return inner.GetDataWidth();
        }

        [SpecialName]
        public override double GetDataHeight()
        {
            return inner.GetDataHeight();
        }

        internal override IBatchProcessor GetPrimaryTimer()
        {
            return inner.GetPrimaryTimer();
        }

        internal override IBatchProcessor GetSecondaryTimer()
        {
            return inner.GetSecondaryTimer();
        }

        internal override void ReleaseTimers()
        {
            inner.ReleaseTimers();
        }
    }
}
