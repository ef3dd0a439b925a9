/*
 * Records one gap at a node. It keeps the edges in order, from the unfiltered edge that opens the
 * gap to the one that closes it, with any filtered edges in between. It also holds a side code and
 * a nullable spacing that starts at 10.
 */
using zaldaNia.Algorithms;

internal class PortSegment {
    private EdgeList edges;

    private int side;

    private int? spacing;

    public PortSegment()
    {
        this.spacing = new int?(10);
        this.edges = new EdgeList();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int? GetSpacing()
    {
        return this.spacing;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetSpacing(int? value)
    {
        this.spacing = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int GetSide()
    {
        return this.side;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetSide(int value)
    {
        this.side = value;
    }

    public virtual void AddEdge(zaldaNia.Algorithms.Edge edge)
    {
        this.edges.Add(edge);
    }

    public virtual zaldaNia.Algorithms.IEdgeCursor GetEdges()
    {
        return this.edges.Edges();
    }

    public virtual int GetEdgeGap()
    {
        // Counts the edges strictly between the two bounding edges: a segment of 4 edges gives 2,
        // and one of 2 edges gives 0.
        return this.edges.Count - 2;
    }

    public override string ToString()
    {
        string text = string.Empty;
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.GetEdges();
        while (edgeCursor.Ok)
        {
            text = text + edgeCursor. Edge + " ";
            edgeCursor.Next();
        }
        // Appends "=side[spacing]" after the space-separated edges, for example ending in
        // "=0[10]"; a null spacing prints as empty brackets.
        text = string.Concat(new string[]
        {
            text,
            "=",
            this.side.ToString(),
            "[",
            this.spacing.ToString(),
            "]"
        });
        return text;
    }
}
