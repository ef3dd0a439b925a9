/*
 * Wraps an edge cursor so that each position yields the current edge and its cyclic successor as a
 * two-element array. Every move refreshes the cached validity flag from the wrapped cursor.
 */
using System;
using zaldaNia.Algorithms;

/// <summary>
/// This class represents a cursor of edge pairs.
/// </summary>
internal class EdgePairCursor : IEdgeCursorSource, zaldaNia.Algorithms.ICursor
{
	private IEdgeCursor cursor;
	private bool valid;
	
	public EdgePairCursor(IEdgeCursor cursor) 
	{
		this.cursor = cursor;
		this.cursor.ToFirst();
		valid = this.cursor.Ok;
	}
	
	public virtual void SetEdges(zaldaNia.Algorithms.Edge[] edges)
	{
		if (edges == null)
		{
			throw new System.ArgumentException("Parameter == null");
		}
		if (edges.Length < 2)
		{
			throw new System.ArgumentException("Parameter Array Size < 2");
		}
		if (!valid)
		{
			throw new System.Exception("Cursor is not valid");
		}
		edges[0] = cursor.Edge;
		// This steps forward cyclically to read the successor and then steps back, so the position
		// stays the same. On the last of three edges, the pair is (third, first).
		cursor.CyclicNext();
		edges[1] = cursor.Edge;
		cursor.CyclicPrev();
	}
	
	public virtual bool Ok
	{
		get
		{
			return valid;
		}
	}
	
	public virtual void Next()
	{
		cursor.Next();
		valid = cursor.Ok;
	}
	
	public virtual void Prev()
	{
		cursor.Prev();
		valid = cursor.Ok;
	}
	
	public virtual void ToFirst()
	{
		cursor.ToFirst();
		valid = cursor.Ok;
	}
	
	public virtual void ToLast()
	{
		cursor.ToLast();
		valid = cursor.Ok;
	}
	
	public virtual object Current
	{
		get
		{
			// Each read allocates a new array.
			Edge[] edges = new Edge[2];
			SetEdges(edges);
			return edges;
		}
	}
	
	public virtual int Size
	{
		get
		{
			return cursor.Size;
		}
	}
}
