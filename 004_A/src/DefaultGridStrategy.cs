/*
 * Supplies the neutral grid strategy: weight 1, zero offsets and sizes for every node, and
 * convexity read straight from the owner shape graph. SetOwner must therefore run before
 * IsAdjacent or IsConnected.
 */
using zaldaNia.Algorithms;

using zaldaNia.Layout;

internal class DefaultGridStrategy : IGridStrategy
{
	private OrthogonalShapeGraph owner;

	public virtual bool HasNext()
	{
		return true;
	}

	public virtual void SetOwner(OrthogonalShapeGraph shapeGraph)
	{
		this.owner = shapeGraph;
	}

	public virtual bool IsAdjacent(Node node)
	{
		return this.owner.IsConvex(node);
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
		return this.owner.IsConvex(node);
	}

	public virtual double GetWeight()
	{
		return 1.0;
	}

	public virtual int GetPosition()
	{
		return 1;
	}

	public virtual bool IsValid()
	{
		return true;
	}

	public virtual int GetRank(Node node)
	{
		return 0;
	}

	public virtual int GetDepth(Node node)
	{
		return 0;
	}

	/// <summary>
	/// The strategy keeps no per-node state, so there is nothing to release.
	/// </summary>
	public virtual void MoveNext()
	{
	}
}
