using System;
using zaldaNia.Algorithms;

/// <summary>
/// This class represents a face of a plane embedding.
/// </summary>
internal class Face
{
	
	private EdgeList edges;
	
	/// <summary> Constructor of class Face.
	/// </summary>
	internal Face()
	{
		edges = new EdgeList();
	}
	
	/// <summary> Returns the number of edges contained by the face.
	/// </summary>
	/// <returns>The number of edges.</returns>
	public virtual int GetCount()
	{
		return edges.Count;
	}
	
	/// <summary> Returns true if the given node is the source node of at least one edge.
	/// </summary>
	/// <returns>Whether the node is a source node of the face.</returns>
	public virtual bool HasEdgeFrom(Node node)
	{
		IEdgeCursor cursor = GetEdgeCursor();
		while (cursor.Ok)
		{
			if (cursor.Edge.Source == node)
			{
				return true;
			}
			cursor.Next();
		}
		return false;
	}

	/// <summary> Get edge cursor.
	/// </summary>
	/// <returns>An edge cursor which is moved via next or prev.</returns>
	public virtual IEdgeCursor GetEdgeCursor()
	{
		return edges.Edges();
	}
	
	/// <summary> Get edge cursor which iterates the edge pairs (edge, following edge).
	/// </summary>
	/// <returns>A pair cursor (moved via next or prev).</returns>
	public virtual IEdgeCursorSource GetPairCursor()
	{
		return new EdgePairCursor(edges.Edges());
	}
	
	internal virtual void AddEdge(Edge edge)
	{
		edges.AddLast(edge);
	}
	
	/// <summary> Add a new edge with its opposite in the clockwise order of a face.
	/// </summary>
	/// <param name="edge">          The given edge.</param>
	/// <param name="oppositeEdge">  The given opposite edge of edge variable.</param>
	public virtual void InsertPairBeforeSource(Edge edge, Edge oppositeEdge)
	{
		Node source = edge.Source;
		ListCell cell = null;
		//Find the first edge leaving the source of the given edge.
		cell = edges.FirstCell;
		while (cell != null)
		{
			if (((Edge) cell.Info).Source.Equals(source))
			{
				break;
			}
			cell = edges.SuccCell(cell);
		}
		// Edge then opposite edge are inserted in that order just before the first edge leaving
		// the source, keeping the clockwise order.
		edges.InsertBefore(edge, cell);
		edges.InsertBefore(oppositeEdge, cell);
	}
	
	/// <summary> Replace the old edge with two new edges.
	/// </summary>
	/// <param name="oldEdge">    The given edge.</param>
	/// <param name="firstEdge">  The first new edge.</param>
	/// <param name="secondEdge"> The second new edge.</param>
	public virtual void ReplaceEdge(Edge oldEdge, Edge firstEdge, Edge secondEdge)
	{
		ListCell cell = null;
		cell = edges.FirstCell;
		while (cell != null)
		{
			if (cell.Info.Equals(oldEdge))
			{
				break;
			}
			cell = edges.SuccCell(cell);
		}
		// A missing old edge leaves the face unchanged without error; callers may offer every
		// face.
		if (cell == null)
		{
			//Edge has no embedding in this face;
			return ;
		}
		
		// The following code snippet inserts the new edges before the old edge.
		edges.InsertBefore(firstEdge, cell);
		edges.InsertBefore(secondEdge, cell);
		// remove the reference to the old edge.
		edges.RemoveCell(cell);
	}
	
	/// <summary> Replace the old edge with a path of edges.
	/// </summary>
	/// <param name="oldEdge">    The given edge.</param>
	/// <param name="path">       The edges replacing the old edge.</param>
	internal virtual void ReplaceEdgeWithList(Edge oldEdge, EdgeList path)
	{
		ListCell cell = null;
		cell = edges.FirstCell;
		while (cell != null)
		{
			if (cell.Info.Equals(oldEdge))
			{
				break;
			}
			cell = edges.SuccCell(cell);
		}
		if (cell == null)
		{
			//Edge has no embedding in this face;
			return ;
		}
		
		// The new edges from path are inserted before the old edge.
		IEdgeCursor cursor = path.Edges();
		
		// The path is inserted in its own order, so it must run in the face's direction.
		while (cursor.Ok)
		{
			edges.InsertBefore(cursor.Edge, cell);
			cursor.Next();
		}
		// remove the reference to the old edge.
		edges.RemoveCell(cell);
	}
	
	/// <summary> Replace the head edge and its cyclic successor with a single new edge.
	/// </summary>
	/// <param name="headEdge">     The edge which is replaced.</param>
	/// <param name="followingEdge">The edge following the head edge, which is removed.</param>
	/// <param name="newEdge">      The new edge.</param>
	internal virtual void ReplaceFollowingEdge(Edge headEdge, Edge followingEdge, Edge newEdge)
	{
		ListCell cell = null;
		cell = edges.FirstCell;
		while (cell != null)
		{
			if (cell.Info.Equals(headEdge))
			{
				break;
			}
			cell = edges.SuccCell(cell);
		}
		if (cell == null)
		{
			//Edge has no embedding in this face;
			return ;
		}
		// The successor wraps to the first cell, so the last edge is followed by the first.
		ListCell nextCell = edges.SuccCell(cell);
		//Get next cell cyclically;
		if (nextCell == null)
		{
			nextCell = edges.FirstCell;
		}
		// If the successor is not the expected edge the face is left unchanged.
		if (edges.GetInfo(nextCell) != followingEdge)
		{
			//Cyclic nesting is not correct;
			return ;
		}
		//Remove followingEdge;
		edges.RemoveCell(nextCell);
		// replace the old edge with the new edge.
		edges.SetInfo(cell, newEdge);
	}
	
	/// <summary> Retrieves a string representation of the face.
	/// </summary>
	/// <returns>A string encoding the face.</returns>
	public override System.String ToString()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		builder.Append("Edges: ");
		IEdgeCursor ecursor = GetEdgeCursor();
		while (ecursor.Ok)
		{
			builder.Append(ecursor.Edge.ToString()).Append(" ");
			ecursor.Next();
		}
		return builder.ToString();
	}
}
