/*
 * Collects items in eight lists, a near one and a distant one for each of the four sides. All
 * eight are created in the constructor. Items go in through the Add methods, and the Last methods
 * read back the most recently added item of a list.
 */
using zaldaNia.Algorithms;

// ReSharper disable once CheckNamespace
internal class PortSideBuckets
{
	public YList north;

	public YList northDistant;

	public YList south;

	public YList southDistant;

	public YList west;

	public YList westDistant;

	public YList east;

	public YList eastDistant;

	public PortSideBuckets()
	{
		north = new YList();
		northDistant = new YList();
		south = new YList();
		southDistant = new YList();
		west = new YList();
		westDistant = new YList();
		east = new YList();
		eastDistant = new YList();
	}

	/// <summary>
	/// Appends to the end, so LastNorth returns this item until another north item is added.
	/// </summary>
	public virtual void AddNorth(object item)
	{
		north.Add(item);
	}

	public virtual void AddNorthDistant(object item)
	{
		northDistant.Add(item);
	}

	public virtual void AddSouth(object item)
	{
		south.Add(item);
	}

	public virtual void AddSouthDistant(object item)
	{
		southDistant.Add(item);
	}

	public virtual void AddWest(object item)
	{
		west.Add(item);
	}

	public virtual void AddWestDistant(object item)
	{
		westDistant.Add(item);
	}

	public virtual void AddEast(object item)
	{
		east.Add(item);
	}

	public virtual void AddEastDistant(object item)
	{
		eastDistant.Add(item);
	}

	/// <summary>
	/// Returns null for an empty list, so a null result cannot tell an empty list from a null item
	/// that was added.
	/// </summary>
	public virtual object LastNorth()
	{
		if (!north.IsEmpty())
		{
			return north.Last;
		}

		return null;
	}

	public virtual object LastNorthDistant()
	{
		if (!northDistant.IsEmpty())
		{
			return northDistant.Last;
		}

		return null;
	}

	public virtual object LastSouth()
	{
		if (!south.IsEmpty())
		{
			return south.Last;
		}

		return null;
	}

	public virtual object LastSouthDistant()
	{
		if (!southDistant.IsEmpty())
		{
			return southDistant.Last;
		}

		return null;
	}

	public virtual object LastWest()
	{
		if (!west.IsEmpty())
		{
			return west.Last;
		}

		return null;
	}

	public virtual object LastWestDistant()
	{
		if (!westDistant.IsEmpty())
		{
			return westDistant.Last;
		}

		return null;
	}

	public virtual object LastEast()
	{
		if (!east.IsEmpty())
		{
			return east.Last;
		}

		return null;
	}

	public virtual object LastEastDistant()
	{
		if (!eastDistant.IsEmpty())
		{
			return eastDistant.Last;
		}

		return null;
	}

	/// <summary>
	/// Reports only the item count of each list, such as [north=2;northDistant=0;...], not the
	/// items themselves.
	/// </summary>
	public override string ToString()
	{
		return
			"[north=" + north.Count +
			";northDistant=" + northDistant.Count +
			";south=" + south.Count +
			";southDistant=" + southDistant.Count +
			";west=" + west.Count +
			";westDistant=" + westDistant.Count +
			";east=" + east.Count +
			";eastDistant=" + eastDistant.Count +
			"]";
	}
}
