/*
 * Stores one value per graph object in a fixed slot of that object's slots array, with the slot
 * index given by a MapRegistry. Every setter writes into that slot. When the array is too short,
 * or indexing throws IndexOutOfRangeException, it asks the registry to resize the object's array
 * to its SlotCount and tries again. Getters return null, false, 0 or 0.0 for a missing or unset
 * slot, and convert stored values through LangSupport.
 */
using zaldaNia.Algorithms;

internal sealed class NodeDataMap : INodeMap, IDataMap, IDataAcceptor, IDataProvider
{
	/// <summary>
	/// Index into each object's slots array. The retries in the setters end once ResizeMap leaves
	/// the array longer than this index.
	/// </summary>
	internal int slot;

	internal string name;

	/// <summary>
	/// Set only through MarkInitialized and read by IsInitialized. The data methods never check it.
	/// </summary>
	internal bool initialized;

	internal MapRegistry owner;


	internal NodeDataMap(int slotIndex, string mapName, MapRegistry registry)
	{
		this.slot = slotIndex;
		this.name = mapName;
		this.owner = registry;
	}

	public void Set(object dataHolder, object value)
	{
		try
		{
			if (((GraphObject)dataHolder).slots.Length > this.slot)
			{
				((GraphObject)dataHolder).slots[this.slot] = value;
			}
			else
			{
				GraphObject graphObject = (GraphObject)dataHolder;
				this.owner.ResizeMap(graphObject, graphObject.slots.Length, this.owner.SlotCount);
				// The retry writes the value once the array has grown.
				this.Set(dataHolder, value);
			}
		}
		catch (System.IndexOutOfRangeException)
		{
			GraphObject graphObject2 = (GraphObject)dataHolder;
			this.owner.ResizeMap(graphObject2, graphObject2.slots.Length, this.owner.SlotCount);
			this.Set(dataHolder, value);
		}
	}

	public object Get(object dataHolder)
	{
		try
		{
			if (((GraphObject)dataHolder).slots.Length > this.slot)
			{
				return ((GraphObject)dataHolder).slots[this.slot];
			}
			// A short array yields null without growing. Only the exception path resizes, and it
			// still returns null.
			return null;
		}
		catch (System.IndexOutOfRangeException)
		{
			GraphObject graphObject = (GraphObject)dataHolder;
			this.owner.ResizeMap(graphObject, graphObject.slots.Length, this.owner.SlotCount);
			return null;
		}
	}

	public void SetBool(object dataHolder, bool value)
	{
		try
		{
			if (((GraphObject)dataHolder).slots.Length > this.slot)
			{
				((GraphObject)dataHolder).slots[this.slot] = value;
			}
			else
			{
				GraphObject graphObject = (GraphObject)dataHolder;
				this.owner.ResizeMap(graphObject, graphObject.slots.Length, this.owner.SlotCount);
				this.SetBool(dataHolder, value);
			}
		}
		catch (System.IndexOutOfRangeException)
		{
			GraphObject graphObject2 = (GraphObject)dataHolder;
			this.owner.ResizeMap(graphObject2, graphObject2.slots.Length, this.owner.SlotCount);
			this.SetBool(dataHolder, value);
		}
	}

	public bool GetBool(object dataHolder)
	{
		try
		{
			if (((GraphObject)dataHolder).slots.Length > this.slot)
			{
				object obj = ((GraphObject)dataHolder).slots[this.slot];
				if (obj == null)
				{
					return false;
				}
				// A stored value not boxed as bool fails the cast and throws.
				return LangSupport.ConvertToBoolean((System.IConvertible)(bool?)obj);
			}
			return false;
		}
		catch (System.IndexOutOfRangeException)
		{
			GraphObject graphObject = (GraphObject)dataHolder;
			this.owner.ResizeMap(graphObject, graphObject.slots.Length, this.owner.SlotCount);
			// Unlike Get, the typed getters read the slot again after resizing.
			return this.GetBool(dataHolder);
		}
	}

	internal static readonly int?[] PositiveIntBoxes = IndexedDataMap.CachedPositives;

	internal static readonly int?[] NegativeIntBoxes = IndexedDataMap.CachedNegatives;

	public void SetInt(object dataHolder, int value)
	{
		try
		{
			if (((GraphObject)dataHolder).slots.Length > this.slot)
			{
				// Small ints reuse the shared boxes. A value v from 0 to PositiveIntBoxes.Length-1
				// stores PositiveIntBoxes[v], and a negative v with -v below
				// NegativeIntBoxes.Length stores NegativeIntBoxes[-v]. With 128-entry tables, 5
				// and -3 reuse boxes while -200 is boxed anew.
				if (value >= 0)
				{
					if (value < PositiveIntBoxes.Length)
					{
						((GraphObject)dataHolder).slots[this.slot] = PositiveIntBoxes[value];
					}
					else
					{
						((GraphObject)dataHolder).slots[this.slot] = value;
					}
				}
				else if (value > -NegativeIntBoxes.Length)
				{
					((GraphObject)dataHolder).slots[this.slot] = NegativeIntBoxes[-value];
				}
				else
				{
					((GraphObject)dataHolder).slots[this.slot] = value;
				}
			}
			else
			{
				GraphObject graphObject = (GraphObject)dataHolder;
				this.owner.ResizeMap(graphObject, graphObject.slots.Length, this.owner.SlotCount);
				this.SetInt(dataHolder, value);
			}
		}
		catch (System.IndexOutOfRangeException)
		{
			GraphObject graphObject2 = (GraphObject)dataHolder;
			this.owner.ResizeMap(graphObject2, graphObject2.slots.Length, this.owner.SlotCount);
			this.SetInt(dataHolder, value);
		}
	}

	public int GetInt(object dataHolder)
	{
		try
		{
			if (((GraphObject)dataHolder).slots.Length > this.slot)
			{
				object obj = ((GraphObject)dataHolder).slots[this.slot];
				if (obj == null)
				{
					return 0;
				}
				// Any stored IConvertible value is converted to int by LangSupport.
				return LangSupport.ConvertToInt32((System.IConvertible)obj);
			}
			return 0;
		}
		catch (System.IndexOutOfRangeException)
		{
			GraphObject graphObject = (GraphObject)dataHolder;
			this.owner.ResizeMap(graphObject, graphObject.slots.Length, this.owner.SlotCount);
			return this.GetInt(dataHolder);
		}
	}

	public void SetDouble(object dataHolder, double value)
	{
		try
		{
			if (((GraphObject)dataHolder).slots.Length > this.slot)
			{
				((GraphObject)dataHolder).slots[this.slot] = value;
			}
			else
			{
				GraphObject graphObject = (GraphObject)dataHolder;
				this.owner.ResizeMap(graphObject, graphObject.slots.Length, this.owner.SlotCount);
				this.SetDouble(dataHolder, value);
			}
		}
		catch (System.IndexOutOfRangeException)
		{
			GraphObject graphObject2 = (GraphObject)dataHolder;
			this.owner.ResizeMap(graphObject2, graphObject2.slots.Length, this.owner.SlotCount);
			this.SetDouble(dataHolder, value);
		}
	}

	public double GetDouble(object dataHolder)
	{
		try
		{
			if (((GraphObject)dataHolder).slots.Length > this.slot)
			{
				object obj = ((GraphObject)dataHolder).slots[this.slot];
				if (obj == null)
				{
					return 0.0;
				}
				return LangSupport.ConvertToDouble((System.IConvertible)obj);
			}
			return 0.0;
		}
		catch (System.IndexOutOfRangeException)
		{
			GraphObject graphObject = (GraphObject)dataHolder;
			this.owner.ResizeMap(graphObject, graphObject.slots.Length, this.owner.SlotCount);
			return this.GetDouble(dataHolder);
		}
	}

	public override string ToString()
	{
		// Formats the type name, the map name and the slot, separated by colons.
		return base.GetType().ToString() + " : " + this.name + " : " + this.slot;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool IsInitialized()
	{
		return this.initialized;
	}

	public void MarkInitialized()
	{
		this.initialized = true;
	}
}
