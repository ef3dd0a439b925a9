/*
 * Builds and owns the working state for overlap removal. It creates a padded NodeBox for every
 * graph node, with a fixed flag read from an optional data provider, and keeps a pool of spring
 * links between boxes. A round clears the active links with ResetLinks, adds links with AddLink,
 * and sums link energy into each box's displacement with ApplyLinkForces. ApplyCenters then writes
 * the positions of the movable boxes back to the graph.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Organic;

internal class OverlapRemovalContext
{
    private readonly LayoutGraph graph;
    private readonly NodeBox[] nodeBoxes;
    private readonly YList boxList;
    /// <summary>
    /// A pool of SpringForce objects. Only the first activeLinkCount entries are in use, and the
    /// rest are kept for reuse.
    /// </summary>
    private ObjectArrayList links;
    private ObjectArrayList movableBoxes;
    private int activeLinkCount;

    internal OverlapRemovalContext(LayoutGraph layoutGraph, double padding)
    {
        graph = layoutGraph;
        activeLinkCount = 0;
        // The capacity of four links per node is only a starting size, since the list grows on
        // Add.
        links = new ObjectArrayList(layoutGraph.N * 4);
        nodeBoxes = new NodeBox[layoutGraph.N];
        movableBoxes = new ObjectArrayList(layoutGraph.N);
        boxList = new YList();
        IDataProvider dataProvider = layoutGraph.GetDataProvider(OrganicRemoveOverlapsStage.FixedNodeDpKey);
        INodeCursor nodeCursor = layoutGraph.GetNodeCursor();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            // Without the provider, every node is treated as movable.
            bool isFixed = ((dataProvider == null) ? false : dataProvider.GetBool(node));
            // The padding is added in full to both width and height, so each box is larger than
            // its node by the padding in each dimension.
            NodeBox box = new NodeBox(node, isFixed, layoutGraph.GetCenter(node), layoutGraph.GetWidth(node) + padding, layoutGraph.GetHeight(node) + padding);
            if (!isFixed)
            {
                movableBoxes.Add(box);
            }
            // Each box is stored at its node's Index, so lookups by node or index go straight to
            // the array.
            nodeBoxes[node.Index] = box;
            boxList.Add(box);
            nodeCursor.Next();
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual LayoutGraph GetLayoutGraph()
    {
        return graph;
    }

    public virtual YPoint GetNodeCenter(Node node)
    {
        return GetNodeBox(node).GetCenter();
    }

    public virtual NodeBox GetNodeBox(Node node)
    {
        return GetNodeBoxByIndex(node.Index);
    }

    public virtual NodeBox GetNodeBoxByIndex(int index)
    {
        return nodeBoxes[index];
    }

    public virtual NodeBox[] GetNodeBoxes()
    {
        // A copy is returned, so callers cannot replace entries in the internal array.
        NodeBox[] array = new NodeBox[nodeBoxes.Length];
        Array.Copy(nodeBoxes, 0, array, 0, nodeBoxes.Length);
        return array;
    }

    public virtual double ApplyLinkForces()
    {
        double totalEnergy = 0.0;
        for (int i = 0; i < nodeBoxes.Length; i++)
        {
            // The reset turns each displacement from its previous value into 0, so the sums below
            // start fresh for this round.
            nodeBoxes[i].ResetDisplacement();
        }
        for (int j = 0; j < activeLinkCount; j++)
        {
            SpringForce link = (SpringForce)links[j];
            NodeBox from = link.From();
            NodeBox to = link.To();
            // A link between two fixed boxes cannot move anything, so it adds no energy.
            if (!from.IsFixed() || !to.IsFixed())
            {
                double energy = link.UpdateEnergy();
                // Each link's energy is charged to both endpoints, and counted once in the total.
                from.AddDisplacement(energy);
                to.AddDisplacement(energy);
                totalEnergy += energy;
            }
        }
        return totalEnergy;
    }

    public virtual SpringForce GetLink(int index)
    {
        return (SpringForce)links[index];
    }

    public virtual int GetNodeCount()
    {
        return nodeBoxes.Length;
    }

    public virtual int GetActiveLinkCount()
    {
        return activeLinkCount;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual ObjectArrayList GetMovableBoxes()
    {
        return movableBoxes;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual YList GetBoxList()
    {
        return boxList;
    }

    public virtual SpringForce AddLink(NodeBox from, NodeBox to)
    {
        SpringForce link;
        // A pooled link beyond the active count is reused and re-pointed, instead of a new one
        // being allocated.
        if (activeLinkCount < links.Count)
        {
            link = (SpringForce)links[activeLinkCount];
            link.SetFrom(from);
            link.SetTo(to);
        }
        else
        {
            link = new SpringForce(from, to);
            links.Add(link);
        }
        activeLinkCount++;
        // Both endpoints record the link, so each box can enumerate its own springs.
        from.RegisterLink(link);
        to.RegisterLink(link);
        return link;
    }

    public virtual void ApplyCenters()
    {
        // Fixed boxes are never written back, because they cannot have moved.
        for (int i = 0; i < movableBoxes.Count; i++)
        {
            NodeBox box = (NodeBox)movableBoxes[i];
            graph.SetCenter(box.GetNode(), box.GetCenterX(), box.GetCenterY());
        }
    }

    public virtual void ResetLinks()
    {
        // The pooled link objects remain in the list for reuse by AddLink.
        activeLinkCount = 0;
        for (int i = 0; i < nodeBoxes.Length; i++)
        {
            nodeBoxes[i].ClearLinks();
        }
    }
}
