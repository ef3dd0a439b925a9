/*
 * Answers IGridStrategy queries with fixed values, except adjacency, which asks the owning
 * OrthogonalShapeGraph whether the node is convex. Degrees, rank and depth are always 0,
 * IsConnected and IsValid are always false, GetWeight is 1.0 and GetPosition is 1. HasNext is
 * always true and MoveNext does nothing. SetOwner must run before IsAdjacent, because the model
 * field starts out null.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

internal class DefaultNodeProvider : IGridStrategy 
{
    private OrthogonalShapeGraph model;

    [System.Runtime.CompilerServices.SpecialName]
    public virtual bool HasNext()
    {
        return true;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetOwner(OrthogonalShapeGraph owner)
    {
        this.model = owner;
    }

    public virtual bool IsAdjacent(Node node)
    {
        return this.model.IsConvex(node);
    }

    public virtual int GetInDegree(Node node)
    {
        return 0;
    }

    public virtual int GetOutDegree(Node node)
    {
        return 0;
    }

    public virtual bool IsConnected(Node node)
    {
        return false;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual double GetWeight()
    {
        return 1.0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual int GetPosition()
    {
        return 1;
    }

    public virtual bool IsValid()
    {
        return false;
    }

    public virtual int GetRank(Node node)
    {
        return 0;
    }

    public virtual int GetDepth(Node node)
    {
        return 0;
    }

    public virtual void MoveNext()
    {
    }
}
