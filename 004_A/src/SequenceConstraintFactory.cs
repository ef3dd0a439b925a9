/*
 * Records sequence constraints as a separate constraint graph in which an edge from one node to
 * another means the first item is placed before the second. Each id gets one node, created on
 * first use and kept in idToNode, and head or tail placements are stored as a bool per node in
 * headTailMap. The constructor publishes the constraint graph on the source graph and the id table
 * and head/tail map on the constraint graph. Dispose removes these registrations, after which
 * every Add method throws InvalidOperationException.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout.Hierarchic;


internal class SequenceConstraintFactory : SequenceConstraintKeys, ISequenceConstraintFactory
{
    private Graph sourceGraph;

    private Graph constraintGraph;

    private readonly HashMap idToNode;

    private readonly INodeMap headTailMap;

    /// <summary>
    /// A null graph is allowed; the constraint graph is then built but not published anywhere.
    /// </summary>
    internal SequenceConstraintFactory(Graph graph)
    {
        sourceGraph = graph;
        constraintGraph = new Graph();
        idToNode = new HashMap();
        headTailMap = constraintGraph.CreateNodeMap();
        constraintGraph.AddDataProvider(IdToNodeKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(idToNode));
        constraintGraph.AddDataProvider(HeadTailKey, headTailMap);
        if (graph != null)
        {
            graph.AddDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(constraintGraph));
        }
    }

    /// <summary>
    /// Returns the live constraint graph held by the factory.
    /// </summary>
    public virtual object Memento
    {
        get
        {
            return constraintGraph;
        }
    }

    /// <summary>
    /// Clearing constraintGraph is what CheckNotDisposed tests to reject later calls.
    /// </summary>
    public virtual void Dispose()
    {
        if (sourceGraph != null)
        {
            sourceGraph.RemoveDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey);
            sourceGraph = null;
        }
        constraintGraph.RemoveDataProvider(HeadTailKey);
        constraintGraph.RemoveDataProvider(IdToNodeKey);
        constraintGraph.DisposeNodeMap(headTailMap);
        constraintGraph = null;
    }

    private void CheckNotDisposed()
    {
        if (constraintGraph == null)
        {
            throw new InvalidOperationException("method called after disposal of factory");
        }
    }

    public virtual void AddBeforeReference(object reference, object before)
    {
        CheckNotDisposed();
        if (reference == null)
        {
            throw new ArgumentException("reference == null");
        }
        if (before == null)
        {
            throw new ArgumentException("before == null");
        }
        // The edge runs from before to reference, the same direction that AddPlaceBeforeConstraint
        // uses.
        constraintGraph.CreateEdge(GetOrCreateNode(before), GetOrCreateNode(reference));
    }

    public virtual void AddAfterReference(object reference, object after)
    {
        CheckNotDisposed();
        if (reference == null)
        {
            throw new ArgumentException("reference == null");
        }
        if (after == null)
        {
            throw new ArgumentException("after == null");
        }
        constraintGraph.CreateEdge(GetOrCreateNode(reference), GetOrCreateNode(after));
    }

    public virtual void AddHeadPlacement(object id)
    {
        CheckNotDisposed();
        if (id == null)
        {
            throw new ArgumentException("null");
        }
        SetHeadTail(GetOrCreateNode(id), true);
    }

    public virtual void AddTailPlacement(object id)
    {
        CheckNotDisposed();
        if (id == null)
        {
            throw new ArgumentException("null");
        }
        SetHeadTail(GetOrCreateNode(id), false);
    }

    public virtual void AddPlaceAfterConstraint(object referenceId, object afterId)
    {
        CheckNotDisposed();
        if (referenceId == null)
        {
            throw new ArgumentException("referenceId == null");
        }
        if (afterId == null)
        {
            throw new ArgumentException("afterId == null");
        }
        constraintGraph.CreateEdge(GetOrCreateNode(referenceId), GetOrCreateNode(afterId));
    }

    public virtual void AddPlaceBeforeConstraint(object referenceId, object beforeId)
    {
        CheckNotDisposed();
        if (referenceId == null)
        {
            throw new ArgumentException("referenceId == null");
        }
        if (beforeId == null)
        {
            throw new ArgumentException("beforeId == null");
        }
        constraintGraph.CreateEdge(GetOrCreateNode(beforeId), GetOrCreateNode(referenceId));
    }

    public virtual void AddPlaceAtHeadConstraint(object id)
    {
        CheckNotDisposed();
        if (id == null)
        {
            throw new ArgumentException("null");
        }
        SetHeadTail(GetOrCreateNode(id), true);
    }

    public virtual void AddPlaceAtTailConstraint(object id)
    {
        CheckNotDisposed();
        if (id == null)
        {
            throw new ArgumentException("null");
        }
        SetHeadTail(GetOrCreateNode(id), false);
    }

    /// <summary>
    /// A missing id yields null from the lookup, which triggers creation, so repeated constraints
    /// on one id share a node while repeated pairs add parallel edges.
    /// </summary>
    private Node GetOrCreateNode(object id)
    {
        Node node = (Node)idToNode[id];
        if (node == null)
        {
            node = constraintGraph.CreateNode();
            idToNode[id] = node;
        }
        return node;
    }

    /// <summary>
    /// A later call overwrites an earlier one, so a head placement followed by a tail placement for
    /// the same id leaves it at the tail.
    /// </summary>
    private void SetHeadTail(Node node, bool atHead)
    {
        headTailMap.SetBool(node, atHead);
    }
}
