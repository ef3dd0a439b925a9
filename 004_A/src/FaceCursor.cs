using System;
using zaldaNia.Algorithms;


/// <summary> Represents a cursor on faces of a planar embedding.
/// </summary>
internal class FaceCursor : ICursor, IBendCursor
{
	internal zaldaNia.Algorithms.ICursor cursor;
	
	/// <summary> Constructor of cursor.
	/// </summary>
	/// <param name="faces">The list of faces.</param>
	internal FaceCursor(zaldaNia.Algorithms.YList faces) 
	{
		cursor = faces.Cursor();
	}
	
	public virtual Face GetBend()
	{
		return (Face) cursor.Current;
	}
	
	/// <summary> Moves the cursor to the previous face, wrapping around to the last one.
	/// </summary>
	public virtual void  PrevCyclic()
	{
		// When Prev runs off the front, the cursor wraps to the last face; on an empty list it
		// stays invalid.
		Prev();
		if (!Ok)
		{
			ToLast();
		}
	}
	
	/// <summary> Moves the cursor to the next face, wrapping around to the first one.
	/// </summary>
	public virtual void  NextCyclic()
	{
		// When Next runs off the end, the cursor wraps to the first face; on an empty list it
		// stays invalid.
		Next();
		if (!Ok)
		{
			ToFirst();
		}
	}
	
	public virtual bool Ok
	{
		get
		{
			return cursor.Ok;
		}
		
	}
	public virtual void  Next()
	{
		cursor.Next();
	}
	
	public virtual void  Prev()
	{
		cursor.Prev();
	}
	
	public virtual void  ToFirst()
	{
		cursor.ToFirst();
	}
	
	public virtual void  ToLast()
	{
		cursor.ToLast();
	}
	
	public virtual System.Object Current
	{
		get
		{
			return cursor.Current;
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
