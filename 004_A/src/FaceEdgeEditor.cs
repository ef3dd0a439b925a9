using System;
using zaldaNia.Algorithms;

/// <summary>
/// This class simplifies the maintenance of the embedding.
/// </summary>
internal class FaceEdgeEditor 
{
	private PlanarizedEmbedding embedding;
	
	/// <summary>
	/// Int64.MaxValue leaves the router's budget effectively unbounded until Limit is set.
	/// </summary>
	private long limit = System.Int64.MaxValue;
	
	/// <summary> Creates a new instance working on the given embedding.
	/// </summary>
	/// <param name="embedding">The embedding to be modified.</param>
	public FaceEdgeEditor(PlanarizedEmbedding embedding) 
	{
		this.embedding = embedding;
	}
	
	/// <summary> Accessor for the limit handed to the router.
	/// </summary>
	public virtual long Limit
	{
		get
		{
			return limit;
		}
		set
		{
			limit = value;
		}
	}
	
	/// <summary> Change the embedding of the plane graph for the given edges.
	/// </summary>
	/// <param name="edgeList">  is the edge groups which belong to one node group.</param>
	public virtual void Compact(EdgeList edgeList)
	{
		// Each call builds a new router with the current limit, so changes to Limit apply to later
		// calls only.
		new BudgetedRouter(embedding, limit).RouteEdges(edgeList);
	}
	
	/// <summary> Changes the embedding of the plane graph for the given edges.
	/// </summary>
	/// <param name="edgeList">    The edge groups which belong to one border cycle.</param>
	/// <returns>The integer value computed by the router.</returns>
	public virtual int GetEdgeCount(EdgeList edgeList)
	{
		return new BudgetedRouter(embedding, limit).CountRoutedEdges(edgeList);
	}
	
	

	/// <summary> Changes the embedding of the plane graph for the given edges at the given position.
	/// </summary>
	public virtual void InsertAt(int index, EdgeList edgeList)
	{
		new BudgetedRouter(embedding, limit).RouteEdgesWithLimit(index, edgeList);
	}
	
	/// <summary> Changes the embedding of the plane graph for the given edges. 
	/// </summary>
	/// <param name="edgeList">    The edge groups which belong to one border cycle.</param>
	public virtual void Append(EdgeList edgeList)
	{
		// Index -1 is passed to the router to mean insertion at the end.
		InsertAt(-1, edgeList);
	}
}
