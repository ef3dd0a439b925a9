/*
 * Computes a planar layout of a target embedding within an optional time limit. SetTarget must be
 * called before Start. Start merges parallel edges and attaches an edge source, chosen by
 * remaining time and the fallback flag, to the embedding. It then optionally routes, restores the
 * merged edges, and compacts and optionally reinserts edges through a face editor. Finally it
 * makes the face with the most edges the outer face and triangulates. Finish then restores the
 * layout and removes flagged edges.
 */
using System;
using System.Runtime.CompilerServices;
using zaldaNia.Algorithms;

internal class PlanarSolver : IResettable, ITimeLimitedStep {
    private PlanarizedEmbedding embedding;

    private bool useHeuristic;

    private bool useInsertion;

    private bool useFallback;

    private bool usePostprocessing;

    private long startTime;

    private AbortHandler abortHandler;

    /// <summary>
    /// Passed unchanged to the face editor's InsertAt when insertion runs.
    /// </summary>
    private int budget = -1;

    /// <summary>
    /// Used as the planarizer's iteration count in CreateSelector.
    /// </summary>
    private int maxDegree = 30;

    /// <summary>
    /// long.MaxValue turns off the elapsed-time check in HasTimeLeft.
    /// </summary>
    private long timeLimit = long.MaxValue;

    [SpecialName]
    public virtual void SetTarget(PlanarizedEmbedding target) {
        embedding = target;
    }

    [SpecialName]
    public virtual long TimeLimit() {
        return timeLimit;
    }

    [SpecialName]
    public virtual void SetTimeLimit(long value) {
        timeLimit = value;
    }

    [SpecialName]
    public virtual bool UseInsertion() {
        return useInsertion;
    }

    [SpecialName]
    public virtual void SetUseInsertion(bool value) {
        useInsertion = value;
    }

    [SpecialName]
    public virtual bool UseFallback() {
        return useFallback;
    }

    [SpecialName]
    public virtual void SetUseFallback(bool value) {
        useFallback = value;
    }

    [SpecialName]
    public virtual bool UsePostprocessing() {
        return usePostprocessing;
    }

    [SpecialName]
    public virtual void SetUsePostprocessing(bool value) {
        usePostprocessing = value;
    }

    [SpecialName]
    public virtual int Budget() {
        return budget;
    }

    [SpecialName]
    public virtual void SetBudget(int value) {
        budget = value;
    }

    [SpecialName]
    public virtual bool UseHeuristic() {
        return useHeuristic;
    }

    [SpecialName]
    public virtual void SetUseHeuristic(bool value) {
        useHeuristic = value;
    }

    [SpecialName]
    public virtual int MaxDegree() {
        return maxDegree;
    }

    [SpecialName]
    public virtual void SetMaxDegree(int value) {
        maxDegree = value;
    }

    public virtual void Start() {
        // Taken first so that every elapsed-time check also counts the setup work.
        startTime = LangSupport.GetFixedTimeMillis();
        if (embedding == null) {
            throw new Exception("Forgot to set PlanarInformation!");
        }
        abortHandler = AbortHandler.GetFromGraph(embedding.Graph());
        abortHandler.Check();
        var session = new LayoutSession(embedding);
        session.Begin();
        // This snapshot is taken before parallel edges are merged, so InsertAt later receives the
        // full edge list.
        var allEdges = new EdgeList(embedding.Graph().GetEdgeCursor());
        var collapser = new ParallelEdgeCollapser();
        collapser.MergeParallelEdges(embedding.Graph());
        IEdgeSource edgeSource = null;
        // With no time left, a default UpwardPlanarizer is used, and the heuristic and degree
        // settings are ignored.
        if (!HasTimeLeft(embedding.Graph())) {
            edgeSource = new OptionsStrategy(new UpwardPlanarizer());
        } else if (useFallback) {
            edgeSource = new Planarizer(CreateSelector(OrderSetting.First));
        } else {
            edgeSource = CreateSelector(OrderSetting.First);
        }
        edgeSource.Attach(embedding);
        if (usePostprocessing) {
            new TreeCostRouter().AcceptsItem(embedding);
        }
        abortHandler.Check();
        var editor = new FaceEdgeEditor(embedding);
        // The source's edges are read while the session is still open, and the collapser then
        // restores the merged edges using them.
        EdgeList insertedEdges = edgeSource.GetEdges();
        session.End();
        collapser.RestoreEdges(embedding, insertedEdges);
        collapser.ReleaseEdgeMap();
        long now = LangSupport.GetFixedTimeMillis();
        // Time left for the editor; for example, a 5000 ms limit with 1200 ms elapsed leaves 3800.
        long remaining = timeLimit - (now - startTime);
        editor.Compact(insertedEdges);
        editor.Limit = remaining;
        if (useInsertion && HasTimeLeft(embedding.Graph())) {
            editor.InsertAt(budget, allEdges);
            editor.Limit = remaining;
        }
        abortHandler.Check();
        Face largestFace = null;
        IBendCursor faceCursor = embedding.GetFaceCursor();
        // Keeps the face whose edge cursor is strictly largest, so on a tie the earlier face
        // stays.
        while (faceCursor.Ok) {
            Face face = faceCursor.GetBend();
            if (largestFace == null) {
                largestFace = face;
            } else if (largestFace.GetEdgeCursor().Size < face.GetEdgeCursor().Size) {
                largestFace = face;
            }
            faceCursor.Next();
        }
        embedding.OuterFace(largestFace);
        embedding.Triangulate();
    }

    private bool HasTimeLeft(Graph graph) {
        // An abort request counts as no time left. Graphs with fewer than 20 edges always count as
        // having time, and so does an unlimited limit.
        if (abortHandler.Check()) {
            return false;
        }
        if (graph.EdgeCount < 20) {
            return true;
        }
        if (timeLimit == long.MaxValue) {
            return true;
        }
        long now = LangSupport.GetFixedTimeMillis();
        return timeLimit > now - startTime;
    }

    public virtual void Finish() {
        embedding.RestoreLayout();
        embedding.RemoveFlaggedEdges();
    }

    /// <summary>
    /// Start only asks for First, which wraps an UpwardPlanarizer configured from useHeuristic and
    /// maxDegree. Second yields a BackEdgeCollector, and any other setting yields null.
    /// </summary>
    protected virtual IEdgeSource CreateSelector(OrderSetting setting) {
        switch (setting) {
            case OrderSetting.First: {
                var planarizer = new UpwardPlanarizer();
                planarizer.Randomized = useHeuristic;
                planarizer.Iterations = maxDegree;
                return new OptionsStrategy(planarizer);
            }
            case OrderSetting.Second:
                return new BackEdgeCollector();
            default:
                return null;
        }
    }
}
