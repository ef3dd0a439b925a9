/*
 * Holds tree nodes with placement values (left offset, width, modifier, shift, change), layer
 * index, depth, parent, children and threads. Subclasses wrap the root, an edge or a node.
 * EdgeTreeNode derives an angle by interpolating between its parent's center and the first
 * descendant with a nonzero width, along the radial positions of their layers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Radial;

class RadialTreeNode
{
    internal double extent;
    internal double left;
    internal double width;
    internal double modifier;
    internal double shift;
    internal double change;
    internal int nodeIndex;
    internal int depth;
    internal RadialTreeNode parent;
    internal YList children;
    internal YList threads;

    public RadialTreeNode(int depth, int nodeIndex)
    {
        this.depth = depth;
        this.nodeIndex = nodeIndex;
    }

    internal virtual double GetCenter()
    {
        // Center is the middle of the span [left, left + width]; left = 10 and width = 6 give 13.
        return left + width / 2.0;
    }

    /// <summary>
    /// Only placement values are zeroed; depth, index, parent, children and threads are kept.
    /// </summary>
    internal virtual void Reset()
    {
        left = 0.0;
        width = 0.0;
        shift = 0.0;
        change = 0.0;
        modifier = 0.0;
    }

    /// <summary>
    /// The children list is created on first use, so it stays null for leaves.
    /// </summary>
    public virtual void AddChild(RadialTreeNode child)
    {
        if (children == null)
        {
            children = new YList();
        }
        children.Add(child);
    }

    public virtual void AddThread(RadialTreeNode thread)
    {
        if (threads == null)
        {
            threads = new YList();
        }
        threads.Add(thread);
    }

    public virtual bool HasChildren()
    {
        // False both when no list exists and when it is empty.
        return children != null && !children.IsEmpty();
    }

    //Sorts the children by their depth
    public virtual void SortChildren()
    {
        if (children != null)
        {
            children.Sort(new DepthComparer());
        }
    }

    private sealed class DepthComparer : IComparer<object>
    {
        public DepthComparer()
        {
        }

        /// <summary>
        /// Orders by depth ascending, returning −1, 0 or 1 from the sign of the difference.
        /// </summary>
        public int Compare(object edge1, object edge2)
        {
            RadialTreeNode first = (RadialTreeNode)edge1;
            RadialTreeNode second = (RadialTreeNode)edge2;
            int difference = first.depth - second.depth;
            if (difference >= 0)
            {
                if (difference <= 0)
                {
                    return 0;
                }
                return 1;
            }
            return -1;
        }
    }
}

class TreeRootNode : RadialTreeNode
{
    /// <summary>
    /// The root sits at depth 0 with node index 0.
    /// </summary>
    public TreeRootNode() : base(0, 0)
    {
    }
}

//Value class for an edge
class EdgeTreeNode : RadialTreeNode
{
    private readonly Edge edge;
    private double angle;

    /// <summary>
    /// Takes nodeIndex before depth, the reverse of the base constructor, and passes them through
    /// in base order.
    /// </summary>
    internal EdgeTreeNode(int nodeIndex, int depth, Edge edge) : base(depth, nodeIndex)
    {
        this.edge = edge;
    }

    internal virtual Edge GetEdge()
    {
        return edge;
    }

    internal virtual double GetAngle()
    {
        return angle;
    }

    //Interpolates the angle between the parent and the next node that has a width
    public virtual void ComputeAngle(LayerSlot[] layers)
    {
        double position = layers[nodeIndex].Position;
        double parentCenter = parent.GetCenter();
        double parentPosition = layers[parent.nodeIndex].Position;
        RadialTreeNode bestOption = this;
        // The do loop always steps at least once, so this node itself is never chosen as target
        // even if its own width is nonzero.
        do
        {
            bestOption = (RadialTreeNode)(bestOption.threads != null ? bestOption.threads.First : bestOption.children.First);
        }
        while (bestOption.width == 0.0);
        double targetCenter = bestOption.GetCenter();
        double targetPosition = layers[bestOption.nodeIndex].Position;
        bool withinHalfTurn = RadialLayout.PolarCoordinate.IsWithinHalfTurn(parentCenter, targetCenter);
        double delta = RadialLayout.PolarCoordinate.NormalizeAngleDelta(parentCenter, targetCenter, withinHalfTurn);
        // Ratio of radial distances: with parent position 100, this node at 150 and target at 200,
        // the ratio is 0.5; with parent center 10 and delta 40, the angle becomes the normalized
        // value of 30.
        double ratio = (position - parentPosition) / (targetPosition - parentPosition);
        angle = RadialLayout.PolarCoordinate.NormalizeAngle(parentCenter + ratio * delta);
    }
}

class NodeTreeNode : RadialTreeNode
{
    private readonly Node node;

    internal NodeTreeNode(int nodeIndex, int depth, Node node) : base(depth, nodeIndex)
    {
        this.node = node;
    }

    internal virtual Node GetNode()
    {
        return node;
    }
}
