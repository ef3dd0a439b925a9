/*
 * Keeps eight MBE collections, a near and a distant one for each compass direction. The Add
 * methods hand an item to the matching collection's M. The First methods read that collection's CE
 * unless its G flag is set. ToString sums up the Count of all eight.
 */
namespace A
{
	internal class DirectionalLists
	{
		public MBE north;

		public MBE northDistant;

		public MBE south;

		public MBE southDistant;

		public MBE west;

		public MBE westDistant;

		public MBE east;

		public MBE eastDistant;

		/// <summary>
		/// Creates all eight collections here, so none of the Add, First or ToString methods meets
		/// a null field unless a caller later replaces one of the public fields with null.
		/// </summary>
		public DirectionalLists()
		{
			north = new MBE();
			northDistant = new MBE();
			south = new MBE();
			southDistant = new MBE();
			west = new MBE();
			westDistant = new MBE();
			east = new MBE();
			eastDistant = new MBE();
		}

		public virtual void AddNorth(object item)
		{
			north.M(item);
		}

		public virtual void AddNorthDistant(object item)
		{
			northDistant.M(item);
		}

		public virtual void AddSouth(object item)
		{
			south.M(item);
		}

		public virtual void AddSouthDistant(object item)
		{
			southDistant.M(item);
		}

		public virtual void AddWest(object item)
		{
			west.M(item);
		}

		public virtual void AddWestDistant(object item)
		{
			westDistant.M(item);
		}

		public virtual void AddEast(object item)
		{
			east.M(item);
		}

		public virtual void AddEastDistant(object item)
		{
			eastDistant.M(item);
		}

		/// <summary>
		/// Returns the north collection's CE only while its G flag is false, and null otherwise.
		/// The seven other First methods follow the same pattern for their own collection.
		/// </summary>
		public virtual object FirstNorth()
		{
			if (!north.G)
			{
				return north.CE;
			}
			return null;
		}

		public virtual object FirstNorthDistant()
		{
			if (!northDistant.G)
			{
				return northDistant.CE;
			}
			return null;
		}

		public virtual object FirstSouth()
		{
			if (!south.G)
			{
				return south.CE;
			}
			return null;
		}

		public virtual object FirstSouthDistant()
		{
			if (!southDistant.G)
			{
				return southDistant.CE;
			}
			return null;
		}

		public virtual object FirstWest()
		{
			if (!west.G)
			{
				return west.CE;
			}
			return null;
		}

		public virtual object FirstWestDistant()
		{
			if (!westDistant.G)
			{
				return westDistant.CE;
			}
			return null;
		}

		public virtual object FirstEast()
		{
			if (!east.G)
			{
				return east.CE;
			}
			return null;
		}

		public virtual object FirstEastDistant()
		{
			if (!eastDistant.G)
			{
				return eastDistant.CE;
			}
			return null;
		}

		/// <summary>
		/// Reports every collection's Count in a fixed order, e.g.
		/// "[north=2;northDistant=0;south=1;...]" for two north items and one south item.
		/// </summary>
		public override string ToString()
		{
			return "[north=" + north.Count + ";northDistant=" + northDistant.Count + ";south=" + south.Count + ";southDistant=" + southDistant.Count + ";west=" + west.Count + ";westDistant=" + westDistant.Count + ";east=" + east.Count + ";eastDistant=" + eastDistant.Count + "]";
		}
	}

}
